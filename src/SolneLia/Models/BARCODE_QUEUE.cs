/*
 * Plain property bag for one barcode queue entry, holding a stock reference, barcode, description,
 * quantity, include flag, branch and stock type, plus audit stamps.
 */
namespace SolneLia.Models
{
    using System;
    
    
    public class BARCODE_QUEUE
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> STOCK_ID { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// BarcodeQueueItemsModel holds QTY as a non-nullable int, so copying from here needs a
        /// cast and a default for null.
        /// </summary>
        public Nullable<long> QTY { get; set; }
        public Nullable<bool> INCLUDE { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
    }
}
