/*
 * Base entity for removing a quantity of a product's item from one location, optionally charged to
 * a project reservation. Validation requires positive item, product and location ids, and a
 * positive ProductId triggers loading the matching Item. Read-only figures show stock in the
 * location, stock everywhere, and reservations due by this time tomorrow. Save records the removal
 * as a move with no destination.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using Sydevan.Data;
using System.ComponentModel;
using Sydevan.Asms2.Reservations;
using System.Transactions;

namespace Sydevan.Asms2.ItemLocation
{
    public abstract class RemoveItems : BusinessEntity
    {
        static RemoveItems()
        {
            Context.AddValidationRule<RemoveItems>(x => x.ItemId, x => x.ItemId > 0, "Item not found in the location");
            Context.AddValidationRule<RemoveItems>(x => x.ProductId, x => x.ProductId > 0, "Product not found in the location");
            Context.AddValidationRule<RemoveItems>(x => x.LocationId, x => x.LocationId > 0, "Location is mandatory");

            Context.AddTrigger<RemoveItems>(x => x.ProductId > 0, x =>
            {
                // Takes the first Item whose PS10_Product equals the product id, or null when none
                // exists.
                x.Item = Asms2DbContext.GetThreadContext().Set<Item>().FirstOrDefault(y => y.PS10_Product == x.ProductId);
            });
        }

        public RemoveItems()
        {
            Quantity = 1;
        }

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableLocations => Asms2DbContext.GetThreadContext().Set<Location>()
            .Where(x=> x.Id == LocationId).OrderBy(x=> x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableProducts => Asms2DbContext.GetThreadContext().Set<Product>()
            .Where(x => x.Id == ProductId).OrderBy(x => x.Name).Select(x=> new LookupItem { Id = x.Id, Name = x.Name }).ToList();

        /// <summary>
        /// Lists projects whose reservations for this product still have unused quantity; one entry
        /// is made for each such reservation.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<LookupItem> MatchingProjects => ReservationView.CreateQuery()
            .Where(x=> x.ProductId == ProductId && (x.Quantity - x.UsedQuantity) >0)
            .OrderBy(x => x.ProjectName).Select(x => new LookupItem { Id = x.ProjectId, Name = x.ProjectName }).ToList();

        [Browsable(false)]
        public virtual int ItemId { get; set; }

        [LookupAttribute("this:AvailableLocations"), Display(Name = "resx:fromLocation"), ReadOnly(true)]
        public virtual int LocationId { get; set; }

        [LookupAttribute("this:AvailableProducts"), Display(Name = "resx:product"), ReadOnly(true)]
        public virtual int ProductId { get; set; }

        [Display(Name = "resx:quantityInLocation"), ReadOnly(true)]
        public double LocationQuantity => ItemLocationView.CreateQuery().Where(x => x.ItemId == ItemId && x.LocationId == LocationId).Sum(x => (double?)x.Quantity).GetValueOrDefault();

        [Display(Name = "resx:globalQuantity"), ReadOnly(true)]
        public double GlobalQuantity => ItemLocationView.CreateQuery().Where(x => x.ProductId == ProductId).Sum(x => (double?)x.Quantity).GetValueOrDefault();

        [Display(Name = "resx:reservedQuantity"), ReadOnly(true)]
        public int ReservedQuantity
        {
            get
            {
                // For example, at 10:00 today the cutoff is 10:00 tomorrow: a reservation at 09:00
                // tomorrow counts, one at 11:00 does not, and all earlier ones count.
                var refDate = DateTime.Now.AddDays(1);

                // Each reservation contributes its unused part, Quantity minus UsedQuantity.
                return ReservationView.CreateQuery().Where(x => x.ProductId == ProductId && x.ReservationDate < refDate).Sum(x => (int?)(x.Quantity - x.UsedQuantity)).GetValueOrDefault();
            }
        }

        [LookupAttribute("this:MatchingProjects"), Display(Name = "resx:reservedForProject")]
        public virtual int? ProjectId { get; set; }

        [Display(Name = "resx:removeQuantity")]
        public virtual int Quantity { get; set; }

        [Display(Name = "resx:item")]
        public virtual Item Item { get; set; }

        public override int Save()
        {
            this.Item.Save();

            // A project id of 0 is treated as no project and passed on as null.
            if (ProjectId == 0)
                ProjectId = null;
            
            // Prefers the explicit ItemId; otherwise the item is found by product.
            var item = ItemId > 0 ? ItemView.FindByItemId(ItemId) : ItemView.FindByProductId(ProductId);

            // Moved with no destination location, and with the project id when one was chosen.
            return ItemLocationView.Move(LocationId, item, Quantity, null, ASMS2.Common.ConfigManager.UserName, ProjectId);
        }
    }
}
