/*
 * Abstract persisted entity mapped to the ImportExportAutomatizationSettings table, holding a
 * profile's automation settings: default folder and file format, the automatic-import flag,
 * workstation and destination folder. Id and ProfileId are hidden from browsing.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace Sydevan.Asms2.ImportExport
{
	using Sydevan.Data.Business;
	using Newtonsoft.Json;
	using System;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;

	[Table("ImportExportAutomatizationSettings")]
	[Serializable]
	public abstract class ImportExportAutomatizationSettings : BusinessEntity
	{
		[Browsable(false)]
		[Display(Name = "resx:id")]
		public virtual int Id { get; set; }

		[Browsable(false)]
		[Display(Name = "resx:profileId")]
		public virtual int ProfileId { get; set; }

		public virtual string DefaultFolder { get; set; }

		public virtual string DefaultFileFormat { get; set; }

		/// <summary>
		/// Nullable, and left out when Newtonsoft serializes the entity to JSON.
		/// </summary>
		[Display(Name = "resx:automaticImport")]
		[JsonIgnore]
		public virtual bool? AutomaticImport { get; set; }

		public virtual string Workstation { get; set; }
		public virtual string AutoImportDestinationFolder { get; set; }
	}
}
#pragma warning restore 1591
