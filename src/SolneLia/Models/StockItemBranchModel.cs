namespace SolneLia.Models
{
    /// <summary>The branch fields that every stock item shares, named in stock transaction descriptions.</summary>
    public class StockItemBranchModel
    {
        public long QOH { get; set; }
        public decimal COSTINC { get; set; }
        public decimal COSTEX { get; set; }
        public decimal SELLINC { get; set; }
        public decimal MEMBER_SELLINC { get; set; }
        public decimal LISTPRICEEX { get; set; }
        public decimal RRPINC { get; set; }
        public bool CONSIGNMENT { get; set; }
        public bool DISPLAY { get; set; }
        public bool INVENTORY { get; set; }
        public bool FAVOURITE { get; set; }
    }
}
