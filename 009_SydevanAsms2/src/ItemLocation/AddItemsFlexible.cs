/*
 * Works as the same add-stock form, except that the product is chosen freely: AvailableProducts
 * lists every product and ProductId is editable. The location stays locked to LocationId, and Save
 * passes the chosen values to ItemLocationView.Move.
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
    public abstract class AddItemsFlexible : BusinessEntity
    {
        public AddItemsFlexible()
            : base()
        {
            // Defaults to adding one unit.
            Quantity = 1;
        }

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableLocations
        {
            get
            {
                // Restricted to the location already set, so the location picker offers no other
                // choice.
                return Asms2DbContext.GetThreadContext().Set<Location>().Where(x => x.Id == this.LocationId).OrderBy(x => x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();
            }
        }

        [Browsable(false)]
        public IEnumerable<LookupItem> AvailableProducts
        {
            get
            {
                // Unlike the location list, this has no filter: every product is offered, sorted
                // by name. The list is rebuilt from the thread's context on each read.
                return Asms2DbContext.GetThreadContext().Set<Product>().OrderBy(x => x.Name).Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();
            }
        }

        /// <summary>
        /// Not marked ReadOnly, which is what lets the user pick any product from the full list.
        /// </summary>
        [Lookup("this:AvailableProducts")]
        [Display(Name = "resx:product")]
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
            // ProductId can be any product the user picked, and its item is found by
            // ItemView.FindByProductId before the move.
            return ItemLocationView.Move(null, ItemView.FindByProductId(ProductId, true), Quantity, LocationId, ConfigManager.UserName, null, false, false, false);
        }

        #endregion Public methods
    }
}
