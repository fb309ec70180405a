/*
 * Describes an index as data that can be compared with another index by definition. Owner links
 * back to the table and is kept out of JSON. IsMatch compares filter, flags and the ordered
 * columns but not the names, so two indexes with the same definition match even when their names
 * differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
namespace Sydevan.Data.Migrations
{
    public class SqlIndex
    {
        [JsonIgnore]
        public SqlTable Owner { get; set; }
        public string Name { get; set; }
        public HashSet<string> OldNames { get; set; }
        public List<SqlSort> Columns { get; set; }
        public bool IsUnique { get; set; }
        public string Filter { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsClustered { get; set; }
        /// <summary>
        /// True when any column expression starts with P, digits and an underscore, ignoring case,
        /// e.g. "P12_Amount".
        /// </summary>
        public bool IsCustom { get { return Columns.Any(x => Regex.IsMatch(x.Expression, @"^P\d+_", RegexOptions.IgnoreCase)); } }
        public bool IsMatch(SqlIndex other)
        {
            if (!string.Equals(Filter, other.Filter, StringComparison.OrdinalIgnoreCase))
                return false;
            if (this.IsUnique != other.IsUnique)
                return false;
            if (this.IsPrimaryKey != other.IsPrimaryKey)
                return false;
            if (this.IsClustered != other.IsClustered)
                return false;
            if (this.Columns.Count != other.Columns.Count)
                return false;
            // Columns are compared pairwise by position through SqlSort.IsMatch, so the same
            // columns in a different order do not match.
            if (Enumerable.Range(0, Columns.Count).Any(x => !Columns[x].IsMatch(other.Columns[x])))
                return false;
            return true;
        }
    }
}
