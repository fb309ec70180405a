/*
 * A mutable vector in space with a length, a dot product, and an explicit conversion from
 * System.Numerics.Vector3.
 */
using System;

namespace Sydevan.CAM.Utilities.Algebra
{
    /// <summary>
    /// A vector in space, in double precision.
    /// </summary>
    public class Vector3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3()
        {
        }

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public static double DotProduct(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static explicit operator Vector3(System.Numerics.Vector3 v)
        {
            // The float components are widened to double, so the converted values can show float
            // rounding, such as 0.1f becoming 0.100000001490116.
            return new Vector3(v.X, v.Y, v.Z);
        }

        public override string ToString()
        {
            // Uses the current culture, unlike Vector2, so 1.5 may be written as "1,5".
            return $"{X}, {Y}, {Z}";
        }
    }
}
