/*
 * Presents stock as one row per product and location, with quantities summed from ItemLocation
 * through Item. Saving a row does not write the view. Instead it compares the wanted quantity with
 * the current total and moves the difference into or out of the location through
 * ItemLocationView.Move, then reloads the row. Delete sets the quantity to zero and saves, which
 * moves the whole amount out.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Sydevan.Asms2.Views;

[View("view_Stock")]
public abstract class Stock : BusinessEntity
{
    /// <summary>
    /// Id is the smallest ItemLocation Id in the group. The HAVING clause drops product and
    /// location pairs whose summed quantity is zero.
    /// </summary>
    public static string GetSql(Sydevan.Data.Metadata.DbSchema schema)
    {
        return @"select 
    IsNull(Min(a.Id), 0) as Id,
    IsNull(PS10_Product, 0) as ProductId, 
	IsNull(PS1_Location, 0) as LocationId, 
	c.Name as LocationName,
	d.Name as ProductName,
	IsNull(convert(int, sum(P37_Quantity)), 0) as Quantity
from ItemLocation a
inner join Item b
	on a.PS17_Item = b.Id
inner join Location c
	on c.Id = a.PS1_Location
inner join Product d
	on d.Id = b.PS10_Product
group by PS10_Product, PS1_Location, c.Name, d.Name
having IsNull(convert(int, sum(P37_Quantity)), 0) != 0
";
    }

    public abstract int Id { get; set; }
    public abstract int ProductId { get; set; }
    public abstract int LocationId { get; set; }
    public abstract string ProductName { get; set; }
    public abstract string LocationName { get; set; }
    public abstract int Quantity { get; set; }
    /// <summary>
    /// MD5 of the JSON array of the four values, with the 16-byte digest used directly as the Guid.
    /// </summary>
    public override Guid GetCheckSum()
    {
        var crypt = MD5.Create();
        var encoding = UTF8Encoding.UTF8;
        return new Guid(crypt.ComputeHash(encoding.GetBytes(JsonConvert.SerializeObject(new object[] { Id, ProductId, LocationId, Quantity }))));
    }

    /// <summary>
    /// Resolves ProductId and LocationId from their names when they are 0, then returns another
    /// row's Id for the same product and location, or null.
    /// </summary>
    protected override object FindExistingId()
    {
        if (ProductId == 0)
        {
            if (string.IsNullOrWhiteSpace(this.ProductName))
                throw new InvalidOperationException("Product not found");

            ProductId = Asms2DbContext.GetThreadContext().Set<Product>().Where(x => x.Name == ProductName).Select(x => x.Id).First();
            if (ProductId == 0)
                throw new InvalidOperationException("Product not found: `" + ProductName + "`");
        }

        if (LocationId == 0)
        {
            if (string.IsNullOrWhiteSpace(this.LocationName))
                throw new InvalidOperationException("Location not found");

            LocationId = Asms2DbContext.GetThreadContext().Set<Location>().Where(x => x.Name == LocationName).Select(x => x.Id).First();
            if (string.IsNullOrWhiteSpace(LocationName))
                throw new InvalidOperationException("Location not found: `" + ProductName + "`");
        }

        // Excludes this row's own Id, so it finds a different matching row.
        return Asms2DbContext.GetThreadContext().Set<Stock>().Where(x => x.LocationId == LocationId && x.ProductId == ProductId && x.Id != Id).Select(x => (int?)x.Id).FirstOrDefault();
    }
    /// <summary>
    /// Save turns a target of zero into a removal of the whole current quantity.
    /// </summary>
    public override int Delete()
    {
        Quantity = 0;
        return Save();
    }

    /// <summary>
    /// Always returns 1.
    /// </summary>
    public override int Save()
    {
        if (Quantity < 0)
            throw new ArgumentException("Invalid negative quantity", nameof(Quantity));

        // The current total comes from the view. A missing row means the current quantity is 0.
        var stock = Asms2DbContext.GetThreadContext().Set<Stock>().FirstOrDefault(x => x.LocationId == LocationId && x.ProductId == ProductId);
        var current = stock?.Quantity ?? 0;
        // The difference between target and current. For example, current 7 and target 10 gives 3,
        // while current 7 and target 4 gives -3.
        var newQty = Quantity - current;
        var anyChange = false;

        // Removed
        if (newQty < 0)
        {
            var locationId = (int?)LocationId;
            var userName = ASMS2.Common.ConfigManager.UserName;
            // Moves -newQty units out of this location with no destination given. In the example
            // above this is 3 units.
            ItemLocation.ItemLocationView.Move(locationId, ItemLocation.ItemView.FindByProductId(ProductId, true), -newQty, null, userName, null, true, true, true);            
            anyChange = true;
        }
        else if (newQty > 0)
        {
            var locationId = (int?)LocationId;
            var userName = ASMS2.Common.ConfigManager.UserName;
            // Moves newQty units into this location with no source given.
            ItemLocation.ItemLocationView.Move(null, ItemLocation.ItemView.FindByProductId(ProductId, true), newQty, locationId, userName, null, true, true, true);           
            anyChange = true;
        }

        if (anyChange)
        {
            // Reloads the row to pick up its new Id and names. When the quantity reached zero, the
            // HAVING clause has dropped the row, so the fields are left unchanged.
            var newStock = Asms2DbContext.GetThreadContext().Set<Stock>().FirstOrDefault(x => x.LocationId == LocationId && x.ProductId == ProductId);
            if (newStock != null)
            {
                this.Id = newStock.Id;
                this.LocationName = newStock.LocationName;
                this.LocationId = newStock.LocationId;
                this.ProductName = newStock.ProductName;
                this.ProductId = newStock.ProductId;
            }
        }

        return 1;
    }
}
