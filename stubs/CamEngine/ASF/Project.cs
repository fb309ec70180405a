// Stand-in for the saw manufacturing project (Sydevan.ASF.Manufacturing): the keys of the parts a saw job cuts.
using System.Collections.Generic;

namespace Sydevan.ASF.Manufacturing
{
    public partial class Project
    {
        public List<int> Keys { get; set; } = new List<int>();
    }
}
