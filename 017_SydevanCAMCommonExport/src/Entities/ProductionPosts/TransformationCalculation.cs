using Sydevan.CAM.Common.Entities;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts
{
    /// <summary>
    /// A value calculated from the optimizer's results of a part or of a layout.
    /// </summary>
    public class TransformationCalculation
    {
        public Level Level { get; set; }
    }
}
