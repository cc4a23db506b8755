// Stands in for the CAD host's managed API: geometry values (Teigha.Geometry).
using System.Collections;

namespace Teigha.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Point3d operator +(Point3d point, Vector3d vector) => new Point3d(point.X + vector.X, point.Y + vector.Y, point.Z + vector.Z);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// These components are internal here, so code outside this assembly cannot read them; in
        /// the host's Vector3d, X, Y and Z are public.
        /// </summary>
        internal double X { get; }

        internal double Y { get; }

        internal double Z { get; }

        public static Vector3d YAxis => new Vector3d(0, 1, 0);

        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public static Vector3d operator *(double factor, Vector3d vector) => new Vector3d(factor * vector.X, factor * vector.Y, factor * vector.Z);

        /// <summary>
        /// A vector has no position, so the matrix's translation does not apply.
        /// </summary>
        public Vector3d TransformBy(Matrix3d matrix)
        {
            return new Vector3d(
                matrix[0, 0] * X + matrix[0, 1] * Y + matrix[0, 2] * Z,
                matrix[1, 0] * X + matrix[1, 1] * Y + matrix[1, 2] * Z,
                matrix[2, 0] * X + matrix[2, 1] * Y + matrix[2, 2] * Z);
        }

        internal Vector3d Add(Vector3d other) => new Vector3d(X + other.X, Y + other.Y, Z + other.Z);

        internal double DotProduct(Vector3d other) => X * other.X + Y * other.Y + Z * other.Z;

        internal Vector3d CrossProduct(Vector3d other) => new Vector3d(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);

        internal Vector3d GetNormal() => (1 / Math.Sqrt(DotProduct(this))) * this;
    }

    /// <summary>
    /// A 4 by 4 transformation of homogeneous coordinates; the default value is the identity.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] elements;

        internal Matrix3d(double[] rowMajorElements)
        {
            elements = rowMajorElements;
        }

        internal double this[int row, int column] => elements?[row * 4 + column] ?? (row == column ? 1 : 0);

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var product = new double[16];
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    for (int k = 0; k < 4; k++)
                        product[row * 4 + column] += a[row, k] * b[k, column];
            return new Matrix3d(product);
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting.
        /// </summary>
        public Matrix3d Inverse()
        {
            var source = new double[16];
            var inverse = new double[16];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                    source[row * 4 + column] = this[row, column];
                inverse[row * 4 + row] = 1;
            }

            for (int column = 0; column < 4; column++)
            {
                int pivot = Enumerable.Range(column, 4 - column).OrderByDescending(row => Math.Abs(source[row * 4 + column])).First();
                if (source[pivot * 4 + column] == 0)
                    throw new InvalidOperationException("eNotInvertible");
                for (int k = 0; k < 4; k++)
                {
                    (source[pivot * 4 + k], source[column * 4 + k]) = (source[column * 4 + k], source[pivot * 4 + k]);
                    (inverse[pivot * 4 + k], inverse[column * 4 + k]) = (inverse[column * 4 + k], inverse[pivot * 4 + k]);
                }

                double scale = 1 / source[column * 4 + column];
                for (int k = 0; k < 4; k++)
                {
                    source[column * 4 + k] *= scale;
                    inverse[column * 4 + k] *= scale;
                }

                for (int row = 0; row < 4; row++)
                {
                    double factor = source[row * 4 + column];
                    if (row == column || factor == 0)
                        continue;
                    for (int k = 0; k < 4; k++)
                    {
                        source[row * 4 + k] -= factor * source[column * 4 + k];
                        inverse[row * 4 + k] -= factor * inverse[column * 4 + k];
                    }
                }
            }
            return new Matrix3d(inverse);
        }
    }

    /// <summary>
    /// Only Add is public in this stub, unlike the host's Point2dCollection, which can also be
    /// counted, indexed and enumerated.
    /// </summary>
    public sealed class Point2dCollection
    {
        internal readonly List<Point2d> Items = new List<Point2d>();

        public void Add(Point2d point)
        {
            Items.Add(point);
        }
    }

    public sealed class DoubleCollection : IEnumerable<double>
    {
        private readonly List<double> items = new List<double>();

        public void Add(double value)
        {
            items.Add(value);
        }

        public IEnumerator<double> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
