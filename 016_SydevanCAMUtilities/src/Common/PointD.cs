namespace Sydevan.Common
{
    /// <summary>
    /// A point in the plane, in double precision.
    /// </summary>
    public class PointD
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PointD()
        {
        }

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
