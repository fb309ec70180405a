// Stand-in for the R41 CNC format (Sydevan.CAM.R41): a part file taken over from the optimizer project as it is.
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.R41.Entities.R41;
using Sydevan.Common;
using Sydevan.XML;

namespace Sydevan.CAM.R41
{
    public static class R41File
    {
        public static PartFile Read(SydevanOptimizerProject project, OriginPosition origin, bool mirror, bool rotate)
        {
            return new PartFile
            {
                Origin = origin,
                Parts = project?.PartFile?.PartList?.Select(x => x.Name).ToList() ?? new List<string>()
            };
        }
    }
}

namespace Sydevan.CAM.R41.Entities.R41
{
    public class PartFile
    {
        public OriginPosition Origin { get; set; }

        public List<string> Parts { get; set; } = new List<string>();
    }
}
