/*
 * Abstract persisted entity for the ImportExportColumns table. Each instance is one column of a
 * profile, with its position, name, data type, default value and whether the user supplies the
 * value. Id and ProfileId are hidden from browsing.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace Sydevan.Asms2.ImportExport
{
	using Sydevan.Data.Business;
	using Sydevan.Data.Dynamic;
	using Sydevan.Data.Metadata;
	using System;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;

	[Table("ImportExportColumns")]
	[Serializable]
	public abstract class ImportExportColumn : BusinessEntity
	{
		[Browsable(false)]
		[Display(Name = "resx:id")]
		public virtual int Id { get; set; }

		[Browsable(false)]
		[Display(Name = "resx:profileId")]
		public virtual int ProfileId { get; set; }

		[Display(Name = "resx:ordinal")]
		public virtual int Ordinal { get; set; }

		[Display(Name = "resx:name")]
		public virtual System.String Name { get; set; }

		[Display(Name = "resx:isUserInput")]
		public virtual System.Boolean IsUserInput { get; set; }

		[Display(Name = "resx:dataType")]
		public virtual System.String DataType { get; set; }

		[Display(Name = "resx:defValue")]
		public virtual System.String DefaultValue { get; set; }

		/// <summary>
		/// New columns default to the string type's full name as their DataType.
		/// </summary>
		public ImportExportColumn()	{ DataType = typeof(System.String).GetFullName(); }
	}
}
#pragma warning restore 1591
