/*
 * Base entity for moving a quantity of a product's item from one location to another. The product
 * and both locations are fixed and read-only. Setting ProductId above zero makes a trigger load
 * the matching Item. Save stores that Item and then records the move under the configured user
 * name.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using Sydevan.Data;
using System.ComponentModel;
using System.Transactions;

namespace Sydevan.Asms2.ItemLocation
{
    public abstract class MoveItems : BusinessEntity
    {
        static MoveItems()
        {
            Context.AddTrigger<MoveItems>(x => x.ProductId > 0, x =>
            {
                // Copied to a local so the query captures a plain int instead of the entity.
                var productId = x.ProductId;
                // Takes the first Item whose PS10_Product equals the product id; if none is found,
                // Item is null.
                x.Item = Asms2DbContext.GetThreadContext().Set<Item>().FirstOrDefault(y => y.PS10_Product == productId);
            });
        }

        public MoveItems()
        {
            // A new move defaults to one unit.
            Quantity = 1;
        }

        /// <summary>
        /// Each lookup lists only the row already selected, since the matching id fields are
        /// read-only; an id with no row gives an empty list.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableLocationsTo => Asms2DbContext.GetThreadContext().Set<Location>()
            .Where(x => x.Id == ToLocationId).OrderBy(x => x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableLocationsFrom => Asms2DbContext.GetThreadContext().Set<Location>()
            .Where(x => x.Id == FromLocationId).OrderBy(x => x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableProducts => Asms2DbContext.GetThreadContext().Set<Product>()
           .Where(x => x.Id == ProductId).OrderBy(x => x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();

        [LookupAttribute("this:AvailableProducts"), Display(Name = "resx:product"), ReadOnly(true)]
        public virtual int ProductId { get; set; }

        [LookupAttribute("this:AvailableLocationsFrom"), Display(Name = "resx:fromLocation"), ReadOnly(true)]
        public virtual int FromLocationId { get; set; }

        [LookupAttribute("this:AvailableLocationsTo"), Display(Name = "resx:toLocation"), ReadOnly(true)]
        public virtual int ToLocationId { get; set; }

        [Display(Name = "resx:moveQuantity")]
        public virtual int Quantity { get; set; }

        [Display(Name = "resx:item")]
        public virtual Item Item { get; set; }

        public override int Save()
        {
            // Item is saved first; the move's result, not this save's, is returned.
            this.Item.Save();

            return ItemLocationView.Move(FromLocationId, ItemView.FindByProductId(ProductId), Quantity, ToLocationId, ASMS2.Common.ConfigManager.UserName);
        }
    }
}
