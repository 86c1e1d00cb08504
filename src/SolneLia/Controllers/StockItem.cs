/*
 * Holds one stock line as a plain data object with settable properties and a parameterless
 * constructor, so it can be filled by an object initialiser or a deserializer.
 */
using System;
using Common.ReferenceData;

namespace SolneLia.Controllers
{
    public class StockItem
    {
        public string Barcode { get; set; }
        public string SupplierStockCode { get; set; }
        public string Description { get; set; }
        public StockType StockType { get; set; }
        public long StockId { get; set; }
        public decimal ListPriceEx { get; set; }
        public decimal SellPriceInc { get; set; }
        public long Qty { get; set; }
        public DateTime? DateRequired { get; set; }
        public double DiscountPercent { get; set; }
        public string ItemComment { get; set; }
        public bool IsTaxable { get; set; }
        public bool IsDisplay { get; set; }
        /// <summary>
        /// Declared dynamic, so member access on it is resolved at run time, and a wrong member
        /// name fails then instead of at compile time.
        /// </summary>
        public dynamic ItemBranch { get; set; }

        public StockItem() { }

    }
}
