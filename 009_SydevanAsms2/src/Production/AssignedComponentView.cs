/*
 * Projects rows of the ComponentsXProductionOrder view into a read-only list of components
 * assigned to production orders. Each property's Path attribute names the navigation chain its
 * value is read from. GetAssignedComponents builds the projection from the thread's context. The
 * OptimizedQuantity column is computed from an expression tree that GetOptimizedQuantity builds,
 * not from a stored column.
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
    [CustomView("ComponentsXProductionOrder", "IdComponent", "IdComponent.IdProject")]
    public class AssignedComponentView : BusinessEntity
    {
        public override string ToString()
        {
            return "Assigned Component";
        }
        [Path("IdComponent")]
        public int Id { get; set; }

        [Path("IdPO.Name")]
        public string ProductionOrder { get; set; }

        [Path("IdPO"), Browsable(false)]
        public int ProductionOrderId { get; set; }

        [Path("IdComponent.Name")]
        public string Name { get; set; }

        [Path("IdComponent.IdProject.Name")]
        [Display(Name = "SalesOrder",
                        ResourceType = typeof(SalesOrder.Metadata))]
        public string SalesOrder { get; set; }

        [Path("IdComponent.IdProject.Customer")]
        public string Customer { get; set; }

        [Path("IdComponent.IdProject.DueDate")]
        public DateTime? DueDate { get; set; }

        [Path("Quantity")]
        public int Quantity { get; set; }

        [Path("invoke:GetOptimizedQuantity")]
        public int OptimizedQuantity { get; set; }

        /// <summary>
        /// Builds Queryable.Count(items, i =&gt; i.IdPO == row.ProductionOrderId) for the given row
        /// expression, which counts every component item of the row's production order. For a row
        /// with ProductionOrderId 7, it counts the items whose IdPO is 7.
        /// </summary>
        public static Expression GetOptimizedQuantity(Expression component)
        {
            component = EFExpressionVisitor.Rewrite(component);
            var query = Asms2DbContext.GetThreadContext().Set<ComponentItem>();
            var p = Expression.Parameter(query.ElementType);
            // Expression.Quote wraps the lambda because Queryable.Count takes an
            // Expression<Func<T,bool>>, so the predicate must stay an expression tree rather than
            // a compiled delegate.
            return Expression.Call(typeof(Queryable), nameof(Queryable.Count), new Type[] { query.ElementType },
                query.Expression,
                Expression.Quote(Expression.Lambda(Expression.Equal(Expression.Property(p, nameof(ComponentItem.IdPO)), Expression.Property(component, nameof(AssignedComponentView.ProductionOrderId))), p)));
        }
        /// <summary>
        /// Projects every ComponentXProductionOrder row in the thread's context into this view,
        /// with no filtering.
        /// </summary>
        public static IEnumerable<AssignedComponentView> GetAssignedComponents()
        {
            return Asms2DbContext.GetThreadContext().Set<ComponentXProductionOrder>().CreateProjection<AssignedComponentView>();
        }
    }
}
