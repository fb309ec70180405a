// Stand-in for netDxf (not served): a lightweight polyline by its vertices (position and bulge) and whether it is closed.
using System.Collections.Generic;

namespace netDxf.Entities
{
    public class LwPolyline : EntityObject
    {
        public List<LwPolylineVertex> Vertexes { get; set; } = new List<LwPolylineVertex>();
        public bool IsClosed { get; set; }
    }

    public class LwPolylineVertex
    {
        public Vector2 Position { get; set; }
        public double Bulge { get; set; }
    }
}
