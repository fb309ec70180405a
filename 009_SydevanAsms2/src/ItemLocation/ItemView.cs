/*
 * Looks items up as flat projections of Item rows carrying their product id, uniqueness flag and
 * barcodes. The lookups read through the thread's shared context, and only FindByProductId can
 * write, through a separate short-lived context.
 */
using Sydevan.Data.Dynamic;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;


namespace Sydevan.Asms2.ItemLocation
{
    public class ItemView
    {
        public int Id { get; set; }

		[Path("%_BC.%_Barcode" )]
        public string? Barcode { get; set; }

        [Path("%_Product")]
        public int ProductId { get; set; }

        [Path("%_Product.IsUnique")]
        public bool IsUnique { get; set; }

        [Path("%_Product.%_BC.%_Barcode" )]
		public string? ProductBarcode { get; set; }

		/// <summary>
		/// Returns the product's first item. When none exists, createItem true inserts an item,
		/// saves it and queries again through the thread context; otherwise it throws
		/// ArgumentException.
		/// </summary>
		public static ItemView FindByProductId(int productId, bool createItem = false)
		{
			// No ordering is applied, so a product with several items yields whichever row comes
			// first.
			var result = Asms2DbContext.GetThreadContext().Set<Item>().CreateProjection<ItemView>().FirstOrDefault(x => x.ProductId == productId);

			if (result == null)
			{
                if (createItem)
                {
                    using (var context = Asms2DbContext.CreateContext())
                    {
                        context.AddNew<Item>().PS10_Product = productId;
                        context.SaveChanges();

                        result = Asms2DbContext.GetThreadContext().Set<Item>().CreateProjection<ItemView>().FirstOrDefault(x => x.ProductId == productId);
                    }
                }
                else
                { 
				    throw new ArgumentException("Item not found for product: " + productId);
                }
			}

			return result;
		}

        public static ItemView FindByItemId(int itemId)
		{

            var result = Asms2DbContext.GetThreadContext().Set<Item>().CreateProjection<ItemView>().FirstOrDefault(x => x.Id == itemId);

			if (result == null)
			{
				throw new ArgumentException("Item not found");
			}
			return result;
		}

		/// <summary>
		/// Matches either the item's own barcode or its product's barcode, and returns null instead
		/// of throwing when nothing matches.
		/// </summary>
		public static ItemView? FindByBarcode(string barcode)
		{
			return Asms2DbContext.GetThreadContext().Set<Item>().CreateProjection<ItemView>()
                            .FirstOrDefault(x =>  x.ProductBarcode == barcode || x.Barcode == barcode);
		}
    }
}
