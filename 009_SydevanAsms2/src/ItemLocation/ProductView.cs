/*
 * Builds queryable product views whose columns depend on the product type. GetProductType collects
 * the Product properties named like P<digits>_. For a given type it takes the ones its property
 * set defines; otherwise it takes every such property. It then derives a runtime subtype of
 * ProductView that carries them. Query projects Product rows into that subtype, and the
 * GetProductIdBy helpers resolve a product id from a numeric string, a name or a barcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;

namespace Sydevan.Asms2.ItemLocation
{
    public class ProductView
    {
        protected ProductView()
        {

        }

        public bool Editing => false;

        [Path("Id")]
        public int Id { get; set; }

        [Path("Name")]
        public string Name { get; set; }

        [Path("TypeId")]
        public int? TypeId { get; set; }

        [Path("TypeId.Name")]
        public string TypeName { get; set; }

        [Path("EditId")]
        public int? EditId { get; set; }

        [Path("invoke:GetQuantity")]
        public int? Quantity { get; set; }

        [Path("invoke:GetReservedQuantity")]
        public int? ReservedQuantity { get; set; }

        [Path("invoke:GetAvailableQuantity")]
        public int? AvailableQuantity { get; set; }

        /// <summary>
        /// Case-insensitive: P12_Color and p3_size match, while Name and P_Color do not, because at
        /// least one digit and then an underscore must follow the P.
        /// </summary>
        static Regex PropMatch = new Regex(@"^P\d+(_)", RegexOptions.Compiled | RegexOptions.IgnoreCase); 

        public static Type GetProductType(int? typeId)
        {
            var defs = new List<ExtendedProperty>();
            var type = Context.GetPersistentType<Product>();

            if (typeId != null)
            {
                // Names come from the type's property set and are looked up on the persistent
                // Product type to get their CLR type.
                foreach (var p in PropertySetTable.GetDefinedProperties(typeId.Value).Where(p => PropMatch.IsMatch(p)))
                {
                    var prop = type.GetProperty(p);
                    defs.Add(new ExtendedProperty { Name = prop.Name, Path = prop.Name, DataType = DataTypes.GetValueType(prop.PropertyType).GetFullName() });
                }
            }
            else
            {
                // With no type, every matching property of the persistent Product type is
                // included.
                foreach (var p in type.GetProperties().Where(p => PropMatch.IsMatch(p.Name)))
                {
                    defs.Add(new ExtendedProperty { Name = p.Name, Path = p.Name, DataType = DataTypes.GetValueType(p.PropertyType).GetFullName() });
                }
            }

            return DynamicProxies.DeriveType<ProductView>(defs);
        }

        public static System.Linq.IQueryable<ProductView> Query(int? typeId = null)
        {
            Type derivedType = GetProductType(typeId);

            System.Linq.IQueryable<Product> q = Asms2DbContext.GetThreadContext().Set<Product>();
            
            // A null typeId returns every product that has some type, matching the all-properties
            // column set built above.
            if (typeId != null)
                q = q.Where(x => x.TypeId == typeId.Value);
            else
                q = q.Where(x=> x.TypeId != null);

            return q.CreateProjection<ProductView>(derivedType);
        }

        public static int? GetProductIdById(string id)
        {
            // int.Parse throws on a non-numeric string; a valid number with no matching product
            // gives null.
            int idx = int.Parse(id);

            return Asms2DbContext.GetThreadContext().Set<Product>()
                       .Where(x => x.Id == idx)
                       .Select(x => (int?)x.Id).FirstOrDefault();
        }

        /// <summary>
        /// Exact name match; if several products share a name, the first one returned by the
        /// database wins.
        /// </summary>
        public static int? GetProductIdByName(string name)
        {
            return Asms2DbContext.GetThreadContext().Set<Product>()
                        .Where(x => x.Name == name)
                        .Select(x => (int?)x.Id).FirstOrDefault();
        }

        /// <summary>
        /// Filters through the ProductBarcodeView projection so that Barcode can be compared like a
        /// column.
        /// </summary>
        public static int? GetProductIdByBarcode(string barcode)
        {
            return Asms2DbContext.GetThreadContext().Set<Product>()
                        .CreateProjection<ProductBarcodeView>()
                        .Where(x => x.Barcode == barcode)
                        .Select(x => (int?)x.Id).FirstOrDefault();
        }

        public class ProductBarcodeView
        {
            public static string ProductByNamePrefix;
            public static string ProductByIdPrefix;

            [Path("Id")]
            public int Id { get; set; }

            [Path("%_BC.%_Barcode")]
            public string Barcode { get; set; }
        }
    }

}
