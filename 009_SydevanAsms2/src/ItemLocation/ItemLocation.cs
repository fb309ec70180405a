/*
 * Abstract persistent entity for the quantity of an item held at a location. Quantity, Location,
 * ItemId and User have no backing fields: their getters and setters go through GetPathValue and
 * SetPathValue keyed by name, and each carries a Path attribute. The location flags, the location
 * name and the product thickness are plain NotMapped auto-properties. Their Path attributes name
 * values reached through the location or through the item's product.
 */
using System;
using Sydevan.Asms2;
using System.ComponentModel;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Localization;
using ASMS2.Common;
using Sydevan.Asms2.DataModelling;




namespace Sydevan.Asms2.ItemLocation
{
    /// <summary>
    /// ItemLocation - quantity of an item stored at a location
    /// </summary>
    [Table("ItemLocation")]
    [Serializable()]
    public abstract class ItemLocation : Asms2PersistentEntity
    {
        #region Public properties

        public virtual int Id { get; set; }

        [NotMapped]
        [Path("P%_Quantity")]
        public int? Quantity
        {
            get
            {
                // The getter and setter both use the key "Quantity", pairing this property's reads
                // and writes.
                return GetPathValue<int?>("Quantity");
            }
            set
            {
                SetPathValue(value, "Quantity");
            }
        }

        [NotMapped]
        [Path("P%_Location")]
        public int? Location
        {
            get
            {
                return GetPathValue<int?>("Location");
            }
            set
            {
                SetPathValue(value, "Location");
            }
        }

        /// <summary>
        /// JsonIgnore keeps these location-derived values out of JSON output. Unlike Quantity, they
        /// are plain auto-properties that hold whatever was last assigned.
        /// </summary>
        [NotMapped]
        [Path("P%_Location.IgnoreQuantity")]
        [JsonIgnore()]
        public bool LocationIgnoreQuantity { get; set; }

        [NotMapped]
        [Path("P%_Location.IgnoreOnExport")]
        [JsonIgnore()]
        public bool LocationIgnoreOnExport { get; set; }

        [NotMapped]
        [Path("P%_Location.Name")]
        [JsonIgnore()]
        public string LocationName { get; set; }



        [NotMapped]
        [Path("PS%_Item")]
        public int? ItemId
        {
            get
            {
                return GetPathValue<int?>("ItemId");
            }
            set
            {
                SetPathValue(value, "ItemId");
            }
        }

        [NotMapped]
        [Path("P%_User")]
        public string User
        {
            get
            {
                return GetPathValue<string>("User");
            }
            set
            {
                SetPathValue(value, "User");
            }
        }

        [NotMapped()]
        [Browsable(false)]
        [Path("PS%_Item.PS%_Product.P%_SheetThick")]
        public decimal? ProductThickness { get; set; }


        #endregion Public properties

        #region Constructor

        protected ItemLocation()
        {

        }
        #endregion Constructor
    }
    
}
