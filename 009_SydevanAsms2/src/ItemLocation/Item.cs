/*
 * Abstract persistent entity mapped to the Item table. It carries an id, a name, an edit id and a
 * nullable product reference, plus a list of the item's ItemLocation rows.
 */
using System;

using Sydevan.Asms2;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using ASMS2.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace Sydevan.Asms2.ItemLocation
{
    /// <summary>
    /// Item - Item
    /// </summary>
    [Table("Item")]
    [Serializable()]
    public abstract class Item : Asms2PersistentEntity
    {
        #region Public properties

        [Browsable(false)]
        public virtual int Id { get; set; }

        [Browsable(false)]
        public virtual string Name { get; set; }

        [Browsable(false)]
        [JsonIgnore()]
        public virtual int? EditId { get; set; }


        /// <summary>
        /// Nullable, so an item need not be linked to a product; it is read-only in the UI.
        /// </summary>
        [ReadOnly(true)]
        [Display(Name = "Item")]
        public virtual int? PS10_Product { get; set; }

        #endregion Public properties

        #region Constructor

        protected Item()
        {
        }

        /// <summary>
        /// NotMapped, so the table mapping ignores this list. The constructor leaves it null.
        /// </summary>
        [NotMapped]
        [Browsable(false)]
        public virtual IEnumerable<ItemLocation> ItemLocations { get; set; }

        #endregion Constructor
    }
}
