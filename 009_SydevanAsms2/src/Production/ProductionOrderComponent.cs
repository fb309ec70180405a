/*
 * Maps rows of the ComponentsXProductionOrder link table, each linking one production order to one
 * component with a quantity. Each property's Path attribute names the column or foreign-key chain
 * it comes from: IdPO leads to the order, IdComponent to the component, and IdComponent.IdProject
 * on to the sales order that owns the component. Quantity has no Path attribute and is mapped by
 * its own name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data;

namespace Sydevan.Asms2.Production
{
    /// <summary>
    /// Modeluje tabele: ComponetsXProductionOrder
    /// </summary>
    [CustomView("ComponentsXProductionOrder", "IdComponent", "IdComponent.IdProject")]
    public class ProductionOrderComponent : BusinessEntity
    {
        #region Production Order

        [Path("IdPO")]
        public int ProductionOrderId { get; set; }

        [Path("IdPO.Name")]
        public string ProductionOrderName { get; set; }

        #endregion

        #region [Sales] Order

        [Path("IdComponent")]
        public int ComponentId { get; set; }

        /// <summary>
        /// The sales order is reached through the component's IdProject, so these values describe
        /// the component's project, not the production order.
        /// </summary>
        [Path("IdComponent.IdProject")]
        public int SalesOrderId { get; set; }

        [Path("IdComponent.IdProject.Name")]
        public string SalesOrderName { get; set; }

        [Path("IdComponent.IdProject.Customer")]
        public string SalesOrderCustomer { get; set; }

        [Path("IdComponent.IdProject.IdRef")]
        public string SalesOrderIdRef { get; set; }

        [Path("IdComponent.IdProject.DueDate")]
        public DateTime? SalesOrderDueDate { get; set; }

        #endregion

        #region Included/Assigned Component Properties

        [Path("IdComponent.Width")]
        public decimal? Width { get; set; }

        [Path("IdComponent.Length")]
        public decimal? Length { get; set; }

        [Path("IdComponent.Thickness")]
        public decimal? Thickness { get; set; }

        [Path("IdComponent.Material")]
        public string Material { get; set; }

        public int Quantity { get; set; }

        #endregion

    }
}
