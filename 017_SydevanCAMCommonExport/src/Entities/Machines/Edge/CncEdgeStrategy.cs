/*
 * Edge strategies are plain settings objects: a named CncEdgeStrategy carries an EdgeMode and a
 * CncEdgeSettings whose observable Tools list holds EdgeTool subclasses. Each subclass fixes its
 * ToolType, and Type reports its runtime class name for the JSON converter named on EdgeTool.
 */
using System.Collections.ObjectModel;
using Sydevan.CAM.CommonExport.Entities.Machines.Edge.Tools;
using Sydevan.CAM.Utilities.IO;

namespace Sydevan.CAM.CommonExport.Entities.Machines.Edge
{
    public class CncEdgeStrategies : ObservableCollection<CncEdgeStrategy>
    {
    }

    /// <summary>
    /// How a CNC machine applies an edge; the tools are used in Advanced mode.
    /// </summary>
    public class CncEdgeStrategy
    {
        public string Name { get; set; }

        public EdgeMode Mode { get; set; }

        /// <summary>
        /// Starts as a settings object with an empty Tools list, so tools can be added straight
        /// away.
        /// </summary>
        public CncEdgeSettings EdgeSettings { get; set; } = new CncEdgeSettings();
    }

    public class CncEdgeSettings
    {
        public ObservableCollection<EdgeTool> Tools { get; set; } = new ObservableCollection<EdgeTool>();
    }
}

namespace Sydevan.CAM.CommonExport.Entities.Machines.Edge.Tools
{
    public enum EdgeMode
    {
        Simple,
        Advanced
    }

    public enum EdgeToolType
    {
        Blow,
        Apply,
        Flush,
        CutOff
    }

    /// <summary>
    /// A tool of an edge strategy, stored with the name of its class.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(PolymorphicSystemJsonConverter<EdgeTool>))]
    public abstract class EdgeTool : ITypeDiscriminator
    {
        /// <summary>
        /// Gives the runtime class name, e.g. "FlushTrimTool" for a FlushTrimTool, so renaming a
        /// subclass changes the value stored for it.
        /// </summary>
        public string Type => GetType().Name;

        /// <summary>
        /// Differs from Type: ApplyEdgeTool gives Apply and FlushTrimTool gives Flush.
        /// </summary>
        public abstract EdgeToolType ToolType { get; }

        public string Name { get; set; }
    }

    public class BlowTool : EdgeTool
    {
        public override EdgeToolType ToolType => EdgeToolType.Blow;
    }

    public class ApplyEdgeTool : EdgeTool
    {
        public override EdgeToolType ToolType => EdgeToolType.Apply;
    }

    public class FlushTrimTool : EdgeTool
    {
        public override EdgeToolType ToolType => EdgeToolType.Flush;
    }

    public class CutOffTool : EdgeTool
    {
        public override EdgeToolType ToolType => EdgeToolType.CutOff;
    }
}
