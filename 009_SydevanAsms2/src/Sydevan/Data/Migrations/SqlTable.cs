/*
 * Models one migration table: its schema and name, old names, columns, keys, indexes and
 * relations, linked back to the list holding it. Tables match by schema and name ignoring case,
 * with dbo as the default schema. RenameColumn keeps index and relation references in step with a
 * rename, Clone copies a table through JSON, and SetOwner restores the back links JSON leaves out.
 */
#region Using directives

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

#endregion

namespace Sydevan.Data.Migrations
{
    public class SqlTable
    {
        [JsonIgnore]
        public List<SqlTable> Owner { get; set; }
        public string Schema { get; set; }
        public string Name { get; set; }
        public HashSet<string> OldNames { get; set; }
        public List<SqlColumn> Columns { get; set; }
        public List<string> PrimaryKey { get; set; }
        public List<string> LogicalKey { get; set; }
        public List<SqlIndex> Indexes { get; set; }
        public List<SqlRelation> Relations { get; set; }

        public bool IsMatch(SqlTable other)
        {
            if (this.Schema.Equals(other.Schema, StringComparison.OrdinalIgnoreCase) == false)
            {
                return false;
            }

            if (this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) == false)
            {
                return false;
            }

            return true;
        }

        public SqlColumn FindCustomColumn(string name)
        {
            // The prefix is a leading P, digits and underscore, matched without case: "p3_Amount"
            // gives "p3_" and the column with that prefix is returned. A name without such a
            // prefix returns null, and SingleOrDefault throws if two columns share the prefix.
            var partition = Regex.Match(name, "^P\\d+_", RegexOptions.IgnoreCase);
            if (partition.Success == true)
            {
                var prefix = partition.Value;

                return this.Columns.SingleOrDefault(x => x.HasPrefix(prefix));
            }

            return null;
        }

        /// <summary>
        /// Meant to run on each table of the set. On oldtable itself it rewrites index expressions,
        /// the referer side of its relations and the column name. On any table it rewrites the
        /// referee side of relations that point at oldtable.
        /// </summary>
        public void RenameColumn(SqlTable oldtable, SqlColumn oldcolumn, string newname)
        {
            if (object.ReferenceEquals(this, oldtable) == true && this.Indexes != null)
            {
                foreach (var i in this.Indexes)
                {
                    foreach (var c in i.Columns)
                    {
                        if (oldcolumn.IsMatch(c.Expression) == true)
                        {
                            c.Expression = newname;
                        }
                    }
                }
            }
            if (this.Relations != null)
            {
                foreach (var r in this.Relations)
                {
                    foreach (var m in r.Columns)
                    {
                        if (object.ReferenceEquals(this, oldtable) == true && oldcolumn.IsMatch(m.Referer) == true)
                        {
                            m.Referer = newname;
                        }
                        // The referee side is matched with IsMatch, like the referer.
                        if (oldtable.IsMatch(r.TableName, r.TableSchema) == true && oldcolumn.IsMatch(m.Referee) == true)
                        {
                            m.Referee = newname;
                        }
                    }
                }
            }
            // This runs after the loops, so every IsMatch check above sees oldcolumn with its old
            // Name.
            if (object.ReferenceEquals(this, oldtable) == true)
            {
                oldcolumn.Name = newname;
            }
        }

        public SqlTable Clone()
        {
            // Owner is skipped by JsonIgnore, so the copy starts with no Owner and needs SetOwner
            // to link it to a table list.
            var sql = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<SqlTable>(sql);
        }

        public bool IsMatch(string name, string schema = null)
        {
            // A null schema means dbo, so IsMatch("Orders") matches only dbo.Orders.
            if (schema == null) { schema = "dbo"; }
            if (this.Schema.Equals(schema, StringComparison.OrdinalIgnoreCase) == false)
            {
                return false;
            }

            if (this.Name.Equals(name, StringComparison.OrdinalIgnoreCase) == false)
            {
                return false;
            }

            return true;
        }

        public void SetOwner(List<SqlTable> tables)
        {
            this.Owner = tables;

            // Columns is iterated without a null check, so it must be set before this call, while
            // Indexes and Relations may be null.
            foreach (var c in this.Columns)
            {
                c.Owner = this;
            }

            if (this.Indexes != null)
            {
                foreach (var i in this.Indexes)
                {
                    i.Owner = this;
                }
            }

            if (this.Relations != null)
            {
                foreach (var r in this.Relations)
                {
                    r.Owner = this;
                }
            }
        }
    }
}
