/*
 * Generic base linking a self-referencing view type to the business entity type that GetEntityType
 * returns.
 */
using Sydevan.Data.Business;
using System;

namespace Sydevan.Data.Dynamic
{
    public class EntityView<TEntity, TView>
        where TEntity: BusinessEntity
        where TView: EntityView<TEntity, TView>
    {
        public Type GetEntityType()
        {
            return typeof(TEntity);
        }

    }
}
