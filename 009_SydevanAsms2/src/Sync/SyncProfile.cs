/*
 * Defines a saved synchronisation profile and the engine that runs it. Each run moves records in
 * one direction between an Asms2 entity set and an external source: an ODBC table, a parsed file
 * or an Asms2 view. SyncNow loads the profile, marks its Id in the process-wide m_Running
 * dictionary and hands off to SyncExport or SyncImport, and both remove that mark before they
 * return or throw. A run pairs rows on the two sides through SyncAlias records, which hold both
 * keys and both checksums, so a later run can tell new, changed, unchanged and vanished rows
 * apart. StartAutoSyncs launches a background loop that calls SyncNow on a polling schedule for
 * profiles assigned to this machine, and ResetAutoSyncs wakes that loop early.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using ASMS2.Common;
using Sydevan.Asms2.Import;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using static ASMS2.Common.Logger;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Sydevan.Asms2.Sync
{
    /// <summary>
    /// A persisted entity holding one profile's settings, plus static members that run profiles and
    /// schedule them. The run state lives in two places: the saved LastSyncStart, LastSyncEnd and
    /// LastError fields, and the in-memory m_Running set.
    /// </summary>
    [Table("SyncProfile")]
    public class SyncProfile : Asms2PersistentEntity
    {
        /// <summary>
        /// Both timestamps start at midnight today. A new profile therefore reports a zero
        /// LastSyncDuration, and since LastSyncStart is not later than LastSyncEnd, SyncImport's
        /// already-running guard does not fire on its first run.
        /// </summary>
        public SyncProfile()
        {
            LastSyncStart = DateTime.Today;
            LastSyncEnd = DateTime.Today;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int Id { get; set; }

        /// <summary>
        /// Chooses the direction of a run. True sends Asms2 rows to the ODBC table through
        /// SyncExport; false pulls rows into Asms2 through SyncImport.
        /// </summary>
        public virtual bool IsExport { get; set; }

        public virtual string Name { get; set; }

        /// <summary>
        /// Type name of the Asms2 entity, resolved through ImportSource.CreateEntity in both
        /// directions and copied onto each new SyncAlias.
        /// </summary>
        public virtual string EntityType { get; set; }

        /// <summary>
        /// When set, SyncImport reads its source rows from this Asms2 entity set instead of the
        /// ODBC table or a file. SyncExport does not read it.
        /// </summary>
        public virtual string ViewName { get; set; }

        /// <summary>
        /// The auto-sync loop schedules only the profiles whose value equals
        /// ConfigManager.MachineName.
        /// </summary>
        public virtual string ExecuteHostName { get; set; }

        /// <summary>
        /// Expression evaluated on an external-side row to produce the string key that is stored in
        /// SyncAlias.OtherKey. On export it is also passed to GetPrimaryKey, which uses it to find
        /// the table's key columns.
        /// </summary>
        public virtual string OtherKeyFormula { get; set; }

        /// <summary>
        /// Expression evaluated on each source row. Only a result of false excludes the row; true,
        /// null or a non-boolean result lets the row through.
        /// </summary>
        public virtual string DataSourceFilter { get; set; }
        
        /// <summary>
        /// Extra condition appended to the Id query that finds the Asms2 record to delete during
        /// SyncImport's missing pass.
        /// </summary>
        public virtual string DeleteFilter { get; set; }

        /// <summary>
        /// Only "delete", in any letter case, changes anything: aliases whose row vanished are then
        /// deleted together with the matching record on the other side.
        /// </summary>
        public virtual string MissingBehaviour { get; set; }

        /// <summary>
        /// When true, rows are adopted or updated through ExpressionImported and vanished rows are
        /// written through ExpressionDeleted, instead of the plain Expression of each mapping.
        /// </summary>
        public virtual bool AdvancedMappings { get; set; }

        /// <summary>
        /// When true, rows that were skipped, unchanged or filtered out are also written to their
        /// SyncAlias with an explanatory message.
        /// </summary>
        public virtual bool ExtendedLog { get; set; }

        /// <summary>
        /// JSON array of objects with Name and DataType that describes the columns of a file
        /// source. A null value is read as an empty array.
        /// </summary>
        public virtual string Columns { get; set; }

        /// <summary>
        /// JSON array of mapping objects with Property, Expression, ExpressionImported and
        /// ExpressionDeleted fields. A null value is read as an empty array.
        /// </summary>
        public virtual string Mappings { get; set; }

        /// <summary>
        /// Passed to FileParser when the import source is a file.
        /// </summary>
        public virtual string Separator { get; set; }

        /// <summary>
        /// Zero or a negative value keeps the profile out of automatic scheduling. A positive value
        /// is the delay from the end of one automatic run to the start of the next.
        /// </summary>
        public virtual TimeSpan PollingInterval { get; set; }

        /// <summary>
        /// Saved at the start of each run. It is later than LastSyncEnd only while a run is in
        /// progress, or after a run that stopped before saving its end time.
        /// </summary>
        public virtual DateTime LastSyncStart { get; set; }

        /// <summary>
        /// Saved when a run finishes, including runs that fail, by the finally blocks of both sync
        /// methods.
        /// </summary>
        public virtual DateTime LastSyncEnd { get; set; }

        [NotMapped]
        public virtual TimeSpan LastSyncDuration { get { return LastSyncEnd - LastSyncStart; } }

        [Browsable(false)]
        public virtual string LastError { get; set; }

        [NotMapped]
        public string Status
        {
            get
            {
                if (m_Running.ContainsKey(Id)) return "Running";
                if (string.IsNullOrWhiteSpace(LastError)) return "Not running";
                return "Error: " + LastError;
            }
        }

        /// <summary>
        /// ODBC data source name, used in both directions whenever OdbcTable is involved.
        /// </summary>
        public virtual string OdbcDataSource { get; set; }

        /// <summary>
        /// Name of the ODBC table: the target on export, or the import source when ViewName is
        /// empty.
        /// </summary>
        public virtual string OdbcTable { get; set; }

        /// <summary>
        /// Process-wide set of profile Ids with a run in progress; only the keys matter, and the
        /// bool value is never read. SyncNow adds an Id, SyncExport and SyncImport remove it, and
        /// Status reads it. Because it is static it covers every thread in this process, but not
        /// other processes or machines.
        /// </summary>
        private readonly static ConcurrentDictionary<int, bool> m_Running = new ConcurrentDictionary<int, bool>();
        
        /// <summary>
        /// Runs profile id once and returns the number of rows the chosen sync method acted on.
        /// filename is used only by an import that reads a file. With wait false, a profile already
        /// in m_Running makes it throw. With wait true, it blocks until the other run ends and then
        /// starts its own.
        /// </summary>
        public static int SyncNow(int id, string filename = null, bool wait = false)
        {
            SyncProfile sp = null;
            try
            {
                // Single throws InvalidOperationException when no profile, or more than one
                // profile, has this Id. Both cases are rethrown with the same not-found message.
                sp = Asms2DbContext.GetThreadContext().Set<SyncProfile>().Single(x => x.Id == id);
            }
            catch (InvalidOperationException)
            {
                throw new Exception("Sync profile id " + id + " was not found!");
            }

            // This check reads only the in-memory set. Runs on other machines are caught only by
            // SyncImport's guard on the saved timestamps.
            if (m_Running.ContainsKey(id))
            {
                if (wait)
                {
                    // Polls every 3 ms instead of waiting on a signal. The loop ends when the
                    // other run's finally block removes the Id.
                    while (m_Running.ContainsKey(id))
                        System.Threading.Thread.Sleep(3);
                }
                else
                {
                    throw new Exception("Sync profile " + id + " already running");
                }
            }

            // GetOrAdd adds the Id, or leaves an existing entry unchanged. From here on the sync
            // method called below is responsible for removing it.
            m_Running.GetOrAdd(id, true);

            if (sp.IsExport)
                return SyncExport(sp);
            else
                return SyncImport(sp, filename);
        }

        /// <summary>
        /// Pushes each row of the profile's Asms2 entity set into OdbcTable through the mapping
        /// expressions, inserting or updating, then handles aliases whose Asms2 row was not seen.
        /// Returns the count of inserts, updates, recreations, missing-row updates and deletions.
        /// There is no catch block: an exception outside the per-row try blocks reaches SyncNow's
        /// caller after the finally block has saved LastSyncEnd and removed the running mark.
        /// </summary>
        private static int SyncExport(SyncProfile sp)
        {
            int i = 0;

            try
            {
                using (Context.CreateEventSourceScope("SYNC"))
                {
                    // The start time is saved before any work begins, so a stored LastSyncStart
                    // later than LastSyncEnd shows the run is in progress. Clearing LastError
                    // means the errors recorded below belong to this run only.
                    sp.LastSyncStart = DateTime.Now;
                    sp.LastError = null;
                    sp.Save();
                    sp.SaveState();

                    // Entries whose selected expression is null or whitespace are dropped. allMaps
                    // always reads "Expression"; newMaps and delMaps read "ExpressionImported" and
                    // "ExpressionDeleted" when AdvancedMappings is on and otherwise match allMaps.
                    // Example: {"Property":"Code","Expression":"Number","ExpressionImported":""}
                    // yields one allMaps entry and, with AdvancedMappings on, no newMaps entry.
                    var allMaps = (JsonConvert.DeserializeObject<List<JObject>>(sp.Mappings ?? "[]")).Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>("Expression") }).Where(x => !string.IsNullOrWhiteSpace(x.Expression)).ToList();
                    var newMaps = (JsonConvert.DeserializeObject<List<JObject>>(sp.Mappings ?? "[]")).Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>(sp.AdvancedMappings ? "ExpressionImported" : "Expression") }).Where(x => !string.IsNullOrWhiteSpace(x.Expression)).ToList();
                    var delMaps = (JsonConvert.DeserializeObject<List<JObject>>(sp.Mappings ?? "[]")).Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>(sp.AdvancedMappings ? "ExpressionDeleted" : "Expression") }).Where(x => !string.IsNullOrWhiteSpace(x.Expression)).ToList();
                    var columns = (JsonConvert.DeserializeObject<List<JObject>>(sp.Columns ?? "[]")).Select(x => new { Name = x.Value<string>("Name"), DataType = x.Value<string>("DataType") }).ToList();

                    // The ODBC side is reached through the DSN stored on the profile.
                    // GetType(sp.OdbcTable) gives the entity type that describes the target table,
                    // and every PropertyMapping below is built against that type.
                    var dbContext = new OdbcContext();
                    dbContext.Dsn = sp.OdbcDataSource;
                    Type entityType = dbContext.GetType(sp.OdbcTable);

                    // The table's property names are compared without regard to case. The
                    // resulting odbcKeys is passed to every Insert, Update and Delete on the
                    // table.
                    var odbcKeys = dbContext.GetPrimaryKey(sp.OtherKeyFormula, new HashSet<string>((entityType).GetProperties().Select(x => x.Name), StringComparer.OrdinalIgnoreCase));

                    // allMaps builds a fresh target row whose key locates a match. newMaps writes
                    // over an existing row. delMaps is used only in the missing pass.
                    var mappings = allMaps.Select(x => new PropertyMapping(entityType,  x.Property, x.Expression)).ToList();
                    var odbcMappings = newMaps.Select(x => new PropertyMapping(entityType, x.Property, x.Expression)).ToList();
                    var delMappings = delMaps.Select(x => new PropertyMapping(entityType, x.Property, x.Expression)).ToList();

                    // Ids of every Asms2 row seen in the main loop, including rows the filter
                    // rejects. The missing pass treats an alias as vanished when its Asms2 Id is
                    // not in this set.
                    HashSet<int> processed = new HashSet<int>();

                    IEnumerable<BusinessEntity> baseList = null;

                    // Read into memory once, before the loop. The progress dictionary is built
                    // from this snapshot and is not updated as the loop creates new aliases.
                    var syncAliases = Asms2DbContext.GetThreadContext().Set<SyncAlias>().Where(x => x.SyncProfileId == sp.Id).ToList();

                    // Indexes this profile's aliases by Asms2 Id. Asms2Key is stored as a
                    // one-element JSON array, so "[42]" is trimmed to "42" and parsed to 42.
                    // Aliases without an Asms2Key are left out, and when several aliases share an
                    // Id the last one in list order wins.
                    var progress = syncAliases.GroupBy(x => x.Asms2Key).Where(x => x.Key != null).ToDictionary(x => int.Parse(x.Key.Trim('[', ']')), x => x.Last());

                    // Loads the whole target table once and indexes it by the value
                    // OtherKeyFormula gives for each row, which is the same key stored in
                    // SyncAlias.OtherKey. ToDictionary throws if two rows produce the same key,
                    // and that ends the run.
                    var odbcCache = dbContext.LoadAll(sp.OdbcTable).ToDictionary(x => (string)Context.Evaluator(sp.OtherKeyFormula, x));

                    // An empty instance of the configured entity type. It decides how to query the
                    // Asms2 rows here, and it is reused in the missing pass as the source object
                    // for delMappings.
                    BusinessEntity dynamicInstance = ImportSource.CreateEntity(sp.EntityType);
                    // Types that carry a Table attribute are read as a mapped set. Any other type
                    // is read through a custom view of its base type.
                    if (dynamicInstance.GetType().GetCustomAttr<TableAttribute>() != null)
                    {
                        baseList = Asms2DbContext.GetThreadContext().Set(dynamicInstance.GetType()).Cast<BusinessEntity>();
                    }
                    else
                    {
                        baseList = Asms2DbContext.GetThreadContext().CustomView(dynamicInstance.GetType().BaseType).Cast<BusinessEntity>();
                    }

                    // Each row that passes the filter goes one of two ways. With a known alias it
                    // is compared and then updated or recreated; without one, an alias is created
                    // and the row is inserted or adopted.
                    foreach (var r in baseList)
                    {
                        bool skipped = false;

                        // The filter is evaluated against the Asms2 row. A result of false adds
                        // the Id to processed and skips the row, so the row is neither exported
                        // nor later treated as missing.
                        if (!string.IsNullOrWhiteSpace(sp.DataSourceFilter))
                        {
                            var matchFilter = Context.Evaluator(sp.DataSourceFilter, r) as bool?;

                            if (matchFilter == false)
                            {
                                skipped = true;
                                processed.Add(r.GetValue<int>("Id"));
                                continue;
                            }
                            else if (matchFilter != null && !(matchFilter is bool))
                            {
                                throw new InvalidOperationException("Invalid filter: " + sp.DataSourceFilter);
                            }
                        }

                        // Clears any target reference left on the row before mapping. The update
                        // branch below sets Existing to the matched target row so that expressions
                        // can read its current values.
                        r.ExistingId = null;
                        r.Existing = null;

                        var rID = r.GetValue<int>("Id");

                        // A row without an alias in the snapshot counts as new, even if an alias
                        // was created earlier in this same loop.
                        var syncEntry = progress.ContainsKey(rID) ? progress[rID] : null;

                        processed.Add(rID);

                        if (syncEntry != null)
                        {
                            syncEntry.LastSync = DateTime.Now;

                            if (skipped)
                            {
                                syncEntry.LastSync = DateTime.Now;
                                syncEntry.Message = "ExistingFilteredOut";
                                syncEntry.Success = true;
                                syncEntry.Save();
                            }
                            else
                            {
                                // The target row is looked up in the cached table by the stored
                                // OtherKey. A blank key, or a key that is no longer in the table,
                                // leaves odbcOperand null and sends the row to the recreate
                                // branch.
                                OdbcEntity odbcOperand = null;

                                if (!string.IsNullOrWhiteSpace(syncEntry.OtherKey))
                                    odbcOperand = odbcCache.ContainsKey(syncEntry.OtherKey) ? odbcCache[syncEntry.OtherKey] : null;

                                // The stored Asms2Hash is compared with this checksum of the
                                // current Asms2 row. On export only the Asms2 side is compared, so
                                // edits made directly in the target table do not by themselves
                                // cause an update.
                                Guid hash = r.GetCheckSum();

                                // Recreate: a new target entity is filled from allMaps, its key is
                                // computed, and that key is looked up in the cache again. If a row
                                // with that key exists, it is overwritten through newMaps and
                                // CreatedByAsms2 is set to false. Otherwise the new entity is
                                // inserted and CreatedByAsms2 is set to true.
                                if (odbcOperand == null)
                                {
                                    try
                                    {
                                        odbcOperand = (OdbcEntity)dbContext.CreateEntity(entityType);

                                        Context.Import(odbcOperand, r, mappings);

                                        syncEntry.OtherKey = (string)Context.Evaluator(sp.OtherKeyFormula, odbcOperand);

                                        if (odbcCache.ContainsKey(syncEntry.OtherKey))
                                        {
                                            odbcOperand = (OdbcEntity)odbcCache[syncEntry.OtherKey];
                                            Context.Import(odbcOperand, r, odbcMappings);
                                            syncEntry.CreatedByAsms2 = false;
                                            odbcOperand.Update(sp.OdbcTable, odbcKeys);
                                        }
                                        else
                                        {
                                            syncEntry.CreatedByAsms2 = true;
                                            odbcOperand.Insert(sp.OdbcTable, odbcKeys);
                                        }

                                        // Both checksums and the key are recomputed after the
                                        // write, so the next run compares against what now exists
                                        // on each side.
                                        syncEntry.Asms2Hash = r.GetCheckSum();

                                        syncEntry.OtherHash = odbcOperand.GetCheckSum();

                                        syncEntry.OtherKey = (string)Context.Evaluator(sp.OtherKeyFormula, odbcOperand);
                                        // The display name falls back from Name to Label and stays
                                        // null when the row has neither.
                                        syncEntry.Asms2Name = r.GetValue<string>("Name") ?? r.GetValue<string>("Label");

                                        syncEntry.Success = true;
                                        syncEntry.Message = "Recreated";

                                        syncEntry.Save();

                                        i++;
                                    }
                                    catch (Exception exc)
                                    {
                                        // The full exception is logged, then only the innermost
                                        // message is kept. That message overwrites the profile's
                                        // LastError and is stored on the alias with a prefix
                                        // naming the failed step. The loop then continues with the
                                        // next row.
                                        Logger.Error(exc);

                                        while (exc.InnerException != null)
                                            exc = exc.InnerException;

                                        sp.LastError = exc.Message;

                                        syncEntry.Success = false;
                                        syncEntry.Message = "ErrorOnRecreate: " + exc.Message;
                                        syncEntry.Save();
                                    }
                                }
                                else if (syncEntry.Asms2Hash != hash)
                                {
                                    // The Asms2 row changed. When newMaps has entries, r.Existing
                                    // points at the cached target row, the mappings are applied,
                                    // and the row is updated in place. With no newMaps entries the
                                    // target row is left alone and is logged as UpdatedSkipped
                                    // only under ExtendedLog.
                                    if (odbcMappings.Count > 0)
                                    {
                                        try
                                        {
                                            r.Existing = odbcOperand;

                                            Context.Import(odbcOperand, r, odbcMappings);

                                            odbcOperand.Update(sp.OdbcTable, odbcKeys);

                                            syncEntry.OtherHash = odbcOperand.GetCheckSum();

                                            syncEntry.Asms2Hash = hash;
                                            syncEntry.OtherKey = (string)Context.Evaluator(sp.OtherKeyFormula, odbcOperand);
                                            syncEntry.Asms2Name = r.GetValue<string>("Name") ?? r.GetValue<string>("Label");

                                            syncEntry.Success = true;
                                            syncEntry.Message = "Updated";

                                            syncEntry.Save();

                                            i++;
                                        }
                                        catch (Exception exc)
                                        {
                                            Logger.Error(exc);

                                            while (exc.InnerException != null)
                                                exc = exc.InnerException;

                                            sp.LastError = exc.Message;

                                            syncEntry.Success = false;
                                            syncEntry.Message = "ErrorOnUpdate: " + exc.Message;
                                            syncEntry.Save();
                                        }
                                    }
                                    else if (sp.ExtendedLog)
                                    {
                                        syncEntry.Success = true;
                                        syncEntry.Message = "UpdatedSkipped";
                                        syncEntry.Save();
                                    }
                                }
                                else if (sp.ExtendedLog)
                                {
                                    // The checksum is unchanged and the target row is present, so
                                    // nothing is written. The alias is saved only when ExtendedLog
                                    // asks for it.
                                    syncEntry.Success = true;
                                    syncEntry.Message = "UnchangedSkipped";
                                    syncEntry.Save();
                                }
                            }
                        }
                        else if (!skipped || sp.ExtendedLog)
                        {
                            // First time this Asms2 row is seen by this profile. The new alias is
                            // saved in every outcome below, whether it succeeds or fails.
                            syncEntry = Asms2DbContext.GetThreadContext().Create<SyncAlias>();
                            syncEntry.SyncProfileId = sp.Id;
                            syncEntry.EntityType = sp.EntityType;
                            // The Id is stored as a one-element JSON array, so Id 42 becomes
                            // "[42]". The parsing in progress and in the missing pass trims the
                            // brackets off again.
                            syncEntry.Asms2Key = JsonConvert.SerializeObject(new int[] { r.GetValue<int>("Id") });
                            syncEntry.Asms2Name = r.GetValue<string>("Name") ?? r.GetValue<string>("Label");

                            if (skipped)
                            {
                                syncEntry.LastSync = DateTime.Now;
                                syncEntry.Message = "NewFilteredOut";
                                syncEntry.Success = true;
                                syncEntry.Save();
                            }
                            else
                                try
                                {
                                    // Same insert-or-adopt logic as the recreate branch. The key
                                    // produced by allMaps decides between updating a matching
                                    // target row through newMaps, with Message "Update", and
                                    // inserting the new entity, with Message "New".
                                    OdbcEntity odbcOperand = (OdbcEntity)dbContext.CreateEntity(entityType);

                                    Context.Import(odbcOperand, r, mappings);

                                    syncEntry.OtherKey = (string)Context.Evaluator(sp.OtherKeyFormula, odbcOperand);

                                    if (odbcCache.ContainsKey(syncEntry.OtherKey))
                                    {
                                        odbcOperand = odbcCache[syncEntry.OtherKey];
                                        Context.Import(odbcOperand, r, odbcMappings);
                                        syncEntry.CreatedByAsms2 = false;
                                        syncEntry.Message = "Update";
                                        odbcOperand.Update(sp.OdbcTable, odbcKeys);
                                    }
                                    else
                                    {
                                        syncEntry.Message = "New";
                                        syncEntry.CreatedByAsms2 = true;
                                        odbcOperand.Insert(sp.OdbcTable, odbcKeys);
                                    }

                                    // The checksums are taken after the write so that the next run
                                    // starts from the state just stored.
                                    syncEntry.OtherHash = odbcOperand.GetCheckSum();
                                    syncEntry.Asms2Hash = r.GetCheckSum();
                                    syncEntry.Success = true;

                                    syncEntry.Save();

                                    i++;
                                }
                                catch (Exception exc)
                                {
                                    Logger.Error(exc);

                                    while (exc.InnerException != null)
                                        exc = exc.InnerException;

                                    sp.LastError = exc.Message;

                                    syncEntry.Success = false;
                                    syncEntry.Message = "ErrorOnNew: " + exc.Message;
                                    syncEntry.Save();
                                }
                        }
                    }

                    // MissingBehaviour is compared case-insensitively with "delete". A null value
                    // counts as not "delete".
                    var delete = string.Equals(sp.MissingBehaviour, "delete", StringComparison.OrdinalIgnoreCase);
                    // The pass over all aliases runs only if it can have an effect: extended
                    // logging, advanced missing-row mappings or deletion. It queries this
                    // profile's aliases again instead of reusing syncAliases.
                    if (sp.ExtendedLog || sp.AdvancedMappings || delete)
                    {
                        foreach (var syncEntry in Asms2DbContext.GetThreadContext().Set<SyncAlias>().Where(x => x.SyncProfileId == sp.Id))
                        {
                            // LastSync is set on every alias of the profile, but only the missing
                            // ones below are saved.
                            syncEntry.LastSync = DateTime.Now;

                            // An alias counts as missing when it has no Asms2 Id, or when its Id
                            // was not seen in the main loop. Example: with aliases "[1]" and "[2]"
                            // and processed holding only 1, only the second alias is missing.
                            if (syncEntry.Asms2Key == null || !processed.Contains(int.Parse(syncEntry.Asms2Key.Trim('[', ']'))))
                            {
                                // With MissingBehaviour "delete", the target row under OtherKey is
                                // deleted if the cache still holds it, then the alias itself is
                                // deleted. The continue skips the logging branches whether or not
                                // the deletion succeeded.
                                if (delete)
                                {
                                    try
                                    {
                                        // A null OtherKey makes TryGetValue throw. The catch below
                                        // records that error on the alias, and the alias is kept.
                                        if (odbcCache.TryGetValue(syncEntry.OtherKey, out OdbcEntity r))
                                        {
                                            r.Delete(sp.OdbcTable, odbcKeys);
                                        }

                                        syncEntry.Delete();

                                        i++;
                                    }
                                    catch (Exception exc)
                                    {
                                        Logger.Error(exc);

                                        while (exc.InnerException != null)
                                            exc = exc.InnerException;

                                        sp.LastError = exc.Message;
                                        syncEntry.Message = "ErrorOnDeleteMissing: " + exc.Message;
                                        syncEntry.Success = false;
                                        syncEntry.Save();
                                    }
                                    continue;
                                }

                                // Advanced mode writes delMappings into the target row that still
                                // exists. The reused dynamicInstance is the source object, and its
                                // Existing is set to that row so the expressions can read it. If
                                // the target row is also gone, the alias is only marked
                                // Missing/Missing.
                                if (sp.AdvancedMappings)
                                {
                                    OdbcEntity odbcOperand = null;

                                    if (!string.IsNullOrWhiteSpace(syncEntry.OtherKey))
                                        odbcOperand = odbcCache.ContainsKey(syncEntry.OtherKey) ? odbcCache[syncEntry.OtherKey] : null;

                                    if (odbcOperand != null)
                                    {
                                        dynamicInstance.Existing = odbcOperand;

                                        Context.Import(odbcOperand, dynamicInstance, delMappings);

                                        odbcOperand.Update(sp.OdbcTable, odbcKeys);

                                        syncEntry.Message = "Missing/Updated";
                                        syncEntry.Success = true;
                                        syncEntry.Save();

                                        i++;
                                    }
                                    else
                                    {
                                        syncEntry.Message = "Missing/Missing";
                                        syncEntry.Success = true;
                                        syncEntry.Save();
                                    }
                                }
                                else
                                {
                                    // Without advanced mappings, a missing Asms2 row is only
                                    // logged and the target row is kept.
                                    syncEntry.Message = "Missing";
                                    syncEntry.Success = true;
                                    syncEntry.Save();
                                }
                            }
                        }
                    }

                    // Saved here when the run succeeds; the finally block saves again, which also
                    // covers the failure path.
                    sp.LastSyncEnd = DateTime.Now;
                    sp.Save();
                }
            }
            finally
            {
                // Errors from this final save are swallowed so that the running mark below is
                // still removed.
                try
                {
                    sp.LastSyncEnd = DateTime.Now;
                    sp.Save();
                }
                catch { }

                m_Running.TryRemove(sp.Id, out bool r);
            }

            // Counts only writes that succeeded; failed rows are counted nowhere, and are visible
            // only through LastError and their alias messages.
            return i;
        }

        /// <summary>
        /// Pulls rows from a file, an ODBC table or an Asms2 view into the profile's entity type,
        /// creating, updating, recreating or retiring Asms2 records through SyncAlias pairs keyed
        /// by OtherKey. Returns the count of rows acted on. Unlike SyncExport, an exception that
        /// escapes the per-row handlers is caught: its innermost message is stored in LastError,
        /// the profile is saved, and the method returns the count reached so far.
        /// </summary>
        private static int SyncImport(SyncProfile sp, string filename)
        {
            // Refuses to start while the saved profile looks mid-run: LastSyncStart is later than
            // LastSyncEnd and within the last hour. Because these are saved times, runs on other
            // machines are caught too. Example: a run that started 20 minutes ago with an older
            // end time blocks this call; one that started 90 minutes ago counts as abandoned and
            // is allowed.
            if (sp.LastSyncStart > DateTime.Now.AddHours(-1) && sp.LastSyncStart > sp.LastSyncEnd)
            {
                // This throw happens outside the try/finally below, so the running mark that
                // SyncNow added must be removed here by hand.
                m_Running.TryRemove(sp.Id, out bool running);
                throw new InvalidOperationException("Sync already running (possible on another computer?)!");
            }

            int i = 0;

            using (Context.CreateEventSourceScope("SYNC"))
            {
                try
                {
                    // Saving the start time first is what SyncImport's guard checks above: another
                    // caller sees LastSyncStart later than LastSyncEnd until this run ends.
                    sp.LastSyncStart = DateTime.Now;
                    sp.LastError = null;
                    sp.Save();
                    sp.SaveState();

                    var allMaps = (JsonConvert.DeserializeObject<List<JObject>>(sp.Mappings ?? "[]")).Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>("Expression") }).Where(x => !string.IsNullOrWhiteSpace(x.Expression)).ToList();
                    var newMaps = (JsonConvert.DeserializeObject<List<JObject>>(sp.Mappings ?? "[]")).Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>(sp.AdvancedMappings ? "ExpressionImported" : "Expression") }).Where(x => !string.IsNullOrWhiteSpace(x.Expression)).ToList();
                    var delMaps = (JsonConvert.DeserializeObject<List<JObject>>(sp.Mappings ?? "[]")).Select(x => new { Property = x.Value<string>("Property"), Expression = x.Value<string>(sp.AdvancedMappings ? "ExpressionDeleted" : "Expression") }).Where(x => !string.IsNullOrWhiteSpace(x.Expression)).ToList();
                    // Column definitions for a file source. Columns whose DataType
                    // Metadata.ParseDataType cannot resolve, or resolves to object, are left out
                    // of both the generated row type and the parser's column list.
                    var columns = (JsonConvert.DeserializeObject<List<JObject>>(sp.Columns ?? "[]")).Select(x => new { Name = x.Value<string>("Name"), DataType = x.Value<string>("DataType") }).ToList();

                    // All three mapping lists are built against the Asms2 entity type, because in
                    // this direction that type is the target being written.
                    var srcEntityType = ImportSource.CreateEntity(sp.EntityType).GetType();
                    var mappings = allMaps.Select(x => new PropertyMapping(srcEntityType, x.Property, x.Expression)).ToList();
                    var altmappings = newMaps.Select(x => new PropertyMapping(srcEntityType, x.Property, x.Expression)).ToList();
                    var removeMappings = delMaps.Select(x => new PropertyMapping(srcEntityType, x.Property, x.Expression)).ToList();

                    // processed holds the Asms2 Ids written in this run and is used to refuse
                    // writing the same record twice. processedOtherKeys holds the source keys of
                    // rows that passed the filter, and drives both duplicate detection and the
                    // missing pass.
                    HashSet<int> processed = new HashSet<int>();
                    HashSet<string> processedOtherKeys = new HashSet<string>();

                    IEnumerable<BusinessEntity> src = null;

                    var syncAliases = Asms2DbContext.GetThreadContext().Set<SyncAlias>().Where(x => x.SyncProfileId == sp.Id).ToList();

                    // Aliases indexed by source key; when several aliases share a key, the last
                    // one in list order wins.
                    var progress = syncAliases.GroupBy(x => x.OtherKey).ToDictionary(x => x.Key, x => x.Last());

                    // Every Asms2 Id any alias points at, parsed from the "[42]" form and
                    // de-duplicated. These Ids are used to prefetch the existing records below.
                    var allProcessedKeys = progress.Where(x => !string.IsNullOrWhiteSpace(x.Value.Asms2Key)).Select(x => int.Parse(x.Value.Asms2Key.Trim('[', ']'))).Distinct().ToList();

                    var repository = new List<BusinessEntity>();

                    // Loads the records in slices of 1000 Ids per query, which keeps each Id-in
                    // list bounded. Example: 2,500 Ids run three queries of 1000, 1000 and 500.
                    // With no aliases, the loop does not run.
                    while (allProcessedKeys.Any())
                    {
                        var slicesize = 1000;
                        repository.AddRange(Asms2DbContext.GetThreadContext().Set(srcEntityType).AsNoTracking().Where("Id in (" + string.Join(", ", allProcessedKeys.Take(slicesize)) + ")").ToLocalList().OfType<BusinessEntity>());
                        allProcessedKeys = allProcessedKeys.Skip(slicesize).ToList();
                    }

                    // Indexes the prefetched records by primary key. An alias whose Asms2 Id is
                    // absent here is treated as pointing at a deleted record.
                    var repositoryDb = repository.ToDictionary(x => (int)x.GetPrimaryKey());

                    BusinessEntity dynamicInstance;

                    // The source depends on which fields are set: ViewName comes first, then
                    // OdbcTable, and with neither the rows come from the file named by filename.
                    // In each case dynamicInstance gets the source row type so the missing pass
                    // can feed it to removeMappings.
                    if (string.IsNullOrWhiteSpace(sp.ViewName))
                    {
                        if (string.IsNullOrWhiteSpace(sp.OdbcTable))
                        {
                            // The file's row type is generated at run time from the resolved
                            // columns, plus an extra string column filled with filename that
                            // mapping expressions can read like any other column.
                            var sourceColumns = columns.Where(x => (Metadata.ParseDataType(x.DataType) ?? typeof(object)) != typeof(object)).Select(x => new KeyValuePair<string, string>(x.Name, x.DataType)).ToList();

                            sourceColumns.Add(new KeyValuePair<string, string>(ImportExecution.SourceFileColumnName, "System.String"));

                            // source carries the file name and Format that configure the parser.
                            // The factory passed to FileParser returns that same object every time
                            // it is called. dynamicInstance is a separate instance of the
                            // generated type.
                            var source = DynamicProxies.CreateDerivedTypeInstance<ImportSource>(sourceColumns);
                            dynamicInstance = DynamicProxies.CreateDerivedTypeInstance<ImportSource>(sourceColumns);
                            source.SetValue(ImportExecution.SourceFileColumnName, filename);

                            src = FileParser.Enumerate(columns.Where(x => (Metadata.ParseDataType(x.DataType) ?? typeof(object)) != typeof(object)).Select(x => x.Name).ToList(), source.GetSourceFileName(), () => source, source.Format, sp.Separator);
                        }
                        else
                        {
                            // For an ODBC source the whole table is loaded, and dynamicInstance is
                            // a new, empty instance of the table's entity type.
                            var dbContext = new OdbcContext();
                            dbContext.Dsn = sp.OdbcDataSource;
                            dynamicInstance = (BusinessEntity)Activator.CreateInstance(dbContext.GetType(sp.OdbcTable));
                            src = dbContext.LoadAll(sp.OdbcTable);
                        }
                    }
                    else
                    {
                        // For a view source, ViewName is resolved to an entity type, and its rows
                        // are read without tracking.
                        var sourceType = Asms2DbContext.GetThreadContext().GetEntityType(sp.ViewName);
                        dynamicInstance = Context.Create(sourceType);
                        src = Asms2DbContext.GetThreadContext().Set(sourceType).AsNoTracking().Cast<BusinessEntity>();
                    }

                    // Collects source keys met more than once among rows that passed the filter;
                    // they are reported in LastError after the run.
                    HashSet<string> duplicateOtherKeys = new HashSet<string>();

                    foreach (var r in src)
                    {
                        bool skipped = false;

                        // Unlike export, a filter rejection does not end processing of the row. A
                        // rejected row still refreshes or creates an alias marked as filtered out,
                        // but no Asms2 record is written. Its key is not added to
                        // processedOtherKeys, so its alias is also treated as missing in the pass
                        // after the loop.
                        if (!string.IsNullOrWhiteSpace(sp.DataSourceFilter))
                        {
                            var matchFilter = Context.Evaluator(sp.DataSourceFilter, r) as bool?;

                            if (matchFilter == false)
                            {
                                skipped = true;
                            }
                            else if (matchFilter != null && !(matchFilter is bool))
                            {
                                throw new InvalidOperationException("Invalid filter: " + sp.DataSourceFilter);
                            }
                        }

                        r.ExistingId = null;
                        r.Existing = null;
                        // The source row's checksum is taken before any mapping touches the row,
                        // and its key comes from OtherKeyFormula evaluated on the row.
                        var hash = r.GetCheckSum();

                        var rID = (string)Context.Evaluator(sp.OtherKeyFormula, r);

                        // Only the first unfiltered row with a given key is imported. Example:
                        // keys A, B, A import A and B, and the second A is skipped and listed as a
                        // duplicate. A filtered row does not claim its key, so a later row with
                        // the same key is still imported.
                        if (processedOtherKeys.Contains(rID))
                        {
                            if (!skipped)
                                duplicateOtherKeys.Add(rID);

                            continue;
                        }

                        if (!skipped)
                            processedOtherKeys.Add(rID);

                        var syncEntry = progress.ContainsKey(rID) ? progress[rID] : null;

                        if (syncEntry != null)
                        {
                            syncEntry.LastSync = DateTime.Now;

                            // A known source row that the filter rejects: only the source checksum
                            // and the log fields are refreshed.
                            if (skipped)
                            {
                                syncEntry.OtherHash = hash;
                                syncEntry.LastSync = DateTime.Now;
                                syncEntry.Message = "ExistingFilteredOut";
                                syncEntry.Success = true;
                                syncEntry.Save();
                            }
                            else
                            {
                                // The alias's Asms2 Id is looked up among the prefetched records.
                                // A blank key, or an Id with no record, gives null, and asms2Hash
                                // then falls back to Guid.Empty.
                                BusinessEntity alreadyImported = null;

                                if (!string.IsNullOrWhiteSpace(syncEntry.Asms2Key))
                                {
                                    int asms2Key = int.Parse(syncEntry.Asms2Key.Trim('[', ']'));

                                    alreadyImported = repositoryDb.ContainsKey(asms2Key) ? repositoryDb[asms2Key] : null;
                                }

                                var asms2Hash = alreadyImported?.GetCheckSum() ?? Guid.Empty;

                                // The record this alias pointed at no longer exists, so it is
                                // recreated from mappings when there are any. With no mappings it
                                // is logged as DeletedSkipped only under ExtendedLog.
                                if (alreadyImported == null)
                                {
                                    if (mappings.Count > 0)
                                    {
                                        try
                                        {
                                            var newEntity = ImportSource.CreateEntity(sp.EntityType);
                                            newEntity._FromImport = false;

                                            Context.Import(newEntity, r, mappings);

                                            // When Exists(true) reports true, the record's Id must
                                            // not already have been written in this run. The alias
                                            // is then flagged CreatedByAsms2, Existing is pointed
                                            // at the entity, and altmappings are applied over it.
                                            // Otherwise only the flag is cleared. Both outcomes
                                            // save the entity.
                                            if(newEntity.Exists(true))
                                            {
                                                if (!processed.Add((int)newEntity.GetPrimaryKey()))
                                                    throw new InvalidOperationException($"Id {newEntity.GetPrimaryKey()} was previously synced in the current profile");

                                                syncEntry.CreatedByAsms2 = true;

                                                newEntity.ExistingId = null;

                                                r.Existing = newEntity;

                                                Context.Import(newEntity, r, altmappings);
                                            }
                                            else
                                            {
                                                syncEntry.CreatedByAsms2 = false;
                                            }

                                            newEntity.NoChildUpdate = true;

                                            newEntity.Save();

                                            processed.Add((int)newEntity.GetPrimaryKey());

                                            syncEntry.OtherHash = hash;
                                            syncEntry.Asms2Hash = newEntity.GetCheckSum();
                                            // The alias now points at the recreated record's key,
                                            // so the next run finds it among the prefetched
                                            // records.
                                            syncEntry.Asms2Key = JsonConvert.SerializeObject((object[])newEntity.GetPrimaryKeys());
                                            syncEntry.Asms2Name = newEntity.GetValue<string>("Name") ?? newEntity.GetValue<string>("Label");

                                            syncEntry.Success = true;
                                            syncEntry.Message = "Recreated";

                                            syncEntry.Save();

                                            i++;
                                        }
                                        catch (Exception exc)
                                        {
                                            Logger.Error(exc);

                                            while (exc.InnerException != null)
                                                exc = exc.InnerException;

                                            sp.LastError = exc.Message;

                                            syncEntry.Success = false;
                                            syncEntry.Message = "ErrorOnRecreate: " + exc.Message;
                                            syncEntry.Save();
                                        }
                                    }
                                    else if (sp.ExtendedLog)
                                    {
                                        syncEntry.Success = true;
                                        syncEntry.Message = "DeletedSkipped";
                                        syncEntry.Save();
                                    }
                                }
                                else if (syncEntry.OtherHash != hash || syncEntry.Asms2Hash != asms2Hash)
                                {
                                    // Either side changed: the source checksum differs from
                                    // OtherHash, or the Asms2 record's checksum differs from
                                    // Asms2Hash. Example: the stored hashes match the source, but
                                    // the record was edited in Asms2. The second test catches
                                    // this, and altmappings write the source values over the
                                    // record again.
                                    if (altmappings.Count > 0)
                                    {
                                        // SaveState is called before the import and HasChanges is
                                        // checked after it; Save runs only when HasChanges is
                                        // true.
                                        alreadyImported.SaveState();

                                        try
                                        {
                                            // A record already written in this run, for example
                                            // because two aliases point at the same Asms2 Id, is
                                            // refused with an exception. The catch below records
                                            // it as ErrorOnUpdate on this alias.
                                            if (!processed.Add((int)alreadyImported.GetPrimaryKey()))
                                                throw new InvalidOperationException($"Id {alreadyImported.GetPrimaryKey()} was previously synced in the current profile");

                                            r.Existing = alreadyImported;

                                            Context.Import(alreadyImported, r, altmappings);

                                            alreadyImported.NoChildUpdate = true;

                                            if (alreadyImported.HasChanges)
                                                alreadyImported.Save();

                                            syncEntry.OtherHash = hash;
                                            syncEntry.Asms2Hash = alreadyImported.GetCheckSum();
                                            syncEntry.Asms2Name = alreadyImported.GetValue<string>("Name") ?? alreadyImported.GetValue<string>("Label");

                                            syncEntry.Success = true;
                                            syncEntry.Message = "Updated";

                                            syncEntry.Save();

                                            i++;
                                        }
                                        catch (Exception exc)
                                        {
                                            Logger.Error(exc);

                                            while (exc.InnerException != null)
                                                exc = exc.InnerException;

                                            sp.LastError = exc.Message;

                                            syncEntry.Success = false;
                                            syncEntry.Message = "ErrorOnUpdate: " + exc.Message;
                                            syncEntry.Save();
                                        }
                                    }
                                    else if (sp.ExtendedLog)
                                    {
                                        syncEntry.Success = true;
                                        syncEntry.Message = "UpdatedSkipped";
                                        syncEntry.Save();
                                    }
                                }
                                else if (sp.ExtendedLog)
                                {
                                    // Neither checksum changed, so nothing is written, and the
                                    // alias is saved only under ExtendedLog.
                                    syncEntry.Success = true;
                                    syncEntry.Message = "UnchangedSkipped";
                                    syncEntry.Save();
                                }
                            }
                        }
                        else if (!skipped || sp.ExtendedLog)
                        {
                            // No alias exists yet for this source key. A new one is created with
                            // OtherKey set, then either logged as filtered out or used to import
                            // the row.
                            syncEntry = Asms2DbContext.GetThreadContext().Create<SyncAlias>();
                            syncEntry.SyncProfileId = sp.Id;
                            syncEntry.EntityType = sp.EntityType;
                            syncEntry.OtherKey = rID;

                            if (skipped)
                            {
                                syncEntry.OtherHash = hash;
                                syncEntry.LastSync = DateTime.Now;
                                syncEntry.Message = "NewFilteredOut";
                                syncEntry.Success = true;
                                syncEntry.Save();
                            }
                            else
                                try
                                {
                                    // The new entity is filled from mappings first. Exists(true)
                                    // then decides between the guarded adopt path and plain
                                    // insertion.
                                    var newEntity = ImportSource.CreateEntity(sp.EntityType);
                                    newEntity._FromImport = false;

                                    Context.Import(newEntity, r, mappings);

                                    newEntity.NoChildUpdate = true;

                                    if(newEntity.Exists(true))
                                    {
                                        if (!processed.Add((int)newEntity.GetPrimaryKey()))
                                            throw new InvalidOperationException($"Id {newEntity.GetPrimaryKey()} was previously synced in the current profile");

                                        syncEntry.CreatedByAsms2 = true;

                                        // With altmappings, Existing points at the entity and
                                        // altmappings are applied before saving. Without
                                        // altmappings but with ExtendedLog, the alias is filled
                                        // and logged as UpdatedSkipped. The continue then skips
                                        // the New message and the counter.
                                        if (altmappings.Any())
                                        {
                                            newEntity.ExistingId = null;

                                            r.Existing = newEntity;

                                            Context.Import(newEntity, r, altmappings);
                                            newEntity.Save();
                                        }
                                        else if(sp.ExtendedLog)
                                        {
                                            syncEntry.OtherHash = hash;
                                            syncEntry.Asms2Hash = newEntity.GetCheckSum();
                                            syncEntry.Asms2Key = JsonConvert.SerializeObject(newEntity.GetPrimaryKeys());
                                            syncEntry.Asms2Name = newEntity.GetValue<string>("Name") ?? newEntity.GetValue<string>("Label");
                                            syncEntry.Success = true;
                                            syncEntry.Message = "UpdatedSkipped";
                                            syncEntry.Save();

                                            continue;
                                        }    
                                    }
                                    else
                                    {
                                        // A plain new record is saved and its Id recorded in
                                        // processed, so a later row that maps to it is refused.
                                        newEntity.Save();

                                        processed.Add((int)newEntity.GetPrimaryKey());
                                    }

                                    // Both Exists outcomes reach this point, except the
                                    // ExtendedLog continue above. The alias takes the record's key
                                    // and both checksums and is logged as New.
                                    syncEntry.OtherHash = hash;
                                    syncEntry.Asms2Hash = newEntity.GetCheckSum();
                                    syncEntry.Asms2Key = JsonConvert.SerializeObject(newEntity.GetPrimaryKeys());
                                    syncEntry.Asms2Name = newEntity.GetValue<string>("Name") ?? newEntity.GetValue<string>("Label");

                                    syncEntry.Success = true;
                                    syncEntry.Message = "New";
                                    syncEntry.Save();

                                    i++;
                                }
                                catch (Exception exc)
                                {
                                    Logger.Error(exc);

                                    while (exc.InnerException != null)
                                        exc = exc.InnerException;

                                    sp.LastError = exc.Message;

                                    syncEntry.Success = false;
                                    syncEntry.Message = "ErrorOnNew: " + exc.Message;
                                    syncEntry.Save();
                                }
                        }
                    }

                    var delete = string.Equals(sp.MissingBehaviour, "delete", StringComparison.OrdinalIgnoreCase);
                    // Same gate as in SyncExport. The single | evaluates both operands but gives
                    // the same result as || would.
                    if (sp.ExtendedLog || sp.AdvancedMappings | delete)
                    {
                        foreach (var syncEntry in Asms2DbContext.GetThreadContext().Set<SyncAlias>().Where(x => x.SyncProfileId == sp.Id))
                        {
                            syncEntry.LastSync = DateTime.Now;

                            // An alias is missing when its source key was not claimed in the main
                            // loop: the key vanished from the source, or every row with that key
                            // was filtered out.
                            if (!processedOtherKeys.Contains(syncEntry.OtherKey))
                            {
                                if (delete)
                                {
                                    try
                                    {
                                        // Deletes the Asms2 record by Id, narrowed by DeleteFilter
                                        // when one is set, then deletes the alias. Example:
                                        // Asms2Key "[42]" with DeleteFilter "Active = false"
                                        // queries Id=42 And (Active = false). A record that fails
                                        // the filter is kept, but its alias is still deleted.
                                        if (!string.IsNullOrWhiteSpace(syncEntry.Asms2Key))
                                        {
                                            string filterWhere = "Id=" + syncEntry.Asms2Key.Trim('[', ']');

                                            if (!string.IsNullOrWhiteSpace(sp.DeleteFilter))
                                                filterWhere += " And (" + sp.DeleteFilter + ")";

                                            var foundEntity = Asms2DbContext.GetThreadContext().Set(srcEntityType).AsNoTracking().Where(filterWhere).FirstOrDefault<BusinessEntity>();

                                            if (foundEntity != null)
                                            {
                                                foundEntity.Delete();
                                            }
                                        }

                                        syncEntry.Delete();

                                        i++;
                                    }
                                    catch (Exception exc)
                                    {
                                        Logger.Error(exc);

                                        while (exc.InnerException != null)
                                            exc = exc.InnerException;

                                        sp.LastError = exc.Message;
                                        syncEntry.Message = "ErrorOnDeleteMissing: " + exc.Message;
                                        syncEntry.Success = false;
                                        syncEntry.Save();
                                    }
                                    continue;
                                }

                                // In advanced mode a still-existing record is updated through
                                // removeMappings. An alias whose record is gone is marked
                                // Missing/Missing, and with no removeMappings the record is left
                                // alone as Missing/Skipped.
                                if (sp.AdvancedMappings)
                                {
                                    BusinessEntity alreadyImported = null;

                                    if (!string.IsNullOrWhiteSpace(syncEntry.Asms2Key))
                                    {
                                        int asms2Key = int.Parse(syncEntry.Asms2Key.Trim('[', ']'));

                                        alreadyImported = repositoryDb.ContainsKey(asms2Key) ? repositoryDb[asms2Key] : null;
                                    }

                                    if (alreadyImported != null)
                                    {
                                        if (removeMappings.Any())
                                        {
                                            alreadyImported.SaveState();
                                            try
                                            {
                                                // dynamicInstance has the source row type but is
                                                // never filled from a row. It is the source for
                                                // removeMappings, with Existing set to the record so
                                                // the expressions can read it.
                                                dynamicInstance.Existing = alreadyImported;

                                                Context.Import(alreadyImported, dynamicInstance, removeMappings);

                                                if (alreadyImported.HasChanges)
                                                    alreadyImported.Save();

                                                syncEntry.Message = "Missing/Updated";
                                                syncEntry.Success = true;
                                            }
                                            catch (Exception exc)
                                            {
                                                Logger.Error(exc);

                                                while (exc.InnerException != null)
                                                    exc = exc.InnerException;

                                                sp.LastError = exc.Message;
                                                syncEntry.Message = "ErrorOnUpdateMissing: " + exc.Message;
                                                syncEntry.Success = false;
                                            }

                                            // The alias is saved after both success and failure,
                                            // with the outcome held in Message and Success.
                                            syncEntry.Save();
                                        }
                                        else
                                        {
                                            syncEntry.Message = "Missing/Skipped";
                                            syncEntry.Success = true;
                                            syncEntry.Save();
                                        }
                                    }
                                    else
                                    {
                                        syncEntry.Message = "Missing/Missing";
                                        syncEntry.Success = true;
                                        syncEntry.Save();
                                    }
                                }
                                else
                                {
                                    // Without advanced mappings, a missing source row is only
                                    // logged and the Asms2 record is kept.
                                    syncEntry.Message = "Missing";
                                    syncEntry.Success = true;
                                    syncEntry.Save();
                                }
                            }
                        }
                    }

                    // The duplicate list is appended to LastError after a newline, so a run can
                    // end with both a row error and the duplicates, and Status shows both.
                    if (duplicateOtherKeys.Count > 0)
                    {
                        var dupOtherKeysMessage = "Duplicate OtherKeys found, only the first occurence was imported: " + string.Join(", ", duplicateOtherKeys);

                        if (sp.LastError == null)
                            sp.LastError = dupOtherKeysMessage;
                        else
                            sp.LastError += "\n" + dupOtherKeysMessage;
                    }

                    sp.LastSyncEnd = DateTime.Now;
                    sp.Save();
                }
                catch (Exception exc)
                {
                    // Reached by any exception that escapes the per-row handlers. The innermost
                    // message becomes LastError, and the run ends early with the count reached so
                    // far.
                    while(exc.InnerException != null)
                        exc = exc.InnerException;

                    sp.LastError = exc.Message;
                    sp.LastSyncEnd = DateTime.Now;
                    sp.Save();
                }
                finally
                {
                    // Save errors are swallowed here so that the running mark is always removed,
                    // even if the catch above also failed to save.
                    try
                    {
                        sp.LastSyncEnd = DateTime.Now;
                        sp.Save();
                    }
                    catch { }
                    m_Running.TryRemove(sp.Id, out bool r);
                }
            }

            return i;
        }

        /// <summary>
        /// Serializes the profile's settings into an object with short property names and a fixed
        /// type of "Sync". Id, schedule, host name and run state are not included. Mappings and
        /// Columns are embedded as JSON strings rather than nested objects.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(new
            {
                type = "Sync",
                exp = IsExport,
                prf = Name,

                cds = OdbcDataSource,
                cto = OdbcTable,

                src = EntityType,
                dst = ViewName,
                key = OtherKeyFormula,

                mps = Mappings,

                log = ExtendedLog,

                cs = Columns,

                mb = MissingBehaviour,

                amp = AdvancedMappings,

                df = DeleteFilter,
                srcf = DataSourceFilter,

                sep = Separator
            });
        }

        /// <summary>
        /// Starts signalled. The polling loop resets it before each wait, so a Set from
        /// ResetAutoSyncs ends the current wait early.
        /// </summary>
        private static readonly ManualResetEvent blocker = new ManualResetEvent(true);

        /// <summary>
        /// Wakes the scheduler so it recalculates its next due profile. The profile list was loaded
        /// once when the loop started, so this does not pick up new or changed profiles.
        /// </summary>
        public static void ResetAutoSyncs()
        {
            blocker.Set();
        }

        /// <summary>
        /// Loops without end on a long-running task. Only profiles whose ExecuteHostName equals
        /// this machine's name and whose PollingInterval is positive are scheduled. Each starts
        /// with LastRunTime set to now, so its first sync comes one interval after the loop starts.
        /// With no such profiles, the method returns at once.
        /// </summary>
        private static void ProcessAutoSyncs()
        {
            var data = Asms2DbContext.GetThreadContext().Set<SyncProfile>().Where(x => x.ExecuteHostName == ConfigManager.MachineName).ToList().Where(x => x.PollingInterval > TimeSpan.Zero).Select(x => new SyncData() { Id = x.Id, LastRunTime = DateTime.Now, Polling = x.PollingInterval }).ToList();

            if (data != null && data.Count > 0)
            {
                while (true)
                {
                    // Picks the profile with the earliest due time, LastRunTime plus Polling. The
                    // list is never empty here, because it was built with the same
                    // positive-interval filter and never shrinks.
                    var next = data.Where(x => x.Polling > TimeSpan.Zero).OrderBy(x => x.LastRunTime.Add(x.Polling)).First();

                    var now = DateTime.Now;

                    // Example: a last run at 12:00 with a 15-minute interval and the time now
                    // 12:10 gives a 5-minute wait. At 12:16 the result is minus 1 minute, and the
                    // profile runs immediately.
                    var nextTs = next.LastRunTime.Add(next.Polling) - now;

                    // The profile is due, so SyncNow runs it without waiting; a profile already
                    // running in this process throws, and the error is only logged. LastRunTime is
                    // set after the sync returns or fails, so the next due time counts from the
                    // end of this run.
                    if (nextTs < TimeSpan.Zero)
                    {
                        try
                        {
                            SyncNow(next.Id);

                            Info("Synced Profile Id: " + next.Id);
                        }
                        catch (Exception exc)
                        {
                            Error(exc);
                        }

                        next.LastRunTime = DateTime.Now;
                    }
                    else
                    {
                        try
                        {
                            // Reset followed by WaitOne returns after nextTs, or as soon as
                            // ResetAutoSyncs sets the event. Either way, the loop then
                            // recalculates which profile is due next.
                            blocker.Reset();
                            blocker.WaitOne(nextTs);
                        }
                        catch (Exception exc)
                        {
                            Error(exc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the scheduler as a long-running task and returns immediately; the returned task
        /// is not kept.
        /// </summary>
        public static void StartAutoSyncs()
        {
            Task.Factory.StartNew(ProcessAutoSyncs, TaskCreationOptions.LongRunning);
        }


        /// <summary>
        /// Turns a type-name string into a new entity. A name starting with LookupTableItem's full
        /// type name gives a LookupTableItem whose LookupTableId is parsed from the name.
        /// Otherwise, a positive id parsed from the name selects a cached PropertySetTable that
        /// creates the entity, and any other name is resolved to a type and created directly.
        /// </summary>
        public BusinessEntity CreateEntity(string entityType)
        {
            var entityTypeName = entityType;

            if (entityTypeName.StartsWith(typeof(LookupTableItem).FullName))
            {
                var tempEntity = Context.Create<LookupTableItem>();

                tempEntity.LookupTableId = Metadata.ParseDataTypeId(entityTypeName);

                return tempEntity;
            }
            else
            {
                var propertySetId = Metadata.ParseDataTypeId(entityTypeName);

                if (propertySetId > 0)
                {
                    var pst = CacheFactory.Get<PropertySetTable>(propertySetId);
                    return pst.CreateEntity(false);
                }

                return Context.Create(Metadata.ParseDataType(entityTypeName));
            }
        }

        /// <summary>
        /// Scheduling entry used only by the auto-sync loop. LastRunTime starts at the moment the
        /// loop starts and moves forward after each run.
        /// </summary>
        class SyncData
        {
            public int Id { get; set; }

            public DateTime LastRunTime { get; set; }

            public TimeSpan Polling { get; set; }
        }
    }
}
