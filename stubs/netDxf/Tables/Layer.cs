// Stand-in for netDxf (not served): a drawing layer, known by its name.
namespace netDxf.Tables
{
    public class Layer
    {
        public Layer(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
