using System.Collections.Generic;

namespace Sydevan.XML
{
    /// <summary>
    /// The strips of a result layout as a tree: each strip with the strips cut from it.
    /// </summary>
    public class LayoutStripTree
    {
        public SydevanOptimizerProjectResultLayoutStrip Strip { get; set; }

        public List<LayoutStripTree> Children { get; set; } = new List<LayoutStripTree>();
    }
}
