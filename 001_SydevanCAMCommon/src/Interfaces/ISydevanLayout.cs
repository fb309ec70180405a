using System;
using System.Collections.Generic;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.Utilities.Algebra;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Represents a single layout of part which can hold more parts inside.
    /// A basic<see cref="ISydevanPart{O}"/> (operations only)
    /// The layout must sould be able to calculate its layout sheet, sizes, thikness depending to the list of parts that it contains.
    /// </summary>
    /// <typeparam name="O">Operation type</typeparam>
    public interface ISydevanPart<O> : ISydevanPart, ICloneable
        where O : ISydevanOperation
    {
        bool HasPostForm { get; }

        List<O> Operations { get; set; }

        /// <summary>
        /// Takes the list to expand as an argument rather than reading Operations, so any list can
        /// be passed.
        /// </summary>
        List<O> ExplodeGroups(List<O> partdraw);

        /// <summary>
        /// The new() constraint lets the part create the resulting drill object itself.
        /// </summary>
        Drill BuildMultiDrill<Drill>(MultiDrillTool mdt, List<Drill> subGroup)
            where Drill : O, IDrillToolBased, new();

        /// <summary>
        /// x and y are nullable, so a call can be built without a position.
        /// </summary>
        Call BuildCallObject<Call>(SydevanVariables partdrawParam, string text, double? x, double? y, Side face, SydevanVariables meta)
            where Call : O, new();

        Stop BuildStopCommand<Stop>(string text)
            where Stop : O, new();

        Label BuildLabelObject<Label>(string content, double length, double width, Vector2 position, double angle, int plane, string comment, bool rotate)
            where Label : O, new();

        /// <summary>
        /// The default precision 0.000001 sets how close an end must be to a start for the two to
        /// count as joined.
        /// </summary>
        List<Mill> GetContour<Mill, Geo>(int id, bool contourIsCCW, double offset = 0, bool ignoreBorderLines = false, double precision = 0.000001)
            where Mill : IBasicMill<Geo>, O, new()
            where Geo : O, IGeo;

        Mill GetOutline<Mill, Geo>(bool contourIsCCW)
            where Mill : IBasicMill<Geo>, O, new()
            where Geo : O, IGeo;

        /// <summary>
        /// Replaces the part's outline with the given milling, the counterpart of GetOutline.
        /// </summary>
        void SetOutline<Mill, Geo>(Mill outline)
            where Mill : IBasicMill<Geo>, O, new()
            where Geo : O, IGeo;

        Mill GetPocketMilling<Mill, Geo>(O pocket)
            where Mill : IBasicMill<Geo>, O, new()
            where Geo : O, IGeo;
    }

    /// <summary>
    /// Represents a single layout of part which can hold more parts inside.
    /// The layout must sould be able to calculate its layout sheet, sizes, thikness depending to the list of parts that it contains.
    /// </summary>
    /// <typeparam name="O">Operation type</typeparam>
    /// <typeparam name="P">Part file type parts</typeparam>
    public interface ISydevanLayout<P, O> : ISydevanPart<O>
        where P : ISydevanLayoutPart<O>
        where O : ISydevanOperation
    {
        /// <summary>
        /// Holds the parts placed on this layout; sheet size and thickness are worked out from
        /// them.
        /// </summary>
        List<P> Children { get; set; }

        double GetSawBlade();

        double GetMaximumTrimDistance();

        /// <summary>
        /// Gives this layout as a member part of type P so that it can itself be placed inside
        /// another layout.
        /// </summary>
        P asPart();
    }

    /// <summary>
    /// Represents a single part/layout which is member of a layout.
    /// The complete ElementPart including IStart start point which indicates where exact where the the layout service (edge cutting) has to position it.
    /// </summary>
    /// <typeparam name="O">Operation type</typeparam>
    public interface ISydevanLayoutPart<O> : ISydevanPart<O>
        where O : ISydevanOperation
    {
        /// <summary>
        /// Marks that the part has been turned on the layout, so its length and width are swapped
        /// against the source.
        /// </summary>
        bool IsRotated { get; set; }

        double GetSheetLength();

        double GetSheetWidth();

        double GetSheetThick();

        object GetExpressionContextLayout();

        double GetSawBlade();
        /// <summary>
        /// Returns an operation type IGeo list of contour paths in the Area of the Milling operation.
        /// All closed connected paths that present an intersection or contains some point of the area are therefore included and may expand out of the area limits.
        /// </summary>
        /// <typeparam name="Mill">Operation type as Operation interface</typeparam>
        /// <typeparam name="Geo">Operation type as Geo</typeparam>
        /// <param name="id">The id to use to track what is being calculated</param>
        /// <param name="offset">Offset to pass when not all operations are inside the coresponding area of the Milling operation</param>
        /// <param name="ignoreBorderLines">Set it to true when border lines are not to be included</param>
        /// <param name="precision">Decimal count of numbers to use when the decision of equal count of start and end of each operation is to be done</param>
        List<Mill> GetMilling<Mill, Geo>(int id, bool contourIsCCW, double offset = 0, bool ignoreBorderLines = false, double precision = 0.000001)
            where Mill : IBasicMill<Geo>, O, new()
            where Geo : O, IGeo;

        /// <summary>
        /// With useDefaultRotation true, applies the default rotation instead of one chosen per
        /// part.
        /// </summary>
        void ExecuteLayoutRotation(bool useDefaultRotation = true);

    }
}
