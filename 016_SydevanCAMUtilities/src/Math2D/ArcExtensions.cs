using System;
using System.Collections.Generic;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.Tools.Math2D
{
    public static class ArcExtensions
    {
        /// <summary>
        /// Splits an arc at its midpoint into two copies (made by Clone, so whatever the arc wraps
        /// is copied too): the first keeps the start, the second the end, each with half the
        /// included angle. A bulge within the tolerance is split as a straight segment.
        /// </summary>
        public static List<TArc> SplitArcInTwo<TArc, TVec>(this TArc arc, double tolerance = MathHelper.Tolerance)
            where TArc : class, IArc2D, ICloneable
            where TVec : IVector2D, new()
        {
            double bulge = Math.Abs(arc.Bulge) <= tolerance ? 0 : arc.Bulge;
            var (x, y) = ArcHelper.MidPoint(arc.Start, arc.End, bulge);
            double halfBulge = Math.Tan(Math.Atan(bulge) / 2);

            var first = (TArc)arc.Clone();
            first.End = new TVec { X = x, Y = y };
            first.Bulge = halfBulge;
            var second = (TArc)arc.Clone();
            second.Start = new TVec { X = x, Y = y };
            second.Bulge = halfBulge;
            return new List<TArc> { first, second };
        }

        /// <summary>
        /// The same split, with the midpoint made as a <see cref="Vector2"/>.
        /// </summary>
        public static List<TArc> SplitArcInTwo<TArc>(this TArc arc, double tolerance = MathHelper.Tolerance)
            where TArc : class, IArc2D, ICloneable
        {
            return arc.SplitArcInTwo<TArc, Vector2>(tolerance);
        }
    }
}
