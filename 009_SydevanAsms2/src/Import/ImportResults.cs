/*
 * Collects the per-row results of an import and writes them out. Save reads the profile in Import
 * for its MatchExisting field list and DeleteMissing flag, saves each pending row, and gathers the
 * entities to keep. It can then remove components not in that set. MatchExisting turns an entity's
 * field values into a dynamic query condition that finds stored entities with the same values.
 */
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Production;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Import
{
    public class ImportResults : BusinessEntity
    {
        static ImportResults()
        {
        }

        public ImportResults()
        {
            Rows = new List<ImportResult>();
            // Preview is a read-only view over the list created here, so rows added to that list
            // appear in Preview and count in HasErrors.
            Preview = Rows.AsReadOnly();
        }

        #region properties

        [System.ComponentModel.Browsable(false)]
        public List<ImportResult> Rows { get; set; }


        /// <summary>
        /// True when any row carries a message, including rows marked as existing.
        /// </summary>
        public bool HasErrors => Preview.Any(x => !String.IsNullOrWhiteSpace(x.ErrorMessage));

        [System.ComponentModel.Browsable(false)]
        public ImportExportProfile Import { get; set; }

        public ReadOnlyCollection<ImportResult> Preview { get; private set; }

        [System.ComponentModel.ReadOnly(true)]
        public int Quantity { get; set; }
        #endregion

        #region methods


        /// <summary>
        /// Builds one equality condition per column from the imported entity's values and joins
        /// them with AND. For example, columns Code and Qty with values O'Neil and 3 give "Code =
        /// 'O''Neil' AND Qty = 3". An empty column list returns an empty list without querying.
        /// </summary>
        public static List<BusinessEntity> MatchExisting(List<string> columns, BusinessEntity imported)
        {
            if (columns.Any())
            {
                List<string> conditions = new List<string>();
                foreach (var column in columns)
                {
                    var value = imported.GetValue<object>(column);
                    if (value == null)
                    {
                        conditions.Add($"{column} Is Null");
                    }
                    else if (value is string s)
                    {
                        // Single quotes inside the value are doubled so the string literal is not
                        // cut short.
                        conditions.Add($"{column} = '{s.Replace("'", "''")}'");
                    }
                    else
                    {
                        // Other values are written as JSON: 3 stays 3, true becomes true, and a
                        // DateTime becomes a double-quoted ISO 8601 string.
                        conditions.Add($"{column} = {JsonConvert.SerializeObject(value)}");
                    }
                }

                // The condition runs against the entity's runtime type, without includes, on the
                // thread's shared context. The result is converted to a list typed as
                // BusinessEntity before the cast.
                var existing = Asms2DbContext.GetThreadContext().SetNoInclude(imported.GetType()).Where(string.Join(" AND ", conditions)).Rewrite().ToList(typeof(BusinessEntity));
                if (existing != null)
                    return (List<BusinessEntity>)(object)existing;
            }
            return Enumerable.Empty<BusinessEntity>().ToList();
        }

        public override int Save()
        {
            List<string> fields = new List<string>();
            if (!string.IsNullOrWhiteSpace(Import.MatchExisting))
            {
                // Field names are every run of word characters, so "Code, Revision" and "Code
                // Revision" both give Code and Revision.
                Match match = Regex.Match(Import.MatchExisting, @"\w+", RegexOptions.IgnoreCase);
                while (match.Success)
                {
                    fields.Add(match.Value);
                    match = match.NextMatch();
                }
            }

            List<BusinessEntity> imported = new List<BusinessEntity>();

            foreach (ImportResult row in Rows)
            {
                try
                {
                    // Rows already saved by an earlier call are kept but not saved again.
                    if (row.Success)
                    {
                        imported.Add(row.Entity);
                        continue;
                    }
                    // Rows with a message, such as "This row exists" or an earlier failure, are
                    // not saved.
                    if (!string.IsNullOrWhiteSpace(row.ErrorMessage))
                    {
                        // For DeleteMissing, a row skipped because it exists keeps the row it
                        // matched, by key (ExistingId) or by the MatchExisting fields.
                        if (Import.DeleteMissing && row.Entity != null)
                        {
                            var existing = row.Entity.ExistingId == null ? null : Asms2DbContext.GetThreadContext().Find(row.Entity.GetType(), row.Entity.ExistingId);
                            if (existing != null) imported.Add(existing);
                            imported.AddRange(MatchExisting(fields, row.Entity));
                        }
                        continue;
                    }
                    // On success the row is flagged and kept. If Save throws, the catch records
                    // the innermost exception's message, the row stays unsuccessful, and the loop
                    // goes on with the next row.
                    row.Entity.Save();
                    row.Success = true;
                    imported.Add(row.Entity);
                }
                catch (Exception e)
                {
                    while (e.InnerException != null) e = e.InnerException;
                    row.ErrorMessage = e.Message;
                }
            }

            // Deleting missing components applies only when at least one entity was kept and the
            // first kept entity is a Component. Cast then throws if any later entity is not a
            // Component.
            if (Import.DeleteMissing && imported.FirstOrDefault() is Component)
            {
                Component.DeleteMissing(imported.Cast<Component>().ToList());
            }
            // The result is 0 however many rows were saved; each outcome is read from the row's
            // Success and ErrorMessage.
            return 0;
        }

        #endregion
    }
}
