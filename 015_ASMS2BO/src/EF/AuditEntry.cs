using System;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace ASMS2.BO.EF
{
	/// <summary>
	/// A row of the Audit table. The entry type and source are stored by name, so rows written by
	/// other parts with names outside the enums read back as the enums' first values.
	/// </summary>
	[Serializable]
	[Table("Audit")]
	public class AuditEntry
	{
		/// <summary>The last location and product scans, parents of the entries that follow them.</summary>
		public static AuditEntry LAST_SCANNED_LOCATION_AUDIT_ENTRY;
		public static AuditEntry LAST_SCANNED_PRODUCT_AUDIT_ENTRY;

		public int Id { get; set; }
		public int? ParentId { get; set; }
		public DateTime EventTime { get; set; }
		public string Author { get; set; }
		[Column("EntryType")]
		public string EntryTypeAsString { get; set; }
		[Column("EventSource")]
		public string EventSourceAsString { get; set; }
		public string Payload { get; set; }
		public string ErrorMessage { get; set; }
		public int? ProductId { get; set; }
		public string ProductName { get; set; }
		public int? ProductTypeId { get; set; }
		public string ProductTypeName { get; set; }
		public int? LocationId { get; set; }
		public string LocationName { get; set; }
		public int? Quantity { get; set; }

		[NotMapped]
		public AuditEntryType EntryType
		{
			get => Enum.TryParse(EntryTypeAsString, out AuditEntryType t) ? t : default;
			set => EntryTypeAsString = value.ToString();
		}

		[NotMapped]
		public AuditEventSource EventSource
		{
			get => Enum.TryParse(EventSourceAsString, out AuditEventSource s) ? s : default;
			set => EventSourceAsString = value.ToString();
		}

		/// <summary>A string is stored as it is, any other value as JSON.</summary>
		[NotMapped]
		public object PayloadAsObject
		{
			get => Payload == null ? null : JsonConvert.DeserializeObject(Payload);
			set => Payload = value == null ? null : value as string ?? DataUtils.GetJson(value, true, true);
		}
	}
}
