using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport.Entities.EntitySettings;
using Sydevan.CAM.CommonExport.Interfaces;

namespace Sydevan.CAM.CommonExport.Entities.EdgeBanders
{
    public partial class EdgeBander
    {
        public EdgeBanderSettings Settings { get; set; } = new EdgeBanderSettings();

        /// <summary>
        /// The part strategies: each group of steps is taken for the parts that meet its condition.
        /// </summary>
        public ObservableCollection<Group> Groups { get; set; } = new ObservableCollection<Group>();

        public EdgeBanderVariables Variables { get; set; } = new EdgeBanderVariables();

        public ObservableCollection<GroupedVariable> GroupedVariables { get; set; } = new ObservableCollection<GroupedVariable>();

        public ObservableCollection<BuildingBlock> BuildingBlocks { get; set; } = new ObservableCollection<BuildingBlock>();

        public ObservableCollection<LayoutFilter> LayoutFilters { get; set; } = new ObservableCollection<LayoutFilter>();

        public ObservableCollection<PartFilter> PartFilters { get; set; } = new ObservableCollection<PartFilter>();

        public ObservableCollection<OperationFilter> OperationFilter { get; set; } = new ObservableCollection<OperationFilter>();

        public override string GetFileExtension() => "EBJ";

        protected override string GetFileName() => Settings?.Name;

        public static EdgeBander Read(string path) => Load<EdgeBander>(path);

        /// <summary>
        /// Writes the edge bander to the file at the path.
        /// </summary>
        public new bool Save(string filePath)
        {
            File.WriteAllText(filePath, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
            path = filePath;
            return true;
        }

        /// <summary>
        /// The object the step conditions are written against: one member per header column, and the variables.
        /// </summary>
        public object GetFilterObject()
        {
            IDictionary<string, object> filter = new ExpandoObject();
            foreach (var header in Settings.HeaderMapping)
                filter[header.Key] = header.Value;
            filter["variables"] = Variables.GetFilterObject();
            return filter;
        }
    }

    public class EdgeBanderSettings
    {
        public string Name { get => generalSettings.Name; set => generalSettings.Name = value; }

        public MutualGenSettings generalSettings { get; set; } = new MutualGenSettings();

        public ExportSettings Export { get; set; } = new ExportSettings();

        /// <summary>
        /// The columns of the edge bander's file, by name, with the expression that fills each.
        /// </summary>
        public Dictionary<string, string> HeaderMapping { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// A variable of the edge bander and its value (an expression).
    /// </summary>
    public class EdgeBanderVariable
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class EdgeBanderVariables : ObservableCollection<EdgeBanderVariable>
    {
        /// <summary>
        /// The variables as an object with one member per name; a later variable of the same name wins.
        /// </summary>
        public object GetFilterObject()
        {
            IDictionary<string, object> filter = new ExpandoObject();
            foreach (var variable in this.Where(x => !string.IsNullOrEmpty(x.Name)))
                filter[variable.Name] = variable.Value;
            return filter;
        }
    }

    /// <summary>
    /// A part strategy: its steps are taken for the parts that meet the condition.
    /// </summary>
    public class Group : IPropertyGridVisualizer
    {
        public string Name { get; set; }

        public string Condition { get; set; }

        public ObservableCollection<Step> Steps { get; set; } = new ObservableCollection<Step>();

        public bool ShouldVisualize(object parent, object[] args = null) => true;

        public string Filter(object parent, object[] args = null) => null;

        public bool ShowCategories() => false;
    }

    /// <summary>
    /// A step of a part strategy: the macros it runs.
    /// </summary>
    public class Step : IPropertyGridVisualizer
    {
        public string Name { get; set; }

        public string Condition { get; set; }

        public ObservableCollection<Macro> Macros { get; set; } = new ObservableCollection<Macro>();

        public bool ShouldVisualize(object parent, object[] args = null) => true;

        public string Filter(object parent, object[] args = null) => null;

        public bool ShowCategories() => false;
    }

    /// <summary>
    /// A macro of the edge bander and the expression of its value.
    /// </summary>
    public class Macro
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// A named piece of the edge bander's program, put in where its condition holds.
    /// </summary>
    public class BuildingBlock
    {
        public string Name { get; set; }

        public string Condition { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// A variable whose value is taken from the first of its linked variables whose condition holds.
    /// </summary>
    public class GroupedVariable
    {
        public string Name { get; set; }

        public ObservableCollection<LinkedVariable> LinkedVariables { get; set; } = new ObservableCollection<LinkedVariable>();
    }

    public class LinkedVariable
    {
        public string Condition { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// A condition of an edge bander on the optimizer's results: its layouts, parts or operations.
    /// </summary>
    public abstract class Filter
    {
        public bool Enable { get; set; } = true;

        public string Condition { get; set; }
    }

    public class LayoutFilter : Filter
    {
    }

    public class PartFilter : Filter
    {
    }

    public class OperationFilter : Filter
    {
        public string drawType { get; set; }
    }
}
