/*
 * Defines the abstract product entity, whose kind comes from a property set referenced by TypeId;
 * that property set supplies its type name, name formula and persisted property list, mostly read
 * through CacheFactory. Several unmapped properties carry Path("invoke:...") attributes naming
 * static methods below, each of which builds a LINQ expression over a product expression for
 * stock, reservations or per-location totals. Deletion first checks availability, then removes
 * item locations, items and reservations with raw SQL and deletes the product row, all in one
 * transaction. Report properties expose queryables over location and reservation data filtered by
 * this product's Id.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.Asms2.Views;
using Newtonsoft.Json;
using Sydevan.Asms2.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Sydevan.Asms2.Reservations;
using Sydevan.Asms2.ItemLocation;
using Sydevan.Data.Cache;

namespace Sydevan.Asms2
{
    /// <summary>
    /// Represents a product
    /// </summary>
    [Serializable]
    [Table("Product")]
    public abstract class Product : EntityWithCustomProperties, IBusinessEntityUnion,
        IEntityWithId,
        IEntityWithName,
        ILookupItem
    {
        /// <summary>
        /// Lazily filled cache for TypeName; see the getter for when it is refilled or cleared.
        /// </summary>
        string m_TypeName = null;

        /// <summary>
        /// DateTime.Now is read twice, so the two timestamps can differ by a few ticks.
        /// </summary>
        public Product()
        {
            UpdatedAt = DateTime.Now;
            CreatedAt = DateTime.Now;
        }


        public virtual int Id
        {
            get;
            set;
        }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public virtual int AutoId
        {
            get
            {
                int id = GetValue<int>(nameof(Id));
                // An unsaved product (Id 0) reports one past the highest stored Id, or 1 when the
                // table is empty; e.g. a maximum of 41 gives 42. The nullable cast makes Max
                // return null instead of throwing on an empty set.
                return id == 0 ? (Asms2DbContext.GetThreadContext().Set<Product>().Max(x => (int?)x.Id) ?? 0) + 1 : id;
            }
        }


        [Browsable(false)]
        public virtual bool? IsTemplate
        {
            get;
            set;
        }

        [Display(Name = "resx:isUnique", Order = 0)]
        public virtual bool IsUnique
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual int? EditId
        {
            get;
            set;
        }

        [ReadOnly(true)]
        public virtual DateTime CreatedAt
        {
            get;
            set;
        }

        [ReadOnly(true)]
        public virtual DateTime UpdatedAt
        {
            get;
            set;
        }

        [ReadOnly(true)]
        public virtual string CreatedBy
        {
            get;
            set;
        }

        [ReadOnly(true)]
        public virtual string UpdatedBy
        {
            get;
            set;
        }

        [ClientProperty]
        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        [Modules("Export")]
        public string SheetLocID
        {
            get;
            set;
        }

        [NotMapped]
        [Path("TypeId.Name")]
        [JsonIgnore]
        [Browsable(false)]
        public virtual string TypeName
        {
            get
            {
                // When nothing is cached, the name is resolved through the TypeId.Name path and
                // then, if still blank, from the cached property set; when a name is cached but
                // TypeId has been cleared, the cache is reset so null is returned.
                if (string.IsNullOrWhiteSpace(m_TypeName))
                {
                    if (TypeId.HasValue)
                    {
                        m_TypeName = GetValue<string>("TypeId.Name");
                        if (string.IsNullOrWhiteSpace(m_TypeName))
                        {
                            PropertySetTable ps = CacheFactory.Get<PropertySetTable>(TypeId.Value, false);
                            if (ps != null)
                            {
                                m_TypeName = ps.Name;
                            }
                        }
                    }
                }
                else
                {
                    if (!TypeId.HasValue)
                    {
                        m_TypeName = null;
                    }
                }

                return m_TypeName;
            }

            set
            {
                m_TypeName = value;
            }
        }

        /// <summary>
        /// Notifies the specified proeprty
        /// </summary>
        /// <param name="property"></param>
        public override void Notify(string property = null)
        {
            base.Notify(property);
            // RulesEnabled is compared with true, so null counts as disabled. Any notification
            // other than one for Name itself, including a null property, recomputes Name from the
            // default-name rule.
            if (this.RulesEnabled == true && property != "Name")
            {
                Name = GetDefaultName();
            }
        }

        /// <summary>
        /// Gets the default name of the product
        /// </summary>
        /// <returns></returns>
        public override string GetDefaultName()
        {
            // The property set's NameFormula is evaluated with this product as context; only a
            // string result is used, trimmed. A missing type, property set or formula, or a
            // non-string result, falls back to the base default name.
            if (TypeId.HasValue)
            {
                PropertySetTable propertySetTable = CacheFactory.Get<PropertySetTable>(TypeId.Value, false);
                if (propertySetTable != null)
                {
                    string expr = propertySetTable.NameFormula;
                    if (!string.IsNullOrWhiteSpace(expr))
                    {
                        object value = Context.Evaluator(expr, this);
                        if (value is string)
                        {
                            return ((string)value).Trim();
                        }
                    }
                }
            }

            return base.GetDefaultName();
        }

        [ReadOnly(true)]
        [Display(Name = "resx:productType", Order = 0)]
        [PropertyMetadata(Editor = PropertyEditor.Lookup, Name = "PropertySets", Filter = "Type = 1")]

        public virtual int? TypeId
        {
            get;
            set;
        }

        [ReadOnly(true)]
        [Display(Name = "resx:name", Order = 1)]
        public virtual string Name
        {
            get;
            set;
        }

        [Path("invoke:GetLocations")]
        [NotMapped]
        [Browsable(false)]
        [JsonIgnore]
        public IEnumerable<int> Locations
        {
            // Reading this directly always throws; its values are only meant to be obtained
            // through the invoke path.
            get { throw new InvalidOperationException(); }
        }

        [Browsable(false)]
        public override PropertySetTable PropertySet
        {
            get
            {
                // Null when the product has no type; otherwise the property set is read from the
                // cache.
                if (TypeId.HasValue)
                    return CacheFactory.Get<PropertySetTable>(TypeId.Value, false);
                return null;
            }
        }

        [Path("invoke:GetLocationsQty")]
        [NotMapped]
        [Browsable(false)]
        [JsonIgnore]
        public IEnumerable<LocationQty> LocationsQty
        {
            get { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// The plain setter holds a value; the figure itself is defined by the GetAvailableQuantity
        /// expression named in the path.
        /// </summary>
        [Path("invoke:GetAvailableQuantity")]
        [NotMapped]
        [ReadOnly(true)]
        [JsonIgnore]
        [Modules("Export")]
        [Display(Name = "resx:availableQuantity")]
        public int AvailableQuantity
        {
            get;
            set;
        }

        [Path("invoke:GetAvailableQuantityForExport")]
        [Browsable(false)]
        [NotMapped]
        [ReadOnly(true)]
        [JsonIgnore]
        [Modules("Export")]
        public int AvailableQuantityForExport
        {
            get;
            set;
        }


        [Path("invoke:GetReservedQuantity")]
        [NotMapped]
        [ReadOnly(true)]
        [JsonIgnore]
        [Modules("Export")]
        public int ReservedQuantity
        {
            get;
            set;
        }

        /// <summary>
        /// Exposes UpdatedAt under a separate name for the Export module.
        /// </summary>
        [Path("UpdatedAt")]
        [NotMapped]
        [ReadOnly(true)]
        [JsonIgnore]
        [Modules("Export")]
        public DateTime LastEditTime
        {
            get;
            set;
        }

        [Path("invoke:GetQuantity")]
        [NotMapped]
        [ReadOnly(true)]
        [JsonIgnore]
        [Modules("Export")]
        public int Quantity
        {
            get;
            set;
        }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public virtual IEnumerable<Item> Items
        {
            get
            {
                return GetReferences<Item>(null);
            }
        }

        [NotMapped]
        [JsonIgnore]
        [Browsable(false)]
        public virtual IEnumerable<Reservation> Reservations
        {
            get
            {
                return GetReferences<Reservation>(null);
            }
        }

        public static Expression GetReservedQuantity(Expression product)
        {
            // Counts only reservations whose project reservation date is earlier than now plus one
            // day, each contributing reserved minus used; e.g. 5-2 and 3-0 give 6. The int? cast
            // makes an empty set sum to null, which becomes 0.
            return product.Eval<Product, int>(x => x.Reservations.Where(y => System.Data.Entity.DbFunctions.AddDays(DateTime.Now, 1) > y.Project.ReservationDate).Select(q => (int?)q.ReservedQuantity - q.UsedQuantity).Sum() ?? 0);
        }

        public static Expression GetQuantity(Expression product)

        {

            // Sums each item's location quantities, skipping locations flagged
            // LocationIgnoreQuantity, then sums over items; no items or no rows yields 0.
            return product.Eval<Product, int>(x => x.Items.Select(y => y.ItemLocations.Where(z => !z.LocationIgnoreQuantity).Select(z => (int?)z.Quantity).Sum()).Sum() ?? 0);


        }

        public static Expression GetLocations(Expression product)
        {
            // Location quantities are grouped by location Id and only locations with a positive
            // total are returned; a location with +3 and -3 across items is dropped.
            return product.Eval<Product, IEnumerable<int>>(x => x.Items.SelectMany(y => y.ItemLocations
            .Where(z => !z.LocationIgnoreQuantity)
            .Select(q => new { q.Location, q.Quantity }))
            .GroupBy(g => g.Location)
            .Where(w => w.Sum(z => z.Quantity) > 0)
            .Select(z => z.Key.Value));
        }


        public static Expression GetLocationsQty(Expression product)
        {
            // Unlike GetLocations, locations flagged LocationIgnoreOnExport are also skipped,
            // groups are keyed by Id and name, and null quantities count as 0 both in the filter
            // and in the reported total.
            return product.Eval<Product, IEnumerable<LocationQty>>(x => x.Items
            .SelectMany(y => y.ItemLocations
            .Where(z => !z.LocationIgnoreQuantity && !z.LocationIgnoreOnExport)
            .Select(q => new { Id = q.Location.Value, Name = q.LocationName, q.Quantity }))
            .GroupBy(g => new { g.Id, g.Name })
            .Where(w => w.Sum(z => z.Quantity ?? 0) > 0)
            .Select(z => new LocationQty { Id = z.Key.Id, Name = z.Key.Name, Quantity = z.Sum(q => q.Quantity ?? 0) }));
        }

        public static Expression GetAvailableQuantity(Expression product)

        {


            // Stock from GetQuantity minus the reserved figure from GetReservedQuantity, inlined
            // into one expression; e.g. 10 on hand with 6 reserved gives 4, and the result can go
            // below zero.
            return product.Eval<Product, int>(x => (x.Items.Select(y => y.ItemLocations.Where(z => !z.LocationIgnoreQuantity).Select(z => (int?)z.Quantity).Sum()).Sum() ?? 0) - (x.Reservations.Where(y => System.Data.Entity.DbFunctions.AddDays(DateTime.Now, 1) > y.Project.ReservationDate).Select(q => (int?)q.ReservedQuantity - q.UsedQuantity).Sum() ?? 0));


        }

        public static Expression GetAvailableQuantityForExport(Expression product)

        {


            // Same as GetAvailableQuantity except export-ignored locations are left out of the
            // stock side; the reserved side is unchanged.
            return product.Eval<Product, int>(x => (x.Items.Select(y => y.ItemLocations.Where(z => !z.LocationIgnoreQuantity && !z.LocationIgnoreOnExport).Select(z => (int?)z.Quantity).Sum()).Sum() ?? 0) - (x.Reservations.Where(y => System.Data.Entity.DbFunctions.AddDays(DateTime.Now, 1) > y.Project.ReservationDate).Select(q => (int?)q.ReservedQuantity - q.UsedQuantity).Sum() ?? 0));


        }



        // Summary:
        //     Gets the underlying entity's type name to be used for resource values lookup.
        // Returns:
        //     The entity's type name
        public override string GetEntityTypeName()
        {
            // Looks the property set up in the thread's database context rather than the cache
            // used by the other members.
            PropertySetTable ps = Asms2DbContext.GetThreadContext().Find<PropertySetTable>(TypeId);
            return ps.Name;
        }

        //
        // Summary:
        //     Gets all the properties that are persisted in the underlying database.
        //
        // Returns:
        //     The list of properties
        public override IEnumerable<PropertyInfo> GetPersistedProperties()
        {
            // TypeId must be set; Value throws InvalidOperationException when it is null.
            HashSet<string> props = PropertySetTable.GetDefinedProperties(TypeId.Value);
            // Only public instance properties whose names the property set defines are treated as
            // persisted.
            return GetType().GetProperties(BindingFlags.Instance|BindingFlags.Public).Where(x => props.Contains(x.Name));
        }

        protected override object FindExistingId()
        {
            // A blank name is filled from the default-name rule first, so the duplicate check uses
            // the generated name.
            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = GetDefaultName();
            }
            // Returns the Id of another product with the same name and type, or null when there is
            // none; the Id check keeps the product from matching itself.
            return Asms2DbContext.GetThreadContext().SetNoInclude<Product>().Where(x => x.Name == Name && x.TypeId == TypeId && x.Id != Id).Select(x => (int?)x.Id).FirstOrDefault();
        }

        /// <summary>
        /// Goes through the static overload so the same stock and reservation guards apply.
        /// </summary>
        public override int Delete()
        {
            // 'Delete' returns the number of rows that were affected.
            return Delete(Id);
        }



        public static int Delete(int Id)

        {

            // Availability is checked before any context is opened; stock is tested first, so a
            // product with both stock and reservations reports the stock message.
            ProductAvailability availability = ItemLocationView.GetAvailability(Id);

            if (availability.Total != 0 || availability.Reserved != 0)
            {

                if (availability.Total != 0)

                {

                    throw new InvalidOperationException(Languages.GetLocalizedString("productHasStock", ""));

                }

                throw new InvalidOperationException(Languages.GetLocalizedString("productHasReservations", ""));

            }

            // A fresh context, separate from the thread context, disposed when the delete ends.
            using (Asms2DbContext context = Asms2DbContext.CreateContext())

            {


                using (var transaction = context.Database.BeginTransaction())

                {

                    // Child rows go first: item locations joined to this product's items, then the
                    // items, then reservations. The returned count comes from this batch only, not
                    // from the product row.
                    var res = context.Database.ExecuteSqlCommand(@"delete from a from ItemLocation a inner join Item b on a.PS17_Item = b.Id where b.PS10_Product = @id
delete from a from Item a where a.PS10_Product = @id
delete from a from Reservation a where a.ProductId = @id", new System.Data.SqlClient.SqlParameter("@id", Id));

                    // Single throws when the product row no longer exists; the transaction is then
                    // disposed without being committed.
                    context.Entry(context.Set<Product>().Single(x => x.Id == Id)).State = System.Data.Entity.EntityState.Deleted;

                    context.SaveChanges();

                    // Committing after SaveChanges keeps the raw deletes and the product delete
                    // together.
                    transaction.Commit();

                    return res;




                }





            }





        }



        public void ChangeType(int typeId)

        {

            // Only a product not yet saved may change type; defaults are applied after TypeId is
            // set so they follow the new type.
            if (IsNew)

            {

                TypeId = typeId;

                SetDefaultValues();

            }

            else

            {

                throw new InvalidOperationException("Cannot change the type of an existing product");

            }

        }



        public int? GetTypeId()

        {

            return TypeId;

        }



        [ReportSource]

        [NotMapped]

        [JsonIgnore]

        [Browsable(false)]

        public IQueryable ProductLocations

        {

            get

            {

                // Report source: the full location view rows whose Id matches this product.
                return Asms2DbContext.GetThreadContext().Set<ProductLocationFullView>().Where(x => x.Id == Id);

            }

        }



        [ReportSource]

        [NotMapped]

        [JsonIgnore]

        [Browsable(false)]

        public IQueryable ProductReservations

        {

            get

            {

                // Report source: this product's reservations projected into ProductReservation
                // rows.
                return Asms2DbContext.GetThreadContext().Set<Reservation>().Where(x => x.ProductId == Id).CreateProjection<ProductReservation>(null);

            }

        }



        /// <summary>
        /// Row shape built by GetLocationsQty: location Id, location name and summed quantity.
        /// </summary>
        public class LocationQty

        {

            public int Id { get; set; }

            public string Name { get; set; }

            public int Quantity { get; set; }

        }

    }


}
