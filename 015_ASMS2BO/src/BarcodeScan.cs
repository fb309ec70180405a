using System;

namespace ASMS2.BO
{
	/// <summary>
	/// A row of the scan log: the text a reader sent and what parsing made of it (Property, Value,
	/// Extra).
	/// </summary>
	[Serializable]
	public class BarcodeScan
	{
		public int Id { get; set; }
		public string Text { get; set; }
		public string ClientID { get; set; }
		public string ReaderID { get; set; }
		public string Property { get; set; }
		public string Value { get; set; }
		public string Extra { get; set; }
		public DateTime ScanDate { get; set; }
		/// <summary>The scan cancels its element: parsing stored "CANCEL" as its value.</summary>
		public bool IsCancel => "CANCEL".Equals(Value, StringComparison.InvariantCultureIgnoreCase);
		/// <summary>The scanned article has been executed: the service stored "EXEC" as its value.</summary>
		public bool IsExecuting => "EXEC".Equals(Value, StringComparison.InvariantCultureIgnoreCase);
	}
}
