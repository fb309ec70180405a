/*
 * Builds queryable flat views of reservations joined to their project and product. When the type
 * is first used, it generates FullType, which also carries every product column named like
 * P<digits>_ through ProductId. CreateQuery(typeId) builds a narrower type for a product type,
 * keeping only the columns that type defines, and caches it per id. Both overloads open a context
 * from the current dynamic schema and cast the results to ReservationView.
 */
using Sydevan.Data;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using Sydevan.Data.Cache;
using Sydevan.Data.Business;

namespace Sydevan.Asms2.Reservations
{
    public class ReservationView : EntityView<Reservation, ReservationView>
    {
        static ReservationView()
        {
            perProductTypeViews = new ConcurrentDictionary<int, Type>();
            var dprops = new List<KeyValuePair<string, string>>();

            foreach (var prodProp in Context.GetPersistentType<Product>().GetPersistedProperties())
            {
                // The pattern is unanchored and case-insensitive, so it matches anywhere in the
                // name: both "p12_Weight" and "Xp3_y" qualify.
                if (Regex.IsMatch(prodProp.Name, @"P\d+_", RegexOptions.IgnoreCase))
                {
                    // Each pair maps a view property name to the same-named column reached through
                    // ProductId.
                    dprops.Add(new KeyValuePair<string, string>(prodProp.Name, "ProductId." + prodProp.Name));
                }
            }

            FullType = DynamicProxies.CreateViewType<Reservation, ReservationView>(dprops);
        }

        public static List<LookupItem> GetProductTypes()
        {
            // Id uses .Value, so reservations whose product has no type are left out first.
            return CreateQuery().Where(x => x.ProductTypeId != null).GroupBy(x => x.ProductTypeId)
                .Select(x => new LookupItem { Id = x.Key.Value, Name = x.FirstOrDefault().ProductType })
                .ToList();
        }

        public static IQueryable<ReservationView> CreateQuery(int typeId)
        {
            // GetOrAdd with a null value reserves the key. A null result means the view type for
            // this id has not been built yet.
            var view = perProductTypeViews.GetOrAdd(typeId, (Type)null);

            if (view == null)
            {
                var dprops = new List<KeyValuePair<string, string>>();
                var definedProperties = PropertySetTable.GetDefinedProperties(typeId);

                foreach (var prodProp in Context.GetPersistentType<Product>().GetPersistedProperties())
                {
                    // A column is kept only when the product type defines it and its name matches
                    // the pattern.
                    if (definedProperties.Contains(prodProp.Name) && Regex.IsMatch(prodProp.Name, @"P\d+_", RegexOptions.IgnoreCase))
                    {
                        dprops.Add(new KeyValuePair<string, string>(prodProp.Name, "ProductId." + prodProp.Name));
                    }
                }

                perProductTypeViews[typeId] = view = DynamicProxies.CreateViewType<Reservation, ReservationView>(dprops);
            }

            // The added filter keeps only reservations whose product has this type, matching the
            // columns chosen for it.
            return DynamicDbContext.CurrentSchema.CreateContext().CreateQuery(typeof(Reservation), view).Cast<ReservationView>()
                .Where(x => x.ProductTypeId == typeId);
        }

        public static IQueryable<ReservationView> CreateQuery()
        {
            return DynamicDbContext.CurrentSchema.CreateContext().CreateQuery(typeof(Reservation), FullType).Cast<ReservationView>();
        }

        public ReservationView() { }

        /// <summary>
        /// FullType is assigned once in the static constructor and backs the parameterless
        /// CreateQuery.
        /// </summary>
        public static Type FullType;
        /// <summary>
        /// Caches one generated view type per product type id.
        /// </summary>
        public static ConcurrentDictionary<int, Type> perProductTypeViews;

        public int Id { get; set; }
        public int ProjectId { get; set; }

        [Path("ProjectId.Type")]
        public string ProjectType { get; set; }

        [Path("ProjectId.Name")]
        public string ProjectName { get; set; }

        public int ProductId { get; set; }

        /// <summary>
        /// This is nullable because a product may have no type.
        /// </summary>
        [Path("ProductId.TypeId")]
        public int? ProductTypeId { get; set; }

        [Path("ProductId.TypeId.Name")]
        public string ProductType { get; set; }

        [Path("ProductId.Name")]
        public string ProductName { get; set; }

        [Path("ReservedQuantity")]
        public int Quantity { get; set; }

        [Path("UsedQuantity")]
        public int UsedQuantity { get; set; }

        public string Comment { get; set; }

        [Path("ProjectId.ReservationDate")]
        public DateTime ReservationDate { get; set; }

        [Path("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        [Path("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }
    }
}
