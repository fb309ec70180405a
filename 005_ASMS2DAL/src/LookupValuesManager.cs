/*
 * Serves lookup table items from one in-memory copy of the LookupTableItems table, shared through
 * a static field and the base layer's table cache. Before the copy is returned, it is checked
 * against the languages in use. Any language that lacks a Translation_ column gets one added to
 * the database table, and the copy is then reloaded. GetLookupTableItems cuts one lookup table's
 * rows out of that copy, sorted by label and limited to the columns that table uses, with defaults
 * that suit new rows.
 */
using ASMS2.BO;
using ASMS2.BO.EF;
using ASMS2.BO.Generic;
using ASMS2.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace ASMS2.DAL
{
    public class LookupValuesManager
    {
        public static readonly LookupValuesManager Default = new LookupValuesManager();
        public static readonly string LookupTableItemsTableName = "LookupTableItems";
        private static class ColumnNames
        {
            public static string Code = "Code";
            public static string LookupTableId = "LookupTableId";
            public static string Id = "Id";
            public static string Label = "Label";
            public static string IsDisabled = "IsDisabled";
            public static string Translation_Prefix = "Translation_";
        }

        static ExtendedDataTable LookupTableItemsCacheTable;
        private ExtendedDataTable GetLookupTableItemsCache()
        {
            // GetOrAdd with null returns the entry already cached or adds a null placeholder; a
            // null here forces the reload below.
            DataTable dt = ASMS2DAL.cache.GetOrAdd(LookupTableItemsTableName, (DataTable)null);
            while (true)
            {
                if (dt == null || LookupTableItemsCacheTable == null)
                {
                    LookupTableItemsCacheTable = new ExtendedDataTable();
                    LookupTableItemsCacheTable.Load(ASMS2DAL.GetCachedTableReader(LookupTableItemsTableName));
                    var ed = LookupTableItemsCacheTable.GetColumn(ColumnNames.IsDisabled);
                    // IsDisabled is moved to the last position, after any translation columns.
                    if (ed.Column.Ordinal != ed.Column.Table.Columns.Count - 1)
                        ed.Column.SetOrdinal(ed.Column.Table.Columns.Count - 1);
                }
                if (Translation.USED_LANGUAGES == null)
                    break;

                var translationColumns = LookupTableItemsCacheTable.Columns
                    .Select(x => x.Column.ColumnName)
                    .Where(x => x.StartsWith(ColumnNames.Translation_Prefix, System.StringComparison.InvariantCultureIgnoreCase))
                    .Select(x => x.Substring(ColumnNames.Translation_Prefix.Length).ToUpper())
                    .OrderBy(x => x).ToList();
                var usedLanguages = Translation.USED_LANGUAGES.Select(x => x.ShortName.ToUpper()).OrderBy(x => x).ToList();
                // Stops once every used language has a column. Example: columns Translation_de and
                // Translation_EN give DE, EN; with EN and FR in use, FR is missing, so a column is
                // added, the cache entry is dropped and the loop reloads.
                if (!usedLanguages.Except(translationColumns).Any())
                    break;

                EnsureLanguages(translationColumns, usedLanguages);
                ASMS2DAL.cache.TryRemove(LookupTableItemsTableName, out dt);
                dt = null;
            }
            return LookupTableItemsCacheTable;
        }

        private void EnsureLanguages(List<string> languageCodes, List<string> usedOnes)
        {
            // Joins a transaction already open on the shared context; otherwise it opens its own,
            // commits it, and rolls it back on failure.
            bool isOwningTransaction = Asms2Database.Default.Database.CurrentTransaction == null;
            try
            {
                using (var cmd = Asms2Database.Default.Database.Connection.CreateCommand())
                {
                    if (isOwningTransaction)
                        Asms2Database.Default.Database.BeginTransaction();

                    cmd.Transaction = Asms2Database.Default.Database.CurrentTransaction.UnderlyingTransaction;
                    foreach (var newLanguage in usedOnes.Except(languageCodes))
                    {
                        // Any ] in the name is doubled so the bracketed identifier stays intact;
                        // new columns are nullable, so existing rows need no value.
                        cmd.CommandText = $"ALTER TABLE {LookupTableItemsTableName} ADD [{(ColumnNames.Translation_Prefix + newLanguage).Replace("]", "]]")}] nvarchar(1024) null";
                        cmd.ExecuteNonQuery();
                    }
                    if (isOwningTransaction)
                        Asms2Database.Default.Database.CurrentTransaction.Commit();
                }
            }
            catch
            {
                if (isOwningTransaction && Asms2Database.Default.Database.CurrentTransaction != null)
                    Asms2Database.Default.Database.CurrentTransaction.Rollback();
                throw;
            }
        }

        /// <summary>Gets the items of a lookup table, sorted by label, with the columns that the lookup table uses. </summary>
        ///
        /// <param name="lookupTableId"> Id of the lookup table. </param>
        ///
        /// <returns> The lookup table items. </returns>
        public ExtendedDataTable GetLookupTableItems(int lookupTableId)
        {
            var lookupTable = Asms2Database.Default.LookupTables.Find(lookupTableId);
            var dt = GetLookupTableItemsCache();
            // Code and Translation_ columns are removed when the lookup table does not use them.
            var keptColumns = dt.Columns.Select(x => x.Name).ToList();
            if (!lookupTable.HasCode) keptColumns.RemoveAll(x => string.Equals(ColumnNames.Code, x, StringComparison.InvariantCultureIgnoreCase));
            if (!lookupTable.AllowTranslations) keptColumns.RemoveAll(x => x.StartsWith(ColumnNames.Translation_Prefix, StringComparison.InvariantCultureIgnoreCase));
            
            // Keeps only this lookup table's rows, ordered by Label and projected to the kept
            // columns in their original order.
            var dt1 = new System.Data.DataView(dt, $"{ColumnNames.LookupTableId}={lookupTableId}", ColumnNames.Label, DataViewRowState.CurrentRows).ToTable(false,keptColumns.ToArray());
            var result = new ExtendedDataTable() { TableName = "LookupTableItems" };
            foreach (var item in keptColumns)
            {
                // The schema is built before loading so the result keeps the source column types.
                result.EnsureColumn(item, dt.GetColumn(item).Column.DataType);
            }
            // New rows take this table's id by default, and the id column is hidden and read-only,
            // so rows cannot be moved to another table.
            result.GetColumn(ColumnNames.LookupTableId).Column.DefaultValue = lookupTableId;
            result.GetColumn(ColumnNames.LookupTableId).IsHidden = true;
            result.GetColumn(ColumnNames.LookupTableId).Column.ReadOnly = true;
            // IsDisabled must not be null and starts as false.
            result.GetColumn(ColumnNames.IsDisabled).Column.AllowDBNull = false;
            result.GetColumn(ColumnNames.IsDisabled).Column.DefaultValue = false;
            result.Load(dt1.CreateDataReader());
            return result;
        }
    }
}
