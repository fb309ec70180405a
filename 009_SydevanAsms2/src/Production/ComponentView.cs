/*
 * Projects component rows into a list of components still available for production orders, with
 * sales order details read through IdProject. AvailableQuantity maps to the computed
 * UnassignedQuantity, so GetUnassignedComponents can filter on it with a string predicate.
 */
using System;
using System.Collections.Generic;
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
using Sydevan.Data;

namespace Sydevan.Asms2.Production
{
    [CustomView("Components", "IdProject")]
    public class ComponentView : BusinessEntity
    {
        public override string ToString()
        {
            return "Available Component";
        }

        public int Id { get; set; }

        public string Name { get; set; }

        [Path("IdProject.Name")]
        [Display(Name = "SalesOrder",
                        ResourceType = typeof(SalesOrder.Metadata))]
        public string SalesOrder { get; set; }

        [Path("IdProject.Customer")]
        public string Customer { get; set; }

        [Path("IdProject.DueDate")]
        public DateTime? DueDate { get; set; }

        [Path("UnassignedQuantity")]
        public int AvailableQuantity { get; set; }

        /// <summary>
        /// Keeps only rows whose AvailableQuantity is positive. A component with a total of 3 and
        /// allocations summing to 3 gets 0 and is left out.
        /// </summary>
        public static System.Collections.IEnumerable GetUnassignedComponents()
        {
            return Asms2DbContext.GetThreadContext().Set<Component>()
                .CreateProjection<ComponentView>().Where("AvailableQuantity > 0");
        }
    }
}
