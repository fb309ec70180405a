/*
 * Holds the column mappings for one export, tied to an ExportHeader that names the entity type,
 * target table and connection. Mappings is built on first read. A new profile with no saved
 * mappings starts from default mappings, or else from one mapping per available column. Any other
 * profile reloads its saved mappings. The entity type is resolved through Metadata and its
 * CustomViewAttribute into the query and view types handed to each mapping. A validation rule
 * requires at least one mapping with a column name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using Sydevan.Data.Business;
using Sydevan.Data.Migrations;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Formats;
using Sydevan.Data;
using Sydevan;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Export;
using Sydevan.Asms2.Migrations;

namespace Sydevan.Asms2.Export
{
    public class ExportMappings : BusinessEntity
    {
        static ExportMappings()
        {
            // The rule fails when Mappings is empty or every entry has a blank ColumnName.
            Context.AddValidationRule((ExportMappings x) => x.Mappings, x => x.Mappings.Any(y => !string.IsNullOrWhiteSpace(y.ColumnName)), "Please define at least one mapping");
        }

        [Browsable(false)]
        [Newtonsoft.Json.JsonIgnore]
        public ExportHeader Header { get; set; }

        public static ExportMappings Create(ExportHeader header)
        {
            var mappings = Context.Create<ExportMappings>();
            mappings.Header = header;
            return mappings;
        }

        /// <summary>
        /// Available target columns.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> TargetColumns
        {
            get
            {
                // Names are listed only when ParseDataTypeId gives 0 and the type has a
                // CustomViewAttribute. The list holds the type's public properties without
                // JsonIgnore, sorted by name.
                if (Metadata.ParseDataTypeId(Header.EntityType) == 0)
                {
                    var type = Metadata.ParseDataType(Header.EntityType);
                    var view = type.GetCustomAttr<CustomViewAttribute>();
                    if (view != null)
                        return type.GetProperties()
                            .Where(x => x.GetCustomAttr<JsonIgnoreAttribute>() == null)
                            .Select(x => x.Name)
                            .OrderBy(x => x)
                            .ToList();
                }
                return Enumerable.Empty<string>();
            }
        }

        [Browsable(false)]
        public List<KeyValuePair<string, string>> DefaultMappings
        {
            get
            {

                // A header naming both a table and a connection string is checked first. The table
                // is matched against schema.name ignoring case, so dbo.Orders matches DBO.ORDERS.
                // Each of its columns becomes an entry with a null value. If no table matches, the
                // entity defaults below are used.
                if (!string.IsNullOrWhiteSpace(Header.TableName) && !string.IsNullOrWhiteSpace(Header.ConnectionString))
                {
                    var schema = SqlDatabase.Open(Header.ConnectionString, null, null, null).GetSchema().FirstOrDefault(x => (x.Schema + "." + x.Name).Equals(Header.TableName, StringComparison.OrdinalIgnoreCase));
                    if (schema != null)
                        return schema.Columns.Select(x => new KeyValuePair<string, string>(x.Name, null)).ToList();
                }

                if (Metadata.ParseDataTypeId(Header.EntityType) == 0)
                {
                    var type = Metadata.ParseDataType(Header.EntityType);
                    var view = type.GetCustomAttr<CustomViewAttribute>();
                    var queryType = this.QueryType;
                    // Only properties whose DefaultMappingAttribute.Find gives a non-blank value
                    // for the current query type are kept, paired with that value.
                    if (view != null)
                        return type.GetProperties()
                            .Where(x => x.GetCustomAttr<JsonIgnoreAttribute>() == null && x.GetCustomAttr<DefaultMappingAttribute>() != null && !string.IsNullOrWhiteSpace(x.GetCustomAttr<DefaultMappingAttribute>().Find(queryType)))
                            .Select(x => new KeyValuePair<string, string>(x.Name, x.GetCustomAttr<DefaultMappingAttribute>().Find(queryType)))
                            .OrderBy(x => x.Key)
                            .ToList();
                }
                return Enumerable.Empty<KeyValuePair<string, string>>().ToList();
            }
        }

        /// <summary>
        /// Resolves the type mappings are built against. A type without a custom view is returned
        /// unchanged. A view with Include entries maps to the thread context's derived type, and
        /// any other view maps to the persistent type registered for view.Path.
        /// </summary>
        Type QueryType
        {
            get
            {
                var type = Metadata.ParseDataType(Header.EntityType);
                var view = type.GetCustomAttr<CustomViewAttribute>();
                if (view != null)
                {
                    if (view.Include.Length > 0)
                        type = DynamicDbContext.GetThreadContext().GetDerivedType(type);
                    else
                        type = Context.GetPersistentType(view.Path);
                }
                return type;
            }
        }

        /// <summary>
        /// The entity type itself when it has a custom view, otherwise null.
        /// </summary>
        Type ViewType
        {
            get
            {
                var type = Metadata.ParseDataType(Header.EntityType);
                var view = type.GetCustomAttr<CustomViewAttribute>();
                if (view != null)
                    return type;
                return null;
            }
        }

        [Browsable(false)]
        public IEnumerable<string> AvailableColumns
        {
            get
            {
                if (Metadata.ParseDataTypeId(Header.EntityType) == 0)
                {
                    var type = Metadata.ParseDataType(Header.EntityType);
                    var view = type.GetCustomAttr<CustomViewAttribute>();

                    if (view != null)
                    {
                        if (view.Include.Length > 0)
                            type = Asms2DbContext.GetThreadContext().GetDerivedType(type);
                        else
                            type = Context.GetPersistentType(view.Path);

                        // Visible properties of the resolved type are merged with the names
                        // PropertySetTable defines for it under Export. Union drops duplicate
                        // names, and AutoId is then removed.
                        var rules = Context.GetRules(type);
                        var columns = rules.GetVisibleProperties().Select(x => x.Name).Union(PropertySetTable.GetDefinedProperties(rules.EntityType, "Export")).ToList();
                        columns.Remove("AutoId");
                        return columns.AsEnumerable().OrderBy(x => x);
                    }
                }
                // Types without a custom view list only the Export-defined properties of the
                // header's entity type.
                var columns2 = PropertySetTable.GetDefinedProperties(Header.EntityType, "Export").ToList();
                columns2.Remove("AutoId");
                return columns2.AsEnumerable().OrderBy(x => x);
            }
        }

        private ObservableCollection<ExportMapping> m_Mappings;
        public virtual ObservableCollection<ExportMapping> Mappings
        {
            get
            {
                // Built once and cached, so later changes to Header do not rebuild the list.
                if (m_Mappings == null)
                {
                    var qType = QueryType;
                    var vType = ViewType;

                    // When defaults exist, a non-blank DefaultFilter on the custom view also
                    // replaces the new profile's filter.
                    if (Header.Profile.IsNew && !Header.Profile.GetMappings().Any())
                    {
                        var mappings = DefaultMappings;
                        if (mappings.Any())
                        {
                            var customView = Metadata.ParseDataType(Header.EntityType).GetCustomAttr<CustomViewAttribute>();
                            if (customView != null && !string.IsNullOrWhiteSpace(customView.DefaultFilter))
                                Header.Profile.Filter = customView.DefaultFilter;

                            m_Mappings = new ObservableCollection<ExportMapping>(mappings.Select(x => ExportMapping.Create(x.Key, null, x.Value, qType, vType)));
                        }
                        else
                            m_Mappings = new ObservableCollection<ExportMapping>(AvailableColumns.Select(x => ExportMapping.Create(x, null, x, qType, vType)));
                    }
                    else
                    {
                        var mappings = Header.Profile.GetMappings().Select(x => ExportMapping.Create(x.Property, null, x.Expression, qType, vType)).ToList();
                        m_Mappings = new ObservableCollection<ExportMapping>(mappings);
                    }

                    // For each Add event, the first added ExportMapping receives the current query
                    // and view types.
                    m_Mappings.CollectionChanged += (s, e) =>
                    {
                        if (e.Action == NotifyCollectionChangedAction.Add)
                        {
                            e.NewItems.OfType<ExportMapping>().First().QueryType = QueryType;
                            e.NewItems.OfType<ExportMapping>().First().ViewType = ViewType;
                        }
                    };
                }
                return m_Mappings;
            }
        }
    }
}
