using System.Collections.ObjectModel;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping
{
    /// <summary>
    /// Groups the operations of a draw type by the value of an expression, in the given order.
    /// </summary>
    public class GroupingRule
    {
        public string drawType { get; set; }

        public string Condition { get; set; }

        public string GroupBy { get; set; }

        public bool Descending { get; set; }
    }

    /// <summary>
    /// The grouping rules of a post. A new set groups the pockets by their tool, written in the criteria
    /// language (CNC posts) or as a JavaScript member path (TrueShape posts).
    /// </summary>
    public class GroupingRules : ObservableCollection<GroupingRule>
    {
        public GroupingRules()
        {
        }

        public GroupingRules(bool criteriaLanguage)
        {
            Add(new GroupingRule { drawType = "POCKET", GroupBy = criteriaLanguage ? "[operation.TOOL]" : "operation.AsMillingBased.Tool" });
        }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts
{
    public class GroupingSorting
    {
        public Grouping.GroupingRules groupingRules { get; set; } = new Grouping.GroupingRules();
    }
}
