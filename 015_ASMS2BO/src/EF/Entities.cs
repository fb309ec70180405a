using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace ASMS2.BO.EF
{
	/// <summary>A product type: a PropertySets row (Type 1).</summary>
	[Serializable]
	[Table("PropertySets")]
	public class EntityProductType
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}

	/// <summary>A row of the Location table.</summary>
	[Serializable]
	[Table("Location")]
	public class EntityLocation
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
