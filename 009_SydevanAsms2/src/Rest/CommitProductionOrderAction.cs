/*
 * Commits a production order by shrinking its component requirements to the items actually
 * recorded for it. The caller sets ProductionOrderId through Parameters, which returns the same
 * Args instance that Execute later reads, then calls Execute and reads Result. Execute first
 * totals the excess quantity from a projection read through the thread context. It then runs one
 * SQL batch in a separately created context that deletes component rows with no items and sets the
 * other rows' Quantity to their item count. Any exception becomes a failure Result carrying its
 * message.
 */
using System.Linq;
using ASMS2.BO;
using Sydevan.Asms2.Production;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Interfaces;

namespace Sydevan.Asms2.Rest
{
    /// <summary>
    /// Properties of parameters to the commit ordini di produzione action.
    /// </summary>
    public class CommitProductionOrderParameters
    {
        /// <summary>
        /// Id of the production order to commit.
        /// </summary>
        public int ProductionOrderId { get; set; }
    }

    /// <summary>
    /// Action that commits an order reduncing the required material to the actual material buffered.
    /// </summary>
    public class CommitProductionOrderAction : IAction
    {
        public string ContentType
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Public constructor.
        /// </summary>
        public CommitProductionOrderAction()
        {
            Args = new CommitProductionOrderParameters();
        }

        public bool TryNext
        {
            get
            {
                return false;
            }
        }

        public object Parameters
        {
            get
            {
                return Args;
            }
        }

        public void Execute()
        {
            try
            {
                // Sums Quantity minus OptimizedQuantity only over rows whose requirement exceeds
                // it; for example, rows 5/3 and 2/4 give 2. It runs before the batch below, which
                // overwrites Quantity.
                int updated = Asms2DbContext.GetThreadContext().Set<ComponentXProductionOrder>().CreateProjection<AssignedComponentView>().Where(x => x.ProductionOrderId == Args.ProductionOrderId && x.Quantity > x.OptimizedQuantity).Rewrite().ToList().Sum(x => x.Quantity - x.OptimizedQuantity);
                using (var db = Asms2DbContext.CreateContext())
                {
                    // The batch copies the order's rows, each with a count of matching
                    // ComponentItems, into a session temp table. It then deletes rows whose count
                    // is 0 and sets Quantity to the count on the rest. {0} is sent as a parameter
                    // by ExecuteSqlCommand.
                    db.Database.ExecuteSqlCommand
                        (@"select *, 
(select count(*) from ComponentItems b  where a.IdComponent = b.IdComponent and a.IdPO = b.IdPO) OptimizedQuantity
into #items
from ComponentsXProductionOrder a
where a.IdPO = {0}

delete from a from ComponentsXProductionOrder a
inner join #items b on a.Id = b.Id 
where b.OptimizedQuantity = 0

update a Set Quantity = b.OptimizedQuantity
from ComponentsXProductionOrder a
inner join #items b on a.Id = b.Id 
where b.OptimizedQuantity > 0", Args.ProductionOrderId);
                }
                // committedQuantity is the total computed before the batch; the row count returned
                // by ExecuteSqlCommand is not used.
                Result = new { result = true, orderId = Args.ProductionOrderId, committedQuantity = updated };
            }
            catch (System.Exception ex)
            {
                Result = new { result = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Action execution result.
        /// </summary>
        public object Result { get; private set; }

        /// <summary>
        /// Actual action arguments.
        /// </summary>
        public CommitProductionOrderParameters Args { get; private set; }
    }
}
