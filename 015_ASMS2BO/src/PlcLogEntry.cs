/*
 * A plain data holder with no logic of its own. Only DateEnd, InstrID, JobSeq, LayNr, SeqNr and
 * OccID are nullable; the other int properties hold 0 unless set.
 */
using System;

namespace ASMS2.BO
{
	/// <summary>A row of PlcLogEntries, the log of processed scans and machine jobs.</summary>
	[Serializable]
	public class PlcLogEntry
	{
		public DateTime DateBegin { get; set; }
		/// <summary>
		/// DateEnd is the only optional date; DateBegin always has a value.
		/// </summary>
		public DateTime? DateEnd { get; set; }
		public string ID { get; set; }
		public int State { get; set; }
		public string Details { get; set; }
		public int? InstrID { get; set; }
		public string JobID { get; set; }
		public int? JobSeq { get; set; }
		public string R41 { get; set; }
		public int? LayNr { get; set; }
		public int? SeqNr { get; set; }
		public string LocID { get; set; }
		public int Qty { get; set; }
		public string Ref01 { get; set; }
		public string Ref02 { get; set; }
		public string Ref03 { get; set; }
		public string BeginLocID { get; set; }
		public string EndLocID { get; set; }
		public string ArtID { get; set; }
		public int? OccID { get; set; }
		public int Code { get; set; }
		public int BCID { get; set; }
	}
}
