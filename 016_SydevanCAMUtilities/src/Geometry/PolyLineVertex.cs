using System;

namespace Sydevan.CAM.Utilities.Geometry
{
    /// <summary>
    /// A polyline vertex: its position and the bulge of the segment that leaves it
    /// (tan(included angle / 4), positive counter-clockwise, 0 for a straight segment).
    /// </summary>
    public class PolyLineVertex
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Bulge { get; set; }

        public PolyLineVertex()
        {
        }

        public PolyLineVertex(double x, double y, double bulge = 0)
        {
            X = x;
            Y = y;
            Bulge = bulge;
        }

        /// <summary>
        /// True when this vertex, next and last lie on one straight line and both segments between
        /// them are straight. A path that turns back on itself counts as collinear too.
        /// </summary>
        public bool AreCollinear(PolyLineVertex next, PolyLineVertex last, double tolerance = Sydevan.Tools.Math2D.MathHelper.Tolerance)
        {
            if (Math.Abs(Bulge) > tolerance || Math.Abs(next.Bulge) > tolerance)
                return false;
            return Sydevan.Tools.Math2D.MathHelper.AreCollinear(X, Y, next.X, next.Y, last.X, last.Y, tolerance);
        }

        public override string ToString()
        {
            return $"({X}, {Y}) bulge {Bulge}";
        }
    }
}
