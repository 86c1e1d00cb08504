/*
 * Minimal queue entry with the IDs, a branch and a STOCK_TYPE that reads as 0 when unset.
 */
namespace SolneLia.Models
{
    public class BarcodeQueueItemModel
    {
        public long ID { get; set; }
        public long STOCK_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public int STOCK_TYPE { get; set; }
    }
}
