// Stand-in for the host program's API: its main window, its view and the edit modes that drive it.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CamBam.CAD;
using CamBam.Geom;

namespace CamBam
{
    /// <summary>
    ///     The running host.
    /// </summary>
    public static class ThisApplication
    {
        /// <summary>
        ///     The main window, set when CamBamUI is made.
        /// </summary>
        public static Form TopWindow { get; set; }
    }
}

namespace CamBam.UI
{
    /// <summary>
    ///     The host's user interface: builds the main window with its menus, toolbar, view and
    ///     status bar.
    /// </summary>
    public class CamBamUI
    {
        public CamBamUI()
        {
            var status = new ToolStripStatusLabel();
            ActiveView = new DrawingView(status) {Dock = DockStyle.Fill};
            var container = new ToolStripContainer {Dock = DockStyle.Fill};
            container.TopToolStripPanel.Controls.Add(new ViewToolStrip {Stretch = true});
            container.ContentPanel.Controls.Add(ActiveView);
            var menuStrip = new MenuStrip();
            menuStrip.Items.AddRange(new ToolStripItem[]
                                     {
                                         Menus.mnuFile, Menus.mnuEdit, Menus.mnuView, Menus.mnuDraw, Menus.mnuMachining,
                                         Menus.mnuTools, Menus.mnuPlugins, Menus.mnuScript, Menus.mnuHelp
                                     });
            var statusStrip = new StatusStrip {AutoSize = false};
            statusStrip.Items.Add(status);
            var window = new Form {Text = "Host stand-in", Size = new Size(800, 600), MainMenuStrip = menuStrip};
            window.Controls.Add(container);
            window.Controls.Add(statusStrip);
            window.Controls.Add(menuStrip);
            window.Shown += (sender, e) => ActiveView.ZoomToFit();
            ThisApplication.TopWindow = window;
        }

        public Menus Menus { get; } = new Menus();

        public DrawingView ActiveView { get; }
    }

    /// <summary>
    ///     The main window's menus.
    /// </summary>
    public class Menus
    {
        public readonly ToolStripMenuItem mnuFile = new ToolStripMenuItem("&File");
        public readonly ToolStripMenuItem mnuEdit = new ToolStripMenuItem("&Edit");
        public readonly ToolStripMenuItem mnuView = new ToolStripMenuItem("&View");
        public readonly ToolStripMenuItem mnuDraw = new ToolStripMenuItem("&Draw");
        public readonly ToolStripMenuItem mnuMachining = new ToolStripMenuItem("&Machining");
        public readonly ToolStripMenuItem mnuTools = new ToolStripMenuItem("&Tools");
        public readonly ToolStripMenuItem mnuPlugins = new ToolStripMenuItem("&Plugins");
        public readonly ToolStripMenuItem mnuScript = new ToolStripMenuItem("&Script");
        public readonly ToolStripMenuItem mnuHelp = new ToolStripMenuItem("&Help");
    }

    /// <summary>
    ///     The toolbar of view commands.
    /// </summary>
    public class ViewToolStrip : ToolStrip
    {
    }

    /// <summary>
    ///     A view of the drawing.
    /// </summary>
    public interface ICADView
    {
    }

    /// <summary>
    ///     Base of the modes that take over the view's mouse input until they end.
    /// </summary>
    public class EditMode
    {
        protected DrawingView _ActiveView;

        public EditMode(DrawingView view)
        {
            _ActiveView = view;
        }

        /// <summary>
        ///     Shown in the status bar while the mode is active.
        /// </summary>
        public string Prompt { get; set; }

        public virtual bool OnMouseDown(object sender, MouseEventArgs e)
        {
            return false;
        }

        public virtual bool OnMouseMove(object sender, MouseEventArgs e)
        {
            return false;
        }

        public virtual bool OnMouseUp(object sender, MouseEventArgs e)
        {
            return false;
        }

        public virtual void OnPaint(ICADView iv, Display3D d3D)
        {
        }

        public void ReturnOK()
        {
            _ActiveView.SetEditMode(null);
        }

        public void ReturnCancel()
        {
            _ActiveView.SetEditMode(null);
        }
    }

    /// <summary>
    ///     Maps drawing X/Y to the view's client pixels: a scale about a centre, Y upwards.
    /// </summary>
    public class ViewProjection
    {
        private readonly Control view;
        private double centreX;
        private double centreY;
        private double scale = 1.0;

        internal ViewProjection(Control view)
        {
            this.view = view;
        }

        /// <summary>
        ///     Fits the rectangle from the lower left corner point1 to the upper right corner point2
        ///     to the client area, centred with its aspect ratio kept. A rectangle with no area, or
        ///     whose corners are the other way round, leaves the view as it is.
        /// </summary>
        public void ZoomToFitScreenPoints(PointF point1, PointF point2)
        {
            var size = view.ClientSize;
            var newScale = Math.Min(size.Width/((double) point2.X - point1.X), size.Height/((double) point2.Y - point1.Y));
            if (newScale > 0 && !double.IsInfinity(newScale))
            {
                scale = newScale;
                centreX = ((double) point1.X + point2.X)/2.0;
                centreY = ((double) point1.Y + point2.Y)/2.0;
            }
        }

