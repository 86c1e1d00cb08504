/*
 * Plain data holder for one stock item's barcode, description and quantity.
 */
namespace SolneLia.Controllers
{
    internal class StockItemBranch
    {
        public string Barcode { get; set; }

        public string Description { get; set; }

        public long Qty { get; set; }
    }
}
