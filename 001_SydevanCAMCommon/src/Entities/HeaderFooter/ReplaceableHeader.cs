using Sydevan.CAM.Common.Interfaces;
using System.ComponentModel.DataAnnotations;
using Sydevan.CAM.Common.Properties;
using Sydevan.CAM.Utilities.Attributes;
using System.Text.Json.Serialization;

namespace Sydevan.CAM.Common.Entities.HeaderFooter
{
	public abstract class ReplaceableHeader : IReplaceableHeader
	{
		/// <summary>
		///  Contains Header: "FILE HEADER", "TOOL HEADER", "OPERATION HEADER", "PART HEADER"
		///  future: "LAYOUT FOOTER", "PART FOOTER", etc
		/// </summary>
		[ExportIgnore]
		public abstract string FileType { get; }
		/// <summary>
		/// Defines the possible locations for custom headers
		/// </summary>
		[ExportIgnore]
		public abstract Sections Section { get; }
		/// <summary>
		/// Excluded from export, like the other members.
		/// </summary>
		[ExportIgnore]
		public string Replacement { get; set; }

	}

}
