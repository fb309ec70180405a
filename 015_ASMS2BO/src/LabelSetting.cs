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
			row.TryGetValue("Id", out var id);
			row.TryGetValue("LabelId", out var labelId);
			row.TryGetValue("Name", out var name);
			row.TryGetValue("Condition", out var condition);
			row.TryGetValue("Position", out var position);
			row.TryGetValue("IsDefault", out var isDefault);
			row.TryGetValue("FilePath", out var filePath);
			row.TryGetValue("TypeId", out var typeId);
			row.TryGetValue("Printer", out var printer);
			Id = id.Int();
			LabelId = labelId.Int();
			Name = name.NullableString();
			Condition = condition.NullableString();
			Position = position.Int();
			Default = isDefault.Bool();
			FilePath = filePath.NullableString();
			TypeId = typeId.Int();
			Printer = printer.NullableString();
		}

		public int Id { get; set; }
		public int LabelId { get; set; }
		public string Name { get; set; }
		public string Condition { get; set; }
		public int Position { get; set; }
		public bool Default { get; set; }
		public string FilePath { get; set; }
		public int TypeId { get; set; }
		public string Printer { get; set; }
	}
}
