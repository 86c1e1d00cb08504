/*
 * Holds one receipt row together with its line items, which the constructor starts as an empty
 * set. Each RECEIPTS_ITEMS can point back through both RECEIPT_ID and RECEIPT, but nothing here
 * keeps the two sides in step. Almost every column is nullable, so absent amounts, flags and dates
 * read as null rather than zero or false. No value is derived from another, so callers must write
 * related totals together. The class is partial, so further members may be declared elsewhere.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class RECEIPT
    {
        public RECEIPT()
        {
            // Starting with an empty set lets callers add items without a null check. Assigning
            // null to the property later brings that case back. A HashSet keeps one copy when the
            // same instance is added twice.
            this.RECEIPTS_ITEMS = new HashSet<RECEIPTS_ITEMS>();
        }
    
        /// <summary>
        /// The key is non-nullable, so a new receipt reads 0 until it is assigned.
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// The audit stamps and user strings are never filled in by this class.
        /// </summary>
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        /// <summary>
        /// PAYABLE, PAID, DUE and CHANGE are independent. For example, setting PAYABLE to 100 and
        /// PAID to 120 leaves DUE and CHANGE null until the caller sets them.
        /// </summary>
        public Nullable<decimal> PAYABLE { get; set; }
        public Nullable<decimal> PAID { get; set; }
        public Nullable<decimal> DUE { get; set; }
        public Nullable<decimal> CHANGE { get; set; }
        public Nullable<long> PATIENT_ID { get; set; }
        public Nullable<System.DateTime> RECEIPT_DATE { get; set; }
        public string REFERENCE { get; set; }
        public string USER_IDENTIFIER { get; set; }
        /// <summary>
        /// The three GST fields are stored separately, and GST_TOTAL is not summed from the other
        /// two here.
        /// </summary>
        public Nullable<decimal> GST_TOTAL { get; set; }
        public Nullable<decimal> GST_CONS { get; set; }
        public Nullable<decimal> GST_DISP { get; set; }
        /// <summary>
        /// Each of the ten TOT_ columns from here has an _INCGST and an _EXGST partner below, in
        /// the same order. TOT_VOU at the end has neither partner.
        /// </summary>
        public Nullable<decimal> TOT_CON { get; set; }
        public Nullable<decimal> TOT_FRM { get; set; }
        public Nullable<decimal> TOT_SUN { get; set; }
        public Nullable<decimal> TOT_SLE { get; set; }
        public Nullable<decimal> TOT_SLA { get; set; }
        public Nullable<decimal> TOT_SLT { get; set; }
        public Nullable<decimal> TOT_CLE { get; set; }
        public Nullable<decimal> TOT_CLT { get; set; }
        public Nullable<decimal> TOT_SOL { get; set; }
        public Nullable<decimal> TOT_OTH { get; set; }
        /// <summary>
        /// The inclusive and exclusive variants are stored values, not computed from the base
        /// column, so all three must be written together to stay in step.
        /// </summary>
        public Nullable<decimal> TOT_CON_INCGST { get; set; }
        public Nullable<decimal> TOT_FRM_INCGST { get; set; }
        public Nullable<decimal> TOT_SUN_INCGST { get; set; }
        public Nullable<decimal> TOT_SLE_INCGST { get; set; }
        public Nullable<decimal> TOT_SLA_INCGST { get; set; }
        public Nullable<decimal> TOT_SLT_INCGST { get; set; }
        public Nullable<decimal> TOT_CLE_INCGST { get; set; }
        public Nullable<decimal> TOT_CLT_INCGST { get; set; }
        public Nullable<decimal> TOT_SOL_INCGST { get; set; }
        public Nullable<decimal> TOT_OTH_INCGST { get; set; }
        public Nullable<decimal> TOT_CON_EXGST { get; set; }
        public Nullable<decimal> TOT_FRM_EXGST { get; set; }
        public Nullable<decimal> TOT_SUN_EXGST { get; set; }
        public Nullable<decimal> TOT_SLE_EXGST { get; set; }
        public Nullable<decimal> TOT_SLA_EXGST { get; set; }
        public Nullable<decimal> TOT_SLT_EXGST { get; set; }
        public Nullable<decimal> TOT_CLE_EXGST { get; set; }
        public Nullable<decimal> TOT_CLT_EXGST { get; set; }
        public Nullable<decimal> TOT_SOL_EXGST { get; set; }
        public Nullable<decimal> TOT_OTH_EXGST { get; set; }
        public Nullable<long> TYPE { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        /// <summary>
        /// PREPAYMENT is a flag and PREPAYMENT_USED an amount, and no check links the two.
        /// </summary>
        public Nullable<bool> PREPAYMENT { get; set; }
        public Nullable<decimal> PREPAYMENT_USED { get; set; }
        public string PROVIDED_CHANGE_TYPE { get; set; }
        /// <summary>
        /// REFUND_ID is a bare key with no navigation property, so loading the related row is left
        /// to the caller.
        /// </summary>
        public Nullable<long> REFUND_ID { get; set; }
        /// <summary>
        /// EXPORTED and BANKED each pair a flag with an ID. A set flag with a null ID, or the
        /// reverse, is not prevented.
        /// </summary>
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        public Nullable<bool> BANKED { get; set; }
        public Nullable<long> BANKED_ID { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string CLAIM_NUMBER { get; set; }
        public Nullable<long> INSTITUTION_PAYMENT_ID { get; set; }
        public string STANDARD_TEXT { get; set; }
        public Nullable<bool> WAS_CASHSALE { get; set; }
        public Nullable<long> BACKDATE_ID { get; set; }
        public Nullable<decimal> ROUNDING { get; set; }
        public string AFTERPAY_REFERENCE_ID { get; set; }
        /// <summary>
        /// This is a string, as are the later REFUND_DATE and COMPLETED_AT fields, while
        /// LATGEN_EXPIRY is a DateTime. Comparing or sorting these strings needs parsing first.
        /// </summary>
        public string AFTERPAY_COMPLETED_AT { get; set; }
        public string AFTERPAY_REQUEST_ID { get; set; }
        public string AFTERPAY_PREAPPROVAL_CODE { get; set; }
        public string AFTERPAY_TOUCH_ID { get; set; }
        public Nullable<bool> AFTERPAY_REFUNDED { get; set; }
        public string AFTERPAY_REFUND_ID { get; set; }
        /// <summary>
        /// The _C and _D suffixes repeat the EXPORTED and EXPORTED_ID pair, and the same three
        /// pairs appear on RECEIPTS_ITEMS.
        /// </summary>
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
        public string LATGEN_TOKEN { get; set; }
        public string LATGEN_REFERENCE { get; set; }
        public string LATGEN_STATUSURL { get; set; }
        public Nullable<decimal> LATGEN_COMM_AMOUNT { get; set; }
        public Nullable<System.DateTime> LATGEN_EXPIRY { get; set; }
        public string LATGEN_MERCH_REFERENCE { get; set; }
        public string OPENPAY_ORDERID { get; set; }
        public Nullable<long> OPENPAY_BLACKLISTMATCH { get; set; }
        public string OPENPAY_ORDERSTATUS { get; set; }
        public string OPENPAY_PLANSTATUS { get; set; }
        public Nullable<decimal> OPENPAY_RETAILER_AM { get; set; }
        public string LATGEN_REFUND_DATE { get; set; }
        public Nullable<bool> LATGEN_REFUNDED { get; set; }
        public string LATGEN_REFUND_ID { get; set; }
        public string LATGEN_REFUND_REF { get; set; }
        public string OPENPAY_REFUND_DATE { get; set; }
        public Nullable<bool> OPENPAY_REFUNDED { get; set; }
        public string OPENPAY_REFUND_ID { get; set; }
        public string OPENPAY_REFUND_REF { get; set; }
        public string LATGEN_COMPLETED_AT { get; set; }
        public string OPENPAY_COMPLETED_AT { get; set; }
        public Nullable<decimal> TOT_VOU { get; set; }
    
        /// <summary>
        /// Readers should not assume this is non-null, because any caller can replace the
        /// constructor's empty set.
        /// </summary>
        public virtual ICollection<RECEIPTS_ITEMS> RECEIPTS_ITEMS { get; set; }
    }
}
