// Stand-in for the R41 CNC format (Sydevan.CAM.R41): a part file taken over from the optimizer project: the keys of its parts.
using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.R41.Entities.R41;
using Sydevan.Common;
using Sydevan.XML;

namespace Sydevan.CAM.R41
{
    public static partial class R41File
    {
        public static PartFile Read(SydevanOptimizerProject project, OriginPosition origin, bool mirror, bool rotate)
        {
            return new PartFile
            {
                Origin = origin,
                Keys = project?.PartCollection?.SelectMany(x => x?.PartList ?? new SydevanOptimizerProjectPartFilePart[0]).Select(x => x.Key).ToList() ?? new List<int>()
            };
        }
    }
}

namespace Sydevan.CAM.R41.Entities.R41
{
    public partial class PartFile
    {
        public OriginPosition Origin { get; set; }

        public List<int> Keys { get; set; } = new List<int>();
    }
}
