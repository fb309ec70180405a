using System;
using System.ComponentModel.DataAnnotations.Schema;
using ASMS2.Common;

namespace ASMS2.BO.EF
{
	/// <summary>
	/// A row of Scanners: a barcode reader, its serial settings ("PORT;_;parity;databits;stopbits")
	/// and how long each scanned element stays valid (zero: never expires).
	/// </summary>
	[Serializable]
	[Table("Scanners")]
	public class Scanner
	{
		public int Id { get; set; }
		public string ScannerId { get; set; }
		public string ClientId { get; set; }
		public string COMSettings { get; set; }
		public int BaudRate { get; set; }
		public string UserAccount { get; set; }
		public bool Confirm { get; set; }
		public bool TwoWays { get; set; }
		public TimeSpan? UserTO { get; set; }
		public TimeSpan? OrderTO { get; set; }
		public TimeSpan? LocTO { get; set; }
		public TimeSpan? ArtTO { get; set; }
		public string MsgFmt_OK { get; set; }
		public string MsgFmt_Err { get; set; }
		public string MsgFmt_Custom { get; set; }

		/// <summary>A scanner with serial settings is a device; the others only name a reader of typed scans.</summary>
		[NotMapped]
		public bool IsRealScanner => !string.IsNullOrWhiteSpace(COMSettings);

		/// <summary>A user must be scanned when the user element expires.</summary>
		[NotMapped]
		public bool UserReq => UserTO.HasValue && UserTO.Value > TimeSpan.Zero;

		/// <summary>An order must be scanned when the order element expires.</summary>
		[NotMapped]
		public bool OrderReq => OrderTO.HasValue && OrderTO.Value > TimeSpan.Zero;

		/// <summary>Timeouts left empty become zero, so their elements never expire.</summary>
		public void SetDefaultTimeOuts()
		{
			UserTO = UserTO ?? TimeSpan.Zero;
			OrderTO = OrderTO ?? TimeSpan.Zero;
			LocTO = LocTO ?? TimeSpan.Zero;
			ArtTO = ArtTO ?? TimeSpan.Zero;
		}

		/// <summary>
		/// The scanner id must match; a client or user account set on the scanner must match the
		/// machine, or the user or domain user, too (case ignored).
		/// </summary>
		public bool Is(string scannerid, string machineid, string userid, string domainuserid)
		{
			return ScannerId.Eq(scannerid)
				&& (string.IsNullOrWhiteSpace(ClientId) || ClientId.Eq(machineid))
				&& (string.IsNullOrWhiteSpace(UserAccount) || UserAccount.Eq(userid) || UserAccount.Eq(domainuserid));
		}
	}
}
