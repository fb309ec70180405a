/*
 * Reads table lists, column layouts and rows through ODBC, with the connection string built from
 * Dsn on every call. GetType and LoadAll turn a result set's column names and CLR types into a
 * runtime type derived from OdbcEntity, and LoadAll fills one instance per row. Every entity it
 * creates or loads gets this context in its Context property, which the entity's own write methods
 * use to reach the same data source. GetPrimaryKey only parses text and never touches the
 * database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Sydevan.Data.Dynamic;

namespace Sydevan.Asms2
{
    public class OdbcContext
    {

        public string Dsn { get; set; }

        /// <summary>
        /// Collects every identifier-like token (a letter or underscore followed by word
        /// characters) that is also a known column, in the order the tokens appear. Duplicates are
        /// kept, and case matching follows the set's comparer. For example, "id = 5 AND code IS
        /// NULL" with columns {id, code} gives ["id", "code"], and AND, IS and NULL are dropped
        /// unless they are column names.
        /// </summary>
        public string[] GetPrimaryKey(string criteria, HashSet<string> allcolumns)
        {
            var result = new List<string>();

            var matches = Regex.Match(criteria, @"[a-z_]\w*", RegexOptions.IgnoreCase);
            while (matches.Success)
            {
                if (allcolumns.Contains(matches.Value))
                {
                    result.Add(matches.Value);
                }
                matches = matches.NextMatch();
            }

            return result.ToArray();
        }

        public IEnumerable<string> GetTables()
        {
            using (var cn = new OdbcConnection("DSN=" + this.Dsn))
            {
                cn.Open();
                // The Columns schema has one row per column, so Distinct reduces it to one name
                // per table. ToList runs before the connection is disposed.
                return cn.GetSchema("Columns").Rows.Cast<DataRow>().Select(x => x.Field<string>("TABLE_NAME")).Distinct()
                    .ToList();
            }
        }

        public Type GetType(string tableName)
        {
            using (var cn = new OdbcConnection("DSN=" + this.Dsn))
            {
                cn.Open();
                var cmd = cn.CreateCommand();
                // A name that still contains whitespace after trimming is run as a complete query.
                // For example, "orders" becomes "SELECT * FROM orders", while "SELECT id FROM
                // orders" is sent unchanged.
                if (Regex.IsMatch(tableName.Trim(), @"\s+"))
                {
                    cmd.CommandText = tableName ?? "";
                }
                else cmd.CommandText = "SELECT * FROM " + tableName;

                using (var reader = cmd.ExecuteReader())
                {
                    // Only the reader's column metadata is read here, and no rows are fetched.
                    // Each column becomes a property named after it, typed by the CLR type's full
                    // name.
                    return DynamicProxies.DeriveType<OdbcEntity>(Enumerable.Range(0, reader.FieldCount)
                        .Select(x => new ExtendedProperty { Name = reader.GetName(x), DataType = reader.GetFieldType(x).FullName }));
                }
            }
        }

        public Dictionary<string, Type> GetColumns(string tableName)
        {
            using (var cn = new OdbcConnection("DSN=" + this.Dsn))
            {
                cn.Open();
                var cmd = cn.CreateCommand();
                if (Regex.IsMatch(tableName.Trim(), @"\s+"))
                {
                    cmd.CommandText = tableName ?? "";
                }
                else cmd.CommandText = "SELECT * FROM " + tableName;

                using (var reader = cmd.ExecuteReader())
                {
                    // ToDictionary throws if the query returns two columns with the same name.
                    return Enumerable.Range(0, reader.FieldCount).ToDictionary(x => reader.GetName(x),
                        x => reader.GetFieldType(x));
                }
            }
        }


        /// <summary>
        /// This is an iterator, so the connection opens only when enumeration starts. It stays open
        /// until enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<OdbcEntity> LoadAll(string tableName)
        {
            using (var conn = new OdbcConnection("DSN=" + this.Dsn))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                if (Regex.IsMatch(tableName.Trim(), @"\s+"))
                {
                    cmd.CommandText = tableName ?? "";
                }
                else cmd.CommandText = "SELECT * FROM " + tableName;
                using (var reader = cmd.ExecuteReader())
                {
                    var type = DynamicProxies.DeriveType<OdbcEntity>(Enumerable.Range(0, reader.FieldCount)
                        .Select(x => new ExtendedProperty { Name = reader.GetName(x), DataType = reader.GetFieldType(x).FullName }));
                    while (reader.Read())
                    {
                        var obj = (OdbcEntity)Activator.CreateInstance(type);
                        obj.Context = this;
                        for (int x = 0; x < reader.FieldCount; x++)
                        {
                            // Columns that are DBNull are skipped, so the matching property keeps
                            // its default value.
                            if (!reader.IsDBNull(x))
                                obj.SetValue(reader.GetName(x), reader.GetValue(x));
                        }

                        yield return obj;
                    }
                }
            }
        }

        /// <summary>
        /// Setting Context here lets Insert, Update and Delete find the DSN, and they throw if it
        /// is null.
        /// </summary>
        public OdbcEntity CreateEntity(Type entityType)
        {
            var e = (OdbcEntity)Activator.CreateInstance(entityType);
            e.Context = this;
            return e;
        }

        
    }
}
