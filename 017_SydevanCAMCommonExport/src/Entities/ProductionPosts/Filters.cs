using System.Collections.ObjectModel;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters
{
    /// <summary>
    /// A condition that keeps the layouts (sheets) it holds for.
    /// </summary>
    public class LayoutFilter
    {
        public bool Enable { get; set; } = true;

        public string Name { get; set; }

        public string Condition { get; set; }
    }

    /// <summary>
    /// A condition that keeps the parts it holds for.
    /// </summary>
    public class PartLevelFilter
    {
        public bool Enable { get; set; } = true;

        public string Name { get; set; }

        public string Condition { get; set; }
    }

    /// <summary>
    /// A condition on the operations of one draw type ("*" for all).
    /// </summary>
    public class OperationLevelFilter
    {
        public bool Enable { get; set; } = true;

        public string drawType { get; set; } = "*";

        public string Condition { get; set; }
    }

    public class PartFilters
    {
        public ObservableCollection<PartLevelFilter> partLevelFilters { get; set; } = new ObservableCollection<PartLevelFilter>();
    }

    public class OperationFilters
    {
        public ObservableCollection<OperationLevelFilter> operationLevelFilter { get; set; } = new ObservableCollection<OperationLevelFilter>();
    }
}
