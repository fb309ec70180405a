/*
 * Thin static wrapper around the cached data layer for property sets and their properties. Each
 * delete or update forwards to the data layer and then queues an audit entry with the data layer's
 * result. Updating a property clears the cached property set first, and Get reads the set's
 * metadata.
 */
using ASMS2.BO;
using ASMS2.DAL;
using System.Collections.Concurrent;
using System;

namespace ASMS2.BL
{
    public class PropertySets
    {
        public static DAL.ASMS2DALWithCache dal = DAL.ASMS2DALWithCache.Instance;
        public static bool DeletePropertySet(int PropSetId)
        {
            var _Return = dal.DeletePropertySet(PropSetId);

			// The audit entry is queued whether or not the delete succeeded, and the outcome is
			// recorded in Result.
			Audit.AddAsync(BO.EF.AuditEntryType.PropertySetDeleted, new { PropertySetId=PropSetId, Result = _Return });

            return _Return;
        }

        public static PropertySet Get(int PropertySetId)
        {
            return dal.GetMetaData(PropertySetId);
        }

        public static bool DeletePropertyOfPropertySet(int PropSetId, int PropertyId)
        {
            var _Return = dal.DeletePropertyOfPropertySet(PropSetId, PropertyId);

            Audit.AddAsync(BO.EF.AuditEntryType.PropertyDeleted, new { PropertySetId = PropSetId, PropertyId = PropertyId, Result = _Return });
            
            return _Return;
        }

        public static bool UpdatePropertyOfPropertySet(int PropSetId, BO.Property Prop)
        {
            // A null property is rejected before the cache is invalidated, so a bad call leaves
            // the cache untouched.
            if (Prop == null)
                throw new System.ArgumentNullException(nameof(Prop));

            // The cached copy is dropped before the write, so later reads reload the property set
            // rather than serve the old definition.
            InvalidateCachedPropertySet(PropSetId);
            var _Return = dal.UpdatePropertyOfPropertySet(PropSetId, Prop);
            Audit.AddAsync(BO.EF.AuditEntryType.PropertyUpdated, new { PropertySetId = PropSetId, Property = Prop, Result = _Return });

            return _Return;
        }

		public static void InvalidateCachedPropertySet(int PropertySetId)
		{
			dal.InvalidateCachedPropertySet(PropertySetId);
		}
	}
}
