using System.Linq;
using Sydevan.Data.Cache;
using Sydevan.Data.Interfaces;

namespace Sydevan.Asms2.Rest
{
    /// <summary>
    /// Action that retrieves cached stats.
    /// </summary>
    public class CacheAction : RestAction
    {
        /// <summary>
        /// Public constructor.
        /// </summary>
        public CacheAction()
        {
        }

        /// <summary>
        /// Execute action logic.
        /// </summary>
        public override void Execute()
        {
            // Reports each cache key with the number of items it currently holds; the Cast allows
            // counting a non-generic collection.
            Result = CacheFactory.cache.Select(x => new { Key = x.Key, Count = x.Value.CurrentItems.Cast<object>().Count() });
        }
    }
}
