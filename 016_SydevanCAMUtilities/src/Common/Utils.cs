using System;
using System.Collections.Generic;
using Sydevan.CAM.Utilities.Processing;

namespace Sydevan.Common.helper
{
    public static partial class Utils
    {
        /// <summary>
        /// A new collection of type C holding a clone of each item. A null source gives null.
        /// </summary>
        public static C CloneCollection<C, T>(C source)
            where C : ICollection<T>, new()
            where T : ICloneable
        {
            return ProcHelper.CloneCollection<C, T>(source);
        }

        /// <summary>
        /// A list holding a clone of each item, in order. A null source gives null.
        /// </summary>
        public static List<T> CloneCollection<T>(this IEnumerable<T> source)
            where T : ICloneable
        {
            return source == null ? null : ProcHelper.CloneCollection<List<T>, T>(new List<T>(source));
        }
    }
}
