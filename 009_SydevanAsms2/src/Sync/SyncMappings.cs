/*
 * Describes the field mappings of a sync job driven by its SyncHeader. One side is the local
 * entity, or the items of a lookup table. The other side is an ODBC table, a database view or a
 * list of source columns. Each side is read once into a cached name-to-type dictionary. The
 * header's JSON mapping string is joined onto the target side's properties to build one mapping
 * per target property, each offered the source side's columns. Header must be set, as Create does,
 * before any of these members are used, since all of them read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Reflection;
using System.Data.Entity;
using System.ComponentModel;
using Sydevan.Data;
using Sydevan.Data.Metadata;
using Sydevan.Data.Business;
using ASMS2.Common;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sydevan.Data.Dynamic;
using System.Collections.ObjectModel;
using System.Data.Odbc;

namespace Sydevan.Asms2.Sync
{
    public class SyncMappings : BusinessEntity
    {
        /// <summary>
        /// Registers rules once per type: OtherKeyFormula must not be blank, and only one of
        /// AdvancedMappings or Mappings is shown, depending on the header's AdvancedMappings flag.
        /// </summary>
        static SyncMappings()
        {
            Context.AddValidationRule<SyncMappings>(x => x.OtherKeyFormula, x => !string.IsNullOrWhiteSpace(x.OtherKeyFormula));
            Context.AddVisibilityRule<SyncMappings>(x => x.AdvancedMappings, x => x.Header.AdvancedMappings);
            Context.AddVisibilityRule<SyncMappings>(x => x.Mappings, x => !x.Header.AdvancedMappings);
        }

        /// <summary>
        /// Cache of built mappings, filled on the first read of Mappings and cleared only by
        /// ResetMappings.
        /// </summary>
        private IList<SyncAdvancedMapping> m_Mappings = null;
        /// <summary>
        /// Cache of local entity or lookup-item properties, keyed by name, valued by the value type
        /// from GetValueType.
        /// </summary>
        private Dictionary<string, Type> m_MyProperties = null;
        /// <summary>
        /// Cache of external columns; nothing here clears it, so a later change to the header's
        /// source is not seen by this instance.
        /// </summary>
        private Dictionary<string, Type> m_OtherProperties = null;

        [Browsable(false)]
        public SyncHeader Header
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the source-side column names, the same list each mapping gets as its choices.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> GetDefinedProperties()
        {
            return AvailableColumns;
        }

        /// <summary>
        /// Lists the external column names in alphabetical order, feeding the OtherKeyFormula combo
        /// box.
        /// </summary>
        public IEnumerable<string> GetOtherPropertyNames()
        {
            return GetOtherProperties().Keys.Select(x => x).OrderBy(x => x);
        }

        [PropertyMetadata(Editor = PropertyEditor.ComboBox, GetDefinedPropertiesMethod = "GetOtherPropertyNames")]
        public virtual string OtherKeyFormula
        {
            get;
            set;
        }

        [PropertyMetadata(Editor = PropertyEditor.ComboBox)]
        public virtual string DataSourceFilter
        {
            get;
            set;
        }

        [PropertyMetadata(Editor = PropertyEditor.FreeText, GetDefinedPropertiesMethod = "GetEntityProperties")]
        public virtual string DeleteFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the target side: local properties when importing, external columns when
        /// exporting; the DeleteFilter editor lists these names.
        /// </summary>
        public IEnumerable<string> GetEntityProperties()
        {
            if (Header.IsExport == false)
                return GetMyProperties().Keys.Select(x => x).OrderBy(x => x);
            else
                return GetOtherProperties().Keys.Select(x => x).OrderBy(x => x);
        }

        public Dictionary<string, Type> GetMyProperties()
        {
            if (m_MyProperties == null)
            {
                m_MyProperties = new Dictionary<string, Type>();

                int lookupTableId = Metadata.ParseDataTypeId(Header.EntityType);
                // A null mapping string is read as an empty JSON array.
                var __mappingsConfig = JsonConvert.DeserializeObject<List<JObject>>(Header.MappingsString ?? "[]")
                        .Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>("Expression"), ExpressionImported = x.Value<string>(Header.AdvancedMappings ? "ExpressionImported" : "Expression"), ExpressionDeleted = x.Value<string>(Header.AdvancedMappings ? "ExpressionDeleted" : "Expression") });

                // Regular entities are read by reflection; lookup tables expose a fixed set of
                // item columns.
                if (Header.IsLookupTable == false)
                {
                    Type type = Metadata.ParseDataType(Header.EntityType);
                    // Only properties that PropertySetTable defines for this entity type are kept,
                    // so an undefined property never becomes mappable.
                    var okprops = PropertySetTable.GetDefinedProperties(Header.EntityType, null).ToList();
                    foreach (var property in type.GetProperties().Where(x => okprops.Contains(x.Name)))
                    {
                        // AutoId is never mapped, in either direction.
                        if (property.Name.Eq("AutoId"))
                            continue;

                        if (Header.IsExport == false)
                        {

                            // By default, we don't synx ids and label
                            //
                            if (property.Name.Eq("Id") || property.Name.EndsWith("_Code") || property.Name.EndsWith("_Label") || property.IsPrimaryKey())
                                continue;
                        }

                        var match = __mappingsConfig.Where(x => x.Property.Equals(property.Name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                        // Dictionary.Add throws if a name appears twice, so each reflected
                        // property name must be unique.
                        m_MyProperties.Add(property.Name, property.PropertyType.GetValueType());
                    }

                    // Also, we add parent references
                    foreach (var p in type.GetProperties().Where(x => x.GetCustomAttr<IncludeParentAttribute>() != null))
                    {
                        // For each property carrying IncludeParentAttribute, the attribute's Path
                        // is resolved to a reference, and that referenced type's writeable
                        // properties are added.
                        foreach (var parentProperty in Context.GetRules(type.GetCachedProperty(p.GetCustomAttr<IncludeParentAttribute>().Path, true).GetReference().PropertyType).GetWriteableProperties())
                        {
                            if (parentProperty.Name.EndsWith("_Code") || parentProperty.Name.EndsWith("_Label"))
                                continue;

                            // For example, a property Owner with parent property Name yields the
                            // key "Owner.Name".
                            var pName = p.Name + "." + parentProperty.Name;
                            var match = __mappingsConfig.Where(x => x.Property.Equals(pName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                            m_MyProperties.Add(pName, parentProperty.PropertyType.GetValueType());
                        }
                    }
                }
                else
                {
                    // The lookup table row is loaded to learn whether codes and translations are
                    // enabled.
                    var ctx = Asms2DbContext.GetThreadContext();
                    var ltable = ctx.Find<LookupTable>(lookupTableId);
                    foreach (var P in Context.GetPersistentType<LookupTableItem>().GetProperties())
                    {
                        // A property defaults to unavailable. Label is always mapped; Code only
                        // when the table HasCode; Translation_ columns only when it
                        // AllowTranslations. Id, LookupTableId and any other column are left out.
                        bool available = false;
                        if (P.Name.Equals("Label", StringComparison.InvariantCultureIgnoreCase))
                            available = true;

                        else if (P.Name.Equals("Id", StringComparison.InvariantCultureIgnoreCase))
                            available = false;

                        else if (P.Name.Equals("LookupTableId", StringComparison.InvariantCultureIgnoreCase))
                            available = false;

                        else if (P.Name.Equals("Code", StringComparison.InvariantCultureIgnoreCase) && ltable.HasCode)
                            available = true;

                        else if (P.Name.StartsWith("Translation_", StringComparison.InvariantCultureIgnoreCase) && ltable.AllowTranslations)
                            available = true;

                        if (!available)
                            continue;

                        var pName = P.Name;
                        var match = __mappingsConfig.Where(x => x.Property.Equals(pName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                        m_MyProperties.Add(P.Name, P.PropertyType.GetValueType());
                    }
                }
            }
            return m_MyProperties;
        }

        /// <summary>
        /// Reads the external columns. Without a ViewName, an ODBC table is used when both the DSN
        /// and the table name are set, otherwise the header's SourceColumns. With a ViewName, only
        /// the view's properties that carry ColumnAttribute are used.
        /// </summary>
        private Dictionary<string, Type> GetOtherProperties()
        {
            if (m_OtherProperties == null)
            {
                var properties = new Dictionary<string, Type>();

                if (string.IsNullOrWhiteSpace(Header.ViewName))
                {
                    if (!string.IsNullOrWhiteSpace(Header.OdbcDataSource) && !string.IsNullOrWhiteSpace(Header.OdbcTable))
                    {
                        var m_OdbcContext = new OdbcContext();
                        m_OdbcContext.Dsn = Header.OdbcDataSource;
                        foreach (var x in m_OdbcContext.GetColumns(Header.OdbcTable))
                            properties.Add(x.Key, x.Value);
                    }
                    else
                    {
                        foreach (var __column in Header.SourceColumns)
                            properties.Add(__column.Name, __column.GetDataType());
                    }
                }
                else
                {
                    foreach (var P in Asms2DbContext.GetThreadContext().GetEntityType(this.Header.ViewName).GetProperties().Where(x => x.GetCustomAttr<ColumnAttribute>() != null))
                        properties.Add(P.Name, P.PropertyType);
                }
                // The cache is assigned only after the dictionary is fully built, so a failed ODBC
                // read leaves it empty and the next call tries again.
                m_OtherProperties = properties;
            }
            return m_OtherProperties;
        }

        /// <summary>
        /// Builds a fresh dictionary on every read: source-side names as they are, plus target-side
        /// names prefixed "Existing.". ToDictionary throws on any duplicate key.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, Type> AvailableColumnsWithDataType
        {
            get
            {
                if (Header.IsExport)
                {
                    // On export a local property "Name" stays "Name", while an external column
                    // "Name" becomes "Existing.Name".
                    return this.GetMyProperties().Concat(this.GetOtherProperties().ToDictionary(x => "Existing." + x.Key, x => x.Value)).ToDictionary(x => x.Key, x => x.Value);
                }
                else
                {
                    return this.GetOtherProperties().Concat(this.GetMyProperties().ToDictionary(x => "Existing." + x.Key, x => x.Value)).ToDictionary(x => x.Key, x => x.Value);
                }
            }
        }

        /// <summary>
        /// Drops the "Existing." entries, leaving only source-side names, sorted.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> AvailableColumns
        {
            get
            {
                return AvailableColumnsWithDataType.Keys.Where(x => x.StartsWith("Existing.") == false).OrderBy(x => x);
            }
        }

        /// <summary>
        /// Reuses the Mappings cache and casts each entry, so it reflects the same state as
        /// Mappings.
        /// </summary>
        public virtual ReadOnlyCollection<SyncAdvancedMapping> AdvancedMappings
        {
            get
            {
                return new ReadOnlyCollection<SyncAdvancedMapping>(Mappings.Cast<SyncAdvancedMapping>().ToList());
            }
        }

        /// <summary>
        /// Call this after changing the header's mapping string; the cached property dictionaries
        /// are not cleared.
        /// </summary>
        public void ResetMappings()
        {
            m_Mappings = null;
        }

        /// <summary>
        /// Builds one mapping per target-side property, whether or not the JSON holds an entry for
        /// it.
        /// </summary>
        public virtual ReadOnlyCollection<SyncMapping> Mappings
        {
            get
            {
                if (m_Mappings == null)
                {
                    m_Mappings = new List<SyncAdvancedMapping>();

                    // When AdvancedMappings is off, all three expressions read the "Expression"
                    // key. For example, {"Property":"Name","Expression":"Col1"} gives "Col1" for
                    // normal, imported and deleted.
                    var mappings = JsonConvert.DeserializeObject<List<JObject>>(Header.MappingsString ?? "[]")
                        .Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>("Expression"), ExpressionImported = x.Value<string>(Header.AdvancedMappings ? "ExpressionImported" : "Expression"), ExpressionDeleted = x.Value<string>(Header.AdvancedMappings ? "ExpressionDeleted" : "Expression") });

                    foreach (var property in Header.IsExport ? this.GetOtherProperties() : this.GetMyProperties())
                    {
                        // Define a mapping an add it to the collection
                        //
                        var match = mappings.Where(x => x.Property.Equals(property.Key, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                        // Matching on Property ignores case, and only the first match counts; with
                        // no match, all three expressions are null.
                        m_Mappings.Add(SyncMapping.Create(property.Key, property.Value.FullName, match?.Expression, match?.ExpressionImported, match?.ExpressionDeleted, AvailableColumns));
                    }
                }
                // A new read-only copy is returned each time, so callers cannot change the cached
                // list.
                return new ReadOnlyCollection<SyncMapping>(m_Mappings.Cast<SyncMapping>().ToList());
            }
        }

        /// <summary>
        /// Creates the entity through Context, then attaches the header, which every other member
        /// here needs.
        /// </summary>
        public static SyncMappings Create(SyncHeader header)
        {
            var m = Context.Create<SyncMappings>();
            m.Header = header;
            return m;
        }


    }
}
