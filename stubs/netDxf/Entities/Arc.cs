// Stand-in for netDxf (not served): an arc by its centre, radius and start and end angles (degrees, counter-clockwise).
namespace netDxf.Entities
{
    public class Arc : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }
}
