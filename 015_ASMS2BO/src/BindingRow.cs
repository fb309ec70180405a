using System;
using System.Collections.Generic;
using System.Linq;
using ASMS2.Common;

namespace ASMS2.BO
{
	/// <summary>
	/// One data row as column name to value (names ignore case). The values it was created with
	/// stay in InitialDictionary, so edits can be told apart and undone.
	/// </summary>
	[Serializable]
	public class BindingRow : Dictionary<string, object>
	{
		public BindingRow() : base(StringComparer.InvariantCultureIgnoreCase)
		{
			InitialDictionary = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
		}

		public BindingRow(IDictionary<string, object> values) : base(values ?? new Dictionary<string, object>(), StringComparer.InvariantCultureIgnoreCase)
		{
			InitialDictionary = new Dictionary<string, object>(this, StringComparer.InvariantCultureIgnoreCase);
		}

		/// <summary>The properties to validate the row against; none when null.</summary>
		public List<Property> Properties { get; set; }

		public Dictionary<string, object> InitialDictionary { get; private set; }

		/// <summary>The columns whose value differs from the initial one, new columns included.</summary>
		public Dictionary<string, object> EditedDictionary
		{
			get
			{
				return this.Where(x => !InitialDictionary.TryGetValue(x.Key, out var v) || !SF.EqualValue(v, x.Value))
					.ToDictionary(x => x.Key, x => x.Value, StringComparer.InvariantCultureIgnoreCase);
			}
		}

		/// <summary>A copy holding the current values as its initial ones.</summary>
		public BindingRow CloneAndAccept()
		{
			return new BindingRow(this) { Properties = Properties };
		}

		/// <summary>A copy holding the initial values, edits dropped.</summary>
		public BindingRow CloneAndReject()
		{
			return new BindingRow(InitialDictionary) { Properties = Properties };
		}

		public bool GetValue(string key, out object value)
		{
			return TryGetValue(key, out value);
		}

		public object GetValue(string key)
		{
			return TryGetValue(key, out var value) ? value : null;
		}

		/// <summary>The value as int; defaultValue when the column is missing or empty.</summary>
		public int GetInt(string key, int defaultValue)
		{
			return TryGetValue(key, out var value) ? (SF.Int(value, defaultValue) ?? defaultValue) : defaultValue;
		}

		public int GetIntOrZero(string key, int defaultValue = 0)
		{
			return GetInt(key, defaultValue);
		}

		/// <summary>
		/// Checks each property's value (read under its column name) against its validators. With
		/// silent the result is false on the first error, otherwise all errors are thrown in one
		/// ArgumentException.
		/// </summary>
		public bool Validate(bool silent)
		{
			var errors = new List<string>();
			foreach (var p in Properties ?? new List<Property>())
			{
				if (p.Validators == null)
					continue;
				var value = GetValue(p.DBColumnName) ?? GetValue(p.Name);
				foreach (var v in p.Validators)
				{
					var error = v.Check(value);
					if (error != null)
					{
						if (silent)
							return false;
						errors.Add(error);
					}
				}
			}
			if (errors.Count > 0)
				throw new ArgumentException(string.Join(Environment.NewLine, errors));
			return true;
		}
	}
}
