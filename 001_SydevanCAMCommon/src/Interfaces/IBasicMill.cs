using System;
using System.Collections.Generic;
using Sydevan.CAM.Common.Entities.Tooling;
using Sydevan.CAM.Utilities.Algebra;
using Sydevan.CAM.Utilities.Geometry;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface of any Sydevan milling shape operation which holds its path elements (lines, arcs), close its position, direction of cutting and labeled to correctly instantiate vertical tool holder and cutter.
    /// </summary>
    /// <typeparam name="Geo">Path element geometry object</typeparam>
    public interface IBasicMill<Geo> : ISydevanOperation, IMillToolBased
        where Geo : IGeo
    {
        IEnumerable<Geo> PathElements { get; set; }

        /// <summary>
        /// These are read-only and follow from the path, so change the path instead of setting
        /// them.
        /// </summary>
        bool IsClosed { get; }
        bool IsClockwise { get; }

        /// <summary>
        /// Nullable, so no value means no separate start depth.
        /// </summary>
        double? StartDepth { get; set; }

        /// <summary>
        /// A path counts as closed when its ends agree to the given number of decimals.
        /// </summary>
        bool IsClosedWithinTolerance(int precisionDecimals);

        /// <summary>
        /// Gives the position of the element within PathElements.
        /// </summary>
        int IndexOf(Geo newGeo);
        /// <summary>
        /// Appends a new path element to the current path at the end
        /// </summary>
        Geo AppendGeo(Vector2 end, double bulge, double endDepth);

        /// <summary>
        /// Appends a new path element to the current path at the end
        /// </summary>
        Geo AddGeo(Vector2 start, Vector2 end, double bulge, double endDepth, double? startDepth = null);

        /// <summary>
        /// Appends a new path element to the current path at the end
        /// </summary>
        void AddGeo(Geo newGeo);

        void AddRange(IEnumerable<Geo> path);

        void Insert(int index, Geo newGeo);

        void InsertRange(int index, IEnumerable<Geo> path);

        void RemoveAt(int index);


        /// <summary>
        /// Runs the action once for each path element.
        /// </summary>
        void ExecuteOnPath(Action<Geo> action);
        void Reverse();
        /// <summary>
        /// Tells whether each element ends where the next one begins.
        /// </summary>
        bool ElementsAreChained();

        /// <summary>
        /// Uses the evaluator because containment may depend on expressions.
        /// </summary>
        bool ContainsOperation<O>(O operation, IExpressionEvaluator expressionEvaluator)
            where O : ISydevanOperation;
    }
}
