/*
 * Gives a read-only summary of stock per product and location, with the product, location and
 * parent location names. CreateQuery projects the ledger rows, groups them by product and
 * location, sums each group's quantities and takes the Id and names from the group's first row.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Reservations;

#nullable enable

namespace Sydevan.Asms2.ItemLocation
{
    public class ItemLocationView2
    {
        public ItemLocationView2() {}

        public int Id { get; set; }

        [Path("%_Item.PS%_Product")]
        public virtual int? ProductId { get; set; }

        [Path("PS%_Location")]
        public virtual int? LocationId { get; set; }

        [Path("%_Item.PS%_Product.Name")]
        public virtual string? ProductName { get; set; }

        [Path("PS%_Location.Name")]
        [Display(Name = "resx:locationName")]
        public virtual string? LocationName { get; set; }

        [Path("PS%_Location.ParentId.Name")]
        [Display(Name = "resx:parentLocation")]
        public virtual string? ParentName { get; set; }

        [Path("P%_Quantity" )]
        public virtual double? Quantity { get; set; }

		public static IQueryable<ItemLocationView2> CreateQuery()
		{
			// For example, rows of +10 and -4 for one product and location become a single row
			// with Quantity 6; its Id is one member row's id.
			return DynamicDbContext.CurrentSchema.CreateContext(false).Set<ItemLocation>().CreateProjection<ItemLocationView2>().GroupBy(x => new {x.ProductId, x.LocationId}).Select(x => new ItemLocationView2 {
                Id = x.FirstOrDefault().Id,
                ProductId = x.Key.ProductId,
                LocationId = x.Key.LocationId,
                ProductName = x.FirstOrDefault().ProductName,
                LocationName = x.FirstOrDefault().LocationName,
                ParentName = x.FirstOrDefault().ParentName,
                Quantity = x.Sum(y=> y.Quantity)
            });
				
		}
    }
}
