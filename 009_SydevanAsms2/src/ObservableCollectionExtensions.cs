using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sydevan.Asms2
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, so each addition is announced.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
