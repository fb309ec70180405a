/*
 * Stock totals for a product; Available subtracts Reserved, floored at zero.
 */
namespace Sydevan.Asms2.ItemLocation
{
    public class ProductAvailability
    {
        public int Total { get; set; }

        public int Reserved { get; set; }

        public int Available => Total < Reserved ? 0 : Total - Reserved;
    }
}
