/*
 * Links components to production orders and keeps each link's quantity within the component's
 * total stock. Save reads the stored link row in its own context and applies this instance's
 * Quantity to it as a delta. It adds the amount, or, when Remove is set, subtracts it and deletes
 * the row once it reaches zero. AssignComponentQuantity checks available quantity before preparing
 * such an instance. AssignComponents and UnassignComponents pass a whole list of component ids to
 * stored procedures as a table-valued parameter.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;

namespace Sydevan.Asms2.Production {
    [Serializable]
    [System.ComponentModel.DataAnnotations.Schema.Table("ComponentsXProductionOrder")]
    public abstract class ComponentXProductionOrder : Asms2PersistentEntity {
        /// <summary>
        /// New instances default to a quantity of one, so a Save without setting Quantity moves one
        /// unit.
        /// </summary>
        public ComponentXProductionOrder() {
            Quantity = 1;
        }
        /// <summary>
        /// Request flag read by Save: true makes Quantity a subtraction from the stored row instead
        /// of an addition.
        /// </summary>
        [PersistentField]
        [Browsable(false)]
        [NotMapped]
        public bool Remove { get; set; }
        [PersistentField]
        [Browsable(false)]
        public virtual int Id { get; set; }
        [PersistentField]
        [ReadOnly(true)]
        [Display(Name = "resx:productionOrder", Order = 1)]
        public virtual int IdPO { get; set; }
        [PersistentField]
        [ReadOnly(true)]
        [Display(Name = "resx:component", Order = 2)]
        public virtual int IdComponent { get; set; }

        [NotMapped]
        [Browsable(false)]
        [JsonIgnore]
        public virtual Component Component => GetEntityReference<Component>();

        [PersistentField]
        [Display(Name = "resx:quantity", Order = 3)]
        public virtual int Quantity { get; set; }

        /// <summary>
        /// Throws when read in memory; its value is meant to come from the expression
        /// GetOptimizedQuantity builds, as named by the Path attribute.
        /// </summary>
        [Display(Name = "resx:optimizedQuantity", Order = 3)]
        [NotMapped]
        [Browsable(false)]
        [JsonIgnore]
        [Path("invoke:GetOptimizedQuantity")]
        public int OptimizedQuantity => throw new System.InvalidOperationException();

        /// <summary>
        /// Builds an expression that counts the items of the row's component whose IdPO equals the
        /// row's IdPO.
        /// </summary>
        public static Expression GetOptimizedQuantity(Expression cxpo) {
            return EFExpressionVisitor.Eval<ComponentXProductionOrder, int>(cxpo, (cxpo) => 
                cxpo.Component.ComponentItems.Where(y => y.IdPO == cxpo.IdPO).Count()); 
        }

        public override int Save() {
            Context.Validate(this);
            using (var ctx = Asms2DbContext.CreateContext()) {
                // The stored row is looked up by component and order; this instance itself is
                // never attached to the context.
                var e = ctx.Set<ComponentXProductionOrder>().FirstOrDefault(x => x.IdComponent == IdComponent && x.IdPO == IdPO);
                if (e == null) {
                    e = ctx.AddNew<ComponentXProductionOrder>();
                    e.IdComponent = IdComponent;
                    e.IdPO = IdPO;
                    // A new row starts at zero so the delta added below becomes its first
                    // quantity.
                    e.Quantity = 0;
                } else ctx.Entry(e).State = System.Data.Entity.EntityState.Modified;
                if (!Remove) {
                    // First throws when no component has this Id.
                    int total = ctx.Set<Component>().Where(x => x.Id == IdComponent).Select(x => x.QuantityTotal).First();
                    // Sums the quantity on every order, this one included; the int? cast makes Sum
                    // yield null over an empty set, so q is 0 when the component is on no order.
                    // Example: total 10 and q 7 leave 3, so Quantity 4 throws and Quantity 3
                    // passes.
                    int q = ctx.Set<ComponentXProductionOrder>().Where(x => x.IdComponent == IdComponent).Sum(x => (int?)x.Quantity).GetValueOrDefault();
                    if (total - q < Quantity) throw new InvalidOperationException("Not enough quantity");
                    e.Quantity += Quantity;
                }
                else {
                    // Example: with 5 stored, removing 2 leaves 3, removing 5 reaches 0 and marks
                    // the row deleted, and removing 6 throws before SaveChanges, so nothing is
                    // written.
                    e.Quantity -= Quantity;
                    if (e.Quantity < 0) throw new InvalidOperationException("Not enough quantity");
                    else if (e.Quantity == 0) ctx.Entry(e).State = System.Data.Entity.EntityState.Deleted;
                }
            return ctx.SaveChanges();
            }
        }

        public static void AssignComponents(int productionOrderId, List<int> componentIds) {
            using (Asms2DbContext ctx = Asms2DbContext.CreateContext()) {
                // ExecuteNonQuery needs an open connection, and the command is built on the
                // context's connection rather than run through the context.
                ctx.Database.Connection.Open();
                using (var command = (SqlCommand)ctx.Database.Connection.CreateCommand()) {
                    command.Parameters.Add(new SqlParameter() { ParameterName = "@ProductionOrderId", Value = productionOrderId });
                    // One-column table of ints named Id, sent as a structured parameter; an empty
                    // list sends an empty table and duplicate ids become separate rows.
                    var componentsTable = new DataTable();
                    componentsTable.Columns.Add(new DataColumn("Id", typeof(int)));
                    foreach (int id in componentIds) {
                        DataRow r = componentsTable.NewRow();
                        r.SetField<int>("Id", id);
                        componentsTable.Rows.Add(r);
                    }
                    command.Parameters.Add(new SqlParameter() { ParameterName = "@Components", SqlDbType = System.Data.SqlDbType.Structured, Value = componentsTable });
                    command.CommandText = "sp_AssignComponents";
                    command.CommandType = CommandType.StoredProcedure;
                    command.ExecuteNonQuery();
                }
            }
        }

        public static void AssignComponentQuantity(int productionOrderId, int componentId, int quantity) {
                        using (Asms2DbContext ctx = Asms2DbContext.CreateContext()) {
                // Single throws unless exactly one component view row has this Id. Example:
                // available 5 with quantity 6 gives -1 and throws, while quantity 5 gives 0 and
                // continues.
                if(ctx.Set<Component>().CreateProjection<ComponentView>().Where(x=>x.Id == componentId).Single().AvailableQuantity - quantity < 0)
                    throw new InvalidOperationException("Not enough quantity to assign");
                var cxpo = ctx.Set<ComponentXProductionOrder>().Where(x => x.IdComponent == componentId && x.IdPO == productionOrderId).FirstOrDefault();
                if (cxpo == null) {
                    // A fresh instance; Save finds or adds the stored row itself, matching on
                    // these two Ids.
                    cxpo = ctx.Create<ComponentXProductionOrder>();
                    cxpo.IdPO = productionOrderId;
                    cxpo.IdComponent = componentId;
                }
                // Quantity carries only the amount to add; Save applies it to the stored row as a
                // delta.
                cxpo.Quantity = quantity;
                // Save opens its own context and runs its own stock check against QuantityTotal as
                // well.
                cxpo.Save();
            }
        }
        /// <summary>
        /// Mirrors AssignComponents, sending the same two parameters to sp_UnassignComponents.
        /// </summary>
        public static void UnassignComponents(int productionOrderId, List<int> componentIds) {
            using (Asms2DbContext ctx = Asms2DbContext.CreateContext()) {
                ctx.Database.Connection.Open();
                using (var command = (SqlCommand)ctx.Database.Connection.CreateCommand()) {
                    command.Parameters.Add(new SqlParameter() { ParameterName = "@ProductionOrderId", Value = productionOrderId });
                    var componentsTable = new DataTable();
                    componentsTable.Columns.Add(new DataColumn("Id", typeof(int)));
                    foreach (int id in componentIds) {
                        DataRow r = componentsTable.NewRow();
                        r.SetField<int>("Id", id);
                        componentsTable.Rows.Add(r);
                    }
                    command.Parameters.Add(new SqlParameter() { ParameterName = "@Components", SqlDbType = System.Data.SqlDbType.Structured, Value = componentsTable });
                    command.CommandText = "sp_UnassignComponents";
                    command.CommandType = CommandType.StoredProcedure;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
