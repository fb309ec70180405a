/*
 * Backs an add-stock form where the product and the target location are both fixed. The two lookup
 * lists offer only the product and location already set, both ids are read-only, and only Quantity
 * is edited. Save then hands the values to ItemLocationView.Move.
 */
using Sydevan.Asms2;
using Sydevan.Asms2.DataModelling;
using Sydevan.Asms2.ItemLocation;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Metadata;
using ASMS2.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.Common;
using Newtonsoft.Json;

namespace Sydevan.Asms2.ItemLocation
{
    public abstract class AddItems : BusinessEntity
    {
        public AddItems()
            : base()
        {
            // Starts the form at one unit, so a save without editing adds a single item.
            Quantity = 1;
        }

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableLocations
        {
            get
            {
                // Filters on the entity's own LocationId, so the lookup holds only that location
                // and the user cannot pick another. The query runs again on every read.
                return Asms2DbContext.GetThreadContext().Set<Location>().Where(x => x.Id == this.LocationId).OrderBy(x => x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();
            }
        }

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableProducts
        {
            get
            {
                // Restricted to the current ProductId in the same way, which keeps the read-only
                // product field showing its name.
                return Asms2DbContext.GetThreadContext().Set<Product>().Where(x => x.Id == this.ProductId).OrderBy(x => x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();
            }
        }

        [Lookup("this:AvailableProducts")]
        [Display(Name = "resx:product")]
        [ReadOnly(true)]
        public virtual int ProductId { get; set; }


        [Lookup("this:AvailableLocations")]
        [Display(Name = "resx:toLocation")]
        [ReadOnly(true)]
        public virtual int LocationId { get; set; }

        [Display(Name = "resx:addQuantity")]
        public virtual int Quantity { get; set; }

        #region Public methods

        /// <summary>
        /// Save
        /// </summary>
        public override int Save()
        {
            // Finds the item for the product through ItemView.FindByProductId. It passes that
            // item, the quantity, the target location and the configured user name to
            // ItemLocationView.Move, and returns Move's result as the save result.
            return ItemLocationView.Move(null, ItemView.FindByProductId(ProductId, true), Quantity, LocationId, ConfigManager.UserName, null, false, false, false);
        }

        #endregion Public methods
    }
}
