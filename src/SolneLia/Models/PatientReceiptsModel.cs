/*
 * Shapes for a patient receipt. The header carries audit fields, amounts paid and due, a reference
 * and a branch. It also holds two queryable child sets: payment lines by payment type, and the
 * invoices the receipt is applied to, whose due and paid amounts are split into CONS and STOCK.
 */
using System;

namespace SolneLia.Models
{
    public class PatientReceiptsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        /// <summary>
        /// PAID and DUE are nullable, so a receipt with no amount recorded reads as null, not zero.
        /// </summary>
        public decimal? PAID { get; set; }
        public long? TYPE_ID { get; set; }
        public decimal? DUE { get; set; }
        public long? PATIENT_ID { get; set; }
        public DateTime? RECEIPT_DATE { get; set; }
        public string REFERENCE { get; set; }
        public long OPTOMETRIST_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// Both child sets are queries that run only when enumerated, and each is null unless it is
        /// assigned.
        /// </summary>
        public System.Linq.IQueryable<PatientReceiptItemsModel> RECEIPT_ITEMS { get; set; }
        public System.Linq.IQueryable<InvoiceReceiptsModel> INVOICE_RECEIPTS { get; set; }
    }

    public class PatientReceiptItemsModel
    {
        public long ID { get; set; }
        public string PAYMENT_TYPE_CODE { get; set; }
        public decimal? AMOUNT { get; set; }
        /// <summary>
        /// CASHOUT sits beside AMOUNT on each payment line and, like it, may be null.
        /// </summary>
        public decimal? CASHOUT { get; set; }
        public long? VOUCHER_TYPE_ID { get; set; }
    }

    public class InvoiceReceiptsModel
    {
        public long ID { get; set; }
        public DateTime? INVOICE_DATE { get; set; }
        /// <summary>
        /// INVOICE_ID is nullable, so an entry may name no invoice.
        /// </summary>
        public long? INVOICE_ID { get; set; }
        public decimal? CONS_DUE { get; set; }
        public decimal? STOCK_DUE { get; set; }
        public decimal? CONS_PAID { get; set; }
        public decimal? STOCK_PAID { get; set; }
    }
}
