/*
 * Bundles a database version with table definitions, removed table names, row sets to add or
 * remove, and per-table data. RemoveCustomProperties filters out the columns, relations and
 * indexes flagged IsCustom on each table.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.Data.Migrations
{
  public class SqlChangeSet
    {
        public int DatabaseVersion { get; set; }

        public List<SqlTable> Tables { get; set; }

        public List<string> RemovedTables { get; set; }

        public List<global::SqlRowSet> RowSets { get; set; }
        public List<global::SqlRowSet> RemovedRowSets { get; set; }

        public Dictionary<string, List<Dictionary<string, object>>> Data { get; internal set; }

        /// <summary>
        /// Tables and each table's Columns must be set; Relations and Indexes are filtered only
        /// when present.
        /// </summary>
        public void RemoveCustomProperties()
        {
            foreach (var table in Tables)
            {
                table.Columns = table.Columns.Where(x => !x.IsCustom).ToList();
                if (table.Relations != null) table.Relations = table.Relations.Where(x => !x.IsCustom).ToList();
                if (table.Indexes != null) table.Indexes = table.Indexes.Where(x => !x.IsCustom).ToList();
            }
        }
    }

}
