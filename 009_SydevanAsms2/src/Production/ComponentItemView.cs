/*
 * Exposes component items through the ComponentItems custom view, adding the layout number,
 * production order name and sales order name read along their Path chains. Rows are not deleted
 * through the view itself: Delete forwards to the underlying ComponentItem entity.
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
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Sydevan.Asms2.Production
{
    [Serializable]
    [CustomView("ComponentItems","IdComponent","IdLayout","IdPo","IdComponent.IdProject")]
    public class ComponentItemView : Asms2PersistentEntity
	{
        static ComponentItemView()
        {
        }
        public virtual int Id { get; set; }
        public virtual int IdLayout { get; set; }
        [Path("IdLayout.IdRef")]
        [NotMapped]
        public string LayoutNo { get; set; }

        [Browsable(false)]
        [Sydevan.Data.Dynamic.Path("IdPO")]
        public virtual int ProductionOrderId { get; set; }

        [Display(Name = "ProductionOrder")]
        [Sydevan.Data.Dynamic.Path("IdPO.Name")]
        public virtual string ProductionOrder { get; set; }

        [Display(Name = "SalesOrder",
                                ResourceType = typeof(SalesOrder.Metadata))]
        [Sydevan.Data.Dynamic.Path("IdComponent.IdProject.Name")]
        public virtual string SalesOrder { get; set; }

        public virtual int IdComponent { get; set; }

        /// <summary>
        /// Loads the ComponentItem with the same Id from the thread context and deletes that
        /// entity. Single throws when there is no such item or more than one.
        /// </summary>
        public override int Delete()
        {
            return Asms2DbContext.GetThreadContext().Set<ComponentItem>().Single(x => x.Id == this.Id).Delete();
        }
    }
}
