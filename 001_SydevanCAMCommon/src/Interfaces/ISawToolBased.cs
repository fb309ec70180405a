using Sydevan.Tools.Math2D.Interfaces;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any saw cut operation, a straight cut from its start to its end point.
    /// </summary>
    public interface ISawToolBased : IToolBased
    {
        /// <summary>
        /// Moves the cut by the distance between its start point and the new start.
        /// </summary>
        void MoveStartPoint(IVector2D newStart);

        /// <summary>
        /// Sets the end point of the cut.
        /// </summary>
        void SetEndPoint(IVector2D newEnd);
    }
}
