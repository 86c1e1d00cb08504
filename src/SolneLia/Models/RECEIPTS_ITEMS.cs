/*
 * Holds one payment line of a receipt, linked to its parent through both RECEIPT_ID and the
 * RECEIPT navigation property. The two links are set independently, so nothing here forces
 * RECEIPT_ID to equal RECEIPT.ID. Most values are nullable, so missing amounts and flags read as
 * null.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class RECEIPTS_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> RECEIPT_ID { get; set; }
        public string PAYMENT_TYPE { get; set; }
        public string CARD_TYPE { get; set; }
        public string PAYMENT_DESCRIPTION { get; set; }
        /// <summary>
        /// AMOUNT, CASHOUT, CONS_AMOUNT, DISP_AMOUNT and CHANGE are separate stored values. This
        /// class does not check that CONS_AMOUNT plus DISP_AMOUNT matches AMOUNT.
        /// </summary>
        public Nullable<decimal> AMOUNT { get; set; }
        public Nullable<decimal> CASHOUT { get; set; }
        public Nullable<decimal> CONS_AMOUNT { get; set; }
        public Nullable<decimal> DISP_AMOUNT { get; set; }
        public string CHEQUE_NO { get; set; }
        public string BSB { get; set; }
        public string ACCOUNT_NO { get; set; }
        public string DRAWER { get; set; }
        /// <summary>
        /// Banking is tracked twice, once for CONS_ and once for DISP_, and each has its own flag
        /// and ID.
        /// </summary>
        public Nullable<bool> CONS_BANKED { get; set; }
        public Nullable<long> CONS_BANKED_ID { get; set; }
        public Nullable<bool> DISP_BANKED { get; set; }
        public Nullable<long> DISP_BANKED_ID { get; set; }
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        public Nullable<bool> TYRO_PROCESSED { get; set; }
        public Nullable<decimal> CHANGE { get; set; }
        public string TRANS_REF_NUMBER { get; set; }
        public string TRANS_AUTH_NUMBER { get; set; }
        public Nullable<decimal> ROUNDING { get; set; }
        public Nullable<decimal> GST_CONS { get; set; }
        public Nullable<decimal> GST_DISP { get; set; }
        public Nullable<decimal> GST { get; set; }
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
        public string VOUCHER_TYPE { get; set; }
        public Nullable<long> VOUCHER_TYPE_ID { get; set; }
    
        /// <summary>
        /// Navigation to the owning RECEIPT. It is virtual, so a subclass may override it.
        /// </summary>
        public virtual RECEIPT RECEIPT { get; set; }
    }
}
