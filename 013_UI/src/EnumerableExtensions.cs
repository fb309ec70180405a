using System;
using System.Collections.Generic;

namespace UI
{
    /// <summary>
    /// ForEach over any sequence (the grid's columns, a filtered settings list), as changeSettings calls it.
    /// </summary>
    internal static class EnumerableExtensions
    {
        internal static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}
