// Stand-in for netDxf (not served): the base of the drawing entities with the layer it lies on, the one member 013 reads.
using netDxf.Tables;

namespace netDxf.Entities
{
    public abstract class EntityObject
    {
        public Layer Layer { get; set; } = new Layer("0");
    }
}
