/*
 * Each draw conversion is a ConversionDefinition subclass whose fixed From and To pair names the
 * kind it reads and the kind it produces, while Enable, Condition and drawType are set per step.
 * DrawConversion keeps the steps in an ordered observable list, and Type gives each step's class
 * name for the JSON converter on the base.
 */
using System.Collections.ObjectModel;
using Sydevan.CAM.Utilities.IO;

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation
{
    /// <summary>
    /// Turns the operations of one kind that meet the condition into another kind; stored with its class name.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(PolymorphicSystemJsonConverter<ConversionDefinition>))]
    public abstract class ConversionDefinition : ITypeDiscriminator
    {
        /// <summary>
        /// Gives the runtime class name, such as "DrillToPocket", so renaming a subclass changes
        /// the stored value.
        /// </summary>
        public string Type => GetType().Name;

        /// <summary>
        /// True by default, so a newly added step is active.
        /// </summary>
        public bool Enable { get; set; } = true;

        public string Condition { get; set; }

        public string drawType { get; set; }

        public abstract DefaultConvert.ConversionType From { get; }

        public abstract DefaultConvert.ConversionType To { get; }
    }
}

namespace Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.DefaultConvert
{
    /// <summary>
    /// The kinds of operation a draw conversion turns drawings into or from.
    /// </summary>
    public enum ConversionType
    {
        /// <summary>
        /// The first kinds name operations, while GrooveToMilling, PolygonToGroove and
        /// MillingToMilling serve as the To of the like-named classes below. MillingCicle is the
        /// From of CircleToMilling.
        /// </summary>
        Drill,
        Pocket,
        GeoPath,
        Groove,
        Milling,
        MillingCicle,
        GrooveToMilling,
        PolygonToGroove,
        MillingToMilling
    }

    /// <summary>
    /// The conversions of drawings that a post makes, in order.
    /// </summary>
    public class DrawConversion
    {
        public ConversionSteps Steps { get; set; } = new ConversionSteps();
    }

    /// <summary>
    /// Collection order is insertion order, and the steps are kept in that order.
    /// </summary>
    public class ConversionSteps : ObservableCollection<ConversionDefinition>
    {
    }

    public class DrillToPocket : ConversionDefinition
    {
        public override ConversionType From => ConversionType.Drill;
        public override ConversionType To => ConversionType.Pocket;
    }

    public class GeoPathToPocket : ConversionDefinition
    {
        public override ConversionType From => ConversionType.GeoPath;
        public override ConversionType To => ConversionType.Pocket;
    }

    /// <summary>
    /// Class names and kinds differ: LineToGroove, PolygonToGroove and MillingToMilling all read
    /// Milling, so From alone does not tell these steps apart.
    /// </summary>
    public class LineToGroove : ConversionDefinition
    {
        public override ConversionType From => ConversionType.Milling;
        public override ConversionType To => ConversionType.Groove;
    }

    /// <summary>
    /// Shares GeoPath as its From with GeoPathToPocket, so only To separates them (Milling versus
    /// Pocket).
    /// </summary>
    public class RectangleToMilling : ConversionDefinition
    {
        public override ConversionType From => ConversionType.GeoPath;
        public override ConversionType To => ConversionType.Milling;
    }

    /// <summary>
    /// From and To are both Drill.
    /// </summary>
    public class DrillToDrill : ConversionDefinition
    {
        public override ConversionType From => ConversionType.Drill;
        public override ConversionType To => ConversionType.Drill;
    }

    public class CircleToMilling : ConversionDefinition
    {
        public override ConversionType From => ConversionType.MillingCicle;
        public override ConversionType To => ConversionType.Milling;
    }

    public class GrooveToMilling : ConversionDefinition
    {
        public override ConversionType From => ConversionType.Groove;
        public override ConversionType To => ConversionType.GrooveToMilling;
    }

    public class PolygonToGroove : ConversionDefinition
    {
        public override ConversionType From => ConversionType.Milling;
        public override ConversionType To => ConversionType.PolygonToGroove;
    }

    public class MillingToMilling : ConversionDefinition
    {
        public override ConversionType From => ConversionType.Milling;
        public override ConversionType To => ConversionType.MillingToMilling;
    }
}
