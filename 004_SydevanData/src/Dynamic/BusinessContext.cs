/*
 * Owns a DynamicDbContext and disposes it. It builds that context from the current schema when
 * none is passed in. SetEntityContext moves an added or modified entity, and then its references
 * recursively, out of the owned context and into another context. The entity keeps its tracked
 * state in the new context.
 */
using ASMS2.Common;
using Sydevan.Data.Business;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq.Expressions;

namespace Sydevan.Data.Dynamic
{
    public class BusinessContext : IDisposable
    {
        public DynamicDbContext DbContext { get; private set; }

        public BusinessContext(DynamicDbContext context = null)
        {
            this.DbContext = context ?? DynamicDbContext.CurrentSchema.CreateContext(false);
        }

        public void Dispose()
        {
            var _context = DbContext;

            if (_context != null)
            {
                // The property is cleared before Dispose, so a second Dispose call finds null and
                // does nothing.
                DbContext = null;
                _context.Dispose();
            }
        }

        /// <summary>
        /// Returns the target context, which is created from the current schema when none is given,
        /// so callers can pass the result back in during the recursive calls. Entities whose table
        /// is the DBEdit table are left where they are. So are entities that the target context
        /// already tracks.
        /// </summary>
        public DynamicDbContext SetEntityContext(BusinessEntity entity, DynamicDbContext context = null)
        {
            var entityState = DbContext.Entry(entity).State;
            try
            {
                context = context ?? DynamicDbContext.CurrentSchema.CreateContext(false);

                if (!entity.HasTableName(ReservedNames.DBEdit))
                    if (entityState == EntityState.Added || entityState == EntityState.Modified)
                        if (context.Entry(entity).State == EntityState.Detached && entityState != EntityState.Detached)
                        {
                            // The references are read while the entity is still attached to the
                            // owned context.
                            var references = entity.GetReferences();

                            DbContext.Entry(entity).State = EntityState.Detached;

                            // Children move first, through the same checks, before the parent is
                            // attached to the target with its original Added or Modified state.
                            foreach (var child in references)
                                SetEntityContext(child, context);

                            context.Entry(entity).State = entityState;
                        }

                return context;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
