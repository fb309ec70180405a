/*
 * Models one table column from a textual definition and derives the CLR type and C# names used for
 * it. SetType parses a definition such as "decimal(18, 2) not null reference(Orders)" with the
 * static regexes. It sets the identity, key and nullability flags, DataType and SqlType, and looks
 * up a foreign-key target through the owning schema. PropertyName, ReferenceName and
 * InversePropertyName then build member names from Id, and Referers and GetReferencedCustomColumns
 * walk the schema for related columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Sydevan.Data.Dynamic;

namespace Sydevan.Data.Metadata
{
    public class DbColumn
    {
        static public readonly Regex IsPrimaryKeyMatch = new Regex(@"primary\s+key", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        static public readonly Regex IsIdentityMatch = new Regex(@"identity", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        static public readonly Regex IsNotNullMatch = new Regex(@"not\snull", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        static public readonly Regex OrderExtractor = new Regex(@"order\s*\(\s*\d+\s*\)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        static public readonly Regex ReferenceExtractor = new Regex(@"reference\s*\((?<reference>[^\)]+)\)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// The type token must be followed by whitespace and keeps a parenthesized size, so
        /// "decimal(18, 2) not null" gives "decimal(18, 2)", while a bare "int" with nothing after
        /// it does not match.
        /// </summary>
        static public readonly Regex TypeExtractor = new Regex(@"^(?<type>\w+(\([^\)]+\))?)\s");
        static public readonly Regex NonIdentifierChars = new Regex(@"[^0-9_a-z]", RegexOptions.IgnoreCase);
        /// <summary>
        /// Ids such as "P12" or "p7Name" count as custom columns.
        /// </summary>
        static public readonly Regex IsCustomColumnMatch = new Regex(@"^P\d+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Yields the referenced table's custom columns only when this column is itself custom and
        /// a foreign key; otherwise it yields an empty sequence, never null.
        /// </summary>
        public IEnumerable<DbColumn> GetReferencedCustomColumns()
        {
            if (IsCustomColumnMatch.IsMatch(Id) && Referee != null)
            {
                return Referee.Columns.Where(x => IsCustomColumnMatch.IsMatch(x.Id));
            }
            else
            {
                return Enumerable.Empty<DbColumn>();
            }
        }

        public IEnumerable<PropertyInfo> NotMappedVirtualProperties
        {
            get { yield break; }
        }

        public string Id { get; set; }

        /// <summary>
        /// True when SqlType begins, after optional whitespace, with numeric, decimal, money or
        /// smallmoney.
        /// </summary>
        public bool HasPrecision()
        {
            return Regex.IsMatch(SqlType, @"^\s*(numeric|decimal|money|smallmoney)", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Takes the first number after an opening parenthesis, so "decimal(18, 2)" gives 18.
        /// int.Parse throws FormatException when SqlType has no such number, as with "money".
        /// </summary>
        public int GetPrecision()
        {
            return int.Parse(Regex.Match(SqlType, @"\(\s*(?<precision>\d+)").Groups["precision"].Value);
        }

        /// <summary>
        /// Takes the number after the first comma, so "decimal(18, 2)" gives 2 and "decimal(18)"
        /// throws FormatException.
        /// </summary>
        public int GetScale()
        {
            return int.Parse(Regex.Match(SqlType, @",\s*(?<scale>\d+)").Groups["scale"].Value);
        }

        public DbTable Owner { get; private set; }
        public bool IsIdentity { get; private set; }
        public bool AllowNull { get; private set; }
        public bool IsPrimaryKey { get; private set; }
        public Type DataType { get; private set; }
        public string SqlType { get; private set; }
        public DbTable Referee { get; private set; }
        public int Order { get; private set; }
        /// <summary>
        /// Matches columns whose Referee is this column's owning table rather than this column, so
        /// every column of the owner reports the same referers.
        /// </summary>
        public IEnumerable<DbColumn> Referers
        {
            get
            {
                return this.Owner.Owner.Tables.SelectMany(x => x.Columns.Where(c => Owner == c.Referee)).Distinct();
            }
        }

        public bool IsForeignKey
        {
            get { return Referee != null; }
        }

        /// <summary>
        /// Wraps a value type in Nullable&lt;&gt; only when asked, and skips types that SetType has
        /// already wrapped. For an int column, true gives Nullable&lt;int&gt;; string and byte[]
        /// stay as they are.
        /// </summary>
        public string GetDataTypeName(bool nullable)
        {
            var type = DataType;
            if (nullable && type.IsValueType)
            {
                if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Nullable<>))
                {
                    type = typeof(Nullable<>).MakeGenericType(type);
                }
            }
            return type.GetFullName();
        }

        public string DataTypeName
        {
            get
            {
                return DataType.GetFullName();
            }
        }

        /// <summary>
        /// Recovers the declared casing of Id with a case-insensitive lookup on the owner's base
        /// type, then on its interfaces in order. A base property "CustomerId" turns Id
        /// "customerid" into "CustomerId"; with no base type or no match, Id comes back unchanged.
        /// </summary>
        public string PropertyName
        {
            get
            {
                if (Owner.BaseType != null)
                {
                    var prop = Owner.BaseType.GetCachedProperty(Id, false);
                    if (prop == null)
                    {
                        prop = (Owner.Interfaces ?? Enumerable.Empty<Type>()).Select(x => x.GetCachedProperty(Id, false)).FirstOrDefault(x => x != null);
                    }
                    if (prop != null)
                    {
                        return prop.Name;
                    }
                }
                return Id;
            }
        }

        public string ReferenceName
        {
            get
            {
                if (IsForeignKey)
                {
                    // Custom ids keep only their P or PS prefix with its digits, so "PS3Code"
                    // gives "PS3".
                    var m = Regex.Match(Id, @"^PS?\d+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    if (m.Success)
                    {
                        return m.Value;
                    }
                    var prop = Id;
                    // "CustomerId" becomes "RefCustomer", an Id of just "Id" becomes "RefSelf",
                    // and "Owner" becomes "OwnerRef".
                    if (prop.EndsWith("Id", StringComparison.InvariantCultureIgnoreCase))
                    {
                        prop = prop.Substring(0, prop.Length - 2);
                        if (prop.Length == 0)
                        {
                            prop = "Self";
                        }
                        prop = "Ref" + prop;
                    }
                    else
                    {
                        prop = prop + "Ref";
                    }
                    return prop;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// A foreign key that is the table's only primary key column is one-to-one, so only other
        /// foreign keys, including parts of a composite key, get an inverse collection.
        /// </summary>
        public bool HasInverseCollection
        {
            get
            {
                return IsForeignKey && (!IsPrimaryKey || Owner.PrimaryKey.Count() > 1);
            }
        }

        public string InversePropertyName
        {
            get
            {
                if (IsForeignKey)
                {
                    if (IsPrimaryKey && Owner.PrimaryKey.Count() == 1)
                    {
                        return Owner.Name + "By" + ReferenceName;
                    }
                    else
                    {
                        // Trim removes s from both ends before "sBy" is added, so table "Orders"
                        // with ReferenceName "RefCustomer" gives "OrdersByRefCustomer".
                        return Owner.Name.Trim('s') + "sBy" + ReferenceName;
                    }
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public DbColumn(DbTable owner, string id)
        {
            Owner = owner;
            Id = id;
            Order = owner.Columns.Count();
        }

        /// <summary>
        /// IsIdentity and IsPrimaryKey are only ever set to true here, while AllowNull is
        /// recomputed on every call from the absence of "not null".
        /// </summary>
        public void SetType(string typeDef)
        {
            if (IsIdentityMatch.IsMatch(typeDef))
            {
                IsIdentity = true;
            }
            AllowNull = !IsNotNullMatch.IsMatch(typeDef);
            if (IsPrimaryKeyMatch.IsMatch(typeDef))
            {
                IsPrimaryKey = true;
            }
            var type = TypeExtractor.Match(typeDef).Groups["type"].Value;
            // Matching is by substring, so the branch order matters. smallint, bigint and tinyint
            // are tested before int, and timestamp before time; datetime and smalldatetime land on
            // date. An unrecognised or empty type throws NotSupportedException.
            if (type.IndexOf("char", StringComparison.InvariantCultureIgnoreCase) >= 0 || type.IndexOf("text", StringComparison.InvariantCultureIgnoreCase) >= 0 || type.IndexOf("sysname", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(string);
            }
            else if (type.IndexOf("bit", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(bool);
            }
            else if (type.IndexOf("smallint", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(short);
            }
            else if (type.IndexOf("bigint", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(long);
            }
            else if (type.IndexOf("tinyint", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(byte);
            }
            else if (type.IndexOf("int", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(int);
            }
            else if (type.IndexOf("date", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(DateTime);
            }
            else if (type.IndexOf("timestamp", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(byte[]);
            }
            else if (type.IndexOf("time", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(TimeSpan);
            }
            else if (type.IndexOf("float", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(double);
            }
            else if (type.IndexOf("real", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(float);
            }
            else if (type.IndexOf("uniqueidentifier", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(Guid);
            }
            else if (type.IndexOf("decimal", StringComparison.InvariantCultureIgnoreCase) >= 0 || type.IndexOf("numeric", StringComparison.InvariantCultureIgnoreCase) >= 0 || type.IndexOf("money", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(decimal);
            }
            else if (type.IndexOf("image", StringComparison.InvariantCultureIgnoreCase) >= 0 || type.IndexOf("binary", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DataType = typeof(byte[]);
            }
            else
            {
                throw new NotSupportedException();
            }
            var m = TypeExtractor.Match(typeDef);
            if (m.Success)
            {
                SqlType = m.Groups["type"].Value;
            }
            // The referenced table must already be in the schema, because Get is called with
            // orThrow true and raises KeyNotFoundException otherwise. A second call that finds a
            // reference on the same column throws InvalidOperationException.
            var m2 = ReferenceExtractor.Match(typeDef);
            if (m2.Success)
            {
                if (Referee == null)
                {
                    Referee = Owner.Owner.Get(m2.Groups["reference"].Value, true);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            // Wraps nullable value types once, e.g. a "bit" column without "not null" becomes
            // Nullable<bool>; the IsGenericType test stops a repeated call from wrapping it again.
            if (DataType.IsValueType && AllowNull && !DataType.IsGenericType)
            {
                DataType = typeof(Nullable<>).MakeGenericType(DataType);
            }
        }
    }
}
