/*
 * Stores an import, export or delete job definition and runs it. The Type codes I, E and D choose
 * which fields matter. For exports, GetExportItems picks a source query from EntityType, applies
 * PreFilter to the raw entities, projects them through the profile's property mappings and then
 * applies Filter to the projected rows. Export writes that query to a delimited file and DBExport
 * bulk-inserts it into another database. For imports, CreateSource builds a dynamic parameter
 * object from the column definitions, and Import passes it to ImportExecution. Child rows
 * (mappings, columns, automation settings) come through GetReferences, and ToJson/FromJson carry
 * the fields of each type.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Migrations;
using Sydevan.Data;
using System.ComponentModel.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Json = Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sydevan.Asms2.Import;
using ASMS2.Common;
using System.Text;
using Sydevan.Data.Formats;
using Sydevan.Data.Migrations;
using System.Data.Entity;

namespace Sydevan.Asms2.ImportExport
{
    /// <summary>
    /// Persisted in ImportExportProfiles; the overridden Delete shows that columns, mappings and
    /// automation settings are child rows keyed by ProfileId.
    /// </summary>
    [Serializable]
    [Table("ImportExportProfiles")]
    public abstract class ImportExportProfile : Asms2PersistentEntity
    {
        static ImportExportProfile()
        {
        }

        /// <summary>
        /// Source for the Lookup attribute on Type; each Key is a code that Type may hold, and
        /// ToJson/FromJson branch on these codes through Eq.
        /// </summary>
        public static System.Collections.IEnumerable GetImportExportTypes()
        {
            yield return new { Key = "I", Value = "Import" };
            yield return new { Key = "E", Value = "Export" };
            yield return new { Key = "D", Value = "Delete" };
        }

        [ReadOnly(true)]
        [DisplayAttribute(Name = "resx:profileId", Order = 0)]
        public virtual int Id { get; set; }

        /// <summary>
        /// Chooses the branch in ToJson and FromJson; FromJson treats any value other than d or e
        /// as an import, while ToJson serializes null for a value that is not i, e or d.
        /// </summary>
        [Lookup(typeof(ImportExportProfile), nameof(GetImportExportTypes)), ReadOnly(true), DisplayAttribute(Name = "Profile Type", Order = 1)]
        [JsonIgnore]
        public virtual string Type { get; set; }

        [JsonIgnore]
        public virtual string ConnectionString { get; set; }

        [JsonIgnore]
        public virtual string TableName { get; set; }

        [DisplayAttribute(Name = "resx:profileName", Order = 2)]
        public virtual string Name { get; set; }

        /// <summary>
        /// Applied in GetExportItems after the mapping projection, so its expression refers to
        /// mapped property names, not entity properties.
        /// </summary>
        [Browsable(false)]
        public virtual string Filter { get; set; }

        /// <summary>
        /// Applied in GetExportItems before the projection, so its expression refers to properties
        /// of the source entity.
        /// </summary>
        [Browsable(false)]
        public virtual string PreFilter { get; set; }

        [Browsable(false)]
        public virtual string RunSyncIds { get; set; }

        [Browsable(false)]
        public virtual string MatchExisting { get; set; }

        [DisplayAttribute(Name = "resx:createServiceEndpoint", Order = 3)]
        [JsonIgnore]
        public virtual bool CreateServiceEndpoint { get; set; }

        public virtual bool AllowUpdate { get; set; }

        public virtual bool DeleteMissing { get; set; }

        public virtual string Separator { get; set; }

        public virtual bool SkipNullMappings { get; set; }

        [DisplayAttribute(Name = "resx:isDisabled", Order = 8)]
        [ReadOnly(true)]
        [JsonIgnore]
        public virtual bool IsDisabled { get; set; }

        [DisplayAttribute(Name = "resx:createdAt", Order = 9)]
        [ReadOnly(true)]
        [JsonIgnore]
        public virtual DateTime CreatedAt { get; set; }

        [DisplayAttribute(Name = "resx:updatedAt", Order = 9)]
        [ReadOnly(true)]
        [JsonIgnore]
        public virtual DateTime UpdatedAt { get; set; }

        [ReadOnly(true)]
        public virtual string CreatedBy { get; set; }

        [ReadOnly(true)]
        public virtual string UpdatedBy { get; set; }

        /// <summary>
        /// Builds the export query in three stages: pick the source set from EntityType, narrow it
        /// with PreFilter, project it with the mappings and narrow it again with Filter; resultType
        /// stays null except for sheet views.
        /// </summary>
        internal IQueryable GetExportItems()
        {
            IQueryable data = null;
            var entityType = EntityType;
            Type resultType = null;

            // Lookup-table exports encode the table id inside EntityType after the LookupTableItem
            // type name, so only items of that one table are returned.
            if (entityType.StartsWith(typeof(LookupTableItem).FullName))
            {
                var id = Metadata.ParseDataTypeId(entityType);
                data = ObjectQueryExtensions.Rewrite(Asms2DbContext.GetThreadContext().Set<LookupTableItem>().Where(x => x.LookupTableId == id));
            }
            else
            {
                // A positive id means EntityType refers to a PropertySetTable row, whose Type
                // decides which set is queried; otherwise EntityType names a CLR type directly.
                var dataTypeId = Metadata.ParseDataTypeId(entityType);

                if (dataTypeId > 0)
                {
                    var ptt = Asms2DbContext.GetThreadContext().Find<PropertySetTable>(dataTypeId);

                    if (ptt.Type == PropertySetTable.EntityTypes.PROPERTYSET)
                    {
                        // Property sets are reached by the set's name rather than by a typed
                        // DbSet.
                        data = Asms2DbContext.GetThreadContext().Set(ptt.Name);
                    }
                    else if (ptt.Type == PropertySetTable.EntityTypes.PRODUCT)
                    {
                        // Products of every type share one set, so rows are narrowed to the data
                        // type id; locations below work the same way.
                        data = Asms2DbContext.GetThreadContext().Set<Product>().Where(x => x.TypeId == dataTypeId).Rewrite();
                    }
                    else if (ptt.Type == PropertySetTable.EntityTypes.LOCATION)
                    {
                        data = Asms2DbContext.GetThreadContext().Set<Location>().Where(x => x.TypeId == dataTypeId).Rewrite();
                    }
                    else if (typeof(Sydevan.Asms2.Production.ProductionOrder).Accepts(ptt.GetEntityType()))
                    {
                        data = (Asms2DbContext.GetThreadContext().Set(ptt.GetEntityType()) as System.Data.Entity.DbSet).AsNoTracking();
                    }
                    else if (typeof(Sydevan.Asms2.Production.Component).Accepts(ptt.GetEntityType()))
                    {
                        // Components are narrowed by component type through a dynamic string
                        // predicate, e.g. id 7 gives "IdComponentType=7".
                        data = (Asms2DbContext.GetThreadContext().Set(ptt.GetEntityType()) as System.Data.Entity.DbSet).AsNoTracking()
                            .Where("IdComponentType=" + dataTypeId.ToString());
                    }
                    else if (typeof(Sydevan.Asms2.Production.SalesOrder).Accepts(ptt.GetEntityType()))
                    {
                        data = (Asms2DbContext.GetThreadContext().Set(ptt.GetEntityType()) as System.Data.Entity.DbSet).AsNoTracking();
                    }
                    else
                    {
                        // Any other table kind cannot be exported and stops the whole query build.
                        throw new InvalidOperationException("Invalid export entity type: " + EntityType);
                    }
                }

                else
                {
                    // Non-positive ids fall here, where EntityType is resolved straight to a type.
                    var etype = Metadata.ParseDataType(entityType);

                    if (typeof(Sydevan.Asms2.Production.ProductionOrderComponent).Accepts(etype))
                    {
                        // View types have no table of their own, so they are projections built
                        // over the set that backs them.
                        data = (Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Production.ComponentXProductionOrder>() as IQueryable).CreateProjection<Sydevan.Asms2.Production.ProductionOrderComponent>();
                    }
                    else if (typeof(Sydevan.Asms2.Production.LayoutView).Accepts(etype))
                    {
                        data = (Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Production.Layout>() as IQueryable).CreateProjection<Sydevan.Asms2.Production.LayoutView>();
                    }
                    else if (typeof(Sydevan.Asms2.Production.ComponentItemView).Accepts(etype))
                    {
                        data = (Asms2DbContext.GetThreadContext().Set<Sydevan.Asms2.Production.ComponentItem>() as IQueryable).CreateProjection<Sydevan.Asms2.Production.ComponentItemView>();
                    }
                    else if (typeof(Sydevan.Asms2.Optimizer.DefaultSheetsView).Accepts(etype))
                    {
                        data = (Asms2DbContext.GetThreadContext().Set<Product>() as IQueryable).CreateProjection<Sydevan.Asms2.Optimizer.DefaultSheetsView>();
                    }
                    else if (typeof(Sydevan.Asms2.Optimizer.SheetsView).Accepts(etype))
                    {
                        // SheetsView is not projected here; the raw product set is kept and
                        // resultType makes the later Select produce SheetsView rows.
                        resultType = typeof(Sydevan.Asms2.Optimizer.SheetsView);
                        data = Asms2DbContext.GetThreadContext().Set<Product>();
                    }
                    else
                    {
                        // Any other resolved type is queried as-is, without change tracking
                        // because rows are only read.
                        data = (Asms2DbContext.GetThreadContext().Set(etype) as System.Data.Entity.DbSet).AsNoTracking();
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(PreFilter))
            {
                data = data.Where(PreFilter).Rewrite();
            }

            // Projects each row into the mapped properties, whose values come from each mapping's
            // expression; this is why Filter, which runs next, sees mapped names.
            data = data.Select(this.GetPropertyMappings(), resultType);

            if (!string.IsNullOrWhiteSpace(Filter))
            {
                data = data.Where(Filter);
            }

            return data.Rewrite();
        }

        public virtual string EntityType { get; set; }

        public virtual string ViewName { get; set; }

        [NotMapped]
        [Browsable(false)]
        public bool IsLookupTable
        {
            get
            {
                // Returns false when EntityType is null, so unset profiles are never treated as
                // lookup exports.
                return EntityType != null ? EntityType.StartsWith(typeof(LookupTableItem).FullName) : false;
            }
        }

        [Browsable(false)]
        [JsonIgnore]
        public virtual int? EditId { get; set; }

        /// <summary>
        /// OrderByDescending on a boolean puts primary-key targets first, e.g. mappings Name, Id
        /// (key), Code come out as Id, Name, Code.
        /// </summary>
        public List<PropertyMapping> GetPropertyMappings(Type entityType)
        {
            return GetReferences<ImportExportMapping>()
                    .Select((Func<ImportExportMapping, PropertyMapping>)(x => new PropertyMapping(entityType, x.Property, x.Expression)))
                    .OrderByDescending(x => x.TargetProperty.IsPrimaryKey()).ToList();
        }

        public Dictionary<string, string> GetPropertyMappings()
        {
            // Keyed by target property, so two mappings for the same property make ToDictionary
            // throw.
            return GetReferences<ImportExportMapping>().ToDictionary(x => x.Property, x => x.Expression);
        }

        public IEnumerable<ImportExportMapping> GetMappings()
        {
            return GetReferences<ImportExportMapping>();
        }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public IEnumerable<ImportExportColumn> Columns { get { return GetReferences<ImportExportColumn>(); } }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public ImportExportAutomatizationSettings AutomatizationSettings { get { return GetReferences<ImportExportAutomatizationSettings>().FirstOrDefault(); } }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public IEnumerable<ImportParameter> Parameters
        {
            get
            {
                // User-input columns become parameters, except the source file column (matched
                // ignoring case), which Import fills itself.
                return Columns.Where(x => x.IsUserInput && !ImportExecution.SourceFileColumnName.Equals(x.Name, StringComparison.InvariantCultureIgnoreCase)).Select(x => ImportParameter.Create(x.Name, x.DataType, x.Ordinal, x.DefaultValue));
            }
        }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public IEnumerable<SourceColumn> DataColumns
        {
            get
            {
                // Non-input columns are the data read from the file, returned in Ordinal order.
                return Columns.Where(x => !x.IsUserInput).Select(x => SourceColumn.Create(x.Name, x.DataType, x.Ordinal)).OrderBy(x => x.Ordinal);
            }
        }

        /// <summary>
        /// Filled by CreateSource with the column names, minus file-typed columns.
        /// </summary>
        public List<string> AvailableColumns { get; set; }

        /// <summary>
        /// Creates a runtime-derived ImportSource with one property per column in Ordinal order,
        /// then attaches UI rules and default values to it.
        /// </summary>
        public ImportSource CreateSource()
        {
            var cols = GetReferences<ImportExportColumn>().OrderBy(x => x.Ordinal).Select(x => new { Column = x, x.Name, x.DataType }).ToList();
            AvailableColumns = cols.Select(x => x.Name).ToList();
            var imp = DynamicProxies.CreateDerivedTypeInstance<ImportSource>(cols.Select(x => new KeyValuePair<string, string>(x.Name, x.DataType)).ToList());
            imp.Separator = Separator;
            var rules = Context.GetRules(imp);

            foreach (var c in cols)
            {
                // File-typed columns get a file editor with a filter from their data type and are
                // dropped from AvailableColumns, since they hold the file itself rather than data.
                if (DataTypes.GetType(c.DataType) == typeof(FileParser))
                {
                    AvailableColumns.Remove(c.Name);
                    rules.SetPropertyMetadata(c.Name, new PropertyMetadataAttribute
                    {
                        Editor = PropertyEditor.File,
                        Filter = DataTypes.GetFilterFromType(c.DataType)
                    });
                }

                // Only user-input columns stay visible; data columns are hidden from the form.
                if (!c.Column.IsUserInput)
                {
                    rules.Hide(c.Name);
                }
            }

            // Defaults are evaluated in a second pass after the rules are set; a failing
            // expression is logged and that property keeps no default, while the other columns
            // still get theirs.
            foreach (var c in cols)
            {
                if (!string.IsNullOrEmpty(c.Column.DefaultValue))
                {
                    try
                    {
                        var value = Context.Evaluator(c.Column.DefaultValue, null);
                        imp.SetValue(c.Column.Name, value);
                    }
                    catch (Exception ex)
                    {
                        ASMS2.Common.Logger.Error(ex);
                    }
                }
            }

            return imp;
        }

        /// <summary>
        /// Builds a new profile that has not been saved, reading only the fields that matter for
        /// its type code.
        /// </summary>
        public static ImportExportProfile FromJson(string json)
        {
            var profile = Context.Create<ImportExportProfile>();
            var jobj = JsonConvert.DeserializeObject<JObject>(json);
            profile.Name = jobj.Value<string>("Name");
            profile.Type = jobj.Value<string>("Type");
            profile.EntityType = jobj.Value<string>("EntityType");
            profile.CreateServiceEndpoint = jobj.Value<bool>("CreateServiceEndpoint");
            if (profile.Type.Eq("d"))
            {
                profile.Filter = jobj.Value<string>("Filter");
            }
            else if (profile.Type.Eq("e"))
            {
                profile.Filter = jobj.Value<string>("Filter");
                profile.ConnectionString = jobj.Value<string>("ConnectionString");
                profile.TableName = jobj.Value<string>("TableName");
                // The reference collection is cast to IList so the new mappings are added to this
                // profile's own children.
                var mappings = (System.Collections.IList)profile.GetReferences<ImportExportMapping>();
                foreach (JObject m in jobj.Value<JArray>("Mappings"))
                {
                    var mapping = Context.Create<ImportExportMapping>();
                    mapping.Property = m.Value<string>("Property");
                    mapping.Expression = m.Value<string>("Expression");
                    mappings.Add(mapping);
                }
            }
            else
            {
                profile.MatchExisting = jobj.Value<string>("MatchExisting");
                profile.AllowUpdate = jobj.Value<bool>("AllowUpdate");
                profile.SkipNullMappings = jobj.Value<bool>("SkipNullMappings");
                profile.ViewName = jobj.Value<string>("ViewName");
                // Separator is read only when present, so older JSON without it leaves the
                // property unset.
                if (jobj.ContainsKey("Separator"))
                {
                    profile.Separator = jobj.Value<string>("Separator");
                }
                var mappings = (System.Collections.IList)profile.GetReferences<ImportExportMapping>();
                foreach (JObject m in jobj.Value<JArray>("Mappings"))
                {
                    var mapping = Context.Create<ImportExportMapping>();
                    mapping.Property = m.Value<string>("Property");
                    mapping.Expression = m.Value<string>("Expression");
                    mappings.Add(mapping);
                }
                var columns = (System.Collections.IList)profile.GetReferences<ImportExportColumn>();
                foreach (JObject m in jobj.Value<JArray>("Columns"))
                {
                    var column = Context.Create<ImportExportColumn>();
                    column.Name = m.Value<string>("Name");
                    column.DataType = m.Value<string>("DataType");
                    column.IsUserInput = m.Value<bool>("IsUserInput");
                    column.Ordinal = m.Value<int>("Ordinal");
                    column.DefaultValue = m.Value<string>("DefaultValue");
                    columns.Add(column);
                }
            }

            return profile;
        }

        /// <summary>
        /// Writes the export query to a UTF-8 file with a header row and double quotes as the
        /// qualifier, and returns FlatFileParser.Save's result.
        /// </summary>
        internal static int Export(int id, string filename, string separator)
        {
            var profile = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(id);

            using (var writer = new StreamWriter(File.Create(filename), Encoding.UTF8))
            {
                var imp = new FlatFileParser()
                {
                    ColumnsInFirstRow = true,
                    ColumnQualifier = '\"',
                    ColumnSplitChar = (((separator ?? "").Trim()) + "\t")[0],
                    FixedColumns = true,
                    TrimWhiteSpace = false,
                    RowSplitChars = "\r\n",
                    Name = "Custom delimited file"
                };

                return imp.Save(writer, profile.GetExportItems());
            }
        }

        /// <summary>
        /// Import profiles run through ImportExecution on the given file, as the automatic
        /// importer does. Returns the value from ImportResults.Save.
        /// </summary>
        internal static int Import(int id, string filename)
        {
            var execution = Context.Create<Sydevan.Asms2.Import.ImportExecution>();
            execution.ImportProfileId = id;
            // CreateSource evaluates the column defaults first; the next line then sets the file
            // name, overriding any default on the source file column.
            execution.Parameters = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(id).CreateSource();
            execution.Parameters.SetValue(Sydevan.Asms2.Import.ImportExecution.SourceFileColumnName, filename);
            return execution.Preview().Save();
        }

        /// <summary>
        /// Runs the delete profile through DeleteExecution and returns how many rows it reports
        /// deleted.
        /// </summary>
        internal static int Delete(int id)
        {
            var de = Context.Create<Delete.DeleteExecution>();
            de.ExportProfileId = id;
            return de.GetResult().Deleted;
        }

        internal static int DBExport(int id)
        {
            var profile = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(id);
            var db = SqlDatabase.Open(profile.ConnectionString);
            // Rows are materialized once, so the returned count matches the rows handed to
            // BulkInsert.
            var items = profile.GetExportItems().ToLocalList();

            // Inserts into TableName on the database from the profile's own ConnectionString, not
            // the application context.
            db.BulkInsert(profile.TableName, new ObjectDataReader(items));

            return items.Count;
        }

        /// <summary>
        /// Serializes only the fields that belong to the profile's type; an unknown type serializes
        /// null.
        /// </summary>
        public string ToJson()
        {
            object data = null;

            if (this.Type.Eq("i"))
            {
                data = new
                {
                    Name = Name,
                    Type = Type,
                    EntityType = EntityType,
                    AllowUpdate = AllowUpdate,
                    SkipNullMappings = SkipNullMappings,
                    ViewName = ViewName,
                    MatchExisting = MatchExisting,
                    Columns = Columns.Select(x => new
                    {
                        x.Name,
                        x.DataType,
                        x.IsUserInput,
                        x.DefaultValue,
                        x.Ordinal
                    }),
                    CreateServiceEndpoint = CreateServiceEndpoint,
                    Mappings = GetMappings().Select(x => new
                    {
                        x.Property,
                        x.Expression,
                    }),
                    Separator = Separator
                };
            }
            else if (this.Type.Eq("e"))
            {
                data = new
                {
                    Name = Name,
                    Type = Type,
                    EntityType = EntityType,
                    Filter = Filter,
                    ConnectionString = this.ConnectionString,
                    TableName = this.TableName,
                    CreateServiceEndpoint = this.CreateServiceEndpoint,
                    Mappings = GetMappings().Select(x => new
                    {
                        x.Property,
                        x.Expression,
                    })
                };
            }
            else if (this.Type.Eq("d"))
            {
                data = new
                {
                    Name = Name,
                    Type = Type,
                    EntityType = EntityType,
                    Filter = Filter,
                    CreateServiceEndpoint = CreateServiceEndpoint
                };
            }

            return JsonConvert.SerializeObject(data);
        }

        public static void Delete(int id, string type)
        {
            var dc = Asms2DbContext.GetThreadContext();
            // Single throws when no profile matches both id and type, so a mismatched type never
            // deletes anything; the match is then removed through the overridden Delete.
            dc.Set<ImportExportProfile>().Single(x => x.Id == id && x.Type == type).Delete();
        }

        /// <summary>
        /// Loads this profile's row in a separate context and saves it again as a new entity; the
        /// name gets "Copy" appended with no space, e.g. "Stock" becomes "StockCopy".
        /// </summary>
        public ImportExportProfile Copy()
        {
            using (var dc = Asms2DbContext.CreateContext())
            {
                var prof = dc.Set<ImportExportProfile>().Single(x => x.Id == Id);
                prof.Name = prof.Name + "Copy";
                prof.GetMappings();
                prof.Columns.ToString();
                // Marking the loaded entity Added makes SaveChanges insert it as a new row instead
                // of updating the existing one.
                dc.Entry(prof).State = EntityState.Added;
                dc.SaveChanges();
                return prof;
            }
        }

        /// <summary>
        /// Flips IsDisabled only when value differs from it; a null value never equals a bool, so
        /// null always toggles, e.g. false with null gives true.
        /// </summary>
        public static void SetDisabled(int id, string type, bool? value)
        {
            using (var dc = Asms2DbContext.CreateContext())
            {
                var prof = dc.Set<ImportExportProfile>().Single(x => x.Id == id && x.Type == type);
                if (value != prof.IsDisabled)
                {
                    dc.Entry(prof).State = EntityState.Unchanged;
                    prof.IsDisabled = !prof.IsDisabled;
                    dc.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the children before the profile in one parameterized batch and returns the
        /// affected-row figure ExecuteSqlCommand reports.
        /// </summary>
        public override int Delete()
        {
            using (var dc = Asms2DbContext.CreateContext())
            {
                return dc.Database.ExecuteSqlCommand(@"DELETE FROM ImportExportColumns WHERE ProfileId = {0}
DELETE FROM ImportExportMappings WHERE ProfileId = {0}
DELETE FROM ImportExportAutomatizationSettings WHERE ProfileId = {0}
DELETE FROM ImportExportProfiles WHERE Id = {0}
", Id);
            }
        }
    }
}
