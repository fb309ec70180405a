using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using System.Data.Entity;

namespace Sydevan.Data.Business
{
    public abstract partial class BusinessEntity
    {
        /// <summary>
        /// Deletes the record by its key in a fresh context and drops it from the cache; returns
        /// the count from SaveChanges. Subclasses delete their dependent rows first.
        /// </summary>
        public virtual int Delete()
        {
            using (var con = DynamicDbContext.CurrentSchema.CreateContext(false))
            {
                con.Entry(this).State = EntityState.Deleted;
                var result = con.SaveChanges();
                CacheFactory.Invalidate(this);
                return result;
            }
        }
    }
}
