/*
 * Builds lists of ColumnInfo entries, all in the "Fields" category, that describe the fields an
 * expression editor can offer for an object. CLR types are walked by reflection up to a depth
 * level, with nested properties given dotted names, and each result is cached by type, level and
 * prefix. ExpandoObject members are described one at a time from their current values. Their text
 * comes first from a PropertyInfoMapper built from a source object, then from the injected
 * PropertyDescriptionProvider, and each entry is cached by key. One lock guards both caches and
 * the mapper swap.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using DevExpress.Data.Controls.ExpressionEditor;
using Serilog;
using UI.customControls;
namespace UI.windows
{
    public class ColumnInfoProvider
    {
        /// <summary>
        /// Fallback source of descriptions for ExpandoObject keys, used when the mapper yields
        /// none.
        /// </summary>
        private readonly PropertyDescriptionProvider _descriptionProvider;
        /// <summary>
        /// Built by the two-object GetColumnInfos overload. It is null until then and after
        /// ClearCache, and while it is null expando descriptions come only from
        /// _descriptionProvider.
        /// </summary>
        private PropertyInfoMapper? _propertyInfoMapper;
        /// <summary>
        /// Reflection results keyed as "FullName|level|prefix". The cached list instance itself is
        /// returned on later hits, so callers share it.
        /// </summary>
        private readonly Dictionary<string, List<ColumnInfo>> _typeCache = new Dictionary<string, List<ColumnInfo>>();
        /// <summary>
        /// ExpandoObject entries keyed by member name only, so the same key in different expandos
        /// maps to one entry until its value type changes or the cache is cleared.
        /// </summary>
        private readonly Dictionary<string, ColumnInfo> _expandoCache = new Dictionary<string, ColumnInfo>();
        private readonly object _cacheLock = new object();

        public ColumnInfoProvider(PropertyDescriptionProvider descriptionProvider)
        {
            _descriptionProvider = descriptionProvider ?? throw new ArgumentNullException(nameof(descriptionProvider));
        }

        /// <summary>
        /// Drops both caches and the mapper together under the lock, so later calls rebuild
        /// everything and expando descriptions get no mapper text until a new mapper is set.
        /// </summary>
        public void ClearCache()
        {
            lock (_cacheLock)
            {
                _typeCache.Clear();
                _expandoCache.Clear();
                _propertyInfoMapper = null;
            }
        }

        /// <summary>
        /// Prepares descriptions for an expando copy of originalObject. A mapper is built from the
        /// original with the given depth and an empty prefix, then installed, and the expando cache
        /// is cleared so no entry keeps text from the previous mapper. Returns null if either
        /// argument is null.
        /// </summary>
        public List<ColumnInfo> GetColumnInfos(object originalObject, object expandoObject, int level = 3)
        {
            if (originalObject == null || expandoObject == null) return null;
            // Built outside the lock so the lock is held only for the swap.
            var newMapper = PropertyInfoMapper.Create(originalObject, level, "");
            lock (_cacheLock)
            {
                _propertyInfoMapper = newMapper;
                _expandoCache.Clear();
            }
            return GetColumnInfos(expandoObject, level);
        }

        public List<ColumnInfo> GetColumnInfos(object obj, int level = 1, string prefix = null)
        {
            if (obj == null) return null;
            
            // Handle ExpandoObject specially with caching
            if (obj is ExpandoObject expando)
            {
                // The expando path ignores level and prefix: each member yields exactly one entry
                // and is never expanded into nested ones.
                return expando.Select(x => GetColumnInfoFromExpandoProperty(x)).ToList();
            }

            return GetColumnInfos(obj.GetType(), level, prefix);
        }

        public List<ColumnInfo> GetColumnInfos(Type type, int level = 1, string prefix = null)
        {
            // Throws for a level outside 0 to 10 before any cache lookup.
            ValidateLevel(level);
            string cacheKey = CreateCacheKey(type, level, prefix);
            
            lock (_cacheLock)
            {
                if (_typeCache.TryGetValue(cacheKey, out var cachedResult))
                {
                    Log.Debug("Cache hit for type {TypeName} with level {Level} and prefix {Prefix}", type?.Name, level, prefix);
                    return cachedResult;
                }
            }
            
            // Computed outside the lock, so two threads that miss on the same key may both compute
            // it; the later write replaces the earlier one.
            var result = GetColumnInfosInternal(type, level, prefix, new HashSet<Type>());
            
            lock (_cacheLock)
            {
                _typeCache[cacheKey] = result;
                Log.Debug("Cached column infos for type {TypeName} with level {Level} and prefix {Prefix} ({Count} columns)", type?.Name, level, prefix, result?.Count ?? 0);
            }
            
            return result;
        }

        private string CreateCacheKey(Type type, int level, string prefix)
        {
            // Example: type Ns.Order with level 2 and a null prefix gives "Ns.Order|2|root". A
            // null type gives "null|…", and its result is an empty list.
            string typeKey = type?.FullName ?? "null";
            string prefixKey = string.IsNullOrEmpty(prefix) ? "root" : prefix;
            return $"{typeKey}|{level}|{prefixKey}";
        }

        /// <summary>
        /// Lists every public property of type with its dotted name. When level is above 1, it then
        /// appends the properties of each complex-typed property one level down. Levels 0 and 1
        /// both give only the direct properties.
        /// </summary>
        private List<ColumnInfo> GetColumnInfosInternal(Type type, int level, string prefix, HashSet<Type> visitedTypes)
        {
            var result = new List<ColumnInfo>();
            
            if (type == null || level < 0) return result;
            
            // Circular reference protection
            if (visitedTypes.Contains(type))
            {
                return result;
            }
            
            // visitedTypes holds only the types on the current recursion path, since each is
            // removed again before returning. A type that appears in sibling branches is still
            // expanded, while a type that reaches itself stops.
            visitedTypes.Add(type);
            
            result = type.GetProperties().Select(x => 
                new ColumnInfo 
                { 
                    Category = "Fields", 
                    Name = BuildPropertyName(prefix, x.Name),
                    Type = x.PropertyType
                }).ToList();

            if (level > 1)
            {
                // Only the direct properties listed above are expanded. They are copied with
                // ToList because AddRange below changes result.
                var complexProperties = result.Where(x => IsComplexType(x.Type)).ToList();
                foreach (var complexProperty in complexProperties)
                {
                    // The child's full dotted name becomes the prefix, so names chain: Order at
                    // level 3 gives Customer, then Customer.Address, then Customer.Address.City.
                    string newPrefix = complexProperty.Name;
                    result.AddRange(GetColumnInfosInternal(complexProperty.Type, level - 1, newPrefix, visitedTypes));
                }
            }

            visitedTypes.Remove(type);
            return result;
        }

        /// <summary>
        /// Returns the cached entry while the value's runtime type matches the cached Type, with a
        /// null value counting as object. When the type changes, a new entry with a fresh
        /// description replaces the old one.
        /// </summary>
        private ColumnInfo GetColumnInfoFromExpandoProperty(KeyValuePair<string, object> property)
        {
            // Check cache first with thread safety
            lock (_cacheLock)
            {
                if (_expandoCache.TryGetValue(property.Key, out var cached))
                {
                    // Validate that the cached type matches the current value type
                    var currentType = property.Value?.GetType() ?? typeof(object);
                    if (cached.Type == currentType)
                    {
                        return cached;
                    }
                    Log.Debug("ExpandoObject property {PropertyName} type changed from {OldType} to {NewType}", 
                             property.Key, cached.Type?.Name, currentType.Name);
                }
            }
            
            try
            {
                Type valueType = property.Value?.GetType() ?? typeof(object);
                
                // Try to get description from PropertyInfoMapper first (DisplayAttribute)
                string shortDescription = null;
                // Mapper text takes priority. The provider is asked only when the mapper is absent
                // or returns null or empty text.
                if (_propertyInfoMapper != null)
                {
                    shortDescription = _propertyInfoMapper.GetDescription(property.Key);
                    if (!string.IsNullOrEmpty(shortDescription))
                    {
                        Log.Verbose("Found DisplayAttribute description for {PropertyKey}: {Description}", property.Key, shortDescription);
                    }
                }
                
                // Fallback to _descriptionProvider if attribute description not found
                if (string.IsNullOrEmpty(shortDescription))
                {
                    shortDescription = _descriptionProvider.GetDescription(property.Key);
                }
                
                // The Description holds the key, a line "with type Int32" (for an int value), then
                // " info: " and the looked-up text, which stays blank if neither source has any.
                var result = new ColumnInfo
                {
                    Category = "Fields",
                    Name = property.Key,
                    Type = valueType,
                    Description = $"{property.Key}\r\nwith type {valueType.Name}\r\n info: {shortDescription}"
                };
                
                // Cache the result
                lock (_cacheLock)
                {
                    _expandoCache[property.Key] = result;
                }
                
                return result;
            }
            catch (Exception ex)
            {
                // An exception while looking up descriptions still yields an entry, without a
                // Description. That entry is cached like a normal one, so the lookup is not
                // retried for this key until its type changes or the cache is cleared.
                Log.Error(ex, "Error in expression editor trying to get a value description for {PropertyKey}", property.Key);
                
                var result = new ColumnInfo
                {
                    Category = "Fields",
                    Name = property.Key,
                    Type = property.Value?.GetType() ?? typeof(object)
                };
                
                // Cache the fallback result
                lock (_cacheLock)
                {
                    _expandoCache[property.Key] = result;
                }
                
                return result;
            }
        }

        private bool IsComplexType(Type type)
        {
            // Anything that is not a string, primitive or enum counts as complex, so structs such
            // as DateTime and decimal, and collection types, are expanded too.
            return type != typeof(string) && !type.IsPrimitive && !type.IsEnum;
        }

        private string BuildPropertyName(string prefix, string propertyName)
        {
            // A null or empty prefix yields the bare name; otherwise the result is "prefix.name".
            return string.IsNullOrEmpty(prefix) ? propertyName : $"{prefix}.{propertyName}";
        }

        private void ValidateLevel(int level)
        {
            if (level < 0 || level > 10)
                throw new ArgumentOutOfRangeException(nameof(level), "Level must be between 0 and 10 to prevent deep recursion");
        }
    }
}
