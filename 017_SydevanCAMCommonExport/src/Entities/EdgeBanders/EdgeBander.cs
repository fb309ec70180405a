using System.IO;

namespace Sydevan.CAM.CommonExport.Entities.EdgeBanders
{
    /// <summary>
    /// An edge bander (.ebj).
    /// </summary>
    public partial class EdgeBander : Component
    {
        public static EdgeBander Read(StreamReader reader)
        {
            return Load<EdgeBander>(reader);
        }
    }
}
