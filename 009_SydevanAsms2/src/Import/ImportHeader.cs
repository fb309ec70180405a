/*
 * Lets a user edit one import profile (an ImportExportProfile held in Profile) and saves it back
 * to the database. Most properties read and write Profile directly, so ProfileId must be set first
 * to load or create it; only SampleFileName, HasDataSource, HasParameters and the child objects
 * live on the header alone. The static constructor registers rules and triggers with Context that
 * rebuild SourceColumns from a sample flat file or from the persistent type named by ViewName.
 * Save validates, enforces the licensed profile limit, then brings the stored columns, mappings
 * and automatization settings in line with the in-memory state inside a fresh context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Formats;
using Sydevan.Data.Metadata;
using ASMS2.Licensing;

namespace Sydevan.Asms2.Import
{
    /// <summary>
    /// Parameters, Mappings and AutomatizationSettings must be filled through their Init methods
    /// before Save, which dereferences Mappings and AutomatizationSettings on every call.
    /// </summary>
    public class ImportHeader : BusinessEntity
    {
        /// <summary>
        /// The comparer ignores case, so any casing of the source-file column name counts as a
        /// member.
        /// </summary>
        public static readonly HashSet<string> IgnoreColumns = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
            ImportExecution.SourceFileColumnName
        };

        /// <summary>
        /// Built lazily from the profile's stored data columns on first read and then kept, so
        /// later changes to Profile.DataColumns do not show up here.
        /// </summary>
        private ObservableCollection<SourceColumn> m_SourceColumns;
        /// <summary>
        /// Created on first read of Filter and reused afterwards.
        /// </summary>
        private ImportFilter m_Filter;

        [Browsable(false)]
        public ImportExportProfile Profile { get; set; }


        /// <summary>
        /// Runs once per type, so these rules and triggers apply to every ImportHeader instance.
        /// </summary>
        static ImportHeader()
        {
            // A null EntityType is treated as empty, so DeleteMissing stays hidden until the
            // entity type name contains "Component".
            Context.AddVisibilityRule<ImportHeader>(x => x.DeleteMissing, x => (x.EntityType ?? "").Contains("Component"));
            Context.AddValidationRule<ImportHeader>(x => x.EntityType, x => !string.IsNullOrWhiteSpace(x.EntityType), "Please select an entity type");
            // Name must start with a letter or underscore and go on with letters, digits or
            // underscores: "Orders_2" passes, while "2Orders" and "my-profile" fail.
            Context.AddValidationRule<ImportHeader>(x => x.Name, x => Regex.IsMatch(x.Name, "^[a-z_][a-z0-9_]*$", RegexOptions.IgnoreCase), "Invalid profile name");
            // The middle lambda limits the check to a file name that has been entered, so a blank
            // field gives no "does not exist" error.
            Context.AddValidationRule<ImportHeader>(x => x.SampleFileName, x => !string.IsNullOrWhiteSpace(x.SampleFileName), x => File.Exists(x.SampleFileName), "The file does not exist");
            // The lock test runs only once the file exists, so a missing file reports just the
            // previous message.
            Context.AddValidationRule<ImportHeader>(x => x.SampleFileName, x => !string.IsNullOrWhiteSpace(x.SampleFileName) && File.Exists(x.SampleFileName), x => CheckOpen(x.SampleFileName), "The file is opened by another program.");
            // Names are grouped ignoring case, so "Code" and "code" count as duplicates.
            Context.AddValidationRule<ImportHeader>(x => x.SampleFileName, x => !string.IsNullOrWhiteSpace(x.SampleFileName), x => !x.SourceColumns
                .GroupBy(c => c.Name, StringComparer.OrdinalIgnoreCase)
                .Any(c => c.Count() > 1), "Columns must have unique names");
            // Fires while the sample file exists and replaces SourceColumns with the file's header
            // row.
            Context.AddTrigger<ImportHeader>(x => File.Exists(x.SampleFileName), x =>
            {
                x.HasDataSource = true;

                // Cleared first so columns from an earlier file or view do not mix with the new
                // ones.
                x.SourceColumns.Clear();

                if (File.Exists(x.SampleFileName))
                {
                    // Let's detect the important pieces and then initialize the columns
                    var line = File.ReadLines(x.SampleFileName).First();
                    // Only the first line is used to detect the format, with the profile's
                    // separator passed as a hint; Profile may be null here.
                    var parser = FlatFileParser.Autodetect(line, x.Profile?.Separator);
                    // The whole file is parsed as UTF-8 and only the first record, the header row,
                    // is kept.
                    var columns = parser.Parse(File.ReadAllText(x.SampleFileName, Encoding.UTF8)).First();

                    var ordinal = 1;

                    foreach (var column in columns)
                    {
                        // Escaped names are what get stored, so later lookups must use the escaped
                        // form.
                        var escapedColName = FlatFileParser.EscapeColumn(column);

                        // Every file column is typed as string and numbered from 1 in file order;
                        // a header "Id;Qty" gives Id=1 and Qty=2.
                        x.SourceColumns.Add(SourceColumn.Create(escapedColName, typeof(string).FullName, ordinal++));
                    }
                }
            });

            // When a view is chosen, its columns come from the properties of the matching
            // persistent type that carry ColumnAttribute, each typed by its value type.
            Context.AddTrigger<ImportHeader>(x => !string.IsNullOrWhiteSpace(x.ViewName), x =>
            {
                x.HasDataSource = true;
                x.SourceColumns.Clear();

                var ordinal = 1;

                foreach (var p in Context.GetPersistentType(x.ViewName).GetProperties().Where(p => p.GetCustomAttr<ColumnAttribute>() != null))
                {
                    x.SourceColumns.Add(SourceColumn.Create(p.Name, DataTypes.GetValueType(p.PropertyType).GetFullName(), ordinal++));
                }
            });

            // A view and a sample file exclude each other in the editor: the file field is hidden
            // once a view name is set.
            Context.AddVisibilityRule<ImportHeader>(x => x.SampleFileName, x => string.IsNullOrWhiteSpace(x.ViewName));
            // A view always supplies columns, so HasDataSource cannot be turned off while one is
            // selected.
            Context.AddReadOnlyRule<ImportHeader>(x => x.HasDataSource, x => !string.IsNullOrWhiteSpace(x.ViewName));
            Context.AddVisibilityRule<ImportHeader>(x => x.SkipNullMappings, x => x.AllowUpdate);
            Context.AddVisibilityRule<ImportHeader>(x => x.Separator, x => x.HasDataSource);
            // Clears SkipNullMappings when updates are off, since the option is hidden then and
            // would otherwise keep its old value.
            Context.AddTrigger<ImportHeader>(x => !x.AllowUpdate, x => x.SkipNullMappings = false);
            Context.AddTrigger<ImportHeader>(x => !x.HasDataSource, x => x.SourceColumns.Clear());
            Context.AddTrigger<ImportHeader>(x => !string.IsNullOrWhiteSpace(x.SampleFileName), x => x.HasDataSource = true);
            // IsLookupTable is computed from EntityType, so its change has to be announced by
            // hand.
            Context.AddTrigger<ImportHeader>(x => !string.IsNullOrWhiteSpace(x.EntityType), x => x.Notify("IsLookupTable"));
            Context.AddVisibilityRule<ImportHeader>(x => x.SourceColumns, x => x.HasDataSource);
            // Only checked with a data source; it fails as soon as any single column has a
            // validation error.
            Context.AddValidationRule<ImportHeader>(x => x.SourceColumns, x => x.HasDataSource, g => g.SourceColumns.All(c => string.IsNullOrWhiteSpace(Context.GetError(c))), "The Source Columns Are Invalid");

            // Without parameters at least one source column is required, so a profile cannot have
            // neither.
            Context.AddValidationRule<ImportHeader>(x => x.HasParameters, x => !x.HasParameters, x => x.SourceColumns.Any(), "Please choose a datasource or specify some parameters");
        }

        /// <summary>
        /// Returns true if the file can be opened for reading; any exception gives false, so a
        /// permission error also shows the "opened by another program" message.
        /// </summary>
        static bool CheckOpen(string sampleFileName)
        {
            try
            {
                using (var fs = File.OpenRead(sampleFileName))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        [ReadOnly(true)]
        [Display(Name = "resx:id")]
        public virtual int ProfileId
        {
            // Throws if Profile has not been set yet.
            get { return Profile.Id; }
            set
            {
                // A positive id loads the stored profile through the thread's context and derives
                // the two header-only flags from it.
                if (value > 0)
                {
                    Profile = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(value);
                    HasParameters = Profile.Parameters.Any();
                    HasDataSource = SourceColumns.Any();
                }
                else
                {
                    // Any other value starts a new import profile of type "I", the same type Save
                    // counts against the licence limit, whose default name passes the name rule.
                    Profile = Context.Create<ImportExportProfile>();
                    Profile.Type = "I";
                    Profile.Name = "NewImportProfile";
                }
            }
        }

        [Display(Name = "resx:name")]
        public virtual string Name
        {
            get { return Profile.Name; }
            set { Profile.Name = value; }
        }

        [Lookup(typeof(Metadata), nameof(Metadata.GetAllEntityTypes))]
        [Display(Name = "resx:entityType")]
        public virtual string EntityType
        {
            get { return Profile.EntityType; }
            set { Profile.EntityType = value; }
        }

        [Display(Name = "resx:isLookup")]
        public bool IsLookupTable
        {
            get
            {
                // A prefix match, so any type name beginning with the full name of LookupTableItem
                // counts as a lookup table.
                return EntityType != null && EntityType.StartsWith(typeof(LookupTableItem).FullName);
            }
        }

        [Display(Name = "resx:allowUpdate")]
        public virtual bool AllowUpdate
        {
            get { return Profile.AllowUpdate; }
            set { Profile.AllowUpdate = value; }
        }

        public virtual bool DeleteMissing
        {
            get { return Profile.DeleteMissing; }
            set { Profile.DeleteMissing = value; }
        }

        [Display(Name = "resx:skipNullMappings")]
        public virtual bool SkipNullMappings
        {
            get { return Profile.SkipNullMappings; }
            set { Profile.SkipNullMappings = value; }
        }

        /// <summary>
        /// Kept on the header only; it is set from the profile's parameters on load and cleared by
        /// Save when the parameter list is empty.
        /// </summary>
        [Display(Name = "resx:hasParams")]
        public virtual bool HasParameters { get; set; }

        [Display(Name = "resx:createServiceEndpoint")]
        public virtual bool CreateServiceEndpoint
        {
            get { return Profile.CreateServiceEndpoint; }
            set { Profile.CreateServiceEndpoint = value; }
        }

        [Browsable(false)]
        public bool HasFilter
        {
            // True whenever a view name is set, regardless of the filter's contents.
            get { return !string.IsNullOrWhiteSpace(ViewName); }
        }

        [Browsable(false)]
        public ImportFilter Filter
        {
            get
            {
                if (m_Filter == null)
                {
                    m_Filter = new ImportFilter { Header = this };
                }
                return m_Filter;
            }
        }

        [Lookup(typeof(Metadata), nameof(Metadata.GetViewNames))]
        [Display(Name = "resx:viewName")]
        public virtual string ViewName
        {
            get { return Profile.ViewName; }
            set
            {
                Profile.ViewName = value;
            }
        }

        /// <summary>
        /// Header-only: Save never writes the file name into the profile.
        /// </summary>
        [PropertyMetadata(Editor = PropertyEditor.FileOpenSelector)]
        [Display(Name = "resx:sampleFile")]
        public virtual string SampleFileName { get; set; }

        [Display(Name = "resx:hasDataSource")]
        public virtual bool HasDataSource { get; set; }

        public virtual string Separator
        {
            get { return Profile.Separator; }
            set { Profile.Separator = value; }
        }

        [Browsable(false)]
        public virtual ImportParameters Parameters { get; set; }

        public void InitParameters()
        {
            Parameters = ImportParameters.Create(this);
        }

        public void InitMappings()
        {
            Mappings = ImportMappings.Create(this);
        }

        public void InitAutomatizationSettings()
        {
            AutomatizationSettings = ImportAutomatizationSettings.Create(this);
        }

        [Browsable(false)]
        public virtual ImportAutomatizationSettings AutomatizationSettings { get; set; }

        [Browsable(false)]
        public virtual ImportMappings Mappings { get; set; }

        public virtual ObservableCollection<SourceColumn> SourceColumns
        {
            get
            {
                if (m_SourceColumns == null)
                {
                    // The exclusion is an exact, case-sensitive comparison, unlike the
                    // case-insensitive name handling elsewhere.
                    m_SourceColumns = new ObservableCollection<SourceColumn>(Profile.DataColumns.Where(x => x.Name != "EntityType"));
                }

                return m_SourceColumns;
            }
        }

        public override int Save()
        {
            // The header is validated first, the parameters only when HasParameters is set, and
            // the mappings always.
            Context.Validate(this);

            if (HasParameters)
            {
                Context.Validate(Parameters);
            }

            Context.Validate(Mappings);

            using (var context = Asms2DbContext.CreateContext())
            {
                // Only new profiles are limited: with a licensed limit of 5 and 5 import profiles
                // already stored, saving a sixth throws the localized error.
                if (Profile.IsNew && context.Set<ImportExportProfile>().Where(x => x.Type == "I").Count() >= ALX_Validator.NofModule("EXT_NOOFIMPORTPROF"))
                {
                    throw new Exception(Languages.GetLocalizedString("errorMaxAmountOfImportProfilesReached", ""));
                }

                try
                {
                    // Cast to IList so the reconciliation below can add columns and mappings
                    // straight into the profile's collections.
                    var refColumns = (IList)Profile.GetReferences<ImportExportColumn>();
                    var refMappings = (IList)Profile.GetReferences<ImportExportMapping>();

                    if (Profile.IsNew)
                    {
                        // No idea why EF cannot	 get there first...
                        if (refColumns.Count > 0)
                        {
                            refColumns.Clear();
                        }

                        if (refMappings.Count > 0)
                        {
                            refMappings.Clear();
                        }
                    }

                    // Captured before attaching, so the existing settings row is updated rather
                    // than replaced.
                    var dbAutomatizationSettings = Profile.AutomatizationSettings;

                    context.Set(Profile.GetType()).Attach(Profile);
                    // The whole profile is marked Added or Modified, so all its fields are
                    // written, not only changed ones.
                    context.Entry(Profile).State = Profile.IsNew ? EntityState.Added : EntityState.Modified;

                    Profile.AllowUpdate = AllowUpdate;
                    Profile.MatchExisting = Mappings.MatchExisting;
                    Profile.SkipNullMappings = SkipNullMappings;

                    // A deferred view over refColumns: every later query enumerates it again and
                    // so also sees the columns added further down.
                    var dbColumns = refColumns.Cast<ImportExportColumn>().AsEnumerable();

                    // This is a bit tricky since we need to preserve the user input variables while refreshing the file columns
                    // Also, we must avoid inserting the default ImportExecution.SourceFileColumnName
                    var sourceFileColumn = dbColumns.FirstOrDefault(x => x.Name.Equals(ImportExecution.SourceFileColumnName, StringComparison.InvariantCultureIgnoreCase));
                    // The source-file column is kept out of the generic column and parameter
                    // passes below and is handled only by its own branch.
                    var reserved = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { ImportExecution.SourceFileColumnName };

                    // Just making sure
                    if (HasDataSource)
                    {
                        // A data source with no columns is treated as no data source from here on.
                        HasDataSource = SourceColumns.Any();
                    }

                    var dbMappings = refMappings.Cast<ImportExportMapping>().AsEnumerable();

                    // With no data source, or with a view supplying the columns, the file column
                    // and every stored non-input column are marked for deletion; user-input
                    // columns are left to the parameter pass.
                    if (!HasDataSource || !string.IsNullOrWhiteSpace(ViewName))
                    {
                        // either initialize or remove
                        if (sourceFileColumn != null)
                        {
                            context.Entry(sourceFileColumn).State = EntityState.Deleted;
                        }

                        // ToList takes a snapshot first, so entry states are not changed while the
                        // live collection is being enumerated; the other deletion loops do the
                        // same.
                        foreach (var col in dbColumns.Where(x => !x.IsUserInput && !reserved.Contains(x.Name)).ToList())
                        {
                            context.Entry(col).State = EntityState.Deleted;
                        }
                    }

                    if (HasDataSource)
                    {
                        // A file-based source needs the special column stored as a user input with
                        // the FileParser data type and an empty default.
                        if (string.IsNullOrWhiteSpace(ViewName))
                        {
                            // Ensure we have the special SourceFileColumnName column defined for parsing
                            if (sourceFileColumn == null)
                            {
                                sourceFileColumn = context.AddNew<ImportExportColumn>();
                                sourceFileColumn.Name = ImportExecution.SourceFileColumnName;
                                refColumns.Add(sourceFileColumn);
                            }

                            sourceFileColumn.IsUserInput = true;
                            sourceFileColumn.DataType = typeof(FileParser).FullName;
                            sourceFileColumn.DefaultValue = "";
                        }

                        // Stored data columns whose name is not in the current source set are
                        // deleted: a stored "Qty" column vanishes once the new file lacks it.
                        var dsColumns = new HashSet<string>(SourceColumns.Select(x => x.Name), StringComparer.InvariantCultureIgnoreCase);

                        foreach (var col in dbColumns.Where(x => !x.IsUserInput && !reserved.Contains(x.Name) && !dsColumns.Contains(x.Name)).ToList())
                        {
                            context.Entry(col).State = EntityState.Deleted;
                        }

                        foreach (var item in SourceColumns)
                        {
                            // Matches a stored data column by name ignoring case, then refreshes
                            // its ordinal and data type and clears its default.
                            var col = dbColumns.SingleOrDefault(x => !x.IsUserInput && !reserved.Contains(x.Name) && item.Name.Equals(x.Name, StringComparison.InvariantCultureIgnoreCase));

                            if (col == null)
                            {
                                col = context.AddNew<ImportExportColumn>();
                                col.IsUserInput = false;
                                col.Name = item.Name;
                                refColumns.Add(col);
                            }

                            col.Ordinal = item.Ordinal;
                            col.DataType = item.DataType;
                            col.DefaultValue = "";
                        }
                    }

                    if (HasParameters)
                    {
                        HasParameters = Parameters.Parameters.Any();
                    }

                    // Without parameters every user-input column goes except the reserved file
                    // column, which the data-source branch owns.
                    if (!HasParameters)
                    {
                        foreach (var col in dbColumns.Where(x => x.IsUserInput && !reserved.Contains(x.Name)).ToList())
                        {
                            context.Entry(col).State = EntityState.Deleted;
                        }
                    }
                    else
                    {
                        var paramColumns = new HashSet<string>(Parameters.Parameters.Select(x => x.Name), StringComparer.InvariantCultureIgnoreCase);

                        foreach (var col in dbColumns.Where(x => x.IsUserInput && !reserved.Contains(x.Name) && !paramColumns.Contains(x.Name)).ToList())
                        {
                            context.Entry(col).State = EntityState.Deleted;
                        }

                        foreach (ImportParameter input in Parameters.Parameters)
                        {
                            // Parameters are matched only against stored user-input columns, so a
                            // data column with the same name is not reused.
                            var col = dbColumns.SingleOrDefault(x => x.IsUserInput && input.Name.Equals(x.Name, StringComparison.InvariantCultureIgnoreCase));

                            if (col == null)
                            {
                                col = context.AddNew<ImportExportColumn>();
                                col.IsUserInput = true;
                                col.Name = input.Name;
                                refColumns.Add(col);
                            }

                            col.Ordinal = input.Ordinal;
                            col.DataType = input.DataType;
                            col.DefaultValue = input.DefaultValue;
                        }
                    }

                    // Only mappings with a non-blank source are kept, keyed by target column
                    // ignoring case; two targets differing only in case make ToDictionary throw.
                    var newMappings = Mappings.Mappings.Where(x => !string.IsNullOrWhiteSpace(x.SourceColumn)).ToDictionary(x => x.TargetColumn, x => x.SourceColumn, StringComparer.InvariantCultureIgnoreCase);

                    // Stored mappings whose property is no longer mapped are deleted, including
                    // those whose source was just cleared.
                    foreach (var map in dbMappings.Where(x => !newMappings.ContainsKey(x.Property)).ToList())
                    {
                        context.Entry(map).State = EntityState.Deleted;
                    }

                    foreach (var item in newMappings)
                    {
                        var map = dbMappings.SingleOrDefault(x => x.Property.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase));

                        if (map == null)
                        {
                            map = context.AddNew<ImportExportMapping>();
                            map.Property = item.Key;
                            refMappings.Add(map);
                        }

                        // The source column text is stored as the mapping's expression.
                        map.Expression = item.Value;
                    }

                    if (dbAutomatizationSettings == null)
                    {
                        dbAutomatizationSettings = context.AddNew<ImportExportAutomatizationSettings>();
                    }

                    dbAutomatizationSettings.AutoImportDestinationFolder = AutomatizationSettings.AutoImportDestinationFolder;
                    dbAutomatizationSettings.AutomaticImport = AutomatizationSettings.AutomaticImport;
                    dbAutomatizationSettings.DefaultFileFormat = AutomatizationSettings.DefaultFileFormat;
                    // The header's DefaultPath is stored in the row's DefaultFolder field.
                    dbAutomatizationSettings.DefaultFolder = AutomatizationSettings.DefaultPath;
                    dbAutomatizationSettings.Workstation = AutomatizationSettings.Workstation;
                    dbAutomatizationSettings.ProfileId = Profile.Id;

                    // Returns the number of entries EF wrote.
                    return context.SaveChanges();
                }
                catch
                {
                    // Runs the ProfileId setter with the current id so the header is rebuilt from
                    // the profile again (a non-positive id gives a fresh default profile), then
                    // rethrows the original exception unchanged.
                    ProfileId = Profile.Id;
                    throw;
                }
            }
        }
    }
}
