// Stand-in for the host program's API: the drawing's entities and the display that paints them.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CamBam.Geom;

namespace CamBam.CAD
{
    /// <summary>
    ///     An object of the drawing, kept as a list of points.
    /// </summary>
    public abstract class Entity
    {
        protected Entity(IEnumerable<Point3F> points)
        {
            Points = points.ToList();
        }

        public List<Point3F> Points { get; private set; }

        public Matrix4x4F Transform { get; set; } = Matrix4x4F.Identity;

        /// <summary>
        ///     Widens minimum and maximum by the entity's own points, its transform not applied.
        /// </summary>
        public void GetExtrema(ref Point3F min, ref Point3F max)
        {
            foreach (var point in Points)
            {
                min = new Point3F(Math.Min(min.X, point.X), Math.Min(min.Y, point.Y), Math.Min(min.Z, point.Z));
                max = new Point3F(Math.Max(max.X, point.X), Math.Max(max.Y, point.Y), Math.Max(max.Z, point.Z));
            }
        }

        /// <summary>
        ///     A copy with its own list of points.
        /// </summary>
        public Entity Clone()
        {
            var copy = (Entity) MemberwiseClone();
            copy.Points = Points.ToList();
            return copy;
        }

        /// <summary>
        ///     Moves the points by Transform, which is left as it is.
        /// </summary>
        public bool ApplyTransformation()
        {
            Points = Points.Select(Transform.Apply).ToList();
            return true;
        }
    }

    /// <summary>
    ///     An entity that can be turned into polylines.
    /// </summary>
    public interface IToPolylines
    {
        Polyline[] ConvertToPolylines(bool applyTransformation);
    }

    /// <summary>
    ///     Lines joining its points in turn.
    /// </summary>
    public class Polyline : Entity, IToPolylines
    {
        public Polyline(params Point3F[] points) : base(points)
        {
        }

        public Polyline[] ConvertToPolylines(bool applyTransformation)
        {
            var copy = (Polyline) Clone();
            if (applyTransformation)
            {
                copy.ApplyTransformation();
                copy.Transform = Matrix4x4F.Identity;
            }
            return new[] {copy};
        }
    }

    /// <summary>
    ///     Loose points.
    /// </summary>
    public class PointList : Entity
    {
        public PointList(params Point3F[] points) : base(points)
        {
        }
    }

    /// <summary>
    ///     Paints drawing space onto a view's graphics through its projection.
    /// </summary>
    public class Display3D
    {
        private readonly Graphics graphics;
        private readonly Func<Point3F, PointF> toScreen;

        public Display3D(Graphics graphics, Func<Point3F, PointF> toScreen)
        {
            this.graphics = graphics;
            this.toScreen = toScreen;
        }

        public Color LineColor { get; set; } = Color.Black;

        public void DrawLine(Point3F point1, Point3F point2)
        {
            using (var pen = new Pen(LineColor))
            {
                graphics.DrawLine(pen, toScreen(point1), toScreen(point2));
            }
        }

        /// <summary>
        ///     Fills a square around the point that reaches size pixels from it on each side.
        /// </summary>
        public void DrawPoint(Point3F point, float size)
        {
            var centre = toScreen(point);
            using (var brush = new SolidBrush(LineColor))
            {
                graphics.FillRectangle(brush, centre.X - size, centre.Y - size, 2*size, 2*size);
            }
        }
    }
}
