using System;
using System.Collections.Generic;

namespace Sydevan.CAM.Common.Interfaces
{
    /// <summary>
    /// Interface defining a unit of operetions that are typically executed in one plane (vertical or horizontal).
    /// </summary>
    /// <typeparam name="O">Operation type</typeparam>
    public interface IGroup<O> : ICloneable
        where O : ISydevanOperation
    {
        /// <summary>
        /// All operations in one group are typically done in the same plane.
        /// </summary>
        List<O> Operations { get; set; }
    }
}
