/*
 * Serves as the base for the runtime entity types whose properties mirror table columns. Only
 * properties declared on the runtime type count as columns, which keeps Context and other
 * inherited members out of checksums and SQL. Insert, Update and Delete build SQL text by writing
 * values inline through Sqlize and open their own connection from Context.Dsn, so Context must be
 * set first. Insert and Update then select the row back by the given key columns and copy every
 * returned column into the matching properties. This picks up values the database filled in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Sydevan.Data.Business;
using Newtonsoft.Json;

namespace Sydevan.Asms2
{
    public class OdbcEntity : BusinessEntity
    {
        /// <summary>
        /// Copies the non-null declared properties into a name-sorted dictionary so the JSON text
        /// does not depend on reflection order. It then hashes that JSON with MD5 and uses the 16
        /// bytes as the Guid. Decimals are normalised first, so 1.50m and 1.5m both become 1.5 and
        /// give the same checksum.
        /// </summary>
        public override Guid GetCheckSum()
        {
            var dictionary = new SortedDictionary<string, object>();
            foreach (var propertyInfo in GetType().GetProperties().Where(x => GetType() == x.DeclaringType))
            {
                var value = propertyInfo.GetValue(this);
                if (value != null)
                {
                    if (value is decimal)
                    {
                        value = decimal.Parse(((decimal)value).ToString("0.#############"));
                    }
                    dictionary.Add(propertyInfo.Name, value);
                }
            }
            var json = JsonConvert.SerializeObject(dictionary);
            return new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(json)));
        }

        public OdbcContext Context { get; set; }

        public void Insert(string tableName, params string[] primarykey)
        {
            using (var cn = new OdbcConnection("DSN=" + this.Context.Dsn))
            {
                cn.Open();
                // All declared properties are inserted, including key columns.
                var properties = GetType().GetProperties().Where(x => GetType() == x.DeclaringType).ToList();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText =
                            $"INSERT INTO {tableName} ({string.Join(", ", properties.Select(x => x.Name))}) VALUES ";
                    
                    // Values are written as literals, in the same order as the column list above.
                    cmd.CommandText += "(" + string.Join(", ", properties.Select(x => Sqlize(x.GetValue(this)))) + ")";

                    cmd.ExecuteNonQuery();
                    // The same command is reused to read the inserted row back. A null key value
                    // is written as IS NULL, because "= NULL" matches no row in SQL.
                    cmd.CommandText = "SELECT * FROM " + tableName + " WHERE ";
                    // Key names are matched to properties ignoring case, so "ID" finds a property
                    // named Id.
                    var propertyInfos = primarykey.Select(x => GetType().GetProperty(x, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)).ToList();
                    for (int i = 0; i < primarykey.Length; i++)
                    {
                        if (i > 0)
                            cmd.CommandText += " AND ";
                        cmd.CommandText += primarykey[i];
                        var value = propertyInfos[i].GetValue(this);
                        if ((value ?? DBNull.Value) is DBNull)
                            cmd.CommandText += " IS NULL";
                        else
                            cmd.CommandText += " = " + Sqlize(value);
                    }

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Each result column is mapped to a property by name, ignoring case,
                            // and then written back, with DBNull stored as null.
                            var list = Enumerable.Range(0, reader.FieldCount).Select(x => this.GetType().GetProperty(reader.GetName(x), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)).ToList();
                            for (int i = 0; i < list.Count; i++)
                                if (reader.IsDBNull(i))
                                    list[i].SetValue(this, null);
                                else
                                    list[i].SetValue(this, reader.GetValue(i));
                        }
                        // A second matching row means the key is not unique. By the time this
                        // throws, the row has already been inserted and the entity overwritten
                        // with the first row's values.
                        if (reader.Read()) throw new ArgumentException("Invalid Logical Key!");
                    }
                }
            }
        }

        public void Update(string tableName, params string[] primarykey)
        {
            using (var cn = new OdbcConnection("DSN=" + this.Context.Dsn))
            {
                cn.Open();
                // Key properties are left out of SET so they only appear in WHERE. For example,
                // key "id" on properties Id and Name gives "UPDATE t SET Name = 'x' WHERE id = 5".
                var properties = GetType().GetProperties().Where(x => GetType() == x.DeclaringType && !primarykey.Contains(x.Name, StringComparer.OrdinalIgnoreCase)).ToList();
                using (var cmd = cn.CreateCommand())
                {
                    var propertyInfos = primarykey
                        .Select(x => GetType().GetProperty(x, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)).ToList();
                    cmd.CommandText =
                        $"UPDATE {tableName} SET {string.Join(", ", properties.Select(x => x.Name + " = " + Sqlize(x.GetValue(this))))}";
                    // The WHERE clause is built separately so the same text can be reused below to
                    // read the updated row back.
                    string criteria = " WHERE ";
                    for (int i = 0; i < primarykey.Length; i++)
                    {
                        if (i > 0)
                            criteria += " AND ";
                        criteria += primarykey[i];
                        var value = propertyInfos[i].GetValue(this);
                        if ((value ?? DBNull.Value) is DBNull)
                            criteria += " IS NULL";
                        else
                            criteria += " = " + Sqlize(value);
                    }
                    cmd.CommandText += criteria;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "SELECT * FROM " + tableName + " " + criteria;
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            var infos = Enumerable.Range(0, reader.FieldCount).Select(x => this.GetType().GetProperty(reader.GetName(x), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)).ToList();
                            for (int i = 0; i < infos.Count; i++)
                                if (reader.IsDBNull(i))
                                    infos[i].SetValue(this, null);
                                else
                                    infos[i].SetValue(this, reader.GetValue(i));
                        }
                        // As in Insert, a second row throws only after the UPDATE has run and the
                        // first row has been copied in.
                        if (reader.Read()) throw new ArgumentException("Invalid Logical Key!");
                    }
                }
            }
        }

        /// <summary>
        /// Turns a value into SQL literal text. Strings are quoted with inner quotes doubled, so
        /// O'Neil becomes 'O''Neil', and null or DBNull becomes NULL. The string test must run
        /// first because the null test would not catch strings.
        /// </summary>
        string Sqlize(object value)
        {
            if (value is string)
            {
                return "'" + (value as string).Replace("'", "''") + "'";
            }
            else if ((value ?? DBNull.Value) is DBNull)
                return "NULL";
            else if(value is bool)
            {
                // Bools are written as 1 and 0 rather than as a keyword.
                return ((bool)value)?"1":"0";
            }
            else if(value is DateTime)
            {
                // Json.NET's ISO 8601 text is used with its JSON quotes trimmed, and then wrapped
                // in SQL quotes.
                return "'" + JsonConvert.SerializeObject((DateTime)value).Trim('"') + "'";
            }
            else if(value is Guid)
            {
                return "'" + (Guid) value + "'";
            }
            else if (value is byte[])
            {
                // Bytes become a hex literal, so {0x0A, 0xFF} gives 0x0AFF.
                return "0x" + BitConverter.ToString(value as byte[]).Replace("-","");
            }
            // Any other value, such as a number, uses its JSON form, so 3.5m gives 3.5.
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Deletes every row matching the key values, with no check on how many rows are affected
        /// and no read-back. The key array is passed directly here rather than as params.
        /// </summary>
        public void Delete(string tableName, string[] primarykey)
        {
            using (var cn = new OdbcConnection("DSN=" + this.Context.Dsn))
            {
                cn.Open();
                var properties = GetType().GetProperties().Where(x => GetType() == x.DeclaringType && !primarykey.Contains(x.Name, StringComparer.OrdinalIgnoreCase)).ToList();
                using (var cmd = cn.CreateCommand())
                {
                    var propertyInfos = primarykey
                        .Select(x => GetType().GetProperty(x, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)).ToList();
                    cmd.CommandText =
                        $"DELETE FROM {tableName}";
                    string criteria = " WHERE ";
                    for (int i = 0; i < primarykey.Length; i++)
                    {
                        if (i > 0)
                            criteria += " AND ";
                        criteria += primarykey[i];
                        var value = propertyInfos[i].GetValue(this);
                        if ((value ?? DBNull.Value) is DBNull)
                            criteria += " IS NULL";
                        else
                            criteria += " = " + Sqlize(value);
                    }
                    cmd.CommandText += criteria;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
