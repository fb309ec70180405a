/*
 * Describes one column of a DbView. SetType parses a type definition with DbColumn's shared
 * regexes, sets AllowNull, maps the SQL type name to a CLR DataType and keeps the raw type in
 * SqlType, which the precision helpers read. PropertyName resolves the matching property on the
 * owner's base type or its interfaces, falling back to Id.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Sydevan.Data.Dynamic;

namespace Sydevan.Data.Metadata
{
    public class DbViewColumn
    {
        /// <summary>
        /// Always an empty sequence.
        /// </summary>
        public System.Collections.Generic.IEnumerable<PropertyInfo> NotMappedVirtualProperties { get { yield break; } }

        public string Id { get; set; }

        /// <summary>
        /// True when SqlType starts, after any spaces, with numeric, decimal, money or smallmoney,
        /// in any case.
        /// </summary>
        public bool HasPrecision() => Regex.IsMatch(this.SqlType, @"^\s*(numeric|decimal|money|smallmoney)", RegexOptions.IgnoreCase) == true;
        /// <summary>
        /// Reads the first number after "(", e.g. 18 from "decimal(18, 2)"; GetScale reads the
        /// number after the comma, 2. When SqlType has no such part the group value is empty and
        /// int.Parse throws FormatException.
        /// </summary>
        public int GetPrecision() => int.Parse(Regex.Match(this.SqlType, @"\(\s*(?<precision>\d+)").Groups["precision"].Value);
        public int GetScale() => int.Parse(Regex.Match(this.SqlType, @",\s*(?<scale>\d+)").Groups["scale"].Value);

        public DbView Owner { get; private set; }
        public bool AllowNull { get; private set; }
        public Type DataType { get; private set; }
        public string SqlType { get; private set; }

        public int Order { get; private set; }

        /// <summary>
        /// Wraps a value type in Nullable&lt;&gt; when asked, unless it already is one, e.g. int
        /// with nullable true gives Nullable&lt;int&gt;; string and Byte[] are left alone.
        /// </summary>
        public string? GetDataTypeName(bool nullable)
        {
            var result = this.DataType;
            if (nullable && result.IsValueType)
            {
                if (result.IsGenericType == false || result.GetGenericTypeDefinition() != typeof(Nullable<>))
                {
                    result = typeof(Nullable<>).MakeGenericType(result);
                }
            }

            return result.GetFullName();
        }

        public string DataTypeName => this.DataType.GetFullName();

        public string PropertyName
        {
            get
            {
                if (Owner.BaseType != null)
                {
                    // The base type is searched first, then each interface in list order, and the
                    // first property found supplies the name; with no base type, Id is returned
                    // unchanged.
                    var property = Owner.BaseType.GetCachedProperty(this.Id, false);
                    if (property == null)
                    {
                        property = (Owner.Interfaces ?? Enumerable.Empty<Type>()).Select(x => x.GetCachedProperty(this.Id, false)).Where(x => x != null).FirstOrDefault();
                    }

                    if (property != null)
                    {
                        return property.Name;
                    }
                }

                return this.Id;
            }
        }

        public DbViewColumn(DbView owner, string id)
        {
            this.Owner = owner;
            this.Id = id;
            // Order is the number of columns the owner reports at this moment, so the position
            // depends on when columns are registered with it.
            this.Order = owner.Columns.Count();
        }

        public void SetType(string typeDef)
        {
            // AllowNull is true unless the definition matches DbColumn.IsNotNullMatch.
            this.AllowNull = !DbColumn.IsNotNullMatch.IsMatch(typeDef);
            var typeName = DbColumn.TypeExtractor.Match(typeDef).Groups["type"].Value;

            // These are substring tests, so their order matters: smallint, bigint and tinyint come
            // before int, datetime and smalldatetime fall into the date branch, timestamp comes
            // before time, smallmoney lands with decimal, and varbinary reaches the binary branch.
            // An unmatched or empty name throws NotSupportedException.
            if (typeName.IndexOf("char", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                typeName.IndexOf("text", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                typeName.IndexOf("sysname", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(string);
            }
            else if (typeName.IndexOf("bit", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(bool);
            }
            else if (typeName.IndexOf("smallint", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(Int16);
            }
            else if (typeName.IndexOf("bigint", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(Int64);
            }
            else if (typeName.IndexOf("tinyint", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(Byte);
            }
            else if (typeName.IndexOf("int", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(Int32);
            }
            else if (typeName.IndexOf("date", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(DateTime);
            }
            else if (typeName.IndexOf("timestamp", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(Byte[]);
            }
            else if (typeName.IndexOf("time", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(TimeSpan);
            }
            else if (typeName.IndexOf("float", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(double);
            }
            else if (typeName.IndexOf("real", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(float);
            }
            else if (typeName.IndexOf("uniqueidentifier", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(Guid);
            }
            else if (typeName.IndexOf("decimal", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                     typeName.IndexOf("numeric", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                     typeName.IndexOf("money", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(decimal);
            }
            else if (typeName.IndexOf("image", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                     typeName.IndexOf("binary", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                this.DataType = typeof(Byte[]);
            }
            else
            {
                throw new NotSupportedException();
            }

            // If this match failed, typeName above was empty and the NotSupportedException was
            // already thrown, so SqlType is set whenever SetType returns.
            var found = DbColumn.TypeExtractor.Match(typeDef);
            if (found.Success)
            {
                this.SqlType = found.Groups["type"].Value;
            }

            // Nullable value columns become Nullable<T>, e.g. "int null" gives Nullable<Int32>;
            // the generic check stops double wrapping.
            if (this.DataType.IsValueType && AllowNull && !DataType.IsGenericType)
            {
                this.DataType = typeof(Nullable<>).MakeGenericType(this.DataType);
            }
        }
    }
}
