// Stand-in for the saw manufacturing project (Sydevan.ASF.Manufacturing): the parts a saw job cuts.
using System.Collections.Generic;

namespace Sydevan.ASF.Manufacturing
{
    public class Project
    {
        public List<string> Parts { get; set; } = new List<string>();
    }
}
