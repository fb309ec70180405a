using System;
using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.Tools.Math2D
{
    /// <summary>
    /// Plane geometry helpers.
    /// </summary>
    public static class MathHelper
    {
        public const double Tolerance = 1e-06;

        public static double CalcDistanceSquared(double x1, double y1, double x2, double y2)
        {
            return (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
        }

        /// <summary>
        /// True when the three points lie on one straight line: the middle one is no further than
        /// the tolerance from the line through the outer ones (scaled by the segment lengths). A
        /// path that turns back on itself counts as collinear.
        /// </summary>
        public static bool AreCollinear(double x1, double y1, double x2, double y2, double x3, double y3, double tolerance = Tolerance)
        {
            double ax = x2 - x1, ay = y2 - y1, bx = x3 - x2, by = y3 - y2;
            double cross = ax * by - ay * bx;
            double scale = Math.Max(1, Math.Max(Math.Sqrt(ax * ax + ay * ay), Math.Sqrt(bx * bx + by * by)));
            return Math.Abs(cross) <= tolerance * scale;
        }

        /// <summary>
        /// True when the segment start→end (bulge) and the following segment end→end2 (bulge2) are
        /// both straight and lie on one line.
        /// </summary>
        public static bool AreCollinear(IVector2D start, double bulge, IVector2D end, double bulge2, IVector2D end2)
        {
            if (Math.Abs(bulge) > Tolerance || Math.Abs(bulge2) > Tolerance)
                return false;
            return AreCollinear(start.X, start.Y, end.X, end.Y, end2.X, end2.Y);
        }
    }
}
