using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using ASMS2.BO.Validation;
using ASMS2.Common;

namespace ASMS2.BO
{
	/// <summary>
	/// A row of Properties. Its value column is P{Id}_{Name}; seen through an inner property of a
	/// nested set it is P{InnerId}x{Id}_{Name}.
	/// </summary>
	[Serializable]
	public class Property
	{
		static readonly Regex ColumnNameMatch = new Regex(@"^P(\d+)(?:x(\d+))?_(.*)$", RegexOptions.IgnoreCase);

		string m_DBColumnName;

		public Property()
		{
		}

		public Property(string name, string type)
		{
			Name = name;
			Type = type;
		}

		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>bool, time, url, string, decimal, datetime, int, bigint, double, formula, LK (lookup) or FK (property set).</summary>
		public string Type { get; set; }
		public int SeqNb { get; set; }
		public string UniqueGroups { get; set; }
		public int Decimals { get; set; }
		public int? LookupTableId { get; set; }

		public PropertySet ParentPropertySet { get; set; }
		public int ParentPropertySetId => ParentPropertySet?.Id ?? 0;
		public PropertySet ReferencedPropertySet { get; set; }
		public int ReferencedPropertySetId => ReferencedPropertySet?.Id ?? 0;
		/// <summary>The property of the owning set through which this property of a nested set is seen.</summary>
		public Property InnerProperty { get; set; }

		public List<BaseValidator> Validators { get; set; }
		public List<string> PossibleValues { get; set; }
		public string HideCondition { get; set; }
		public string ReadOnlyCondition { get; set; }
		public string FileFilter { get; set; }
		public string DefaultFolder { get; set; }
		public string DefaultValueExpression { get; set; }
		public string Formula { get; set; }
		public string DefaultUILabel { get; set; }
		/// <summary>Label per language code.</summary>
		public Dictionary<string, string> UILabels { get; set; } = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
		public bool HasUILabels => UILabels != null;

		public bool IsLookup => "LK".Eq(Type);
		public bool IsPropertySet => "FK".Eq(Type);
		public bool HasPropertySet => IsPropertySet && ReferencedPropertySet != null;

		public string DBColumnName
		{
			get => m_DBColumnName ?? (InnerProperty != null ? $"P{InnerProperty.Id}x{Id}_{Name}" : $"P{Id}_{Name}");
			set => m_DBColumnName = value;
		}

		public Property Clone()
		{
			return (Property)MemberwiseClone();
		}

		/// <summary>
		/// The value as the column stores it: blank gives null, numbers and flags are converted
		/// with the invariant culture; a value that does not convert throws FormatException.
		/// </summary>
		public object CheckValue(object v)
		{
			if (SF.IsNullOrDBNull(v) || (v is string s && string.IsNullOrWhiteSpace(s)))
				return null;
			switch ((Type ?? string.Empty).ToLowerInvariant())
			{
				case "bool":
					return v is string b ? bool.Parse(b) : Convert.ToBoolean(v, CultureInfo.InvariantCulture);
				case "int":
				case "fk":
				case "lk":
					return Convert.ToInt32(v, CultureInfo.InvariantCulture);
				case "bigint":
					return Convert.ToInt64(v, CultureInfo.InvariantCulture);
				case "decimal":
					return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
				case "double":
					return Convert.ToDouble(v, CultureInfo.InvariantCulture);
				case "datetime":
					return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
				default:
					return v;
			}
		}

		/// <summary>
		/// Splits a column name: "P17_Name" gives Id 17, name "Name", inner 0; "P3x17_Name" gives
		/// inner 3 and Id 17. False, with the arguments unchanged, for any other name.
		/// </summary>
		public static bool ExtractIdAndName(string columnName, ref int id, ref string name, ref int innerId)
		{
			var m = ColumnNameMatch.Match(columnName ?? string.Empty);
			if (!m.Success)
				return false;
			if (m.Groups[2].Success)
			{
				innerId = int.Parse(m.Groups[1].Value);
				id = int.Parse(m.Groups[2].Value);
			}
			else
			{
				innerId = 0;
				id = int.Parse(m.Groups[1].Value);
			}
			name = m.Groups[3].Value;
			return true;
		}
	}
}
