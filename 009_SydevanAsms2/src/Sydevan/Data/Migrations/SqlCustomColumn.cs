/*
 * One flat row from the custom schema query: a table, one column with its type, and an optional
 * referenced table.
 */
using System;
using System.Text.RegularExpressions;

namespace Sydevan.Data.Migrations
{
    public class SqlCustomColumn
    {
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string DataType { get; set; }
        public int MaxLength { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public string ReferencedTable { get; set; }

        /// <summary>
        /// P12_Weight gives P12; a name without the P-digits-underscore prefix, such as EditId,
        /// comes back whole.
        /// </summary>
        public string GetColumnId()
        {
            var match = Regex.Match(ColumnName, @"^P\d+_", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.TrimEnd('_');

            return ColumnName;
        }
    }
}
