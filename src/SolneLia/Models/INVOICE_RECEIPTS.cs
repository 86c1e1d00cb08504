/*
 * Links one receipt to one invoice through INVOICE_ID and RECEIPT_ID, and splits the money into
 * due and paid amounts for CONS and STOCK. Outstanding amounts aren't stored, and CONS_DUE minus
 * CONS_PAID gives null if either one is null.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class INVOICE_RECEIPTS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<System.DateTime> INVOICE_DATE { get; set; }
        public Nullable<long> INVOICE_ID { get; set; }
        public Nullable<long> RECEIPT_ID { get; set; }
        public Nullable<decimal> CONS_DUE { get; set; }
        public Nullable<decimal> STOCK_DUE { get; set; }
        public Nullable<decimal> CONS_PAID { get; set; }
        public Nullable<decimal> STOCK_PAID { get; set; }
    }
}