        internal PointF ToScreen(Point3F point)
        {
            var size = view.ClientSize;
            return new PointF((float) ((point.X - centreX)*scale + size.Width/2.0),
                              (float) (size.Height/2.0 - (point.Y - centreY)*scale));
        }

        internal Point3F ToDrawing(Point point)
        {
            var size = view.ClientSize;
            return new Point3F((point.X - size.Width/2.0)/scale + centreX, (size.Height/2.0 - point.Y)/scale + centreY, 0.0);
        }
    }

    /// <summary>
    ///     The view: paints the drawing's entities, selects them with the mouse, and hands its mouse
    ///     input to the active edit mode first.
    /// </summary>
    public class DrawingView : Control, ICADView
    {
        private readonly ToolStripStatusLabel status;

        internal DrawingView(ToolStripStatusLabel status)
        {
            this.status = status;
            ViewProjection = new ViewProjection(this);
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        public List<Entity> Entities { get; } = new List<Entity>();

        /// <summary>
        ///     The selection; empty when nothing is selected.
        /// </summary>
        public object[] SelectedEntities { get; set; } = new object[0];

        public ViewProjection ViewProjection { get; }

        /// <summary>
        ///     The active edit mode, null when there is none.
        /// </summary>
        public EditMode EditMode { get; private set; }

        public void SetEditMode(EditMode mode)
        {
            EditMode = mode;
            status.Text = mode?.Prompt;
            RefreshView(true);
        }

        public void RefreshView(bool redraw)
        {
            Invalidate();
        }

        public Point3F ScreenToDrawing(Point point)
        {
            return ViewProjection.ToDrawing(point);
        }

        /// <summary>
        ///     Fits the extents of all the entities, as placed by their transforms.
        /// </summary>
        public void ZoomToFit()
        {
            var extents = Extents(Entities);
            ViewProjection.ZoomToFitScreenPoints(extents.Location, new PointF(extents.Right, extents.Bottom));
            RefreshView(true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var display = new Display3D(e.Graphics, ViewProjection.ToScreen);
            foreach (var entity in Entities)
            {
                display.LineColor = SelectedEntities.Contains(entity) ? Color.Red : Color.Black;
                var points = Placed(entity).Points;
                if (entity is Polyline)
                {
                    for (var i = 1; i < points.Count; i++)
                    {
                        display.DrawLine(points[i - 1], points[i]);
                    }
                }
                else
                {
                    points.ForEach(point => display.DrawPoint(point, 3.0f));
                }
            }
            EditMode?.OnPaint(this, display);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (EditMode != null)
            {
                EditMode.OnMouseDown(this, e);
            }
            else if (e.Button == MouseButtons.Left)
            {
                Select(e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            EditMode?.OnMouseMove(this, e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            EditMode?.OnMouseUp(this, e);
        }

        /// <summary>
        ///     Selects the entity whose extents hold the point, give or take three pixels; Ctrl adds
        ///     it to the selection, and empty space clears it.
        /// </summary>
        private void Select(Point location)
        {
            var point = ScreenToDrawing(location);
            var margin = ScreenToDrawing(new Point(location.X + 3, location.Y)).X - point.X;
            var hit = Entities.FirstOrDefault(entity =>
                                              {
                                                  var extents = Extents(new[] {entity});
                                                  extents.Inflate((float) margin, (float) margin);
                                                  return extents.Contains((float) point.X, (float) point.Y);
                                              });
            if (hit == null)
            {
                SelectedEntities = new object[0];
            }
            else if ((ModifierKeys & Keys.Control) != 0)
            {
                SelectedEntities = SelectedEntities.Union(new object[] {hit}).ToArray();
            }
            else
            {
                SelectedEntities = new object[] {hit};
            }
            RefreshView(true);
        }

        /// <summary>
        ///     The joint extents of the entities as placed by their transforms, in drawing X/Y.
        /// </summary>
        private static RectangleF Extents(IEnumerable<Entity> entities)
        {
            var min = new Point3F(double.MaxValue, double.MaxValue, double.MaxValue);
            var max = new Point3F(double.MinValue, double.MinValue, double.MinValue);
            foreach (var entity in entities)
            {
                Placed(entity).GetExtrema(ref min, ref max);
            }
            return RectangleF.FromLTRB((float) min.X, (float) min.Y, (float) max.X, (float) max.Y);
        }

        /// <summary>
        ///     A copy of the entity with its transform applied to its points.
        /// </summary>
        private static Entity Placed(Entity entity)
        {
            var copy = entity.Clone();
            copy.ApplyTransformation();
            return copy;
        }
    }
}
