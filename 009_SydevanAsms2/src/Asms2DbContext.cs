/*
 * Provides the application's Entity Framework context over a database whose entity types are
 * generated at run time from its schema. The static constructor registers a command interceptor,
 * turns off EF's own database initialization and wires the evaluator, type and function hooks
 * through Init. On its first call, GetThreadContext sets up the database: if the database or its
 * settings are missing it shows a selector dialog and may build a new database from embedded
 * schema and data resources; it then applies the default schema and rebuilds or fills in the SQL
 * views. The overrides shape the generated model: base types, interfaces, decimal precision,
 * relationships, lookups and references. Names shaped like P12 or P3x45 identify custom
 * properties, which drive lookup resolution, foreign-key detection and naming. Static dictionaries
 * cache lookup views, view types, languages and property names across all contexts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using ASMS2.Common;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.Data.Migrations;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.LookupTables;
using Sydevan.Asms2.Audit;
using Sydevan.Asms2.Settings;
using ASMS2.Licensing;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2
{
    /// <summary>
    /// Dynamic context whose entity classes are built from the live schema; a generated subclass of
    /// this type is what CreateContext returns, which is why OnModelCreating tests the direct base
    /// type.
    /// </summary>
    public class Asms2DbContext : DynamicDbContext
    {

        /// <summary>
        /// Shared by every thread and context; GetLookupTableView fills it lazily by lookup table
        /// id. Under a race GetOrAdd may run the factory twice, but only one view is kept and
        /// returned.
        /// </summary>
        public static readonly ConcurrentDictionary<int, LookupTableView> lookupTables = new ConcurrentDictionary<int, LookupTableView>();

        /// <summary>
        /// Called during new-database creation and after an upgrading schema apply, with no null
        /// check, so it has to be assigned before GetThreadContext first runs.
        /// </summary>
        public static Action RegenerateViews { get; set; }

        /// <summary>
        /// With lazy loading and proxies off, navigation properties are filled only when loaded
        /// explicitly, and tracked entities are the plain generated types, not EF proxy subclasses.
        /// </summary>
        protected Asms2DbContext() : base(ConfigManager.ConnectionStringASMS2)
        {
            this.Configuration.LazyLoadingEnabled = false;
            this.Configuration.ProxyCreationEnabled = false;
        }

        /// <summary>
        /// Runs once per process before first use. DbInterception.Add is global, so the interceptor
        /// sees commands from every EF context. NullDatabaseInitializer stops EF from creating or
        /// migrating the database, because GetThreadContext handles that.
        /// </summary>
        static Asms2DbContext()
        {
            DbInterception.Add(new Asms2DbCommandInterceptor());
            Database.SetInitializer(new NullDatabaseInitializer<Asms2DbContext>());
            Init();
        }

        /// <summary>
        /// Returns one shared view per lookup table id and builds it on first request.
        /// </summary>
        public static LookupTableView GetLookupTableView(int lookupTableId)
        {
            return lookupTables.GetOrAdd(
                lookupTableId,
                (x) => new LookupTableView(x)
                );
        }

        /// <summary>
        /// Writes one audit row in its own short-lived context, so the row is saved apart from any
        /// pending changes in the caller's context. A string payload goes to ErrorMessage. Any
        /// other payload, null included, is JSON-serialized into Payload, where null becomes the
        /// text "null". Every failure is logged and swallowed, so auditing never throws to the
        /// caller.
        /// </summary>
        public static void AddAudit(string source, string tableName, string entrytype, int primaryKey, object payload = null)
        {
            try
            {
                using (var cx = CreateContext())
                {
                    // The item is created through Context.Create and then added to cx, which saves
                    // it.
                    var item = Context.Create<AuditItem>();

                    item.Author = ConfigManager.UserName;
                    item.TableName = tableName;
                    item.PrimaryKey = primaryKey.ToString();

                    item.EntryType = entrytype;
                    item.EventSource = source;

                    if (payload is string msg)
                    {
                        item.ErrorMessage = msg;
                    }
                    else
                    {
                        item.Payload = JsonConvert.SerializeObject(payload);
                    }

                    cx.Add(item);
                    cx.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Walks down to the innermost exception so the log shows the root cause instead of
                // EF's wrapper exceptions.
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }

                Logger.Error(e);
            }

        }

        /// <summary>
        /// Types without CustomViewAttribute are returned unchanged. For marked types, a proxy view
        /// type is built once over the persistent type at attr.Path and cached in m_Views until
        /// Regenerate clears it. It exposes the base type's custom properties under their own
        /// names, plus those of each Include reference under a dotted path. Example: Include
        /// {"Location"}, where Location has P12, gives properties["P12"] = "Location.P12". The same
        /// property name found twice makes Dictionary.Add throw.
        /// </summary>
        public override Type GetDerivedType(Type type)
        {
            var attr = type.GetCustomAttr<CustomViewAttribute>();
            if (attr == null)
            {
                return type;
            }

            return m_Views.GetOrAdd(type, (t) =>
            {
                var basetype = Context.GetPersistentType(attr.Path);
                Dictionary<string, string> properties = new Dictionary<string, string>();
                foreach (var p in basetype.GetProperties())
                {
                    if (Asms2Property.GetCustomProperty(p.Name) != null)
                    {
                        properties.Add(p.Name, p.Name);
                    }
                }
                foreach (var s in attr.Include)
                {
                    foreach (var p in basetype.GetReferenceProperty(s).PropertyType.GetProperties())
                    {
                        if (Asms2Property.GetCustomProperty(p.Name) != null)
                        {
                            properties.Add(p.Name, s + "." + p.Name);
                        }
                    }
                }

                return DynamicProxies.CreateViewType(basetype, type, properties);
            });
        }

        public int ExecuteNonQuery(string command, params object[] args)
        {
            using (var cn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        // Null arguments are sent as DBNull, because ADO.NET leaves a parameter
                        // whose value is null without a value.
                        cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                    }
                    // Each {i} in the command text maps to @pi. The command text therefore can't
                    // hold literal braces that string.Format would read as placeholders.
                    cmd.CommandText = string.Format(command,
                        args.Select((x, i) => "@p" + i).ToArray());

                    return cmd.ExecuteNonQuery();
                }
            }

        }


        /// <summary>
        /// Rebuilds everything that depends on the schema. Cached view types, property sets,
        /// proxies and context metadata are dropped first, so types are then rebuilt from the fresh
        /// schema. All views are then dropped and recreated, the thread context is fetched again,
        /// and the data caches are invalidated last so they reload through the new types.
        /// </summary>
        public static void Regenerate()
        {
            m_Views.Clear();
            PropertySetTable.ClearCache();
            DynamicProxies.ClearCache();
            Context.ClearCache();
            ClearSchema();
            CreateViews(true);
            GetThreadContext();
            CacheFactory.Invalidate();
        }


        /// <summary>
        /// Set after the first successful bootstrap in GetThreadContext; it stays false after a
        /// failure, so the next call tries again. Regenerate doesn't reset it.
        /// </summary>
        static volatile bool exists = false;

        /// <summary>
        /// Cache from a CustomViewAttribute type to its generated proxy type, filled by
        /// GetDerivedType and cleared by Regenerate.
        /// </summary>
        public static ConcurrentDictionary<Type, Type> m_Views = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// Filled on first request. Nothing in this class resets these three caches, so later
        /// changes to the language settings aren't picked up here.
        /// </summary>
        static string currentLanguage;
        static string defaultLanguage;
        static List<String> m_UsedLanguages;

        /// <summary>
        /// Uses the "Param"/"CurrentLanguage" setting for the current ConfigManager.UserName and
        /// falls back to GetDefaultLanguage when there is none. The result is cached, so a user
        /// switch after the first call isn't reflected.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            if (currentLanguage == null)
            {
                var setting = CacheFactory.Get<ConfigurationSetting>()
                    .FirstOrDefault(x => x.SettingType.Eq("Param")
                    && x.SettingName.Eq("CurrentLanguage") && x.UserId.Eq(ConfigManager.UserName));

                if (setting == null)
                {
                    currentLanguage = GetDefaultLanguage();
                }
                else
                {
                    currentLanguage = setting.Settings;
                }
            }
            return currentLanguage;
        }

        /// <summary>
        /// Uses the "Param"/"DefaultLanguage" setting, or "EN" when that setting doesn't exist.
        /// </summary>
        public static string GetDefaultLanguage()
        {
            if (defaultLanguage == null)
            {
                var setting = CacheFactory.Get<ConfigurationSetting>()
                    .FirstOrDefault(x => x.SettingType.Eq("Param")
                    && x.SettingName.Eq("DefaultLanguage"));
                if (setting != null)
                {
                    defaultLanguage = setting.Settings;
                }
                else
                {
                    defaultLanguage = "EN";
                }
            }
            return defaultLanguage;
        }

        /// <summary>
        /// When several UsedLanguages rows exist, the one with the highest Id wins. Its value is
        /// split on ';' and empty entries are dropped. Example: "EN;FR;;DE" gives [EN, FR, DE]. A
        /// missing setting gives an empty list.
        /// </summary>
        public static List<string> GetUsedLanguages()
        {
            if (m_UsedLanguages == null)
            {
                m_UsedLanguages =
                    (CacheFactory.Get<ConfigurationSetting>()
                    .Where( x => x.SettingType.Eq("Param") && x.SettingName.Eq("UsedLanguages"))
                    .OrderByDescending(x => x.Id)
                    .Select(x => x.Settings).FirstOrDefault() ?? "")
                    .Split(';')
                    .Where(x => x.Length > 0)
                    .ToList();
            }

            // The cached list is filtered again on every call against
            // ALX_Validator.GetAllowedLanguages(), so callers may get fewer languages than are
            // configured, in their configured order.
            return m_UsedLanguages.Where(x => ALX_Validator.GetAllowedLanguages().Contains(x)).ToList();
        }

        /// <summary>
        /// Makes the base dynamic context generate subclasses of this type. It also plugs in the
        /// criteria evaluator, the data-type fallback parser and a custom coalesce filter function.
        /// The static constructor calls it.
        /// </summary>
        public static void Init()
        {
            DynamicDbContext.BaseContextType = typeof(Asms2DbContext);
            Context.Evaluator = Eval.CriteriaEvaluator.Evaluate;
            DataTypes.GetTypeFallback = Metadata.ParseDataType;
            DevExpress.Data.Filtering.CriteriaOperator.RegisterCustomFunction(new Eval.CoalesceFunction());
        }

        /// <summary>
        /// Starts audit tracking, then goes over the tracked entries. Entities marked IsNew are
        /// forced to Added. Modified products get UpdatedAt stamped. Added or modified entities
        /// have their business rules switched off for the save and their edit fields set. After the
        /// save, audit tracking is closed, and the rules are switched back on in the finally block
        /// even when saving fails.
        /// </summary>
        public override int SaveChanges()
        {
            AuditItem.BeginAuditChanges(this);
            var productsToCreate = new List<Product>();

            var rules = new HashSet<BusinessEntity>();
            // Every tracked entity has to be a BusinessEntity; any other entity makes this cast
            // throw InvalidCastException.
            var entries = this.ChangeTracker.Entries().Select(x => ((BusinessEntity)x.Entity));

            foreach (var entity in entries)
            {
                var ent = Entry(entity);
                // IsNew overrides EF's own state, so an entity attached as Unchanged but flagged
                // new is still inserted.
                ent.State = entity.IsNew ? EntityState.Added : ent.State;

                if (entity is Product product)
                {
                    if (ent.State != EntityState.Deleted && String.IsNullOrWhiteSpace(product.Name))
                        productsToCreate.Add(product);

                    if (ent.State == EntityState.Modified)
                        product.UpdatedAt = DateTime.Now;
                }
                // Only Added or Modified entities have rules disabled; deleted and unchanged ones
                // are left as they are.
                if (ent.State == EntityState.Added || ent.State == EntityState.Modified)
                {
                    // Only entities whose rules were on are recorded, so EnableRules doesn't turn
                    // on rules that a caller had turned off.
                    if (entity.RulesEnabled)
                    {
                        rules.Add(entity);
                        entity.RulesEnabled = false;
                    }
                    entity.TrySetEditFields();
                }
            }

            void EnableRules()
            {
                foreach (var entity in rules)
                {
                    entity.RulesEnabled = true;
                }
            }

            try
            {
                // The returned count comes from this first save only.
                var result = base.SaveChanges();

                // EndAuditChanges returning true means it queued audit rows, which need a second
                // save; those rows aren't counted in the result.
                if ( AuditItem.EndAuditChanges(this) )
                {
                    base.SaveChanges();
                }

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                EnableRules();
            }
        }

        public new static object ExecuteScalar(string sql, params object[] args)
        {
            using (var cx = CreateContext() as Asms2DbContext)
            {
                cx.Database.Connection.Open();
                using (var cmd = cx.Database.Connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < args.Length; i++)
                    {
                        var p = cmd.CreateParameter();
                        p.ParameterName = "@p" + i;
                        p.Value = args[i] ?? DBNull.Value;

                        cmd.Parameters.Add(p);
                    }

                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Reads an embedded script and splits it into batches at the word "go" (any case) when it
        /// is bounded by whitespace or by the start or end of the text. All batches run in one
        /// transaction, and nothing is committed unless every batch succeeds. If a batch throws,
        /// disposing the uncommitted transaction rolls the rest back.
        /// </summary>
        public static void RunSqlCmdFromResource(DynamicDbContext cx, string resname)
        {
            string text = new StreamReader(typeof(Asms2DbContext).Assembly.GetManifestResourceStream(resname)).ReadToEnd();
            // Regex.Split also returns the captured whitespace groups as separate items; the Trim
            // filter removes those along with empty batches.
            var matches = Regex.Split(text, @"(^|\s)go(\s|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Where(x => x.Trim().Length > 0);

            using (var tx = cx.Database.BeginTransaction())
            {
                foreach (var m in matches)
                {
                    try
                    {
                        cx.Database.ExecuteSqlCommand(m);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }

                tx.Commit();
            }
        }

        /// <summary>
        /// On the first call it sets up the database before returning the per-thread context. If
        /// the database doesn't exist, or the instance or database name setting is blank, the user
        /// chooses through DbSelector. They can use an existing database or create one from a
        /// template. Declining throws. After that, the default schema is applied and the views are
        /// rebuilt or filled in.
        /// </summary>
        public new static Asms2DbContext GetThreadContext()
        {
            if (!exists)
            {
                // Script text that is passed to each schema Apply call below.
                var no_sensors = typeof(SqlChangeSet).Assembly.GetResourceText("DefaultSchema.UpgradeDatabaseScript.sql");
                try
                {
                    using (var cx = new DynamicDbContext(ConfigManager.ConnectionStringASMS2))
                    {
                        var sqlinst = ConfigManager.GetUserSetting("SQLInstanceName", "Enter SQLInstance name", "SQLInstance");
                        var dbname = ConfigManager.GetUserSetting("DBName", "Enter Database name", "Database Name");

                        // A blank instance or database name sends the user to the selector even
                        // when the current connection reaches an existing database.
                        if (cx.Database.Exists() == false || String.IsNullOrWhiteSpace(sqlinst) || String.IsNullOrWhiteSpace(dbname))
                        {
                            bool? usingExisting = null;
                            string defaultTemplate = "";
                            // Dispatcher.Invoke blocks until the dialog closes on the UI thread,
                            // so the captured usingExisting and defaultTemplate are set before the
                            // code continues. This needs a running WPF Application.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                var dlg = new DbSelector();
                                dlg.ShowDialog();
                                if (dlg.UsingExisting != null)
                                {
                                    usingExisting = dlg.UsingExisting;
                                }
                                defaultTemplate = dlg.DefaultTemplate;
                                if (String.IsNullOrWhiteSpace(defaultTemplate))
                                {
                                    // A blank template choice becomes "Default", which selects the
                                    // DefaultSchema.json and DefaultData.json resources below.
                                    defaultTemplate = "Default";
                                }
                            });

                            // Read after the dialog so the connection string reflects the user's
                            // choice; it is also what AskCreateNewDatabase receives.
                            var cs = ConfigManager.RefreshConnectionStringASMS2;

                            if (usingExisting == true)
                            {
                                using (var cx2 = new DynamicDbContext(ConfigManager.ConnectionStringASMS2)) { }
                            }
                            else if (usingExisting == false && AskCreateNewDatabase(cs))
                            {
                                // Builds a new database in a fixed order: create it empty, drop
                                // the __MigrationHistory table that Database.Create adds, install
                                // the SQL functions, then apply the template schema and data.
                                // After that the views are regenerated and created, the recovery
                                // model is set to simple, and the user is told. The functions come
                                // before the schema because schema objects may refer to them.
                                using (var cx2 = new DynamicDbContext(ConfigManager.ConnectionStringASMS2))
                                {
                                    // A no-op logger discards EF's SQL logging for this context.
                                    cx2.Database.Log = (x) => { };
                                    cx2.Database.Create();

                                    cx2.Database.ExecuteSqlCommand("drop table __MigrationHistory");

                                    RunSqlCmdFromResource(cx2, "Sydevan.Asms2.DefaultSchema.DefaultFunctions.sql");

                                    // Example: template "Demo" loads
                                    // "DefaultSchema.DemoSchema.json" and
                                    // "DefaultSchema.DemoData.json" from the assembly that defines
                                    // SqlChangeSet.
                                    var interfaceSet = JsonConvert.DeserializeObject<SqlChangeSet>(
                                        Assembly.GetAssembly(typeof(SqlChangeSet)).GetResourceText("DefaultSchema." + defaultTemplate + "Schema.json"));

                                    // Seed data is keyed by table name, and each row is a
                                    // column-name to value dictionary.
                                    interfaceSet.Data = JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, object>>>>(Assembly.GetAssembly(typeof(SqlChangeSet)).GetResourceText("DefaultSchema." + defaultTemplate + "Data.json"));
                                    SqlDatabase
                                         .Open(ConfigManager.ConnectionStringASMS2, null, null, null)
                                         .Apply(interfaceSet, no_sensors);

                                    RegenerateViews();

                                    CreateViews(true);

                                    SetSimpleRecoveryModel(cx2);
                                    ShowMessageCreatedNewDatabase(cx2.ConnectionString);
                                }
                            }
                            else
                            {
                                // Reached when the dialog is closed without a choice, or when the
                                // user declines creating the new database.
                                throw new Exception("Creation of new database aborted");
                            }
                        }

                        // Runs for every first bootstrap, whether the database is new or existing,
                        // so it always has at least the default schema.
                        var defaults = JsonConvert.DeserializeObject<SqlChangeSet>(
                            Assembly.GetAssembly(typeof(SqlChangeSet)).GetResourceText("DefaultSchema.DefaultSchema.json"));

                        // Custom properties are stripped so applying the defaults touches only the
                        // built-in schema parts and leaves user-defined properties alone.
                        defaults.RemoveCustomProperties();

                        // A true result from Apply leads to a full view rebuild. Otherwise only
                        // views that are missing are created.
                        if (SqlDatabase
                        .Open(ConfigManager.ConnectionStringASMS2, null, null, null)
                        .Apply(defaults, no_sensors))
                        {
                            RegenerateViews();
                            CreateViews(true);
                        }
                        else
                        {
                            CreateViews(false);
                        }

                        exists = true;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            // Returns the base class's per-thread context, cast to this type; the cast needs
            // BaseContextType, which Init set.
            return (Asms2DbContext)DynamicDbContext.GetThreadContext();
        }

        /// <summary>
        /// CommandTimeout 0 lets the reindex procedure run without an ADO.NET timeout. The elapsed
        /// time is logged and the cache factory is reset afterwards.
        /// </summary>
        public static void ReindexDatabase()
        {
            using (var cn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandTimeout = 0;

                    cmd.CommandText = "exec sp_DatabaseReindex";
                    cmd.ExecuteNonQuery();
                    Logger.Info("Database reindexed in: " + sw.Elapsed.ToString());
                    CacheFactory.Reset();
                }
            }
        }

        /// <summary>
        /// Runs the cleanup procedure with the age in days and returns the rows affected as
        /// reported by ExecuteNonQuery. Any exception is logged and turned into -1 instead of being
        /// thrown.
        /// </summary>
        public static int CleanupDatabase(int daysAgo)
        {
            try
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();
                using (var cn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
                {
                    cn.Open();
                    using (var cmd = cn.CreateCommand())
                    {
                        cmd.CommandTimeout = 0;

                        // daysAgo is an int, so it is written straight into the exec text, e.g. 30
                        // gives "exec sp_CleanupDatabaseDefault 30".
                        cmd.CommandText = "exec sp_CleanupDatabaseDefault " + daysAgo;
                        var deleted = cmd.ExecuteNonQuery();

                        var timespent = deleted + " rows deleted in " + sw.Elapsed.ToString();
                        Logger.Info("Database cleanup: " + timespent);

                        CacheFactory.Reset();

                        return deleted;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return -1;
            }
        }
        /// <summary>
        /// Scans this assembly for types with ViewAttribute. Each such type has to expose a static
        /// GetSql(schema) that returns the view's SELECT body. With force, every existing view is
        /// dropped and all are recreated; without it, only views that don't exist yet are created.
        /// </summary>
        static void CreateViews(bool force)
        {
            using (var cx = new DynamicDbContext(ConfigManager.ConnectionStringASMS2))
            {
                var schema = cx.GetSchema();

                foreach (var x in from t in typeof(Asms2DbContext).Assembly.GetTypes()
                                  select new { Type = t, View = t.GetCustomAttr<ViewAttribute>()?.Name }
                    into x
                                  where x.View != null
                                  select x)
                {
                    if (force)
                    {
                        if (schema.GetView(x.View, false) != null)
                        {
                            // Views are dropped one at a time just before their own CREATE, in
                            // type enumeration order.
                            cx.Database.ExecuteSqlCommand("DROP VIEW dbo." + x.View);
                        }
                    }

                    if (force || schema.GetView(x.View, false) == null)
                    {
                        // Invoke passes a null target, so GetSql has to be static; a type without
                        // GetSql makes GetMethod return null and this line throw.
                        string sql = (string)(x.Type.GetMethod("GetSql").Invoke(null, new object[] { schema }));

                        // The header comment is stored inside the view definition, so it shows in
                        // the database's view source.
                        cx.Database.ExecuteSqlCommand("CREATE VIEW dbo." + x.View + " AS\r\n" +
                            "/* Auto Generated Please Do Not Modify */\r\n" + sql);
                    }
                }
            }
        }

        public static void SetSimpleRecoveryModel(DynamicDbContext cx)
        {
            // DoNotEnsureTransaction is needed because SQL Server won't run ALTER DATABASE inside
            // a user transaction, which ExecuteSqlCommand would otherwise open.
            cx.Database.ExecuteSqlCommand(
                System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, "ALTER DATABASE CURRENT SET RECOVERY SIMPLE");
        }

        /// <summary>
        /// Adds a column only when sys.columns has no column of that name on a table of that name.
        /// Example: ("Item", "Note", "nvarchar(50)") runs "alter table Item add Note nvarchar(50)"
        /// only if Item.Note is absent. OBJECT_NAME matches the table name in any schema.
        /// </summary>
        public static void EnsureColumn(DynamicDbContext cx, string tableName, string columnName, string dataType)
        {
            var query = string.Format(@"if not exists (select * from sys.columns where OBJECT_NAME(object_id) = '{0}'  and Name = '{1}')
begin
	alter table {0} add {1} {2}
end", tableName, columnName, dataType);
            cx.Database.ExecuteSqlCommand(query);
        }

        /// <summary>
        /// Runs only in the generated subclass, whose direct base is this class. For each schema
        /// table it gets the generated entity type and calls modelBuilder.Entity&lt;T&gt;() through
        /// reflection. It then builds expression trees to set decimal precision and to configure
        /// required or optional relationships with inverse collections and no cascade delete. Views
        /// get only the precision settings.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            if (GetType().BaseType == typeof(Asms2DbContext))
            {
                var schema = CurrentSchema;
                var EntityT = modelBuilder.GetType().GetMethod("Entity");
                foreach (var table in schema.Tables)
                {
                    // Entity types are looked up by table name in the generated type's own
                    // assembly; a table with no matching type gives null and MakeGenericMethod
                    // then throws.
                    var type = GetType().Assembly.GetType(table.Name);
                    var tableEntity = EntityT.MakeGenericMethod(type).Invoke(modelBuilder, new object[] { });

                    foreach (var column in table.Columns.Where(x => x.HasPrecision()))
                    {
                        var tableExpr = Expression.Constant(tableEntity);

                        var p = Expression.Parameter(type);

                        var propertyExpr = Expression.Property(p, column.PropertyName);

                        var l = Expression.Lambda(propertyExpr, p);

                        // Example: column Price with precision 18 and scale 4 gives
                        // entity.Property(x => x.Price).HasPrecision(18, 4). Expression.Quote
                        // passes the lambda as an expression tree, which is what EF's Property
                        // overloads take.
                        var setPrecision = Expression.Call(Expression.Call(tableExpr, "Property", Type.EmptyTypes, Expression.Quote(l)),
                                "HasPrecision", Type.EmptyTypes, Expression.Constant((byte)column.GetPrecision()), Expression.Constant((byte)column.GetScale()));

                        // Compiling and invoking the call tree runs the configuration against the
                        // Entity<T>() configuration object captured as a constant.
                        Expression.Lambda(setPrecision).Compile().DynamicInvoke();
                    }

                    foreach (var column in table.Columns.Where(x => x.HasInverseCollection))
                    {
                        var tableExpr = Expression.Constant(tableEntity);

                        var p = Expression.Parameter(type);

                        var propertyExpr = Expression.Property(p, column.ReferenceName);

                        var l1 = Expression.Lambda(propertyExpr, p);

                        // A nullable column gives HasOptional, a non-nullable one HasRequired. The
                        // generic argument is the type of the reference property.
                        var inverseProperty = Expression.Call(tableExpr, "Has" + (column.AllowNull ? "Optional" : "Required"), new[] { l1.Body.Type }, Expression.Quote(l1));

                        p = Expression.Parameter(l1.Body.Type);

                        // The inverse lambda is typed on the referenced entity and points at its
                        // collection property, e.g. r => r.Items.
                        var l2 = Expression.Lambda(Expression.Property(p, column.InversePropertyName), p);

                        inverseProperty = Expression.Call(inverseProperty, "WithMany", Type.EmptyTypes, Expression.Quote(l2));

                        // Cascade delete is off for every generated relationship, so deleting a
                        // referenced row fails while dependants still point at it.
                        inverseProperty = Expression.Call(inverseProperty, "WillCascadeOnDelete", Type.EmptyTypes, Expression.Constant(false));

                        Expression.Lambda(inverseProperty).Compile().DynamicInvoke();
                    }

                }


                foreach (var view in schema.Views)
                {
                    var type = GetType().Assembly.GetType(view.Name);
                    var tableEntity = EntityT.MakeGenericMethod(type).Invoke(modelBuilder, new object[] { });

                    foreach (var column in view.Columns.Where(x => x.HasPrecision()))
                    {
                        var tableExpr = Expression.Constant(tableEntity);

                        var p = Expression.Parameter(type);

                        var propertyExpr = Expression.Property(p, column.PropertyName);

                        var l = Expression.Lambda(propertyExpr, p);

                        var setPrecision = Expression.Call(Expression.Call(tableExpr, "Property", Type.EmptyTypes, Expression.Quote(l)),
                                "HasPrecision", Type.EmptyTypes, Expression.Constant((byte)column.GetPrecision()), Expression.Constant((byte)column.GetScale()));

                        Expression.Lambda(setPrecision).Compile().DynamicInvoke();
                    }
                }
            }

            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Every context made here gets a 180-second command timeout instead of the provider
        /// default.
        /// </summary>
        public new static Asms2DbContext CreateContext()
        {
            var result = (Asms2DbContext)CurrentSchema.CreateContext();
            result.Database.CommandTimeout = 180;
            return result;
        }

        /// <summary>
        /// Any table other than Item that is listed in PropertySets with Type 0 gets
        /// Asms2PropertySet as its base. Otherwise the base is a class in this assembly whose
        /// [Table] name matches case-insensitively, or Asms2PersistentEntity. SingleOrDefault
        /// throws if two classes declare the same table name. The PropertySets check queries the
        /// database on every call.
        /// </summary>
        public override Type GetBaseType(string tableName)
        {
            if (!tableName.Equals("Item", StringComparison.InvariantCultureIgnoreCase)
                    && Database.SqlQuery<bool>("SELECT convert(bit, Count(*)) From PropertySets Where Name = {0} and Type = 0", tableName).First())
            {
                return typeof(Asms2PropertySet);
            }
            Type defBaseType = typeof(Asms2PersistentEntity);
            return GetType().Assembly.GetTypes().SingleOrDefault(x => x.GetCustomAttr<TableAttribute>() != null && tableName.Equals(x.GetCustomAttr<TableAttribute>().Name, StringComparison.InvariantCultureIgnoreCase)) ?? defBaseType;
        }

        public override Type GetViewBaseType(string tableName)
        {
            // The base class's choice is used only when no class in the generated type's assembly
            // carries a matching [Table] name.
            var def = base.GetViewBaseType(tableName);
            return GetType().Assembly.GetTypes().SingleOrDefault(x => x.GetCustomAttr<TableAttribute>() != null && tableName.Equals(x.GetCustomAttr<TableAttribute>().Name, StringComparison.InvariantCultureIgnoreCase)) ?? def;
        }

        /// <summary>
        /// Builds importers only for import profiles (Type "I") that are enabled, set up for this
        /// exact machine name, have a default folder, and have AutomaticImport set to true.
        /// </summary>
        public List<AutomaticImporter> InitializeAutomaticImports()
        {
            var profilesForImport = this.Set<ImportExportProfile>()
                .Where(x => x.Type == "I" && !x.IsDisabled);

            var importers = new List<AutomaticImporter>();

            foreach (var importProfile in profilesForImport)
            {
                if (importProfile.AutomatizationSettings != null
                    && importProfile.AutomatizationSettings.Workstation == ConfigManager.MachineName
                    && importProfile.AutomatizationSettings.DefaultFolder != null)
                {
                    if (importProfile.AutomatizationSettings.AutomaticImport == true)
                    {
                        importers.Add(new AutomaticImporter(importProfile));
                    }
                }
            }

            return importers;
        }

        /// <summary>
        /// A table can get several interfaces. Example: columns Id (int), Name and Favourite
        /// (bool?) yield IEntityWithId, IEntityWithName, ILookupItem and IEntityWithFavouriteName.
        /// An Id of another type, or a non-nullable bool Favourite, drops the interfaces that
        /// depend on it.
        /// </summary>
        public override IEnumerable<Type> GetInterfaceList(DbTable table)
        {
            if (table.Has("RowIdentity"))
            {
                yield return typeof(IEntityWithRowIdentity);
            }

            if (table.Has("Id") && table.Get("Id", false).DataType == typeof(int))
            {
                yield return typeof(IEntityWithId);
            }

            if (table.Has("Name"))
            {
                yield return typeof(IEntityWithName);
            }

            if (table.Has("Name") && table.Has("Id") && table.Get("Id", false).DataType == typeof(int))
            {
                yield return typeof(ILookupItem);
            }

            if (table.Has("Name") && table.Has("Favourite") && table.Get("Favourite", false).DataType == typeof(bool?))
            {
                yield return typeof(IEntityWithFavouriteName);
            }
        }

        /// <summary>
        /// Queries the database on every call for the translation of type "Property" in the current
        /// language. It uses the Label, or the Description when the Label is blank, and falls back
        /// to defaultName when nothing usable is found.
        /// </summary>
        public static string TranslateProperty(int propertyId, string defaultName)
        {

            string translation = string.Empty;
            using (var cx = CreateContext())
            {
                var language = GetCurrentLanguage();
                var result = cx.Set<Translation>()
                                  .Where(x => x.Type.Equals("Property") && x.FKId == propertyId && x.LanguageCd == language)
                                  .FirstOrDefault();
                if (result != null)
                {
                    translation = string.IsNullOrWhiteSpace(result.Label) ?
                                                        result.Description : result.Label;
                }
            }
            if (string.IsNullOrWhiteSpace(translation))
            {
                translation = defaultName;
            }
            return translation;
        }

        public override IQueryable<LookupItem> GetCustomLookupItem()
        {
            // Gives a single placeholder row (Id 0, "(custom)") only when the PropertySetTable set
            // has at least one row; an empty set gives an empty result.
            return this.Set<PropertySetTable>().Select(x => new LookupItem() { Id = 0, Name = "(custom)" }).Take(1);

        }
        /// <summary>
        /// The base lookup wins when it returns a result. DBEdit lookups list every DBEdit row as
        /// "UserId/TimeStamp" whatever the incoming query holds. LookupTableItem lookups show Code
        /// when it isn't blank, otherwise Label. Any other element type throws.
        /// </summary>
        public override IQueryable<LookupItem> GetLookup(IQueryable query, bool all)
        {
            var result = base.GetLookup(query, all);

            if (result != null)
            {
                return result;
            }

            if (DataTypes.Accepts(typeof(DBEdit), query.ElementType))
            {
                return this.Set<DBEdit>().Select(x => new LookupItem() { Id = x.Id, Name = x.UserId + "/" + x.TimeStamp });
            }

            if (DataTypes.Accepts(typeof(LookupTableItem), query.ElementType))
            {
                return ((IQueryable<LookupTableItem>)query).Select(x => new LookupItem() { Id = x.Id, Name = (x.Code ?? "").Trim().Length > 0 ? x.Code : x.Label });
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Cache by property id. An empty string means not resolved yet, and a stored null means
        /// resolution found nothing. Null doesn't equal string.Empty, so that id isn't looked up
        /// again.
        /// </summary>
        static readonly ConcurrentDictionary<int, string> propertyNames = new ConcurrentDictionary<int, string>();

        /// <summary>
        /// Names are resolved from the English translation in the order Title, Description, Label,
        /// then from the custom property's own Name; each candidate is trimmed and the first
        /// non-empty one wins. The current language isn't used here.
        /// </summary>
        public static string GetTranslatedPropertyName(int propertyId)
        {
            var result = propertyNames.GetOrAdd(propertyId, string.Empty);
            if (result == string.Empty)
            {
                var info = CacheFactory.Get<Translation>().Where(x => x.Type.Eq("Property") && x.FKId == propertyId && x.LanguageCd.Eq("EN")).FirstOrDefault();
                if (info != null)
                {
                    result = (info.Title ?? result).Trim();
                    if (result.Length == 0)
                    {
                        result = (info.Description ?? result).Trim();
                    }
                    if (result.Length == 0)
                    {
                        result = (info.Label ?? result).Trim();
                    }
                }

                if (result.Length == 0)
                {
                    var prop = CacheFactory.Get<Asms2Property>(propertyId, false);
                    if (prop != null)
                    {
                        result = (prop.Name ?? result).Trim();
                    }
                }

                if (result.Length == 0)
                {
                    result = null;
                }

                propertyNames[propertyId] = result;
            }

            return result;
        }

        /// <summary>
        /// Matches names that start with P or PS followed by digits, with optional further xN
        /// parts, and captures every number in the repeated "pid" group, e.g. "PS3x7" captures 3
        /// and 7.
        /// </summary>
        static readonly Regex m_CustomPropertiesExtractor = new Regex(@"^(?:PS?)(?<pid>\d+)(?:x(?<pid>\d+))*"
                            , RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private static string GetCustomPropertyName(string propertyName)
        {
            _ = m_CustomPropertiesExtractor.Match(propertyName).Success;
            return null;
        }

        readonly static ConcurrentDictionary<PropertyInfo, string> localizedPropertyNames =
            new ConcurrentDictionary<PropertyInfo, string>();

        /// <summary>
        /// Cache by PropertyInfo, using the same empty-string convention as propertyNames. A stored
        /// null means the base class's localized name is used.
        /// </summary>
        public override string GetLocalizedPropertyName(PropertyInfo property)
        {
            var result = localizedPropertyNames.GetOrAdd(property, string.Empty);

            if (result == string.Empty)
            {
                if (property.IsPersisted())
                {
                    var customName = GetCustomPropertyName(property.Name);
                    if (!String.IsNullOrWhiteSpace(customName))
                    {
                        result = customName;
                    }
                }
                if (result.Trim().Length == 0)
                {
                    result = null;
                }

                localizedPropertyNames[property] = result;
            }

            return result ?? base.GetLocalizedPropertyName(property);
        }

        /// <summary>
        /// Besides the base rules, a custom property counts as a foreign key when it references a
        /// property set or a lookup table.
        /// </summary>
        public override bool IsForeignKey(PropertyInfo property)
        {
            if (base.IsForeignKey(property))
                return true;

            var asms2prop = GetProperty(property);

            if (asms2prop != null)
            {
                if (asms2prop.ReferencedPropertySetId.HasValue ||
                    asms2prop.LookupTableId.HasValue)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the custom property id from a property name: "P12" or "P12_Size" give 12, and
        /// "P3x45_Code" gives 45, the number after x. The number has to be followed by '_' or end
        /// the name.
        /// </summary>
        private static readonly Regex PropertyIdMatch = new Regex(@"^P((?<id>\d+)|\d+x(?<id>\d+))(?:_|$)",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// For lookup-table properties it resolves a value to a LookupTableItem in this order: a
        /// positive int id that belongs to the table; a cached item whose trimmed Code or Label
        /// matches the text; for non-numeric text, the database by exact Label; finally a new item
        /// if the table allows new values. Any failure, including several cached matches or a null
        /// value, becomes an exception naming the property and the table.
        /// </summary>
        public override BusinessEntity GetReference(PropertyInfo property, object value)
        {
            var asms2prop = GetProperty(property);

            if (asms2prop != null)
            {
                if (asms2prop.LookupTableId != null)
                {
                    try
                    {
                        var idvalue = value as int?;

                        var lookuptable = CacheFactory.Get<LookupTable>(asms2prop.LookupTableId.Value, false);

                        if (idvalue != null && idvalue > 0)
                        {
                            var result = CacheFactory.Get<LookupTableItem>(idvalue.Value, false);
                            if (result != null && result.LookupTableId == asms2prop.LookupTableId)
                            {
                                return result;
                            }
                        }

                        var find = value.ToString().Trim();

                        var item = CacheFactory.Get<LookupTableItem>().SingleOrDefault(x => x.LookupTableId == asms2prop.LookupTableId.Value
                        && ((!string.IsNullOrWhiteSpace(x.Code) && find.Eq(x.Code.Trim())) || (!string.IsNullOrWhiteSpace(x.Label) && find.Eq(x.Label.Trim()))));

                        if (item == null)
                        {
                            int id;
                            // idvalue > 0 is false when value isn't an int. Example: the string
                            // "5" doesn't take this branch; it is looked up as Label "5" in the
                            // database and may be created as a new item.
                            if (int.TryParse(find, out id) && idvalue > 0)
                            {
                                if (id > 0)
                                {
                                    item = CacheFactory.Get<LookupTableItem>(id, false);
                                    if (item != null && item.LookupTableId != asms2prop.LookupTableId)
                                    {
                                        item = null;
                                    }
                                }
                            }
                            else
                            {
                                item = GetThreadContext().Set<LookupTableItem>().FirstOrDefault(x => x.LookupTableId == asms2prop.LookupTableId.Value && x.Label == find);

                                if (item != null)
                                {
                                    // The item exists in the database but not in the cache, so the
                                    // cache is invalidated to pick it up.
                                    CacheFactory.Invalidate<LookupTableItem>();
                                }
                                else
                                {
                                    if (lookuptable.AllowNewValues == true)
                                    {
                                        // A new item is saved immediately, so it exists before the
                                        // referencing entity is saved.
                                        item = Context.Create<LookupTableItem>();
                                        item.Label = find;
                                        item.LookupTableId = asms2prop.LookupTableId.Value;
                                        item.Save();
                                    }
                                }
                            }
                        }

                        if (item == null)
                            throw new Exception("Not found");

                        return item;
                    }
                    catch (Exception)
                    {
                        var find = CacheFactory.Get<LookupTable>(asms2prop.LookupTableId.Value, false);
                        if (find != null)
                        {
                            throw new Exception($"Property {property.Name}: Value '{value}' was not found in lookup table '{find.Name}'");
                        }
                        else
                        {
                            throw new Exception($"Property {property.Name}: Lookup table with id {asms2prop.LookupTableId.Value} was not found");
                        }
                    }
                }
            }

            return base.GetReference(property, value);
        }

        /// <summary>
        /// Returns null for properties whose names don't fit PropertyIdMatch or whose id has no
        /// cached Asms2Property.
        /// </summary>
        public Asms2Property GetProperty(PropertyInfo property)
        {
            Asms2Property asms2prop = null;

            var match = PropertyIdMatch.Match(property.Name);
            if (match.Success)
            {
                var propertyId = int.Parse(match.Groups["id"].Value);

                asms2prop = CacheFactory.Get<Asms2Property>(propertyId, false);
            }

            return asms2prop;
        }

        /// <summary>
        /// Joins, with '/', the values of persisted [Column] properties whose names contain '_'
        /// after the first character, ordered by name. Foreign keys show the referenced lookup
        /// item's Code (when its table HasCode) or Label, or the property set's Name. A null value
        /// shows "*". Example: P1_Size=10 and P2_Color pointing at Label "Red" give "10/Red". The
        /// result is cut to 128 characters.
        /// </summary>
        public string GetDefaultName(Asms2PersistentEntity entity)
        {
            string separator = "/";

            var names = new List<string>();

            foreach (var prop in entity.GetPersistedProperties().Where(x => x.GetCustomAttr<ColumnAttribute>() != null)
                .Where(x => x.Name.IndexOf('_') > 0).OrderBy(x => x.Name))
            {
                var value = prop.GetValue(entity);

                if (prop.IsForeignKey())
                {
                    var navProp = prop.GetReference();

                    // When the navigation property isn't loaded, refval is null and the raw key
                    // value is used instead.
                    var refval = navProp.GetValue(entity);

                    if (refval != null)
                    {
                        if (refval is LookupTableItem)
                        {
                            value = (refval as LookupTableItem).GetEntityReference<LookupTable>().HasCode
                                ? (refval as LookupTableItem).Code
                                : (refval as LookupTableItem).Label;
                        }
                        else if (refval is Asms2PropertySet)
                        {
                            value = (refval as Asms2PropertySet).Name;
                        }
                    }


                }

                names.Add((value ?? "*").ToString());
            }

            var result = String.Join(separator, names);

            if (result.Length > 128)
            {
                result = result.Substring(0, 128);
            }

            return result;
        }

        /// <summary>
        /// Recalculates Name for every row of the given property-set type, calling SaveState before
        /// each change and saving each row.
        /// </summary>
        internal void UpdatePropertySetNames(Asms2DbContext context, Type pstype)
        {
            foreach (Asms2PropertySet item in context.Set(pstype))
            {
                item.SaveState();
                item.Name = item.GetDefaultName();
                item.Save();
            }
        }

        /// <summary>
        /// Evaluates the name formula for each product of the given type and saves only when the
        /// trimmed result differs; a null result becomes an empty name. A blank formula does
        /// nothing.
        /// </summary>
        internal void UpdateProductTypeNames(Asms2DbContext context, int typeId, string newNameFormula)
        {
            if (!String.IsNullOrWhiteSpace(newNameFormula))
            {
                var productIds = context.Set<Product>()
                    .Where(x => x.TypeId == typeId)
                    .Select(x => x.Id);

                foreach (var productId in productIds)
                {
                    using (var cx = CreateContext())
                    {
                        var product = context.Find<Product>(productId);
                        product.SaveState();
                        var old = product.Name;
                        product.Name = ((string)Context.Evaluator(newNameFormula, product) ?? "").Trim();
                        if (old != product.Name)
                        {
                            product.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// T must carry CustomViewAttribute, or reading Path throws; the entity set at that path is
        /// projected onto T.
        /// </summary>
        public IQueryable<T> CustomView<T>() where T : class, new()
        {
            string path = typeof(T).GetCustomAttr<CustomViewAttribute>().Path;
            return this.Set(path).CreateProjection<T>();
        }

        public IQueryable CustomView(Type viewType)
        {
            // Picks the first generic CustomView overload by reflection and closes it over
            // viewType, so viewType has to meet the generic method's constraints.
            return ((IQueryable)GetType().GetMember("CustomView").OfType<MethodInfo>().Where(x => x.IsGenericMethod).First().MakeGenericMethod(viewType).Invoke(this, new object[] { }));
        }
    }
}
