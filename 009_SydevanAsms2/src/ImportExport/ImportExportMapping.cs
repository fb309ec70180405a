/*
 * Abstract persisted entity for the ImportExportMappings table that pairs a target property name
 * with an expression string under a profile. Unlike the other entities here, its Id and ProfileId
 * are not hidden from browsing.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace Sydevan.Asms2.ImportExport
{
	using Sydevan.Data.Business;
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;

	[Table("ImportExportMappings")]
	[Serializable]
	public abstract class ImportExportMapping : BusinessEntity
	{
		[Display(Name = "resx:id")]
		public virtual int Id { get; set; }

		[Display(Name = "resx:profileId")]
		public virtual int ProfileId { get; set; }

		[Display(Name = "resx:property")]
		public virtual string Property { get; set; }

		[Display(Name = "resx:expression")]
		public virtual string Expression { get; set; }
	}
}
#pragma warning restore 1591
