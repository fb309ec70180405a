using System.Collections.Generic;

namespace Sydevan.Tools.Polyline
{
    /// <summary>
    /// A polyline: its vertexes in path order.
    /// </summary>
    public class Polyline<T>
    {
        public List<T> Vertexes { get; set; } = new List<T>();

        public Polyline()
        {
        }

        public Polyline(IEnumerable<T> vertexes)
        {
            Vertexes = new List<T>(vertexes);
        }
    }
}
