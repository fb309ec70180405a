// Stand-in for netDxf (not served): a line from its start point to its end point.
namespace netDxf.Entities
{
    public class Line : EntityObject
    {
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
    }
}
