// Stand-in for netDxf (not served): a circle by its centre and radius.
namespace netDxf.Entities
{
    public class Circle : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }
    }
}
