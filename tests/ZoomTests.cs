/*
 * Runs the zoom plugin as a user would: one host is built with three entities, the plugin is
 * started on it, and each test drives the View menu items, the toolbar buttons and the active edit
 * mode, then checks which drawing rectangle the view shows. All tests share that host, its view
 * and its projection, so they set the selection or refit the view before the checks that depend on
 * it. The assembly attribute runs the tests one at a time for the same reason.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CamBam;
using CamBam.CAD;
using CamBam.Geom;
using CamBam.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zoom.Tests
{
    /// <summary>
    ///     Each job run as a user runs it, in the stand-in host started once as the host starts the
    ///     plugin.
    /// </summary>
    public class ZoomTests
    {
        /// <summary>
        /// No transform, so its placed extents are its own points, 0,0 to 40,30.
        /// </summary>
        private static readonly Polyline Square = new Polyline(new Point3F(0, 0, 0), new Point3F(40, 0, 0),
                                                               new Point3F(40, 30, 0), new Point3F(0, 30, 0));

        /// <summary>
        /// Its own points span 0,0 to 20,10; moved by the translation they span 60,10 to 80,20.
        /// </summary>
        private static readonly Polyline Line = new Polyline(new Point3F(0, 0, 0), new Point3F(20, 10, 0))
                                                {
                                                    Transform = Matrix4x4F.Translation(60, 10, 0)
                                                };

        /// <summary>
        /// Placed, these span 100,50 to 110,55, so the whole drawing spans 0,0 to 110,55.
        /// </summary>
        private static readonly PointList MovedPoints = new PointList(new Point3F(0, 0, 0), new Point3F(10, 5, 0))
                                                        {
                                                            Transform = Matrix4x4F.Translation(100, 50, 0)
                                                        };

        /// <summary>
        ///     Started after the entities above, which it puts into the drawing.
        /// </summary>
        private static readonly CamBamUI Host = StartHost();

        private static DrawingView View => Host.ActiveView;

        /// <summary>
        /// Counted from the end of the View menu, so Zoom is second last and Zoom Fit last,
        /// whatever the host put before them.
        /// </summary>
        private static ToolStripItem ZoomItem => ViewMenuItem(2);

        private static ToolStripItem ZoomFitItem => ViewMenuItem(1);

        private static CamBamUI StartHost()
        {
            var host = new CamBamUI();
            // The entities go in before the plugin starts, and the window is shown and its pending
            // messages handled so the view has a client size before any test reads it.
            host.ActiveView.Entities.AddRange(new Entity[] {Square, Line, MovedPoints});
            Zoom.InitPlugin(host);
            ThisApplication.TopWindow.Show();
            Application.DoEvents();
            return host;
        }

        private static ToolStripItem ViewMenuItem(int fromEnd)
        {
            var items = Host.Menus.mnuView.DropDownItems;
            // For example, fromEnd 1 gives the last item, items[Count - 1].
            return items[items.Count - fromEnd];
        }

        private static ToolStripItemCollection ToolbarButtons()
        {
            // Single throws unless exactly one container and one view toolbar are found.
            var container = ThisApplication.TopWindow.Controls.OfType<ToolStripContainer>().Single();
            return container.TopToolStripPanel.Controls.OfType<ViewToolStrip>().Single().Items;
        }

        private static void Drag(Point from, Point to)
        {
            // The mode is kept in a local because mouse up can end it and leave the view's
            // EditMode null; a buttonless move comes first, as a real pointer would.
            var mode = View.EditMode;
            mode.OnMouseMove(View, new MouseEventArgs(MouseButtons.None, 0, from.X, from.Y, 0));
            mode.OnMouseDown(View, new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            mode.OnMouseMove(View, new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            mode.OnMouseUp(View, new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        /// <summary>
        ///     The view holds the rectangle and spans it, within two pixels, along its longer side.
        /// </summary>
        private static void AssertFits(double minX, double minY, double maxX, double maxY)
        {
            var size = View.ClientSize;
            var topLeft = View.ScreenToDrawing(Point.Empty);
            var bottomRight = View.ScreenToDrawing(new Point(size.Width, size.Height));
            // Two pixels in drawing units: if 800 pixels span 200 units, the tolerance is 0.5.
            var tolerance = 2*(bottomRight.X - topLeft.X)/size.Width;
            // Screen Y grows downwards and drawing Y upwards, so the bottom right corner holds the
            // smallest drawing Y.
            Assert.True(topLeft.X <= minX + tolerance && bottomRight.X >= maxX - tolerance &&
                        bottomRight.Y <= minY + tolerance && topLeft.Y >= maxY - tolerance,
                        $"The view {topLeft.X},{bottomRight.Y} to {bottomRight.X},{topLeft.Y} does not hold {minX},{minY} to {maxX},{maxY}");
            // Only one axis must be spanned closely, because the fit keeps the aspect ratio and
            // leaves slack on the other.
            Assert.True(Math.Abs(bottomRight.X - topLeft.X - (maxX - minX)) <= tolerance ||
                        Math.Abs(topLeft.Y - bottomRight.Y - (maxY - minY)) <= tolerance,
                        $"The view {topLeft.X},{bottomRight.Y} to {bottomRight.X},{topLeft.Y} is wider than {minX},{minY} to {maxX},{maxY}");
        }

        [Fact]
        public void StartAddsMenuItemsAndToolbarButtonsThatRunTheJobs()
        {
            Assert.Equal("Zoom", ZoomItem.Text);
            Assert.Equal(Keys.Alt | Keys.Z, ((ToolStripMenuItem) ZoomItem).ShortcutKeys);
            Assert.Equal("Zoom Fit", ZoomFitItem.Text);
            Assert.Equal(Keys.Control | Keys.Alt | Keys.Z, ((ToolStripMenuItem) ZoomFitItem).ShortcutKeys);

            var buttons = ToolbarButtons();
            Assert.Equal(2, buttons.Count);
            buttons[0].PerformClick();
            Assert.NotNull(View.EditMode);
            // A completed drag must end the mode.
            Drag(new Point(10, 10), new Point(60, 40));
            Assert.Null(View.EditMode);

            View.SelectedEntities = new object[] {Line};
            buttons[1].PerformClick();
            AssertFits(60, 10, 80, 20);
        }

        [Fact]
        public void RectangleZoomFitsTheDragFromEitherCornerAndAClickOrTheMiddleButtonLeavesTheView()
        {
            var corner1 = new Point(120, 60);
            var corner2 = new Point(400, 230);
            // Both drag directions must give the same fit.
            foreach (var drag in new[] {new[] {corner1, corner2}, new[] {corner2, corner1}})
            {
                // Refitting first gives each drag the same starting projection, and the corners
                // are converted before the zoom changes it.
                View.ZoomToFit();
                var start = View.ScreenToDrawing(drag[0]);
                var end = View.ScreenToDrawing(drag[1]);

                ZoomItem.PerformClick();
                Assert.False(string.IsNullOrEmpty(View.EditMode.Prompt));
                Drag(drag[0], drag[1]);

                Assert.Null(View.EditMode);
                AssertFits(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
            }

            var before = View.ScreenToDrawing(Point.Empty);
            ZoomItem.PerformClick();
            var mode = View.EditMode;
            mode.OnMouseMove(View, new MouseEventArgs(MouseButtons.None, 0, corner1.X, corner1.Y, 0));
            // A 4 by 3 pixel press and release must not zoom; the following middle button release
            // must end the mode and leave the view where it was.
            mode.OnMouseDown(View, new MouseEventArgs(MouseButtons.Left, 1, corner1.X + 4, corner1.Y + 3, 0));
            mode.OnMouseUp(View, new MouseEventArgs(MouseButtons.Left, 1, corner1.X + 4, corner1.Y + 3, 0));
            mode.OnMouseUp(View, new MouseEventArgs(MouseButtons.Middle, 1, corner1.X, corner1.Y, 0));
            Assert.Null(View.EditMode);
            Assert.Equal(before, View.ScreenToDrawing(Point.Empty));
        }

        [Fact]
        public void ZoomFitFitsTheSelectionAsPlacedOrTheWholeDrawing()
        {
            View.SelectedEntities = new object[] {Square};
            ZoomFitItem.PerformClick();
            AssertFits(0, 0, 40, 30);

            View.SelectedEntities = new object[] {MovedPoints};
            ZoomFitItem.PerformClick();
            AssertFits(100, 50, 110, 55);
            // Fitting a moved entity must not apply its transform to the entity's stored points.
            Assert.Equal(new Point3F(110, 55, 0), MovedPoints.Transform.Apply(MovedPoints.Points[1]));

            View.SelectedEntities = new object[] {Square, Line};
            ZoomFitItem.PerformClick();
            AssertFits(0, 0, 80, 30);

            // With nothing selected the whole drawing, 0,0 to 110,55, is fitted.
            View.SelectedEntities = new object[0];
            ZoomFitItem.PerformClick();
            AssertFits(0, 0, 110, 55);
        }
    }
}
