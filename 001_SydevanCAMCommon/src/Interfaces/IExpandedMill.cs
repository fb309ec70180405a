using Sydevan.CAM.Common.Entities;

using System.Collections.Generic;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any Sydevan milling shape operation whcih also masks the effective area of raw material during milling.
    /// </summary>
    /// <typeparam name="Geo">Path element geometry object</typeparam>
    public interface IExpandedMill<Geo> : IBasicMill<Geo>
        where Geo : IGeo
    {
        /// <summary>
        /// Tells which side of the path the mill cuts.
        /// </summary>
        OperationSide OperationSide { get; set; }
        /// <summary>
        /// Each conversion makes a new mill of the requested type; O is the operation type that
        /// ties it together.
        /// </summary>
        C ConvertToContour<O, C, G>() where O : ISydevanOperation where C : class, IBasicMill<G>, O, new()  where G : O, IGeo;
        EP ConvertToEvaluatedPocket<O, EP, G>() where O : ISydevanOperation where EP : class, IExpandedMill<G>, O, new()  where G : O, IGeo;
        P ConvertToPocket<O, P, G>() where O : ISydevanOperation where P : class, IPocket, IBasicMill<G>, O, new()  where G : O, IGeo;
        /// <summary>
        /// Cuts the path at the given element and returns the pieces as separate mills.
        /// </summary>
        List<M> SplitOnGeoPath<O, M, G>(G pieceToSplit) where O : ISydevanOperation where M : class, IExpandedMill<G>, O, new()  where G : O, IGeo;
        void SplitLinesInCenter();
        void CorrectScapLines(double lpxData, double lpyData, double offset);
    }
}
