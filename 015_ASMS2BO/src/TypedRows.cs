using System;
using System.Collections.Generic;

namespace ASMS2.BO
{
	/// <summary>A product type row (TypeId, TypeParentId, TypeName).</summary>
	[Serializable]
	public class ProductType
	{
		public ProductType(BindingRow row)
		{
			ProductTypeParentId = row.GetIntOrZero("TypeParentId");
		}

		public int ProductTypeParentId { get; set; }
	}

	/// <summary>A location type row (TypeId, TypeParentId, TypeName).</summary>
	[Serializable]
	public class LocationType
	{
		public LocationType(BindingRow row)
		{
			LocationTypeParentId = row.GetIntOrZero("TypeParentId");
		}

		public int LocationTypeParentId { get; set; }
	}

	/// <summary>A View_Product row.</summary>
	[Serializable]
	public class Product
	{
		public Product(BindingRow row)
		{
			ProductTypeId = row.GetIntOrZero("TypeId");
		}

		public int ProductTypeId { get; set; }
	}

	/// <summary>The View_Location rows.</summary>
	[Serializable]
	public class Locations : List<BindingRow>
	{
		public Locations(IEnumerable<BindingRow> rows) : base(rows)
		{
		}
	}
}
