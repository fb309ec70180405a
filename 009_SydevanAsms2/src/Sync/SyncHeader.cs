/*
 * Holds the editable form of a stored sync profile and keeps it consistent as properties change.
 * The static constructor registers triggers and visibility rules on Context that react to edits.
 * They read a sample flat file's header row into SourceColumns, list ODBC tables, hide fields that
 * do not apply, and copy a stored SyncProfile when ProfileId is set. Save writes the fields back
 * to a new or existing SyncProfile row, storing the source columns and non-empty mappings as JSON.
 * FromJson builds a profile from a JSON object and copies it onto a new header. Mappings is
 * created lazily by GetMappings, and Save reads it directly, so one of those loading paths must
 * have run first.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Formats;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;

namespace Sydevan.Asms2.Sync
{
    public class SyncHeader : BusinessEntity
    {
        static SyncHeader()
        {
            // Runs whenever the sample file exists: the separator and first line are used to
            // detect the format, and the whole UTF-8 text is parsed. Only the first parsed row is
            // read, as the header, and each escaped cell becomes a string-typed source column.
            Context.AddTrigger<SyncHeader>(x => File.Exists(x.SampleFileName), x =>
           {
               x.SourceColumns.Clear();

               // SourceColumns is cleared before this check, so a file that is gone when the
               // action runs leaves no columns rather than stale ones.
               if (File.Exists(x.SampleFileName))
               {
                   foreach (var c in FlatFileParser.Autodetect(File.ReadLines(x.SampleFileName).First(), x.Separator).Parse(File.ReadAllText(x.SampleFileName, Encoding.UTF8)).First())
                   {
                       var col = FlatFileParser.EscapeColumn(c);
                       x.SourceColumns.Add(new SyncSourceColumn { Name = col, DataType = typeof(string).FullName });
                   }
               }
           });

            // A bool's ToString is "True" or "False", never empty, so this condition always holds.
            // The action resets mappings only when Mappings has already been created.
            Context.AddTrigger<SyncHeader>(x => x.IsExport.ToString() != "", x => { x.Mappings?.ResetMappings(); });

            // Choosing an ODBC data source reloads the list of tables that the OdbcTable lookup
            // offers.
            Context.AddTrigger<SyncHeader>(x => !String.IsNullOrEmpty(x.OdbcDataSource), LoadOdbcDataSource);

            // The flat-file fields (columns, separator, sample file) are shown only when neither a
            // view nor an ODBC table is chosen.
            Context.AddVisibilityRule<SyncHeader>(x => x.SourceColumns, x => string.IsNullOrWhiteSpace(x.ViewName) && string.IsNullOrWhiteSpace(x.OdbcTable), null);
            Context.AddVisibilityRule<SyncHeader>(x => x.Separator, x => string.IsNullOrWhiteSpace(x.ViewName) && string.IsNullOrWhiteSpace(x.OdbcTable), null);
            Context.AddVisibilityRule<SyncHeader>(x => x.SampleFileName, x => string.IsNullOrWhiteSpace(x.ViewName) && string.IsNullOrWhiteSpace(x.OdbcTable), null);

            //sql
            Context.AddVisibilityRule<SyncHeader>(x => x.ExecuteHostName, x => !string.IsNullOrWhiteSpace(x.ViewName), null);
            // PollingInterval and ExecuteHostName apply only to the view source. The next trigger
            // clears them again when the view is blanked.
            Context.AddVisibilityRule<SyncHeader>(x => x.PollingInterval, x => !string.IsNullOrWhiteSpace(x.ViewName), null);
            // A view supplies its own columns, so any file-derived columns are dropped.
            Context.AddTrigger<SyncHeader>(x => !string.IsNullOrWhiteSpace(x.ViewName), x => x.SourceColumns.Clear());
            Context.AddTrigger<SyncHeader>(x => string.IsNullOrWhiteSpace(x.ViewName), x => { x.PollingInterval = TimeSpan.Zero;  x.ExecuteHostName = ""; });

            // Setting a positive ProfileId loads that profile through the thread's context and
            // copies it onto the header. If no row has that id, FirstOrDefault returns null and
            // the header is left unchanged.
            Context.AddTrigger<SyncHeader>(x => x.ProfileId > 0, x =>
            {
                var sp = Asms2DbContext.GetThreadContext().Set<SyncProfile>().FirstOrDefault(s => s.Id == x.ProfileId);

                if (sp != null)
                {
                    x.OdbcDataSource = sp.OdbcDataSource;
                    x.IsExport = sp.IsExport;
                    x.OdbcTable = sp.OdbcTable;
                    x.Name = sp.Name;
                    x.ViewName = sp.ViewName;
                    x.AdvancedMappings = sp.AdvancedMappings;
                    x.ExtendedLog = sp.ExtendedLog;
                    x.PollingInterval = sp.PollingInterval;
                    x.MappingsString = sp.Mappings;
                    x.ExecuteHostName = sp.ExecuteHostName;
                    x.EntityType = sp.EntityType;
                    x.MissingBehaviour = sp.MissingBehaviour;
                    x.Separator = sp.Separator;

                    // GetMappings runs only after every scalar field, including MappingsString,
                    // has been copied, so SyncMappings.Create sees the loaded values.
                    var mappings = x.GetMappings();
                    mappings.DeleteFilter = sp.DeleteFilter;
                    mappings.OtherKeyFormula = sp.OtherKeyFormula;
                    mappings.DataSourceFilter = sp.DataSourceFilter;
                    // Stored columns are restored only for non-view sources, because the view
                    // trigger clears them anyway.
                    if (!string.IsNullOrWhiteSpace(sp.Columns) && string.IsNullOrWhiteSpace(x.ViewName))
                    {
                        foreach (var c in JsonConvert.DeserializeObject<List<SyncSourceColumn>>(sp.Columns))
                        {
                            // Columns whose data type resolves to null or to object are dropped. A
                            // column whose type resolves to a concrete type such as System.String
                            // is kept.
                            if ((c.GetDataType() ?? typeof(object)) != typeof(object))
                            {
                                x.SourceColumns.Add(c);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Replaces SourceColumns with the columns of OdbcTable on the chosen DSN, naming each by
        /// its key and typing it by the full name of its CLR type.
        /// </summary>
        private static void LoadColumns(SyncHeader x)
        {
            x.SourceColumns.Clear();
            var context = new OdbcContext { Dsn = x.OdbcDataSource };
            var columns = context.GetColumns(x.OdbcTable);
            x.SourceColumns.AddRange(columns.Select(c => new SyncSourceColumn { Name = c.Key, DataType = c.Value.FullName }));
        }

        /// <summary>
        /// Clears and refills OdbcTables with the table names that the DSN reports.
        /// </summary>
        private static void LoadOdbcDataSource(SyncHeader obj)
        {
            obj.OdbcTables.Clear();
            var context = new OdbcContext { Dsn = obj.OdbcDataSource };
            obj.OdbcTables.AddRange(context.GetTables());
        }

        /// <summary>
        /// Zero or less means the header has no stored profile yet, and Save adds a new row. A
        /// positive value both loads the profile (trigger) and selects the row to update in Save.
        /// </summary>
        [Browsable(false)]
        public virtual int ProfileId
        {
            get; set;
        }
        public virtual bool IsExport
        {
            get; set;
        }
        [Display(Name = "resx:name")]
        public virtual string Name
        {
            get; set;
        }

        [Lookup(typeof(Metadata), "GetAllEntityTypes")]
        [Display(Name = "resx:entityType")]
        public virtual string EntityType { get; set; }
            
        /// <summary>
        /// True when EntityType starts with the full name of LookupTableItem, so any type name that
        /// begins with that prefix also counts. A null EntityType gives false.
        /// </summary>
        [Display(Name = "resx:isLookup")]
        public bool IsLookupTable
        {
            get
            {
                return EntityType != null && EntityType.StartsWith(typeof(LookupTableItem).FullName);
            }
        }

        /// <summary>
        /// Lookup source for MissingBehaviour. Each entry's Display and Value are the same string.
        /// </summary>
        public static IEnumerable GetMissingBehaviours()
        {
            yield return new { Display = "None", Value = "None" };
            yield return new { Display = "Delete", Value = "Delete" };
        }

        [Lookup(typeof(SyncHeader), "GetMissingBehaviours")]
        public virtual string MissingBehaviour { get; set; }

        [Display(Name = "resx:advancedMappings")]
        public virtual bool AdvancedMappings { get; set; }

        [Display(Name = "resx:extendedLog")]
        public virtual bool ExtendedLog { get; set; }

        [Lookup(typeof(Metadata), "GetViewNames")]
        [Display(Name = "resx:viewName")]
        [AcceptNull]
        public virtual string ViewName { get; set; }

        [Display(Name = "resx:OdbcDataSource")]
        [AcceptNull]
        public virtual string OdbcDataSource { get; set; }

        [AcceptNull]
        [Lookup("this:OdbcTables", null, AllowMissingValues = true)]
        [Display(Name = "resx:OdbcTableOrQuery")]
        [PropertyMetadata(Editor = PropertyEditor.QueryBuilder)]
        public virtual string OdbcTable { get; set; }

        /// <summary>
        /// Filled by LoadOdbcDataSource and used as the lookup list for OdbcTable. Values outside
        /// the list are allowed, so a query can be typed in.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<string> OdbcTables { get; } = new ObservableCollection<string>();

        [Lookup(typeof(Metadata), "GetHostName", AllowMissingValues = true, Combo = true)]
        public virtual string ExecuteHostName { get; set; }
        /// <summary>
        /// Reset to zero by the trigger whenever ViewName is blank.
        /// </summary>
        public TimeSpan PollingInterval { get; set; }
        public virtual string Separator { get; set; }

        public ObservableCollection<SyncSourceColumn> SourceColumns { get; set; } = new ObservableCollection<SyncSourceColumn>();

        [PropertyMetadata(Editor = PropertyEditor.SaveFile)]
        [Display(Name = "resx:sampleFile")]
        public virtual string SampleFileName { get; set; }

        [Browsable(false)]
        public SyncMappings Mappings { get; set; }

        /// <summary>
        /// Raw mappings JSON as copied from the stored profile, set only inside this assembly.
        /// </summary>
        [Browsable(false)]
        public String MappingsString
        {
            get; internal set;
        }
        /// <summary>
        /// Creates the mappings from this header on first call and caches them in Mappings, so
        /// later calls return the same object.
        /// </summary>
        public SyncMappings GetMappings()
        {

            return Mappings ?? (Mappings = SyncMappings.Create(this));
        }

        /// <summary>
        /// Uses a fresh database context. An existing profile is fetched with First, which throws
        /// if the id is missing, and is marked Modified. Otherwise a new row is added. Returns the
        /// count from SaveChanges.
        /// </summary>
        public override int Save()
        {
            using (var db = Asms2DbContext.CreateContext())
            {
                SyncProfile sp = null;
                if (ProfileId > 0)
                {
                    sp = db.Set<SyncProfile>().First(x => x.Id == this.ProfileId);
                    db.Entry(sp).State = EntityState.Modified;
                }
                else
                {
                    sp = db.AddNew<SyncProfile>();
                }

                sp.IsExport = IsExport;
                sp.OdbcDataSource = OdbcDataSource;
                sp.OdbcTable = OdbcTable;
                sp.Name = this.Name;
                sp.AdvancedMappings = this.AdvancedMappings;
                sp.ExtendedLog = this.ExtendedLog;
                sp.ExecuteHostName = this.ExecuteHostName;
                sp.DeleteFilter = this.Mappings.DeleteFilter;
                sp.PollingInterval = this.PollingInterval;
                sp.EntityType = this.EntityType;
                sp.MissingBehaviour = this.MissingBehaviour;
                sp.OtherKeyFormula = this.Mappings.OtherKeyFormula;
                sp.DataSourceFilter = this.Mappings.DataSourceFilter;
                sp.ViewName = this.ViewName;
                sp.Separator = this.Separator;

                // All current source columns are stored, whatever their data type.
                sp.Columns = JsonConvert.SerializeObject(this.SourceColumns);
                // Rows with a blank source, imported and deleted expression are not stored.
                // Without advanced mappings, imported and deleted both take the source expression.
                // For example, {target A, source B, imported C} becomes {A, B, B, B}.
                sp.Mappings = JsonConvert.SerializeObject(
                    this.Mappings.Mappings
                        .Where(x => !String.IsNullOrWhiteSpace(x.SourceColumn) || !String.IsNullOrWhiteSpace(x.SourceImported) ||
                            !String.IsNullOrWhiteSpace(x.SourceDeleted))
                        .Select(x => new { target = x.TargetColumn, source = x.SourceColumn, imported = sp.AdvancedMappings ? x.SourceImported : x.SourceColumn,
                            deleted = sp.AdvancedMappings ? x.SourceDeleted : x.SourceColumn }));
                return db.SaveChanges();
            }
        }

        /// <summary>
        /// Reads known keys from a JSON object into a fresh SyncProfile, then copies that profile
        /// onto a new header the same way the ProfileId trigger does.
        /// </summary>
        public static SyncHeader FromJson(string json)
        {
            var p = Context.Create<SyncProfile>();
            var jo = JsonConvert.DeserializeObject<JObject>(json);
            p.Name = jo.Value<string>("Name");
            p.IsExport = jo.Value<bool>("IsExport");
            p.OdbcTable = jo.Value<string>("OdbcTable");
            p.OdbcDataSource = jo.Value<string>("OdbcDataSource");
            p.EntityType = jo.Value<string>("EntityType");
            p.ViewName = jo.Value<string>("ViewName");
            p.OtherKeyFormula = jo.Value<string>("OtherKeyFormula");
            p.Mappings = jo.Value<string>("Mappings");
            p.ExtendedLog = jo.Value<bool>("ExtendedLog");
            p.Columns = jo.Value<string>("Columns");
            p.MissingBehaviour = jo.Value<string>("MissingBehaviour");
            p.AdvancedMappings = jo.Value<bool>("AdvancedMappings");
            p.DeleteFilter = jo.Value<string>("DeleteFilter");
            p.DataSourceFilter = jo.Value<string>("DataSourceFilter");
            // Separator is optional in the JSON. When the key is absent, the separator is null.
            p.Separator = jo.ContainsKey("Separator") ? jo.Value<string>("Separator") : null;
            
            // The profile's fields are copied onto the header.
            var h = Context.Create<SyncHeader>();
            h.OdbcDataSource = p.OdbcDataSource;
            h.IsExport = p.IsExport;
            h.OdbcTable = p.OdbcTable;
            h.Name = p.Name;
            h.ViewName = p.ViewName;
            h.AdvancedMappings = p.AdvancedMappings;
            h.ExtendedLog = p.ExtendedLog;

            // PollingInterval and ExecuteHostName are not read from the JSON, so the header gets
            // whatever the freshly created profile holds.
            h.PollingInterval = p.PollingInterval;
            h.MappingsString = p.Mappings;
            h.ExecuteHostName = p.ExecuteHostName;
            h.EntityType = p.EntityType;
            h.MissingBehaviour = p.MissingBehaviour;
            h.Separator = p.Separator;
            // As in the ProfileId trigger, mappings are built only after the scalar fields are
            // set.
            var mappings = h.GetMappings();
            mappings.DeleteFilter = p.DeleteFilter;
            mappings.OtherKeyFormula = p.OtherKeyFormula;
            mappings.DataSourceFilter = p.DataSourceFilter;
            // The same column filter as the ProfileId trigger applies: columns are restored only
            // without a view, and only those with a concrete data type.
            if (!String.IsNullOrWhiteSpace(p.Columns) && String.IsNullOrWhiteSpace(h.ViewName))
            {
                foreach (var c in JsonConvert.DeserializeObject<List<SyncSourceColumn>>(p.Columns))
                {
                    if ((c.GetDataType() ?? typeof(object)) != typeof(object))
                    {
                        h.SourceColumns.Add(c);
                    }
                }
            }

            return h;
        }
    }
}
