using System.Drawing;

namespace Zoom
{
    /// <summary>
    ///     Texts and images of the plugin.
    /// </summary>
    internal static class Resources
    {
        internal const string Zoom = "Zoom";

        internal const string ZoomFit = "Zoom Fit";

        internal const string ZoomTip = "Zoom to a rectangle";

        internal const string ZoomFitTip = "Zoom to fit the selection, or the whole drawing";

        internal const string GenericError = "Zoom error";

        internal const string Prompt = "Drag a rectangle to zoom to; the middle button cancels.";

        /// <summary>
        ///     Blank placeholder: the icon's art is missing.
        /// </summary>
        internal static readonly Image ZoomIcon = new Bitmap(16, 16);

        /// <summary>
        ///     Blank placeholder: the icon's art is missing.
        /// </summary>
        internal static readonly Image ZoomFitIcon = new Bitmap(16, 16);
    }
}
