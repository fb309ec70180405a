using System;
using System.Collections.Generic;
using ASMS2.Common;

namespace ASMS2.BO
{
	/// <summary>A LabelSettings row joined with its report: which label prints for a type, and when.</summary>
	[Serializable]
	public class LabelSetting
	{
		public LabelSetting(Dictionary<string, object> row)
		{
			// TryGetValue does not throw on a missing key; it sets the variable to null, so each
			// conversion below receives null for an absent column.
			row.TryGetValue("Name", out var name);
			row.TryGetValue("Condition", out var condition);
			row.TryGetValue("Position", out var position);
			row.TryGetValue("IsDefault", out var isDefault);
			row.TryGetValue("FilePath", out var filePath);
			row.TryGetValue("Printer", out var printer);
			Name = name.NullableString();
			Condition = condition.NullableString();
			Position = position.Int();
			// The IsDefault column feeds Default.
			Default = isDefault.Bool();
			FilePath = filePath.NullableString();
			// All six values come from the row only once, at construction.
			Printer = printer.NullableString();
		}

		public string Name { get; set; }
		public string Condition { get; set; }
		public int Position { get; set; }
		public bool Default { get; set; }
		public string FilePath { get; set; }
		public string Printer { get; set; }
	}
}
