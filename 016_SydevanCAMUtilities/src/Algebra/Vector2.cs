/*
 * A mutable plane point that can be built from any IVector2D or from a polyline vertex.
 * Equals(object) compares the coordinates exactly against any IVector2D, while the static Equals
 * compares two Vector2s within a tolerance.
 */
using System;
using Sydevan.CAM.Utilities.Geometry;
using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.CAM.Utilities.Algebra
{
    /// <summary>
    /// A point or vector in the plane.
    /// </summary>
    public class Vector2 : IVector2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector2()
        {
        }

        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// other must not be null, since its X is read before the constructor body runs.
        /// </summary>
        public Vector2(IVector2D other) : this(other.X, other.Y)
        {
        }

        public Vector2(PolyLineVertex vertex) : this(vertex.X, vertex.Y)
        {
        }

        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>
        /// True when both coordinates differ by no more than the tolerance.
        /// </summary>
        public static bool Equals(Vector2 a, Vector2 b, double tolerance)
        {
            if (a == null || b == null)
                return a == null && b == null;
            // With tolerance 0.01, the points (1, 2) and (1.005, 2) are equal, because each
            // coordinate differs by at most 0.01.
            return Math.Abs(a.X - b.X) <= tolerance && Math.Abs(a.Y - b.Y) <= tolerance;
        }

        public override bool Equals(object obj)
        {
            return obj is IVector2D v && v.X == X && v.Y == Y;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            // Uses the invariant culture, so (1.5, -2) gives "1.5, -2" in every locale.
            return $"{X.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {Y.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
        }
    }
}
