/*
 * Holds the header of a stock transfer between two branches. It records the transfer date, source
 * and destination branch, the user who made it, a reason and comment, and whether, when and by
 * whom it was received. Its lines are STOCK_TRANSFER_ITEMS rows that point here through
 * TRANSFERID; this class holds no collection of them.
 */
namespace SolneLia.Models
{
    using System;
    
    public class STOCK_TRANSFERS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<System.DateTime> TRANSFER_DATE { get; set; }
        public string FROM_BRANCH { get; set; }
        public string TO_BRANCH { get; set; }
        public string COMMENT { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public Nullable<bool> RECEIVED { get; set; }
        public string RECEIVED_USER_IDENTIFIER { get; set; }
        public Nullable<System.DateTime> RECEIVED_DATE { get; set; }
        public string TRANSFER_REASON { get; set; }
        public Nullable<long> INVOICE_ID { get; set; }
    }
}
