/*
 * Records one rebate payment against an invoice, linking patient, invoice, receipt, invoice item
 * and credit by id numbers only, with no reference properties. PAYMENT_DATE and PAID_AMOUNT are
 * nullable, so a row can exist with no amount or date recorded.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class INVOICE_REBATE_PAYMENTS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> PATIENT_ID { get; set; }
        public Nullable<long> INVOICE_ID { get; set; }
        public Nullable<long> RECEIPT_ID { get; set; }
        public Nullable<long> INVOICE_ITEM_ID { get; set; }
        public string CLAIMNUM { get; set; }
        public Nullable<long> INSPAYCODE { get; set; }
        public Nullable<System.DateTime> PAYMENT_DATE { get; set; }
        public Nullable<decimal> PAID_AMOUNT { get; set; }
        public Nullable<long> CREDIT_ID { get; set; }
    }
}
