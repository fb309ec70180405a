/*
 * Wraps the base data access layer in in-memory caches for metadata, properties, property labels
 * and validation rules, all reached through the single Instance. Init creates empty dictionaries
 * and registers one MetaDataCache per root table, indexed both by table name and by root property
 * set id. Lookups try these caches first and fall back to the base class on a miss. Labels and
 * validation rules are loaded in bulk on first use, while properties and property sets are read
 * one at a time and kept. Calling Init again, directly or through InvalidateCachedPropertySet,
 * discards all of it, including the base table cache.
 */
using ASMS2.BO;
using ASMS2.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ASMS2.DAL
{
    /// <summary>Caching ASMS2DAL file type </summary>
    public class ASMS2DALWithCache : ASMS2DAL
    {
        /// <summary>Singleton instance; </summary>
        public static ASMS2DALWithCache Instance = new ASMS2DALWithCache();
        /// <summary>Product </summary>
        public MetaDataCache MetaProduct;
        /// <summary>Location </summary>
        public MetaDataCache MetaLocation;
        /// <summary>Item </summary>
        public MetaDataCache MetaItem;
        /// <summary>ItemLocation table </summary>
        public MetaDataCache MetaItemLocation;

        /// <summary>
        /// Root caches keyed by the RootId each one resolves; when two roots share an id, only the
        /// first one registered is kept.
        /// </summary>
        Dictionary<int, MetaDataCache> CacheById;
        Dictionary<string, object> CacheByKey;
        Dictionary<string, MetaDataCache> CacheByName;
        Dictionary<int, Property> CachePropertiesById;
        /// <summary>
        /// Label per property and language, keyed by the property id text followed by the language
        /// code, as built in GetPropertyLabel.
        /// </summary>
        Dictionary<string, string> PropertyTranslations;
        Dictionary<int, List<DataRow>> ValidationRules;

        public IEnumerable<DataRow> GetValidationRules(int propertyId)
        {
            // Rules are loaded in one pass while the dictionary is empty: rows without a
            // PropertyId are dropped and the rest are grouped by property id.
            if (!ValidationRules.Any())
            {
                var vt = GetDataAsDataTable(table_ValidationRules);
                ValidationRules = vt.Select($"PropertyId Is Not Null")
                    .GroupBy(x => x.Field<int>(col_PropertyId))
                    .ToDictionary(x => x.Key, x => x.ToList());
            }
            List<DataRow> rows;
            ValidationRules.TryGetValue(propertyId, out rows);
            // An id with no rules yields an empty sequence rather than null.
            return rows ?? Enumerable.Empty<DataRow>();
        }

        public string GetPropertyLabel(int propertyId, string languageCode)
        {
            string label;
            // All Property translations are read at once on first use; a blank Label falls back to
            // Title, and a later row with the same key overwrites an earlier one.
            if (!PropertyTranslations.Any())
            {
                var rs = GetCachedTableReader(table_Translations, "Type='Property'");
                int iTitle = rs.GetOrdinal(col_Title),
                    iLabel = rs.GetOrdinal("Label"),
                    iLang = rs.GetOrdinal(col_Lang),
                    iProperyId = rs.GetOrdinal(col_FKId);
                while (rs.Read())
                {
                    var sLabel = rs.IsDBNull(iLabel) ? null : rs.GetString(iLabel);
                    if (string.IsNullOrWhiteSpace(sLabel))
                        sLabel = rs.IsDBNull(iTitle) ? null : rs.GetString(iTitle);
                    // Key example: property 42 with language "en" gives "42en"; the
                    // case-insensitive comparer set in Init lets "42EN" find it as well.
                    PropertyTranslations[rs.GetInt32(iProperyId).ToString() + rs.GetString(iLang)] = sLabel;
                }
            }
            PropertyTranslations.TryGetValue(propertyId.ToString() + languageCode, out label);
            return label;
        }

        private ASMS2DALWithCache()
        {
            Init();
        }

        public override void Init()
        {
            // Empties the base class table cache as well, so later reads through it start from
            // nothing.
            cache.Clear();
            ValidationRules = new Dictionary<int, List<DataRow>>();
            PropertyTranslations = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            CacheByKey = new Dictionary<string, object>();
            CacheByName = new Dictionary<string, MetaDataCache>();
            CacheById = new Dictionary<int, MetaDataCache>();
            CachePropertiesById = new Dictionary<int, Property>();
            // The dictionaries must exist before these calls, since AddCache registers each root
            // in them; registering asks each cache for its RootId, which queries the data layer.
            MetaProduct = AddCache(new MetaDataCache(this, table_Product, ps_type.Product));
            MetaLocation = AddCache(new MetaDataCache(this, "Location", ps_type.Location));
            MetaItem = AddCache(new MetaDataCache(this, table_Item, ps_type.Item));
            MetaItemLocation = AddCache(new MetaDataCache(this, table_ItemLocation, ps_type.ItemLocation));
        }

        private MetaDataCache FindCacheByName(string propsetname)
        {
            if (CacheByName.TryGetValue(propsetname, out var value))
            {
                return value;
            }
            return null;
        }

        private object FindCacheByKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (CacheByKey.TryGetValue(key, out var value))
            {
                return value;
            }
            return null;
        }

        private MetaDataCache FindCacheById(int propertySetId)
        {
            if (CacheById.TryGetValue(propertySetId, out var value))
            {
                return value;
            }
            return null;
        }

        private PropertySet FindCachePropertySet(int propertySetId)
        {
            PropertySet ps = null;
            MetaDataCache cs = FindCacheById(propertySetId);
            if (cs != null)
                ps = cs.Anchor;
            // Ids that are not roots are searched among the derived sets of the Product tree, then
            // the Location tree; Item roots are reached only through the id index.
            if (ps == null && MetaProduct != null)
                ps = MetaProduct.FindPropertySet(propertySetId);
            if (ps == null && MetaLocation != null)
                ps = MetaLocation.FindPropertySet(propertySetId);
            return ps;
        }

        private MetaDataCache AddCache(MetaDataCache mdc)
        {
            if (mdc != null)
            {
                // Add throws on a duplicate table name, so each root table can be registered only
                // once per Init.
                CacheByName.Add(mdc.Tablename, mdc);
                // Any exception from the RootId lookup, including its ArgumentException for a
                // negative id, is swallowed here too; such a cache is then found by name only.
                try
                {
                    CacheById.Add(mdc.RootId, mdc);
                }
                catch (Exception)
                {
                    // это значит, что такой RootId существует в кеше CacheById
                    // и колоризия, если например Item и ItemLocation имеют один и тот же RootId
                }
            }
            return mdc;
        }

        public int UpdateItem(BindingRow oldValue, BindingRow newValue)
        {
            return SaveData(MetaItem.RootId, oldValue, newValue);
        }

        public override Property GetPropertyById(int PropertyId, bool WithValidators)
        {
            // Cached by id alone, and the base read always asks for validators, so the
            // WithValidators argument does not change what is returned.
            if (!CachePropertiesById.TryGetValue(PropertyId, out var property))
            {
                property = base.GetPropertyById(PropertyId, true);
                CachePropertiesById.Add(PropertyId, property);
            }
            return property;
        }
        public void InvalidateCachedProperty(int PropertyId)
        {
            if (CachePropertiesById.ContainsKey(PropertyId))
                CachePropertiesById.Remove(PropertyId);
        }
        public override PropertySet GetMetaData(int propertySetId)
        {
            // Falls back to the uncached base read when no tree holds the id; that result is not
            // stored.
            return FindCachePropertySet(propertySetId) ?? base.GetMetaData(propertySetId);
        }

        public override PropertySet ReadPropertySet(int propertySetId, bool bDerivedTypes, bool bBaseTypes)
        {
            // Example key: set 12 with derived types but without base types gives "12_True_False",
            // so each flag combination is cached separately.
            string key = $"{propertySetId}_{bDerivedTypes}_{bBaseTypes}";
            object cached = FindCacheByKey(key);
            PropertySet result;
            if (cached == null)
            {
                Logger.Debug($"Property set {propertySetId} not found in cache!");
                result = base.ReadPropertySet(propertySetId, bDerivedTypes, bBaseTypes);
                // A null result for the root query 0_True_True returns without being stored.
                if (key == "0_True_True" && result == null)
                {
                    return null;
                }
                // A stored null still reads as a miss on the next call, because FindCacheByKey
                // returns the stored value itself.
                CacheByKey[key] = result;
            }
            else
            {
                Logger.Debug($"Property set {propertySetId} found in cache!");
                result = (PropertySet)cached;
            }
            return result;
        }

        public override PropertySet GetMetaData(string propsetname, ps_type propset_type)
        {
            // Only registered root table names hit; the match is case-sensitive because
            // CacheByName uses the default comparer.
            MetaDataCache metaDataCache = FindCacheByName(propsetname);
            if (metaDataCache == null)
                return base.GetMetaData(propsetname, propset_type);

            return metaDataCache.Anchor;
        }

        public void InvalidateCachedPropertySet(int PropertySetId)
        {
            // The id is not used: the whole cache state is rebuilt.
            Init();
        }
    }
}
