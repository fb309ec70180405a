using System;
using Sydevan.Tools.Math2D.Interfaces;
using Sydevan.Tools.Math2D.MathEnums;

namespace Sydevan.Tools.Math2D
{
    /// <summary>
    /// Arc helpers. The bulge of an arc is tan(included angle / 4): positive counter-clockwise,
    /// negative clockwise, 0 for a straight segment, ±1 for a half circle.
    /// </summary>
    public static class ArcHelper
    {
        /// <summary>
        /// Bulge of the arc of the given radius from start to end. The direction is read by its
        /// number as an <see cref="ArcDirection"/>; NotAny gives 0. A radius shorter than half the
        /// chord gives a half circle.
        /// </summary>
        public static double CalculateBulge(IVector2D start, IVector2D end, double radius, Enum direction)
        {
            var dir = (ArcDirection)Convert.ToInt32(direction);
            if (dir == ArcDirection.NotAny || radius <= 0)
                return 0;
            double chord = Math.Sqrt(MathHelper.CalcDistanceSquared(start.X, start.Y, end.X, end.Y));
            double angle = 2 * Math.Asin(Math.Min(1, chord / (2 * radius)));
            if (dir == ArcDirection.CounterClockwiseLarge || dir == ArcDirection.ClockWiseLarge)
                angle = 2 * Math.PI - angle;
            double bulge = Math.Tan(angle / 4);
            return dir == ArcDirection.ClockWise || dir == ArcDirection.ClockWiseLarge ? -bulge : bulge;
        }

        /// <summary>
        /// The point halfway along the arc from start to end with the given bulge.
        /// </summary>
        public static (double X, double Y) MidPoint(IVector2D start, IVector2D end, double bulge)
        {
            double mx = (start.X + end.X) / 2, my = (start.Y + end.Y) / 2;
            // The sagitta is bulge * half chord, on the right of start→end for a positive bulge.
            double dx = end.X - start.X, dy = end.Y - start.Y;
            return (mx + bulge * dy / 2, my - bulge * dx / 2);
        }
    }
}
