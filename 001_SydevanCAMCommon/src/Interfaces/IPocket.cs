using System.Collections.Generic;
using Sydevan.CAM.Utilities.Geometry;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any Sydevan milling hollowing operation.
    /// </summary>
    public interface IPocket : IMillToolBased
    {
        /// <summary>
        /// Gives the pocket outline as polyline vertices.
        /// </summary>
        List<PolyLineVertex> GetPolyLineVertices();
    }
}
