/*
 * Forwards stock changes to optional stored procedures in the database. Each handler first checks,
 * once per process, that the EXT_EXP_SQL_STOCKRESERV module is licensed and that its matching
 * procedure exists in sys.procedures, and caches the result in its own nullable flag. When the
 * flag is true it runs the procedure with the call's arguments. Any database error is logged and
 * swallowed, so the caller's own stock operation goes on as if nothing had happened.
 */
using ASMS2.Common;
using ASMS2.Licensing;
using System;
using System.Linq;

namespace Sydevan.Asms2.Triggers
{
    public static class PostEventHandlers
    {
        /// <summary>
        /// Each flag is null until its handler first runs, then holds true or false for the rest of
        /// the process. A procedure created later is not picked up until restart.
        /// </summary>
        private static bool? m_RemoveStock;
        private static bool? m_AddStock;
        private static bool? m_MoveStock;
        private static bool? m_UpdateStock;

        public static void AddStock(bool fromSync, int locationId, int productId, int quantity)
        {
            // Double-checked test: the unlocked read skips the lock once the flag is set, and the
            // second read inside the lock stops two threads from both running the lookup.
            if (m_AddStock is null)
            {
                // The lock is on the type object, which all four handlers share, so only one of
                // them can run its first-time check at a time.
                lock(typeof(PostEventHandlers))
                {
                    if (m_AddStock is null)
                    {
                        // The && short-circuits, so the catalog query runs only when the module is
                        // licensed. convert(bit, count(*)) turns any count above zero into true,
                        // for example 1 becomes true and 0 becomes false.
                        m_AddStock = ALX_Validator.HasModule("EXT_EXP_SQL_STOCKRESERV") && Asms2DbContext.GetThreadContext().Database.SqlQuery<bool>("select convert(bit, count(*)) from sys.procedures where name = 'sp_AddStock'").First();
                    }
                }
            }

            // The flag is a bool?, so it is compared with true instead of being used directly as a
            // condition.
            if (m_AddStock == true)
            {
                try
                {
                    // The {0}..{3} placeholders are filled in order from the arguments that
                    // follow, so their order must match the procedure's parameter order.
                    Asms2DbContext.GetThreadContext().ExecuteNonQuery("exec sp_AddStock {0}, {1}, {2}, {3}", fromSync, locationId, productId, quantity);
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown, so a failing procedure never interrupts the
                    // caller.
                    ASMS2.Common.Logger.Error(ex);
                }
            }
        }

        public static void RemoveStock(bool fromSync, int locationId, int productId, int quantity, int? projectId)
        {
            if (m_RemoveStock is null)
            {
                lock (typeof(PostEventHandlers))
                {
                    if (m_RemoveStock is null)
                    {
                        // Same cached check as AddStock, but it looks for sp_RemoveStock.
                        m_RemoveStock = ALX_Validator.HasModule("EXT_EXP_SQL_STOCKRESERV") && Asms2DbContext.GetThreadContext().Database.SqlQuery<bool>("select convert(bit, count(*)) from sys.procedures where name = 'sp_RemoveStock'").First();
                    }
                }
            }

            if (m_RemoveStock == true)
            {

                try
                {
                    // projectId may be null and is passed as the fifth procedure argument.
                    Asms2DbContext.GetThreadContext().ExecuteNonQuery("exec sp_RemoveStock {0}, {1}, {2}, {3}, {4}", fromSync, locationId, productId, quantity, projectId);
                }
                catch (Exception ex)
                {
                    ASMS2.Common.Logger.Error(ex);
                }
            }
        }

        public static void MoveStock(bool fromSync, int fromLocationId, int locationId, int productId, int quantity)
        {
            if (m_MoveStock is null)
            {
                lock (typeof(PostEventHandlers))
                {
                    if (m_MoveStock is null)
                    {
                        // Same cached check as the other handlers, looking for sp_MoveStock.
                        m_MoveStock = ALX_Validator.HasModule("EXT_EXP_SQL_STOCKRESERV") && Asms2DbContext.GetThreadContext().Database.SqlQuery<bool>("select convert(bit, count(*)) from sys.procedures where name = 'sp_MoveStock'").First();
                    }
                }
            }

            if (m_MoveStock == true)
            {

                try
                {
                    // The source location comes before the target location, matching placeholders
                    // {1} and {2}.
                    Asms2DbContext.GetThreadContext().ExecuteNonQuery("exec sp_MoveStock {0}, {1}, {2}, {3}, {4}", fromSync, fromLocationId, locationId, productId, quantity);
                }
                catch (Exception ex)
                {
                    ASMS2.Common.Logger.Error(ex);
                }
            }
        }

        public static void UpdateStock(bool fromSync, int? fromLocationId, int? toLocationId, int productId, int quantity, int? projectId)
        {
            if (m_UpdateStock is null)
            {
                lock (typeof(PostEventHandlers))
                {
                    if (m_UpdateStock is null)
                    {
                        // Same cached check, looking for sp_UpdateStock.
                        m_UpdateStock = ALX_Validator.HasModule("EXT_EXP_SQL_STOCKRESERV") && Asms2DbContext.GetThreadContext().Database.SqlQuery<bool>("select convert(bit, count(*)) from sys.procedures where name = 'sp_UpdateStock'").First();
                    }
                }
            }

            if (m_UpdateStock == true)
            {

                try
                {
                    // Either location may be null, as may the project. The six arguments map in
                    // order to {0}..{5}.
                    Asms2DbContext.GetThreadContext().ExecuteNonQuery("exec sp_UpdateStock {0}, {1}, {2}, {3}, {4}, {5}", fromSync, fromLocationId, toLocationId, productId, quantity, projectId);
                }
                catch (Exception ex)
                {
                    ASMS2.Common.Logger.Error(ex);
                }
            }
        }
    }
}
