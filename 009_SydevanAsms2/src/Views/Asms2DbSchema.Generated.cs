/*
 * Declares three product views. ProductLocationView returns a fixed query that sums item
 * quantities per product and location. ProductLocationFullView wraps the same aggregation and
 * joins it to the schema's Product table. It also joins the tables that Product's columns
 * reference, then adds location and reservation figures. ProductView is a concrete view type that
 * lazily builds a persistent Product from its same-named properties and caches it.
 */
using Sydevan.Asms2;
using Sydevan.Asms2.Workflows;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Views
{
	[View("view_ProductLocationFull")]
	public abstract class ProductLocationFullView : BusinessEntityView
	{
		[Key]
		public abstract System.Int32 Id { get; set; }

		[Key]
		public abstract System.Int32 LocationId { get; set; }

		public abstract System.Nullable<System.Int32> ParentLocationId { get; set; }

		public abstract System.Int32 Quantity { get; set; }
    
        /// <summary>
        /// Builds the select list and the FROM clause separately and joins them at the end; aliases
        /// t1, t2, … are numbered in the order joins are appended, so each new join takes the next
        /// value of tn.
        /// </summary>
        public static string GetSql(DbSchema schema)
        {
            var sqlBuilder = new StringBuilder();
            var viewProperties = new List<string>();			
			
			// Insert joins for BO properties to include them in View_Sql
			var t0 = schema.Get("Product", true);
            // The derived table ts groups ItemLocation rows joined to Item by product and
            // location, turning nulls into 0; the inner join on Id keeps only products present in
            // the schema's Product table.
            sqlBuilder.Append(" FROM (select IsNull(PS10_Product, 0) as Id, \r\n    IsNull(PS1_Location, 0) as LocationId,\r\n    IsNull(convert(int, sum(P37_Quantity)), 0) as Quantity\r\nfrom ItemLocation a\r\ninner\r\njoin Item b\r\non a.PS17_Item = b.Id\r\ngroup by PS10_Product, PS1_Location) as ts\r\nINNER JOIN "+t0.Id+" AS t0 ON ts.Id = t0.Id");
			var tn = 0;
			foreach (var c0 in t0.Columns)
			{
				viewProperties.Add("t0."+c0.Id);
				// Only foreign keys to PropertySets, or columns whose names match
				// CustomColumnMatch, get a LEFT JOIN; other foreign keys contribute just their raw
				// t0 column.
				if (c0.IsForeignKey)
				{
					var isKnownFk = c0.Referee.Id.Equals("PropertySets", StringComparison.OrdinalIgnoreCase);
					var match = CustomColumnMatch.Match(c0.Id);
					if (isKnownFk || match.Success)
					{
						tn++;
						// The join uses the referenced table's primary key through Single(), which
						// throws if that key has more than one column or none.
						sqlBuilder.AppendLine().Append("LEFT JOIN ").Append(c0.Referee.Id).Append(" AS ").Append("t").Append(tn).Append(" ON ").Append("t0.").Append(c0.Id).Append(" = ").Append("t").Append(tn).Append(".").Append(c0.Referee.PrimaryKey.Single().Id);
						// tna keeps this join's alias because tn can advance again for nested
						// lookup joins inside the loop below.
						var tna = tn;
						// A PropertySets reference contributes only its Name, exposed as TypeName.
						if (isKnownFk)
							viewProperties.Add("t"+tna+".Name AS TypeName");
						else
						{
							// Every non-key column of the referenced table is considered: columns
							// listed in IncludeColumns are exposed as FKColumn_Column, and columns
							// matching CustomColumnMatch get a combined alias.
							foreach(var c1 in c0.Referee.Columns.Where(x => !x.IsPrimaryKey))
							{
								if (IncludeColumns.Contains(c1.Id))
									viewProperties.Add("t"+tna+"."+c1.Id + " AS " + c0.Id + "_" + c1.Id);
								var match1 = CustomColumnMatch.Match(c1.Id);
								if (match1.Success)
								{
									// The alias combines the id groups of the outer and inner
									// matches with the inner name; for example, outer id 5 and
									// inner id 7 named Color give P5x7_Color.
									var customName = "P"+match.Groups["id"].Value+"x"+match1.Groups["id"].Value+"_"+match1.Groups["name"].Value;
									viewProperties.Add("t"+tna+"."+c1.Id + " AS " + customName);
									// A further reference to LookupTableItems adds a LEFT JOIN
									// from this referenced table's alias and exposes the lookup's
									// Label and Code under the custom alias.
									if (c1.IsForeignKey && c1.Referee.Id.Equals("LookupTableItems", StringComparison.OrdinalIgnoreCase))
									{
										tn++;
										sqlBuilder.AppendLine().Append("LEFT JOIN ").Append(c1.Referee.Id).Append(" AS ").Append("t").Append(tn).Append(" ON ").Append("t").Append(tna).Append(".").Append(c1.Id).Append(" = ").Append("t").Append(tn).Append(".").Append(c1.Referee.PrimaryKey.Single().Id);
										viewProperties.Add("t"+tn+".Label AS "+customName+"_Label");
										viewProperties.Add("t"+tn+".Code AS "+customName+"_Code");
									}
								}								
							}
						}
					}
				}
			}

			// insert joins for linked BOs if any
			sqlBuilder.AppendLine().Append("INNER JOIN Location tl ON ts.LocationId = tl.Id");
			// tr sums ReservedQuantity minus UsedQuantity per product over projects whose
			// ReservationDate is not after the server's current time; the LEFT JOIN keeps products
			// with no reservations.
			sqlBuilder.AppendLine().Append("LEFT JOIN (select ProductId, \r\n\tsum(ReservedQuantity - UsedQuantity) as Quantity \r\nfrom Reservation a\r\ninner join Project b \r\n\ton a.ProjectId = b.Id\r\nwhere b.ReservationDate <= getdate()\r\ngroup by a.ProductId) tr ON ts.Id = tr.ProductId");

			// insert view properties
			viewProperties.Add("ts.LocationId, tl.Name as LocationName, tl.ParentId as ParentLocationId, ts.Quantity, IsNull(tr.Quantity, 0) as ReservedQuantity, ts.Quantity - IsNull(tr.Quantity, 0) as AvailableQuantity"); 
			
			// AvailableQuantity in the list above is stock minus reserved, with no reservation
			// counted as 0 (Quantity 10, reserved 3 gives 7); the select items are joined with
			// line breaks and commas ahead of the FROM clause.
			return "SELECT "+ string.Join("\r\n, ", viewProperties)+sqlBuilder;   		
		}
	}
}

