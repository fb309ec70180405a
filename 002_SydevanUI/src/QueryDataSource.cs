/*
 * Shares one filtered view per table and filter pair across the application, kept in a static
 * concurrent dictionary. Items applies ItemsFilter to the cached query's current rows, and
 * PopupItems applies PopupFilter on top of Items. Both are rebuilt lazily whenever Query.Version
 * differs from the version they last saw. Each instance listens to its query's VersionChanged and
 * re-raises it as its own event.
 */
using Sydevan.Data.Cache;
using DevExpress.Data.Filtering.Helpers;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;

namespace Sydevan.UI
{
    public class QueryDataSource
    {
        static readonly ConcurrentDictionary<String, QueryDataSource> cache = new();
        public static QueryDataSource Get(String tableName, String itemsFilter = null, String popupFilter = null)
        {
            // Blank filters become "True", which matches every row and lets callers that pass null
            // or "" share one cache entry.
            if (String.IsNullOrWhiteSpace(itemsFilter))
                itemsFilter = "True";
            if (String.IsNullOrWhiteSpace(popupFilter))
                popupFilter = "True";

            // For example, table "Orders" with no filters gives the key "Orders[True][True]".
            var qkey = $"{tableName}[{itemsFilter}][{popupFilter}]";
            return cache.GetOrAdd(qkey, k =>
            {
                var result = new QueryDataSource
                {
                    Query = CacheFactory.GetCache(tableName),

                    ItemsFilter = itemsFilter,
                    PopupFilter = popupFilter
                };
                result.Query.VersionChanged += result.OnVersionChanged;
                return result;
            });
        }

        public CachedQuery Query { get; private set; }
        public event Action<QueryDataSource> VersionChanged;
        public IEnumerable Items
        {
            get
            {
                // The null check forces a first build, since ItemsVersion starts at 0 and could
                // already equal Query.Version.
                if (m_Items == null || ItemsVersion != this.Query.Version)
                {
                    this.ItemsVersion = this.Query.Version;
                    var evaluator = new ExpressionEvaluator(TypeDescriptor.GetProperties(this.Query.ItemType), ItemsFilter);
                    m_Items = evaluator.Filter(this.Query.CurrentItems);
                }
                return m_Items;
            }
        }
        private IEnumerable m_Items;
        public IEnumerable PopupItems
        {
            get
            {
                if (m_PopupItems == null || PopupVersion != this.Query.Version)
                {
                    this.PopupVersion = this.Query.Version;
                    var evaluator = new ExpressionEvaluator(TypeDescriptor.GetProperties(this.Query.ItemType), PopupFilter);
                    // Filters Items rather than the raw rows, so reading PopupItems can also
                    // rebuild Items.
                    m_PopupItems = evaluator.Filter(this.Items);
                }
                return m_PopupItems;
            }
        }
        private IEnumerable m_PopupItems;

        public String ItemsFilter { get; private set; }
        public String PopupFilter { get; private set; }

        public Int32 ItemsVersion { get; private set; }
        public Int32 PopupVersion { get; private set; }
        /// <summary>
        /// The event is raised only when Items was built from an older version, or has not been
        /// read yet.
        /// </summary>
        private void OnVersionChanged()
        {
            // event received from background, but the optional subscribers to this event listen from UI thread
            if (Query.Version != ItemsVersion)
                this.VersionChanged?.Invoke(this);
        }
    }
}
