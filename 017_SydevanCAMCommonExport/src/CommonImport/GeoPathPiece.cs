namespace Sydevan.CAM.CommonImport.Entities
{
    /// <summary>
    /// A piece of an imported geometric path, from the end of the piece before it to its own end: straight, or bulged
    /// into an arc (the geometry of Sydevan.CAM.Common.Interfaces.IGeo). Milling is optimised on one of its values.
    /// </summary>
    public class GeoPathPiece
    {
        public double DistanceX { get; set; }

        public double DistanceY { get; set; }

        public double Bulge { get; set; }
    }
}
