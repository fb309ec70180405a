/*
 * Describes one property as seen from a property set, reading its number, name and type from the
 * property cache on every access. GetProperties yields one view for each cached property whose set
 * is among the set's base types. Each view is tagged with the queried set and the owning set.
 */
using Sydevan.Asms2.Localization;
using Sydevan.Data.Cache;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.Asms2.DataModelling
{
    public class PropertyView
    {
        public int? SeqNb => CacheFactory.Get<Asms2Property>(this.Id).SeqNb;

        public int Id { get; set; }

        [System.ComponentModel.Browsable(false)]
        public int OwnerPropertySetId { get; set; }

        [System.ComponentModel.Browsable(false)]
        public int CurrentPropertySetId { get; set; }

        public String ParentPropertySetName => CacheFactory.Get<PropertySetTable>(this.CurrentPropertySetId).Name;

        public String Name => CacheFactory.Get<Asms2Property>(this.Id).Name;

        /// <summary>
        /// The translation key joins P, the id and the name; for example, id 12 with name Colour
        /// gives P12_Colour.
        /// </summary>
        public String Label => Languages.CheckForTranslation("P" + this.Id.ToString() + "_" + this.Name, true);

        public String Type => CacheFactory.Get<Asms2Property>(this.Id).Type;

        /// <summary>
        /// True when the property is owned by a set other than the one it was queried for.
        /// </summary>
        public Boolean IsInherited => this.OwnerPropertySetId != this.CurrentPropertySetId;

        /// <summary>
        /// Covers properties owned by the set and by every base type; a property without
        /// PropertySetId is skipped.
        /// </summary>
        public static IEnumerable<PropertyView> GetProperties(int propertySetId)
        {
            var ids = PropertySetTable.GetBaseTypes(propertySetId);

            // The query is deferred, so each enumeration filters the cache again.
            return CacheFactory.Get<Asms2Property>().Where(x => x.PropertySetId.HasValue && ids.Contains(x.PropertySetId.Value))
                .Select(x => new PropertyView() { Id = x.Id, CurrentPropertySetId = propertySetId, OwnerPropertySetId = x.PropertySetId.Value });
        }
    }
}
