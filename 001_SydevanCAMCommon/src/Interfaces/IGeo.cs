using System.Xml.Serialization;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.CAM.Utilities.Geometry;
using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any geometrical line path element that can be attribute by either e.g. a pocket or contour shape full operation object.
    /// </summary>
    public interface IGeo : ISydevanOperation, IMillToolBased
    {
        /// <summary>
        /// Straight distance between start and end (X, Y)
        /// </summary>
        double Distance { get; }

        /// <summary>
        /// X distance value from 0,0 (X, Y).
        /// </summary>
        double DistanceX { get; set; }

        /// <summary>
        /// Y distance value from 0,0 (X, Y).
        /// </summary>
        double DistanceY { get; set; }

        /// <summary>
        /// Bulge factor between start and end. Representing the ratio between chord and sagitta (double.Epsilon for straight lines).
        /// </summary>
        double Bulge { get; }

        /// <summary>
        /// Indicates if the geometry is not bulged.
        /// </summary>
        bool IsStraight { get; }

        /// <summary>
        /// Number between 0 and ElementCount of shape (IMill2D).
        /// </summary>
        int SequenceNumber { get; set; }

        /// <summary>
        /// Specified the mill motion of Z axis at the start point position. Simulates a stepp down to a startDepth value.
        /// If not set the milling tool where at start will remain at the end point.
        /// </summary>
        double? StartDepth { get; set; }

        /// <summary>
        /// The mill depth (Z) at the end point.
        /// </summary>
        double Depth { get; }

        /// <summary>
        /// Moves geometry operation by its startPoint defined horizontal distance.
        /// </summary>
        void MoveStartPoint(IVector2D newStart);

        /// <summary>
        /// Sets the operation startPoint without adding the specific values or others.
        /// </summary>
        void SetStartPoint(IVector2D newStart);

        /// <summary>
        /// Sets the operation endPoint and recalculates dependent values.
        /// </summary>
        void SetEndPoint(IVector2D newEnd);

        /// <summary>
        /// Sets the operation bulge carefully.
        /// </summary>
        void SetBulge(double bulge);

        /// <summary>
        /// Checks that this element's end meets the start of geo within the tolerance.
        /// </summary>
        bool IsFollowedBy(IGeo geo, double tolerance = 0.000001d);

        /// <summary>
        /// Splits any IGeo operation in horizontal unit of two using the provided percentage (by default the split point is in the middle).
        /// If the IGeo type is not straight a list of two arrays is returned representing its split part one as an array of points and the second as an array of points altered by the split point as the bulge value indicates.
        /// The startpoint of this line remains unchanged.
        /// </summary>
        /// <param name="splitPercentage">Point where to split</param>
        /// <returns>Two arrays representing left and right splitted part of the base IGeo element</returns>
        System.Collections.Generic.List<Geo> SplitInTwo<O, Geo>(double splitPercentage = 0.5) where Geo : class, IGeo;

        /// <summary>
        /// Gives the element as a line from the Math2D interfaces.
        /// </summary>
        ILine2D AsInterfaceOperation();
    }
}
