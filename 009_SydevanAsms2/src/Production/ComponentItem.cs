/*
 * Maps a ComponentItems row: one item of a component, tied to a production order and a layout,
 * with a barcode and a state. Save fills a missing layout link on new items by matching the layout
 * number against the layouts of the same production order.
 */
using System;
using System.Data.Entity.Resources;
using System.Linq;
using Sydevan.Data.Business;
using System.Linq.Expressions;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Cache;
using System.Data.Entity.Migrations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using ASMS2.Common;
using System.ComponentModel;

namespace Sydevan.Asms2.Production
{
    [Serializable]
    [Table("ComponentItems")]
    public class ComponentItem : Asms2PersistentEntity
    {
        static ComponentItem()
        {
        }

		[Editable(false), ReadOnly(true)]
		public virtual int Id { get; set; }
		[Editable(false), ReadOnly(true), Display(Name = "Layout", Order = 1)]
		public virtual int IdLayout { get; set; }

        /// <summary>
        /// Not stored; the value is read through IdLayout. On a new item, it is the key Save uses
        /// to find the layout.
        /// </summary>
        [Path("IdLayout.IdRef")]
        [NotMapped]
        public string LayoutNo { get; set; }

		[Display(Name = "External Reference", Order = 1)]
        public virtual string IdRef { get; set; }

        [Editable(false), ReadOnly(true), Display(Name = "Production Order", Order = 2)]
        public virtual int IdPO { get; set; }

        [Editable(false), ReadOnly(true), Display(Name = "Component", Order = 3)]
        public virtual int IdComponent { get; set; }

        public virtual string BarCode { get; set; }

        [Editable(false), ReadOnly(true)]
        public virtual string State { get; set; }

        /// <summary>
        /// For a new item with no layout, takes the first layout with the same IdPO whose IdRef
        /// equals LayoutNo. When none matches, IdLayout stays 0. For example, IdPO 12 with LayoutNo
        /// "3" picks the layout of order 12 whose IdRef is "3".
        /// </summary>
        public override int Save()
        {
            if (IsNew && IdLayout == 0)
            {
                var layoutId = Asms2DbContext.GetThreadContext().Set<Layout>()
                    .Where(x => x.IdPO == IdPO && x.IdRef == LayoutNo)
                    .Select(x => (int?)x.Id)
                    .FirstOrDefault();
                if (layoutId.HasValue)
                {
                    IdLayout = layoutId.Value;
                }
            }
            return base.Save();
        }
    }
}