namespace Sydevan.Asms2.Views
{
	[View("view_ProductLocation")]
	public abstract class ProductLocationView : BusinessEntityView
	{
		public abstract System.Int32 Id { get; set; }

		public abstract System.Int32 LocationId { get; set; }

		public abstract System.Int32 Quantity { get; set; }

        /// <summary>
        /// Ignores the schema and returns only the per-product, per-location aggregation, the same
        /// query used as ts in ProductLocationFullView.
        /// </summary>
        public static string GetSql(DbSchema schema)
        {
            return @"select IsNull(PS10_Product, 0) as Id, 
	IsNull(PS1_Location, 0) as LocationId, 
	IsNull(convert(int, sum(P37_Quantity)), 0) as Quantity
from ItemLocation a
inner join Item b
on a.PS17_Item = b.Id
group by PS10_Product, PS1_Location";
        }
	}
}

namespace Sydevan.Asms2.Views
{
	[Table("view_Product")]
	public class ProductView : BusinessEntityView
	{
 		public virtual System.Int32 Id { get; set; }

        public virtual System.String Name { get; set; }

        private Product product;
        /// <summary>
        /// The Product is built on the first call and cached in product, so later changes to this
        /// view's properties are not copied on later calls.
        /// </summary>
        public Product GetProduct()
        {
            if (product == null)
            {
                // Copy of View properties whose names are identical to Products properties
                product = (Product)Activator.CreateInstance(Context.GetPersistentType<Product>());
                // Copies only settable value-type or string properties without NotMapped, matching
                // view properties by name while ignoring case; Product properties with no
                // counterpart keep their defaults.
                foreach(var persistentProp in product.GetType().GetProperties().Where(x=>x.GetSetMethod() != null && (x.PropertyType.IsValueType || x.PropertyType == typeof(string)) && x.GetCustomAttr<NotMappedAttribute>() == null))
                {
                    var viewProp = this.GetType().GetProperty(persistentProp.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    if (viewProp != null)
                        persistentProp.SetValue(product, viewProp.GetValue(this));
                }
            }

            return product;
        }
	}
}
