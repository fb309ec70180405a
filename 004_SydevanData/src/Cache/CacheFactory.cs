/*
 * Keeps one process-wide CachedQuery per table name and offers helpers to read, query and refresh
 * them. Every read goes through GetCache, which creates the entry on first use and then calls
 * EnsureAll, so the whole table is loaded before any lookup. Generic overloads turn a type into
 * its table name through its Table attribute. Invalidation either reloads whole tables or reloads
 * a single row by primary key, and touches only tables that are already registered.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Sydevan.Data.Cache
{
    public static class CacheFactory
    {
        /// <summary>
        /// Keys are table names compared with the dictionary's default ordinal, case-sensitive
        /// comparer. Entries are created lazily by GetCache and never removed.
        /// </summary>
        public readonly static ConcurrentDictionary<string, CachedQuery> cache = new ConcurrentDictionary<string, CachedQuery>();

        /// <summary>
        /// Each registered cache is marked not loaded and starts a background reload; the reloads
        /// are not awaited.
        /// </summary>
        public static void Reset()
        {
            foreach (var item in cache.Values)
            {
                item.Reset();
            }
        }

        public static IEnumerable<T> Get<T>()
        {
            return GetCache<T>().EnsureAll().Cast<T>();
        }

        public static IQueryable<T> GetQueryable<T>()
        {
            // The persistent type resolved from the table name is used, not T itself. The final
            // cast to IQueryable<T> works through interface covariance, so that type must be T or
            // derive from it.
            var itemType = Context.GetPersistentType(typeof(T).GetTableName());
            System.Collections.IEnumerable list = LinqMethods.EnumerableCast.MakeGenericMethod(new[] { itemType }).Invoke(null, new[] { GetCache<T>().EnsureAll() }) as System.Collections.IEnumerable;
            return (IQueryable<T>)LinqMethods.EnumerableAsQueryable.MakeGenericMethod(new[] { itemType }).Invoke(null, new[] { list });
        }

        public static IQueryable GetQueryable(string tableName)
        {
            var itemType = Context.GetPersistentType(tableName);
            System.Collections.IEnumerable list = LinqMethods.EnumerableCast.MakeGenericMethod(new[] { itemType }).Invoke(null, new[] { GetCache(tableName).EnsureAll() }) as System.Collections.IEnumerable;
            return (IQueryable)LinqMethods.EnumerableAsQueryable.MakeGenericMethod(new[] { itemType }).Invoke(null, new[] { list });
        }

        /// <summary>
        /// GetCache has already run EnsureAll, so the whole table is loaded before the key lookup
        /// whatever ensureAll says.
        /// </summary>
        public static T Get<T>(int key, bool ensureAll = false)
        {
            var cache = GetCache<T>();
            if (ensureAll)
                cache.EnsureAll();
            return (T)(object)cache.GetItem(key);
        }

        public static T Get<T>(string name, int key, bool ensureAll = false)
        {
            var cache = GetCache(name);
            if (ensureAll)
                cache.EnsureAll();
            return (T)(object)cache.GetItem(key);
        }

        public static CachedQuery GetCache(string tableName)
        {
            // Under contention the factory may run more than once, but only one CachedQuery is
            // stored and returned to all callers.
            var query = cache.GetOrAdd(tableName, (t) => new CachedQuery(tableName));
            query.EnsureAll();
            return query;
        }

        public static CachedQuery GetCache<T>()
        {
            return GetCache(typeof(T).GetTableName());
        }

        public static Task InvalidateAsync(params string[] tableNames)
        {
            return Task.Run(() => Invalidate(tableNames));
        }

        /// <summary>
        /// The task from the non-generic overload is discarded, so callers cannot wait for the
        /// reload or see its exceptions.
        /// </summary>
        public static void InvalidateAsync<T>()
        {
            InvalidateAsync(typeof(T).GetTableName());
        }

        public static void Invalidate<T>()
        {
            Invalidate(typeof(T).GetTableName());
        }

        public static void Invalidate(params string[] tableNames)
        {
            // An empty argument list means every table registered so far. Names with no cache are
            // skipped, so Invalidate never creates an entry.
            foreach (string tableName in tableNames.Length > 0 ? tableNames : cache.Keys)
            {
                if (cache.TryGetValue(tableName, out CachedQuery query))
                    query.Invalidate();
            }
        }

        /// <summary>
        /// Reloads one row from the store. Key values must follow the order of the type's
        /// primary-key properties.
        /// </summary>
        public static void Invalidate<T>(params object[] key)
        {
            if (cache.TryGetValue(typeof(T).GetTableName(), out CachedQuery query))
                query.LoadItem(key);
        }

        /// <summary>
        /// Maps each table name to the ids whose rows must be present in memory.
        /// </summary>
        public static void EnsureIds(IDictionary<string, HashSet<int>> ids)
        {
            foreach (var item in ids)
            {
                EnsureIds(item.Key, item.Value);
            }
        }

        public static void EnsureIds(string key, IEnumerable<int> ids)
        {
            CachedQuery query;
            if (CacheFactory.cache.TryGetValue(key, out query))
            {
                foreach (int id in ids)
                {
                    // GetItem goes to the database only for ids not yet cached, and the result is
                    // dropped; the point is to fill the cache.
                    query.GetItem(id);
                }
            }
        }
    
        public static void Invalidate(BusinessEntity entity)
        {
            var tableName = entity.GetType().GetTableName();
            CachedQuery query;
            // A type without a Table attribute gives a null name and is ignored.
            if (!string.IsNullOrWhiteSpace(tableName))
                if (cache.TryGetValue(tableName, out query))
                {
                    query.LoadItem(entity.GetPrimaryKeys());
                }
        }
    }
}
