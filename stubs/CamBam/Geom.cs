// Stand-in for the host program's API: the geometry types that the plug-in uses.

namespace CamBam.Geom
{
    /// <summary>
    ///     A point in drawing space.
    /// </summary>
    public struct Point3F
    {
        public double X;
        public double Y;
        public double Z;

        public Point3F(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    ///     A 4x4 transform that acts on column vectors; it is not changed once made.
    /// </summary>
    public class Matrix4x4F
    {
        private readonly double[,] cells = new double[4, 4];

        /// <summary>
        ///     A new identity matrix.
        /// </summary>
        public static Matrix4x4F Identity
        {
            get
            {
                var matrix = new Matrix4x4F();
                for (var i = 0; i < 4; i++)
                {
                    matrix.cells[i, i] = 1.0;
                }
                return matrix;
            }
        }

        /// <summary>
        ///     A matrix that moves points by the given offsets.
        /// </summary>
        public static Matrix4x4F Translation(double x, double y, double z)
        {
            var matrix = Identity;
            matrix.cells[0, 3] = x;
            matrix.cells[1, 3] = y;
            matrix.cells[2, 3] = z;
            return matrix;
        }

        public bool IsIdentity()
        {
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    if (cells[i, j] != (i == j ? 1.0 : 0.0))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///     The point moved by this matrix.
        /// </summary>
        public Point3F Apply(Point3F point)
        {
            var input = new[] {point.X, point.Y, point.Z, 1.0};
            var output = new double[4];
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    output[i] += cells[i, j]*input[j];
                }
            }
            return new Point3F(output[0]/output[3], output[1]/output[3], output[2]/output[3]);
        }
    }
}
