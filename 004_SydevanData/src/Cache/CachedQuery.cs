/*
 * Holds the rows of one table in memory, keyed by each entity's key string, and loads them through
 * the current thread's DynamicDbContext. Invalidate reloads the whole table and replaces the
 * contents, while LoadItem queries one row by primary-key values and then stores or removes it.
 * GetItem serves from memory and falls back to LoadItem. LoadCount counts loads in progress and is
 * exposed as IsBusy with PropertyChanged notifications. Version grows on each change, and
 * VersionChanged is raised once a second passes with no further change.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Sydevan.Data.Cache
{
    public class CachedQuery : INotifyPropertyChanged
    {
        /// <summary>
        /// Optional hook called with the table name on every full reload; a non-null result is
        /// added to the loaded rows.
        /// </summary>
        public static Func<string, BusinessEntity> AddCustomEntry;
        /// <summary>
        /// Cached primary-key properties, cleared by Invalidate and Reset so they are resolved
        /// again.
        /// </summary>
        private PropertyInfo[] pk;
        /// <summary>
        /// Keyed by GetEntityKey strings, compared case-insensitively.
        /// </summary>
        private readonly ConcurrentDictionary<string, BusinessEntity> items;
        /// <summary>
        /// Number of loads in progress; IsBusy is true while it is above zero.
        /// </summary>
        private int LoadCount;
        private readonly string TableName;

        public CachedQuery(string tableName)
        {
            TableName = tableName;
            this.items = new ConcurrentDictionary<string, BusinessEntity>(StringComparer.OrdinalIgnoreCase);
        }
        public PropertyInfo[] Pk
        {
            get
            {
                if (pk == null)
                    pk = ItemType.GetProperties().Where(x => x.IsPrimaryKey()).ToArray();
                return pk;
            }
        }

        public void Invalidate()
        {
            this.itemType = null;
            this.pk = null;
            // Set before the load starts, so EnsureAll calls made during this load start no second
            // one and return whatever items holds then. It stays true even if the query throws.
            this.AllLoaded = true;
            this.LoadCount++;
            this.OnBusyChanged();
            var start = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var list = DynamicDbContext.GetThreadContext().SetNoInclude(this.ItemType).ToLocalList();
                var custom = AddCustomEntry?.Invoke(this.TableName);
                if (custom != null)
                    list.Add(custom);
                // The old contents are cleared only after the query returned, so a failing query
                // leaves the previous rows in place.
                items.Clear();
                foreach (BusinessEntity item in list)
                {
                    // Rows with the same key overwrite earlier ones, so only the last is kept.
                    items[item.GetEntityKey()] = item;
                }
            }
            finally
            {
                // The nested finally makes sure LoadCount is decremented and IsBusy is announced
                // even if OnVersionChanged throws.
                try
                {
                    OnVersionChanged();
                }
                finally
                {
                    this.LoadCount--;
                    OnBusyChanged();
                }
                Console.WriteLine("Loaded {0} in {1}", TableName, start.Elapsed);
            }
        }

        public BusinessEntity LoadItem(params object[] key)
        {
            // A single key value of 0 is treated as no row: null is returned without a query.
            if (key.Length == 1 && 0.Equals(key.First()))
                return null;
            this.LoadCount++;
            this.OnBusyChanged();
            try
            {
                // Builds a filter by pairing primary keys with values in order, e.g. "Id = ?" with 5
                // as its parameter. Extra keys or values beyond the shorter list are ignored.
                var item = DynamicDbContext.GetThreadContext().SetNoInclude(this.ItemType).Where(string.Join(" And ", Pk.Zip(key, (k, v) => k.Name + " = ?")), key.Take(Pk.Length).ToArray()).FirstOrDefault<BusinessEntity>();
                // A row that is found is stored and the version is bumped. A missing row is
                // dropped from memory, which does not bump the version.
                if (item != null)
                {
                    items[item.GetEntityKey()] = item;
                    OnVersionChanged();
                }
                else
                {
                    items.TryRemove(BusinessEntity.GetEntityKey(this.ItemType, key), out _);
                }
                return item;
            }
            finally
            {
                this.LoadCount--;
                OnBusyChanged();
            }
        }

        private Type itemType;
        public Type ItemType
        {
            get
            {
                if (this.itemType == null)
                    this.itemType = Context.GetPersistentType(TableName);
                return this.itemType;
            }
        }

        public int Version { get; private set; }

        public event Action VersionChanged;
        public System.Collections.IEnumerable CurrentItems
        {
            get
            {
                // Enumerable.Cast is called through reflection so the sequence is typed as the
                // persistent type rather than BusinessEntity.
                return (System.Collections.IEnumerable)LinqMethods.EnumerableCast.MakeGenericMethod(new[] { ItemType }).Invoke(null, new[] { items.Values });
            }
        }
        /// <summary>
        /// The pending notification. It clears itself before raising the event, so one scheduled
        /// notification fires at most once.
        /// </summary>
        Action m_VersionChanged;

        public Task InvalidateAsync()
        {
            return Task.Run(() => Invalidate());
        }

        public BusinessEntity GetItem(params object[] key)
        {
            if (this.items.TryGetValue(BusinessEntity.GetEntityKey(this.ItemType, key), out BusinessEntity value))
                return value;
            return LoadItem(key);
        }

        /// <summary>
        /// Checks memory only and never queries the store.
        /// </summary>
        public bool IsLoaded(params object[] key)
        {
            return this.items.ContainsKey(BusinessEntity.GetEntityKey(this.ItemType, key));
        }
        public Task<BusinessEntity> GetItemAsync(params object[] key)
        {
            // On a cache hit an already completed task is returned, with no thread-pool work.
            if (this.items.TryGetValue(BusinessEntity.GetEntityKey(this.ItemType, key), out BusinessEntity value))
                return Task.FromResult(value);
            return LoadItemAsync(key);
        }

        public Task<BusinessEntity> LoadItemAsync(params object[] key)
        {
            return Task.Run(() => LoadItem(key));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool AllLoaded
        {
            get; private set;
        }

        public System.Collections.IEnumerable EnsureAll()
        {
            // AllLoaded starts false, so the first call loads the whole table and later calls only
            // read memory until Reset.
            if (!AllLoaded)
                this.Invalidate();
            return CurrentItems;
        }

        public Task<System.Collections.IEnumerable> EnsureAllAsync()
        {
            return Task.Run(new Func<System.Collections.IEnumerable>(this.EnsureAll));
        }

        private void OnVersionChanged()
        {
            Version++;
            // The version still grows when the event source is "SYNC", but no notification is
            // scheduled.
            if (!Context.EventSource.Equals("SYNC"))
                if (VersionChanged != null)
                {
                    m_VersionChanged = () => {
                        m_VersionChanged = null;
                        VersionChanged?.Invoke();
                    };

                    // Debounce: each change schedules a check one second later that fires only if
                    // no newer change happened. With changes at versions 1, 2 and 3 inside one
                    // second, the checks for 1 and 2 see 3 and do nothing, so the event fires
                    // once.
                    var ver = Version;
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        if (ver == Version)
                            m_VersionChanged?.Invoke();
                    });
                }
        }

        public void Reset()
        {
            AllLoaded = false;
            this.itemType = null;
            this.pk = null;
            // The reload runs in the background and is not awaited, so the cache may be empty or
            // stale right after Reset returns.
            InvalidateAsync();
        }
        public bool IsBusy
        {
            get { return LoadCount > 0; }
        }

        public void OnBusyChanged()
        {
            // Raised at the start and end of each load even when the value of IsBusy does not
            // change.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsBusy"));
        }
    }
}
