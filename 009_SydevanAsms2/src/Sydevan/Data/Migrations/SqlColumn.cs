/*
 * Describes one table column and compares columns. IsMatch pairs columns by case-insensitive name,
 * and HasChanges then decides whether a matched pair differs, using GetSqlType so types compare by
 * their rendered text. Clone copies the column through a JSON round trip; Owner is skipped by
 * JsonIgnore, so the copy has no owner until one is assigned.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sydevan.Data.Migrations
{
    public class SqlColumn
    {
        [JsonIgnore]
        public SqlTable Owner { get; set; }

        public string Name { get; set; }
        public HashSet<string> OldNames { get; set; }
        public string DataType { get; set; }
        public int ColumnIndex { get; set; }
        public int MaxLength { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public bool IsNullable { get; set; }
        public bool IsSparse { get; set; }
        public bool IsIdentity { get; set; }
        public SqlDefault Default { get; set; }

        /// <summary>
        /// Types that take a length, and below, types that take precision and scale; names compare
        /// case-insensitively.
        /// </summary>
        static readonly HashSet<string> m_WithMaxLength = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
      "varbinary", "varchar", "binary", "char", "nvarchar", "nchar"
    };

        static readonly HashSet<string> m_WithPrecisionScale = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
      "decimal", "numeric"
    };

        static readonly HashSet<string> m_Numerics = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
      "decimal", "numeric", "float", "int", "bigint", "smallint", "tinyint", "money", "smallmoney", "bit"
    };

        /// <summary>
        /// decimal with 18 and 4 gives "decimal(18, 4)"; nvarchar with MaxLength 0 or -1 gives
        /// "nvarchar(max)"; int gives "int".
        /// </summary>
        public string GetSqlType()
        {
            if (m_WithPrecisionScale.Contains(DataType))
                return DataType + "(" + Precision + ", " + Scale + ")";
            else if (m_WithMaxLength.Contains(DataType))
            {
                if (MaxLength <= 0)
                    return DataType + "(max)";

                return DataType + "(" + MaxLength + ")";
            }
            else
                return DataType;
        }

        public bool IsMatch(SqlColumn other)
        {
            if (!Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        /// <summary>
        /// Throws ArgumentException unless the names match. Defaults count only when exceptDefault
        /// is false and other has one, so a default here that other lacks is not a change.
        /// </summary>
        public bool HasChanges(SqlColumn other, bool exceptDefault = false)
        {
            if (!Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException();

            if (IsNullable != other.IsNullable)
                return true;

            if (IsIdentity != other.IsIdentity)
                return true;

            if (!GetSqlType().Equals(other.GetSqlType(), StringComparison.OrdinalIgnoreCase))
                return true;

            if (IsSparse != other.IsSparse)
                return true;

            string defaultValue = null;
            if (Default != null)
                defaultValue = Default.Expression;

            if (!exceptDefault && other.Default != null && !string.Equals(defaultValue, other.Default.Expression, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Numeric types get the zero literal; any other type, datetime included, gets the
        /// empty-string literal.
        /// </summary>
        public string GetTypeDefault()
        {
            if (m_Numerics.Contains(DataType))
                return "((0))";
            else
                return "((''))";
        }

        public bool HasPrefix(string name)
        {
            return Name.StartsWith(name, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsMatch(string name)
        {
            if (!Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }

        /// <summary>
        /// True for names such as P12_Weight, the form GetCustomSchema gives to property columns.
        /// </summary>
        public bool IsCustom
        {
            get { return Regex.IsMatch(Name, @"^P\d+_", RegexOptions.IgnoreCase); }
        }

        public SqlColumn Clone()
        {
            return JsonConvert.DeserializeObject<SqlColumn>(JsonConvert.SerializeObject(this));
        }
    }
}
