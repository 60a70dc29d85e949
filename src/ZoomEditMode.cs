using System;
using System.Drawing;
using System.Windows.Forms;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;

namespace Zoom
{
    /// <summary>
    ///     A edit mode for zooming the view.
    /// </summary>
    internal class ZoomEditMode : EditMode
    {
        private const double SnapTo = 0;
        private Point3F? endPoint;
        private Point3F? startPoint;

        /// <summary>
        ///     Constructor for the zoom edit mode.
        /// </summary>
        /// <param name="cambamInterface">CamBam interface object pointer.</param>
        public ZoomEditMode(CamBamUI cambamInterface) : base(cambamInterface.ActiveView)
        {
            try
            {
                SetPrompt();
                startPoint = null;
                endPoint = null;
            }
            catch (Exception ex)
            {
                // A failure here is shown to the user, and the half-built mode is still returned
                // to the caller.
                MessageBox.Show(ex.ToString(), Resources.GenericError);
            }
        }

        /// <summary>
        ///     Capture the mouse down event in the current view.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Mouse information</param>
        /// <returns>True if the input is handled otherwise false</returns>
        public override bool OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                startPoint = SnapPoint(SnapTo, _ActiveView.ScreenToDrawing(e.Location));
                endPoint = null;
                _ActiveView.RefreshView(true);
                return true;
            }
            return base.OnMouseDown(sender, e);
        }

        /// <summary>
        ///     Capture the mouse move event in the current view.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Mouse information</param>
        /// <returns>True if the input is handled otherwise false</returns>
        public override bool OnMouseMove(object sender, MouseEventArgs e)
        {
            // The end point follows the cursor whether or not a button is down, so the rubber-band
            // rectangle tracks the mouse once the start point is set.
            endPoint = SnapPoint(SnapTo, _ActiveView.ScreenToDrawing(e.Location));
            _ActiveView.RefreshView(true);
            return base.OnMouseMove(sender, e);
        }

        /// <summary>
        ///     Capture the mouse up event in the current view.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Mouse information</param>
        /// <returns>True if the input is handled otherwise false</returns>
        public override bool OnMouseUp(object sender, MouseEventArgs e)
        {
            // A zoom happens only after both a press and a move have recorded a corner. A click
            // with no movement leaves the view as it was.
            if ((e.Button == MouseButtons.Left) && startPoint.HasValue && endPoint.HasValue)
            {
                // The drag can run in any direction, so each axis is reordered to put the smaller
                // coordinate in X1/Y1 and the larger in X2/Y2. Dragging from (10, 40) to (2, 5)
                // gives corners (2, 5) and (10, 40).
                var X1 = (float) (startPoint.Value.X < endPoint.Value.X ? startPoint.Value.X : endPoint.Value.X);
                var Y1 = (float) (startPoint.Value.Y < endPoint.Value.Y ? startPoint.Value.Y : endPoint.Value.Y);
                var X2 = (float) (startPoint.Value.X > endPoint.Value.X ? startPoint.Value.X : endPoint.Value.X);
                var Y2 = (float) (startPoint.Value.Y > endPoint.Value.Y ? startPoint.Value.Y : endPoint.Value.Y);

                var point1 = new PointF(X1, Y1);
                var point2 = new PointF(X2, Y2);

                _ActiveView.ViewProjection.ZoomToFitScreenPoints(point1, point2);
                // The edit mode is ended before the redraw, so the final paint happens without the
                // rectangle.
                ReturnOK();
                _ActiveView.RefreshView(true);
                return true;
            }
            // The middle button leaves the mode without zooming.
            if (e.Button == MouseButtons.Middle)
            {
                ReturnCancel();
            }
            return base.OnMouseUp(sender, e);
        }

        /// <summary>
        ///     Paint method to draw the rectangle to zoom to.
        /// </summary>
        /// <param name="iv">View being drawn to.</param>
        /// <param name="d3D">Display object to use for painting.</param>
        public override void OnPaint(ICADView iv, Display3D d3D)
        {
            base.OnPaint(iv, d3D);
            DrawRectangle(d3D, Color.LawnGreen, startPoint, endPoint);
        }

        /// <summary>
        ///     Snap point method to snap the points to a grid.
        /// </summary>
        /// <param name="snap">Snap grid value</param>
        /// <param name="point">Point to check</param>
        /// <returns>Snapped point</returns>
        private static Point3F SnapPoint(double snap, Point3F point)
        {
            var returnPoint = new Point3F();
            try
            {
                // With a zero step the division below would not give a grid position, so the point
                // is passed through unchanged. SnapTo is 0, so every point currently takes this
                // path.
                if (Math.Abs(snap) > double.Epsilon)
                {
                    var xSignMulti = point.X < 0.0 ? -1 : 1;
                    var ySignMulti = point.Y < 0.0 ? -1 : 1;

                    var halfX = snap/2.0*xSignMulti;
                    var halfY = snap/2.0*ySignMulti;

                    // Adding half a step away from zero before truncating rounds to the nearest
                    // grid line on both sides of the origin. With snap 5, 7.6 gives (7.6+2.5)/5 =
                    // 2.02, truncated to 2, so 10; -7.6 gives -2.02, truncated to -2, so -10.
                    returnPoint.X = (int) ((point.X + halfX)/snap)*snap;
                    returnPoint.Y = (int) ((point.Y + halfY)/snap)*snap;
                }
                else
                {
                    returnPoint = point;
                }
            }
            catch (Exception)
            {
                // If snapping throws, the raw point is used so a mouse event still gets a
                // position.
                returnPoint = point;
            }

            return returnPoint;
        }

        /// <summary>
        ///     Method to draw a rectangle into a 3D buffer.
        /// </summary>
        /// <param name="d3D">3D buffer</param>
        /// <param name="color">Color to draw the rectangle</param>
        /// <param name="point1">First location</param>
        /// <param name="point2">Second location</param>
        private void DrawRectangle(Display3D d3D, Color color, Point3F? point1, Point3F? point2)
        {
            try
            {
                // The rectangle is drawn in the Z = 0 plane from the two opposite corners. Before
                // the first press, only the cursor point is shown.
                if (point1.HasValue && point2.HasValue)
                {
                    d3D.LineColor = color;

                    var point1A = new Point3F(point1.Value.X, point1.Value.Y, 0.0);
                    var point2A = new Point3F(point1.Value.X, point2.Value.Y, 0.0);
                    var point3A = new Point3F(point2.Value.X, point2.Value.Y, 0.0);
                    var point4A = new Point3F(point2.Value.X, point1.Value.Y, 0.0);

                    d3D.DrawLine(point1A, point2A);
                    d3D.DrawLine(point2A, point3A);
                    d3D.DrawLine(point3A, point4A);
                    d3D.DrawLine(point4A, point1A);

                    d3D.DrawPoint(point1A, 2.0f);
                    d3D.DrawPoint(point2A, 2.0f);
                    d3D.DrawPoint(point3A, 2.0f);
                    d3D.DrawPoint(point4A, 2.0f);
                }
                else if (point2.HasValue)
                {
                    d3D.LineColor = color;
                    d3D.DrawPoint(point2.Value, 2.0f);
                }
            }
            catch (Exception ex)
            {
                // A failure while painting is shown to the user instead of passing out of the
                // paint handler.
                MessageBox.Show(ex.ToString(), Resources.GenericError);
            }
        }

        /// <summary>
        ///     Method to set the prompt in CamBam.
        /// </summary>
        private void SetPrompt()
        {
            Prompt = Resources.Prompt;
            _ActiveView.RefreshView(true);
        }
    }
}
