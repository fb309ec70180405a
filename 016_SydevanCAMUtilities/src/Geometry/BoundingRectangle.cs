namespace Sydevan.CAM.Utilities.Geometry
{
    /// <summary>
    /// The axis-aligned rectangle that an operation covers.
    /// </summary>
    public class BoundingRectangle
    {
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
    }
}
