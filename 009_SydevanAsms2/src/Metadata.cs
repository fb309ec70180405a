/*
 * Builds the type catalog that pickers and type parsing share: fixed primitive names, entity types
 * from the dynamic schema, and per-row property-set, product, location, component, operation and
 * order types read from the PropertySetTable and LookupTable sets. The Get* methods turn these
 * into DropDownItem lists whose first argument is a string key, and ParseDataType and
 * ParseDataTypeId read those same keys back into a System.Type or a numeric id.
 * GetPropertySetStringKey writes the bracketed and "PropertySet(n)" keys, so its formats and the
 * prefixes tested by the two parse methods must change together. Database reads go through the
 * per-thread context, except ParseDataType's id lookups, which use the cache.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Text.RegularExpressions;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Production;
using Asms2Reception = Sydevan.Asms2.Reception;
using Sydevan.Data.Cache;

namespace Sydevan.Asms2
{
    public static class Metadata
    {
        /// <summary>
        /// Full names such as "System.Int32", which ParseDataType hands straight to Type.GetType;
        /// these are all core-library types, so that lookup resolves them without an
        /// assembly-qualified name. Static initializers run in textual order, so this field must
        /// stay above PrimitivesLookupItems and All, which read it during type initialization;
        /// placed below them it would still be null and type initialization would fail.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Primitives = new[]
        {
            typeof(string).FullName,
            typeof(bool).FullName,
            typeof(int).FullName,
            typeof(long).FullName,
            typeof(decimal).FullName,
            typeof(double).FullName,
            typeof(DateTime).FullName,
            typeof(TimeSpan).FullName
        };

        /// <summary>
        /// Materialized once at type initialization with ToList, unlike the deferred fields below;
        /// each primitive name is passed as both arguments of its DropDownItem.
        /// </summary>
        public static System.Collections.IEnumerable PrimitivesLookupItems =
            Primitives.Select(x => new DropDownItem<string, string>(x, x)).ToList();
        /// <summary>
        /// Keeps dynamic entity types that are none of the four excluded kinds, as sorted full
        /// names. The DynamicDbContext.EntityTypes getter is read once at initialization, but the
        /// filters and the sort rerun on every enumeration.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> EntityTypes =
            DynamicDbContext.EntityTypes
            .Where(x => !DataTypes.Accepts(typeof(Asms2PropertySet), x))
            .Where(x => !DataTypes.Accepts(typeof(Product), x))
            .Where(x => !DataTypes.Accepts(typeof(Location), x))
            .Where(x => !DataTypes.Accepts(typeof(LookupTable), x))
            .Select(x => x.FullName)
            .OrderBy(x => x);
        /// <summary>
        /// The complement of the first filter above: only types DataTypes.Accepts as
        /// Asms2PropertySet, left unsorted.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> PropertySets =
            DynamicDbContext.EntityTypes
                .Where(x => DataTypes.Accepts(typeof(Asms2PropertySet), x))
                .Select(x => x.FullName);
        /// <summary>
        /// GetThreadContext is called on every enumeration, so the deferred query runs against
        /// the enumerating thread's context each time.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> ProductTypes =
            new[] { 0 }.SelectMany(_ =>
             from type in Asms2DbContext.GetThreadContext().Set<PropertySetTable>()
                where (type.ViewName ?? "").Length == 0 && type.Type == PropertySetTable.EntityTypes.PRODUCT
                orderby type.Name
                select type.Name);
        /// <summary>
        /// Same per-enumeration query shape as ProductTypes, filtered to LOCATION rows; the
        /// single-element array makes SelectMany invoke the lambda exactly once per pass, so no
        /// rows are read at type initialization. A null ViewName counts as empty, so rows with a
        /// null or "" view name are both kept.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> LocationTypes =
            new[] { 0 }.SelectMany(_ =>
             from type in Asms2DbContext.GetThreadContext().Set<PropertySetTable>()
             where (type.ViewName ?? "").Length == 0 && type.Type == PropertySetTable.EntityTypes.LOCATION
             orderby type.Name
             select type.Name);
        /// <summary>
        /// Every LookupTable row's name, sorted, with no filter, read through the same deferred
        /// pattern.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> LookupTables =
            new[] { 0 }.SelectMany(_ =>
             from lkt in Asms2DbContext.GetThreadContext().Set<LookupTable>()
             orderby lkt.Name
             select lkt.Name);
        /// <summary>
        /// Each entry pairs a category label with a type name, in the order primitives, entity
        /// types, property sets, product types, location types, lookup tables. Nothing is cached:
        /// each enumeration reruns all six sources, including three database queries against the
        /// enumerating thread's context.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> All =
            Primitives.Select(x => new System.Collections.Generic.KeyValuePair<string, string>("Primitive", x))
            .Concat(EntityTypes.Select(x => new System.Collections.Generic.KeyValuePair<string, string>("EntityType", x)))
            .Concat(PropertySets.Select(x => new System.Collections.Generic.KeyValuePair<string, string>("PropertySet", x)))
            .Concat(ProductTypes.Select(x => new System.Collections.Generic.KeyValuePair<string, string>("ProductType", x)))
            .Concat(LocationTypes.Select(x => new System.Collections.Generic.KeyValuePair<string, string>("LocationType", x)))
            .Concat(LookupTables.Select(x => new System.Collections.Generic.KeyValuePair<string, string>("LookupTable", x)));

		/// <summary>
		/// Matches runs of non-digit characters; replacing them with "" keeps only the digits, so
		/// "PropertySet(12)" becomes "12". A key with no digits leaves an empty string, and
		/// int.Parse then throws FormatException.
		/// </summary>
		private static readonly Regex NonDigit = new Regex("[^\\d]+"); 
        /// <summary>
        /// Wraps the configured machine name in a one-element sequence.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetHostName()
        {
            return new[] { ASMS2.Common.ConfigManager.MachineName };
        }

        /// <summary>
        /// Deferred: views in the current dynamic schema are mapped by id to their persistent types
        /// only when the result is enumerated, and each item uses the type's table name for both
        /// arguments.
        /// </summary>
        public static System.Collections.IEnumerable GetViewNames()
        {
            return DynamicDbContext.CurrentSchema.Views
                .Select(x => Context.GetPersistentType(x.Id))
                .Select(x => new DropDownItem<string, string>(x.GetTableName(), x.GetTableName()));
        }

        /// <summary>
        /// Each source set is loaded in full with ToList and filtered in memory, so every query
        /// runs once at call time; the returned Concat chain only stitches the finished lists after
        /// the primitives. Only rows with an empty or null ViewName are listed. Lookup-table keys
        /// end in "[it.LookupTableId = n]", from which ParseDataTypeId reads n and for which
        /// ParseDataType returns LookupTableItem itself.
        /// </summary>
        public static System.Collections.IEnumerable GetAllDataTypes()
        {
            var lookupTables = Asms2DbContext.GetThreadContext().Set<LookupTable>().ToList()
                .Select(x => new DropDownItem<string, string>(typeof(LookupTableItem).FullName + "[it.LookupTableId = " + x.Id.ToString() + "]", "LookupTable(" + x.Name + ")")).ToList();
            var propertySets = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PROPERTYSET)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "PropertySet(" + x.Name + ")")).ToList();
            var products = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCT)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Product(" + x.Name + ")")).ToList();
            var locations = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.LOCATION)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Location(" + x.Name + ")")).ToList();
            // Unlike the other sources, sales and production orders here key on the bare type full
            // name rather than a per-row key, so every SALESORDER row yields an identical item;
            // ParseDataType resolves that bare name through its exact-match branch, not through
            // the bracketed row lookup.
            var salesOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.SALESORDER)
                .Select(x => new DropDownItem<string, string>(typeof(SalesOrder).FullName, typeof(SalesOrder).Name)).ToList();
            var productionOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCTIONORDER)
                .Select(x => new DropDownItem<string, string>(typeof(ProductionOrder).FullName, typeof(ProductionOrder).Name)).ToList();

            // Primitives come first, read from the static array; the loaded lists follow, each in
            // whatever order the database returned its rows, since none of them is sorted.
            var Items =
                Primitives.Select(x => new DropDownItem<string, string>(x, x))
                .Concat(lookupTables)
                .Concat(propertySets)
                .Concat(products)
                .Concat(locations)
                .Concat(salesOrders)
                .Concat(productionOrders);

            return Items;
        }

        /// <summary>
        /// Lists only the row-based custom types, in the order products, locations, components,
        /// operations, sales orders, production orders, with no primitives, lookup tables or
        /// property sets. Sales and production orders here go through GetPropertySetStringKey, so
        /// their keys carry the row id, e.g. "...SalesOrder[it.TypeId = 9]", while their labels are
        /// the fixed kind name rather than the row name.
        /// </summary>
        public static System.Collections.IEnumerable GetCustomEntityTypes()
        {
            var products = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCT)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Product(" + x.Name + ")")).ToList();
            var locations = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.LOCATION)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Location(" + x.Name + ")")).ToList();
            var components = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.COMPONENTTYPE)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Component(" + x.Name + ")")).ToList();
            var operations = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.OPERATIONTYPE)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Operation(" + x.Name + ")")).ToList();
            var salesOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.SALESORDER)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "SalesOrder")).ToList();
            var productionOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCTIONORDER)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "ProductionOrder")).ToList();

            var Items =
                products
                .Concat(locations)
                .Concat(components)
                .Concat(operations)
                .Concat(salesOrders)
                .Concat(productionOrders);
            return Items;
        }

        /// <summary>
        /// Same row-based lists as GetAllEntityTypes, then fixed view and entity types, then one
        /// item per view in the current dynamic schema; ReceptionEntity is not offered here. The
        /// earlier lists are loaded at call time, while the trailing view items stay deferred and
        /// map each view id to its persistent type only when the result is enumerated.
        /// </summary>
        public static System.Collections.IEnumerable GetAllEntityTypesForExport()
        {
            var lookupTables = Asms2DbContext.GetThreadContext().Set<LookupTable>().ToList()
                .Select(x => new DropDownItem<string, string>(typeof(LookupTableItem).FullName + "[it.LookupTableId = " + x.Id.ToString() + "]", "LookupTable(" + x.Name + ")")).ToList();
            var propertySets = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PROPERTYSET)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "PropertySet(" + x.Name + ")")).ToList();
            var products = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCT)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Product(" + x.Name + ")")).ToList();
            var locations = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.LOCATION)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Location(" + x.Name + ")")).ToList();
            var components = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.COMPONENTTYPE)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Component(" + x.Name + ")")).ToList();
            var operations = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.OPERATIONTYPE)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Operation(" + x.Name + ")")).ToList();
            var salesOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.SALESORDER)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "SalesOrder")).ToList();
            var productionOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCTIONORDER)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "ProductionOrder")).ToList();

            // The fixed items key on plain full names, each matched exactly by a ParseDataType
            // branch. The view items key on the generated type's full name, labelled with its
            // table name, and reach ParseDataType's final Context.GetType branch when they match
            // none of the earlier ones.
            var Items =
                lookupTables
                .Concat(propertySets)
                .Concat(products)
                .Concat(locations)
                .Concat(components)
                .Concat(operations)
                .Concat(salesOrders)
                .Concat(productionOrders)
                .Concat(new[]
                    {
                        new DropDownItem<string, string>(typeof(ComponentItemView).FullName, typeof(ComponentItemView).Name),
                        new DropDownItem<string, string>(typeof(LayoutView).FullName, typeof(LayoutView).Name),
                        new DropDownItem<string, string>(typeof(Optimizer.SheetsView).FullName, typeof(Optimizer.SheetsView).Name)
                    })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Layout).FullName, typeof(Layout).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Views.Stock).FullName, typeof(Views.Stock).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Reservations.ProductReservation).FullName, typeof(Reservations.ProductReservation).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Views.ProjectReservation).FullName, typeof(Views.ProjectReservation).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(ComponentItem).FullName, typeof(ComponentItem).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(ProductionOrderComponent).FullName, typeof(ProductionOrderComponent).Name) })
                .Concat((from x in DynamicDbContext.CurrentSchema.Views
                         select Context.GetPersistentType(x.Id))
                                            .Select(x => new
                                            {
                                                typeName = x.FullName,
                                                tableName = x.GetTableName()
                                            })
                                            .Select(it =>
                                                new DropDownItem<string, string>(it.typeName, it.tableName)))
                ;

            return Items;
        }

        /// <summary>
        /// Same content as the export list without the schema views, plus ReceptionEntity at the
        /// end; every fixed key here has its own exact-name branch in ParseDataType.
        /// </summary>
        public static System.Collections.IEnumerable GetAllEntityTypes()
        {
            var lookupTables = Asms2DbContext.GetThreadContext().Set<LookupTable>().ToList()
                .Select(x => new DropDownItem<string, string>(typeof(LookupTableItem).FullName + "[it.LookupTableId = " + x.Id.ToString() + "]", "LookupTable(" + x.Name + ")")).ToList();
            var propertySets = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PROPERTYSET)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "PropertySet(" + x.Name + ")")).ToList();
            var products = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCT)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Product(" + x.Name + ")")).ToList();
            var locations = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.LOCATION)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Location(" + x.Name + ")")).ToList();
            var components = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.COMPONENTTYPE)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Component(" + x.Name + ")")).ToList();
            var operations = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.OPERATIONTYPE)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "Operation(" + x.Name + ")")).ToList();
            var salesOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.SALESORDER)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "SalesOrder")).ToList();
            var productionOrders = Asms2DbContext.GetThreadContext().Set<PropertySetTable>().ToList()
                .Where(x => (x.ViewName ?? "").Length == 0 && x.Type == PropertySetTable.EntityTypes.PRODUCTIONORDER)
                .Select(x => new DropDownItem<string, string>(GetPropertySetStringKey(x), "ProductionOrder")).ToList();

            var Items =
                lookupTables
                .Concat(propertySets)
                .Concat(products)
                .Concat(locations)
                .Concat(components)
                .Concat(operations)
                .Concat(salesOrders)
                .Concat(productionOrders)
                .Concat(new[]
                            {
                                new DropDownItem<string, string>(typeof(ComponentItemView).FullName, typeof(ComponentItemView).Name),
                                new DropDownItem<string, string>(typeof(LayoutView).FullName, typeof(LayoutView).Name),
                                new DropDownItem<string, string>(typeof(Optimizer.SheetsView).FullName, typeof(Optimizer.SheetsView).Name)
                            })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Layout).FullName, typeof(Layout).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Views.Stock).FullName, typeof(Views.Stock).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Reservations.ProductReservation).FullName, typeof(Reservations.ProductReservation).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Views.ProjectReservation).FullName, typeof(Views.ProjectReservation).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(ComponentItem).FullName, typeof(ComponentItem).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(ProductionOrderComponent).FullName, typeof(ProductionOrderComponent).Name) })
                .Concat(new[] { new DropDownItem<string, string>(typeof(Asms2Reception.ReceptionEntity).FullName, typeof(Asms2Reception.ReceptionEntity).Name) });
            return Items;
        }

        /// <summary>
        /// Returns the row id embedded in a key, throwing NullReferenceException on a null name and
        /// FormatException when a matched key holds no digits.
        /// </summary>
        public static int ParseDataTypeId(string typeName)
        {
            // "PropertySet(" contains no digit, so stripping the whole key is enough:
            // "PropertySet(7)" gives 7.
            if (typeName.StartsWith("PropertySet("))
            {
                return int.Parse(NonDigit.Replace(typeName, ""));
            }
            else if (
                typeName.StartsWith(typeof(Product).FullName + "[")
                || typeName.StartsWith(typeof(Location).FullName + "[")
                || typeName.StartsWith(typeof(Component).FullName + "[")
                || typeName.StartsWith(typeof(ProductionOrder).FullName + "[")
                || typeName.StartsWith(typeof(SalesOrder).FullName + "[")
                || typeName.StartsWith(typeof(Operation).FullName + "[")
                || typeName.StartsWith(typeof(LookupTableItem).FullName + "["))
            {
                // Digits are read only from the '[' onward because the namespace itself contains a
                // digit (Asms2). For "Sydevan.Asms2.Production.Product[it.TypeId = 42]" the
                // bracket part gives 42, while stripping the whole string would give "242".
                return int.Parse(NonDigit.Replace(typeName.Substring(typeName.IndexOf('[')), ""));
            }
            // Everything else returns 0 instead of failing: primitives, plain type names, view
            // types, and Layout keys, which this method does not test for even though
            // GetPropertySetStringKey writes them.
            return 0;
        }

        /// <summary>
        /// Resolves a key to a runtime type by testing, in order, primitive names, exact full names
        /// of fixed types, then "PropertySet(" and bracketed prefixes, with Context.GetType as the
        /// fallback. Exact tests must precede prefix tests for the same type: "...Layout" must hit
        /// the constrained-type branch, while "...Layout[it.TypeId = 3]" must fall through to the
        /// row lookup. The '[' in each prefix keeps a type name from matching a longer name that
        /// merely starts with it.
        /// </summary>
        public static System.Type ParseDataType(string typeName)
        {
            // Contains on the string array is a case-sensitive equality test, so "system.int32" is
            // not treated as a primitive.
            if (Metadata.Primitives.Contains(typeName))
            {
                return Type.GetType(typeName);
            }
            else if (typeName == typeof(SalesOrder).FullName)
            {
                // A bare SalesOrder name resolves to the persistent type for the whole entity,
                // independent of any row; keys with a row id take the bracketed branch further
                // down.
                return Context.GetPersistentType<SalesOrder>();
            }
            else if (typeName == typeof(ProductionOrderComponent).FullName)
            {
                // ProductionOrderComponent, LayoutView and ComponentItemView take the derived type
                // from the thread's dynamic context, whereas most other fixed types below go
                // through Context.GetConstrainedType.
                return DynamicDbContext.GetThreadContext().GetDerivedType(typeof(ProductionOrderComponent));
            }
            else if (typeName == typeof(LayoutView).FullName)
            {
                return DynamicDbContext.GetThreadContext().GetDerivedType(typeof(LayoutView));
            }
            else if (typeName == typeof(ComponentItemView).FullName)
            {
                return DynamicDbContext.GetThreadContext().GetDerivedType(typeof(ComponentItemView));
            }
            else if (typeName == typeof(Layout).FullName)
            {
                return Context.GetConstrainedType(typeof(Layout));
            }
            else if (typeName == typeof(Views.Stock).FullName)
            {
                return Context.GetConstrainedType(typeof(Views.Stock));
            }
            else if (typeName == typeof(Asms2Reception.ReceptionEntity).FullName)
            {
                return Context.GetConstrainedType(typeof(Asms2Reception.ReceptionEntity));
            }
            else if (typeName == typeof(Views.ProjectReservation).FullName)
            {
                return Context.GetConstrainedType(typeof(Views.ProjectReservation));
            }
            else if (typeName == typeof(Reservations.ProductReservation).FullName)
            {
                // Uses the element type of the custom view's query rather than a constrained type.
                return Asms2DbContext.GetThreadContext().CustomView<Reservations.ProductReservation>().ElementType;
            }
            else if (typeName == typeof(ComponentItem).FullName)
            {
                return Context.GetConstrainedType(typeof(ComponentItem));
            }
            else if (typeName == typeof(Optimizer.DefaultSheetsView).FullName)
            {
                return Context.GetConstrainedType(typeof(Optimizer.DefaultSheetsView));
            }
            else if (typeName == typeof(Optimizer.SheetsView).FullName)
            {
                return Context.GetConstrainedType(typeof(Optimizer.SheetsView));
            }
            else if (typeName.StartsWith("PropertySet("))
            {
                int id = int.Parse(NonDigit.Replace(typeName, ""));
                // Looks the id up in the cached PropertySetTable collection rather than the
                // database; First throws InvalidOperationException when no PROPERTYSET row has
                // that id, so a key whose row has gone fails here.
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.PROPERTYSET).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(Product).FullName + "["))
            {
                // Substring skips the type name, so only digits after it count, for the same
                // reason as in ParseDataTypeId; the cached row must also be a PRODUCT, so a
                // product key carrying a location row's id fails in First.
                int id = int.Parse(NonDigit.Replace(typeName.Substring(typeof(Product).FullName.Length), ""));
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.PRODUCT).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(Location).FullName + "["))
            {
                int id = int.Parse(NonDigit.Replace(typeName.Substring(typeof(Location).FullName.Length), ""));
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.LOCATION).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(SalesOrder).FullName + "["))
            {
                int id = int.Parse(NonDigit.Replace(typeName.Substring(typeof(SalesOrder).FullName.Length), ""));
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.SALESORDER).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(ProductionOrder).FullName + "["))
            {
                int id = int.Parse(NonDigit.Replace(typeName.Substring(typeof(ProductionOrder).FullName.Length), ""));
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.PRODUCTIONORDER).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(Layout).FullName + "["))
            {
                int id = int.Parse(NonDigit.Replace(typeName.Substring(typeof(Layout).FullName.Length), ""));
                // Layout keys come from GetPropertySetStringKey for LAYOUT rows; ParseDataTypeId
                // returns 0 for these same keys.
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.LAYOUT).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(Operation).FullName + "["))
            {
                int id = int.Parse(NonDigit.Replace(typeName.Substring(typeof(Operation).FullName.Length), ""));
                // Operation keys require OPERATIONTYPE, and Component keys below require
                // COMPONENTTYPE, matching the kinds GetPropertySetStringKey writes under those
                // type names.
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.OPERATIONTYPE).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(Component).FullName + "["))
            {
                int id = int.Parse(NonDigit.Replace(typeName.Substring(typeof(Component).FullName.Length), ""));
                return CacheFactory.Get<PropertySetTable>().First(x => x.Id == id && x.Type == PropertySetTable.EntityTypes.COMPONENTTYPE).GetEntityType();
            }
            else if (typeName.StartsWith(typeof(LookupTableItem).FullName + "["))
            {
                // The id is not needed for the type because every lookup table shares
                // LookupTableItem; callers read the id separately through ParseDataTypeId.
                return typeof(LookupTableItem);
            }
            else
            {
                // Any other name, including schema view types offered by
                // GetAllEntityTypesForExport, is resolved by Context.GetType.
                return Context.GetType(typeName);
            }
        }

        internal static string GetPropertySetStringKey(int psid)
        {
            // Loads the row by id from the thread's context and delegates; First throws
            // InvalidOperationException when no row has that id.
            return GetPropertySetStringKey(Asms2DbContext.GetThreadContext().Set<PropertySetTable>().First(x => x.Id == psid));
        }

        /// <summary>
        /// Writes the keys the parse methods read back. Round trip: a PRODUCT row with id 42 gives
        /// "Sydevan.Asms2.Production.Product[it.TypeId = 42]", ParseDataTypeId returns 42, and
        /// ParseDataType finds cached row 42 with type PRODUCT and returns its entity type.
        /// </summary>
        internal static string GetPropertySetStringKey(PropertySetTable ps)
        {
            if (ps.Type == PropertySetTable.EntityTypes.PROPERTYSET)
            {
                return "PropertySet(" + ps.Id.ToString() + ")";
            }
            else if (ps.Type == PropertySetTable.EntityTypes.PRODUCT)
            {
                return typeof(Product).FullName + "[it.TypeId = " + ps.Id.ToString() + "]";
            }
            else if (ps.Type == PropertySetTable.EntityTypes.LOCATION)
            {
                return typeof(Location).FullName + "[it.TypeId = " + ps.Id.ToString() + "]";
            }
            else if (ps.Type == PropertySetTable.EntityTypes.COMPONENTTYPE)
            {
                return typeof(Component).FullName + "[it.TypeId = " + ps.Id.ToString() + "]";
            }
            else if (ps.Type == PropertySetTable.EntityTypes.OPERATIONTYPE)
            {
                return typeof(Operation).FullName + "[it.TypeId = " + ps.Id.ToString() + "]";
            }
            else if (ps.Type == PropertySetTable.EntityTypes.SALESORDER)
            {
                return typeof(SalesOrder).FullName + "[it.TypeId = " + ps.Id.ToString() + "]";
            }
            else if (ps.Type == PropertySetTable.EntityTypes.PRODUCTIONORDER)
            {
                return typeof(ProductionOrder).FullName + "[it.TypeId = " + ps.Id.ToString() + "]";
            }
            else if (ps.Type == PropertySetTable.EntityTypes.LAYOUT)
            {
                return typeof(Layout).FullName + "[it.TypeId = " + ps.Id.ToString() + "]";
            }
            // Any kind other than the eight handled above throws; the list methods avoid this
            // because they call it only on rows already filtered to one of those kinds.
            throw new InvalidOperationException();
        }
    }
}
