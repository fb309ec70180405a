using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.CAM.Utilities.Geometry;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Basic interface for all Sydevan milling, sawing and other operation objects which hold at least start Point, length and width.
    /// And support moving operations (rotation, mirroring and translation) as well as support detecting area which is scraped off by the manufacturing operation.
    /// </summary>
    public interface ISydevanOperation : ICloneable
    {
        /// <summary>
        /// Identifier of the single operation in the complete Operation(Parametrech2D.OP) xml file of data exported from the Sydevan Annotation module.
        /// Keeps the Full(OP) data identification (T-Pos.) but uniquely identified the operation within one part.
        /// </summary>
        string ID { get; set; }

        /// <summary>
        /// Identifier of the single operation group where an operation may be a member or source object.
        /// A member operation is defined within Operation(Parametrech2D.OP) xml file of data exported from the Sydevan Annotation module but is usually redundant if a parent object (a source object) is also defined there. Member objects are intentional but redundant!!
        /// </summary>
        string GroupId { get; set; }

        /// <summary>
        /// Specifies if the operation is a member of a group and it's part of horizontal split operation set (0-center 1-left side without center 2-right side without center).
        /// </summary>
        HorizontalSplitGroup HorizontalSplitGroup { get; set; }

        /// <summary>
        /// Specifies the milling operation is sued for pockets and outer contours with positive values vs for inner contours with a negative value.
        /// </summary>
        int Plane { get; set; }

        /// <summary>
        /// Identifier of the Tool object provisioned in a Tool registry.
        /// </summary>
        string ToolId { get; set; }

        /// <summary>
        /// Property indicated the operation is added from some helper and not from explicit process.
        /// </summary>
        bool InternallyAdded { get; set; }

        /// <summary>
        /// Bottom left position of the processed operation.
        /// </summary>
        Vector2 StartPoint { get; }

        /// <summary>
        /// Top right position of the processed operation. If a value is not present it sought in the expression model
        /// </summary>
        Vector2 EndPoint { get; }

        /// <summary>
        /// The generic form casts the context to C, a reference type.
        /// </summary>
        C GetExpressionContext<C>() where C : class;
        object GetExpressionContext();
        object GetFeedbackObject();

        BoundingRectangle GetBoundingRectangle();

        /// <summary>
        /// Indicates the object uses embedded movement leverage
        /// </summary>
        /// <returns>Boolean indicator</returns>
        bool HasRepetition();

        /// <summary>
        /// Identifies the part that owns the operation, which may differ from the operation ID.
        /// </summary>
        int GetUniquePartIdentifier();
        void SetUniquePartIdentifier(int ID);

        void Move(double x, double y);

        /// <summary>
        /// The argument is the axis position to mirror about.
        /// </summary>
        void MirrorAlongX(double LPX);
        void MirrorAlongY(double LPY);

        void Rotate(double degrees);

        /// <summary>
        /// Takes the thickness as decimal, while the other depth checks take double.
        /// </summary>
        void CorrectDepth(decimal thick);
        /// <summary>
        /// saveDistance is the margin used with partThick.
        /// </summary>
        void CheckThroughOperation(double partThick, double saveDistance);
        void CheckMaxDepth(double partThick, double saveDistance);
        void Round(int numberOfDecimals);
        List<List<PolyLineVertex>> GetEffectiveArea(double sawBlade);
        /// <summary>
        /// maxId gives the highest identifier in use, so pieces made by clipping get new IDs that
        /// do not clash.
        /// </summary>
        IEnumerable<O> ClipTo<O>(double partLength, double partWidth, bool connect, double extension, double tolerance, Func<int> maxId)
            where O : class, ISydevanOperation;
    }
}
