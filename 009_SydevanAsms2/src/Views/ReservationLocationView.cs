/*
 * Builds the SQL for a view with one row per reservation and stock location of its product. It
 * joins each reservation to its project, and to per-product, per-location quantities summed from
 * ItemLocation and Item. It then adds all Product columns plus a type name and any custom
 * referenced columns. Finally it appends location details, the product-wide outstanding
 * reservations, and the quantity left available.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Sydevan.Asms2.Views;

[View("view_ReservationLocationView")]
public abstract class ReservationLocationView : BusinessEntityView
{
    public static string GetSql(Sydevan.Data.Metadata.DbSchema schema)
    {
        var subQuerySql = new StringBuilder();
        var columnDefinitions = new List<string>();

        // Reservation and project columns come first under fixed names. These supply the
        // ProductId, ReservationId and ProjectId keys below.
        columnDefinitions.Add($"r.ProductId, r.Id as ReservationId, r.ProjectId, r.ReservedQuantity, r.PickedQuantity, r.UsedQuantity, rp.Name as ProjectName");

        var productTable = schema.Get("Product", true);
        // The ts subquery groups stock by product and location. Because it is a left join, a
        // reservation for a product with no stock still yields one row with null location and
        // quantity.
        subQuerySql.Append(@" FROM Reservation r INNER JOIN Project rp on rp.Id = r.ProjectId LEFT JOIN (select IsNull(PS10_Product, 0) as Id, 
    IsNull(PS1_Location, 0) as LocationId,
    IsNull(convert(int, sum(P37_Quantity)), 0) as Quantity
from ItemLocation a
inner
join Item b
on a.PS17_Item = b.Id
group by PS10_Product, PS1_Location) as ts on ts.Id = r.ProductId
LEFT JOIN ").Append(productTable.Id).Append(" AS t0 ON ts.Id = t0.Id");
        // Starts at 0 and is incremented before each use, so custom joins become t1, t2, ... and
        // never collide with the product alias t0.
        var subQueryCount = 0;

        foreach (var column in productTable.Columns)
        {
            // Product columns are selected without aliases, so they keep their table names.
            columnDefinitions.Add($"t0.{column.Id}");
            if (column.IsForeignKey)
            {
                // A reference to PropertySets gets a fixed TypeName column. Any other reference is
                // joined only when its name matches CustomColumnMatch.
                var isKnownReference = column.Referee.Id.Equals("PropertySets", StringComparison.OrdinalIgnoreCase);
                var customReference = CustomColumnMatch.Match(column.Id);
                if (isKnownReference || customReference.Success)
                {
                    subQueryCount++;
                    subQuerySql.AppendLine()
                        .Append("LEFT JOIN ").Append(column.Referee.Id).Append(" AS ").Append('t').Append(subQueryCount)
                        .Append(" ON ").Append("t0.").Append(column.Id)
                        .Append(" = ").Append('t').Append(subQueryCount).Append('.')
                        .Append(column.Referee.PrimaryKey.Single().Id);

                    var baseAlias = subQueryCount;
                    if (isKnownReference)
                    {
                        columnDefinitions.Add($"t{baseAlias}.Name AS TypeName");
                    }
                    else
                    {
                        foreach (var p in column.Referee.Columns.Where(x => !x.IsPrimaryKey))
                        {
                            if (IncludeColumns.Contains(p.Id))
                            {
                                // Included columns are named <fk>_<column>, with no Product_
                                // prefix.
                                columnDefinitions.Add($"t{baseAlias}.{p.Id} AS {column.Id}_{p.Id}");
                            }

                            var projectProperty = CustomColumnMatch.Match(p.Id);
                            if (projectProperty.Success)
                            {
                                // Same P<outer>x<inner>_<name> scheme as in the other views. For
                                // example, outer id 2 with inner id 7 and name Size gives
                                // P2x7_Size.
                                var columnName = "P" + customReference.Groups["id"].Value + "x" +
                                                 projectProperty.Groups["id"].Value + "_" +
                                                 projectProperty.Groups["name"].Value;
                                columnDefinitions.Add($"t{baseAlias}.{p.Id} AS {columnName}");

                                if (p.IsForeignKey && p.Referee.Id.Equals("LookupTableItems", StringComparison.OrdinalIgnoreCase))
                                {
                                    // The lookup table joins on the referenced table's alias, so
                                    // Label and Code describe that table's value.
                                    subQueryCount++;
                                    subQuerySql.AppendLine()
                                        .Append("LEFT JOIN ").Append(p.Referee.Id).Append(" AS ").Append('t')
                                        .Append(subQueryCount)
                                        .Append(" ON ").Append('t').Append(baseAlias).Append('.')
                                        .Append(p.Id)
                                        .Append(" = ").Append('t').Append(subQueryCount).Append('.')
                                        .Append(p.Referee.PrimaryKey.Single().Id);

                                    columnDefinitions.Add($"t{subQueryCount}.Label AS {columnName}_Label");
                                    columnDefinitions.Add($"t{subQueryCount}.Code AS {columnName}_Code");
                                }
                            }
                        }
                    }
                }
            }
        }

        subQuerySql.AppendLine().Append("LEFT JOIN Location tl ON ts.LocationId = tl.Id");

        // tr sums reserved minus used per product, over projects whose ReservationDate has already
        // arrived. Future-dated reservations do not count.
        subQuerySql.AppendLine().Append(@"LEFT JOIN (select ProductId, 
	sum(ReservedQuantity - UsedQuantity) as Quantity 
from Reservation a
inner join Project b 
	on a.ProjectId = b.Id
where b.ReservationDate <= getdate()
group by a.ProductId) tr ON ts.Id = tr.ProductId");

        // tr is per product, not per location, so each location row subtracts the full product
        // total. For example, stock of 6 and 4 at two locations with 3 outstanding gives available
        // 3 and 1.
        columnDefinitions.Add($"ts.LocationId, tl.Name as LocationName, tl.ParentId as ParentLocationId, ts.Quantity, IsNull(tr.Quantity, 0) as TotalReservedQuantity, ts.Quantity - IsNull(tr.Quantity, 0) as AvailableQuantity");

        return "SELECT " + string.Join("\r\n, ", columnDefinitions) + subQuerySql;
    }

    /// <summary>
    /// The three keys together identify a row, since one reservation repeats once for each location
    /// holding the product.
    /// </summary>
    [Key]
    public abstract int ProductId { get; set; }
    [Key]
    public abstract int ReservationId { get; set; }
    [Key]
    public abstract int? LocationId { get; set; }
    public abstract int ProjectId { get; set; }
}
