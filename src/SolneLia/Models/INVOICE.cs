/*
 * Holds one invoice record as a plain property bag: a long ID, six bookkeeping columns, money
 * totals, claim and deposit fields, and a collection of its line items. No member computes or
 * validates anything, so every total, flag and link is only as consistent as the code that fills
 * it. The constructor gives INVOICE_ITEMS an empty set, and each INVOICE_ITEMS object points back
 * through its own INVOICE property. These are separate properties, and nothing here keeps the two
 * sides matched.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class INVOICE
    {
        /// <summary>
        /// Starts the item collection as an empty HashSet so a new invoice can take items through
        /// INVOICE_ITEMS.Add straight away, and adding the same item object twice keeps one entry.
        /// The public setter can still replace the set, including with null, after which calling
        /// Add throws NullReferenceException.
        /// </summary>
        public INVOICE()
        {
            this.INVOICE_ITEMS = new HashSet<INVOICE_ITEMS>();
        }
    
        /// <summary>
        /// ID is the only non-nullable scalar here, so a new instance holds 0 until something
        /// assigns it.
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// DATE_ADDED through TIMESTMP are the same six columns that the other models here carry.
        /// Nothing in this class fills them, so they stay null unless the caller sets them.
        /// </summary>
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> TYPE { get; set; }
        public string REFERENCE { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        public Nullable<System.DateTime> SALE_DATE { get; set; }
        public Nullable<System.DateTime> DUE_DATE { get; set; }
        /// <summary>
        /// The money totals are decimal? and combine with lifted operators. For example, NET_TOTAL
        /// 100m plus a null SALES_TAX gives null, not 100, so sums need GetValueOrDefault() or ?? 0
        /// wherever a part may be missing. No member checks that TOTAL matches any sum of the other
        /// figures.
        /// </summary>
        public Nullable<decimal> NET_TOTAL { get; set; }
        public Nullable<decimal> SALES_TAX { get; set; }
        public Nullable<decimal> DISCOUNT { get; set; }
        public Nullable<decimal> SUB_TOTAL { get; set; }
        public Nullable<decimal> TOTAL { get; set; }
        /// <summary>
        /// The INSTIT_ figures form a second set of net, tax, discount and total amounts. They are
        /// independent properties, and nothing ties them to the first set.
        /// </summary>
        public Nullable<decimal> INSTIT_NET { get; set; }
        public Nullable<decimal> INSTIT_TAX { get; set; }
        public Nullable<decimal> INSTIT_DISCOUNT { get; set; }
        public Nullable<decimal> INSTIT_TOTAL { get; set; }
        /// <summary>
        /// Charged and paid amounts are kept as CONS and STOCK pairs. Any balance, such as
        /// STOCK_CHARGED minus STOCK_PAID, is left to callers and follows the same null rule as the
        /// totals.
        /// </summary>
        public Nullable<decimal> CONS_CHARGED { get; set; }
        public Nullable<decimal> CONS_PAID { get; set; }
        public Nullable<decimal> STOCK_CHARGED { get; set; }
        public Nullable<decimal> STOCK_PAID { get; set; }
        public string COMMENT { get; set; }
        public Nullable<decimal> STOCK_SUBTOTAL { get; set; }
        public Nullable<decimal> INSTIT_SUBTOTAL { get; set; }
        public Nullable<long> ORDER_TYPE { get; set; }
        public Nullable<long> ORDERID { get; set; }
        public Nullable<decimal> CONSULT_TOTAL { get; set; }
        public Nullable<decimal> DESPENSE_TOTAL { get; set; }
        /// <summary>
        /// GST_RATE is double while the amounts are decimal, and C# won't mix the two implicitly.
        /// Code needs an explicit cast, for example NET_TOTAL * (decimal?)GST_RATE, which is still
        /// null if either side is null.
        /// </summary>
        public Nullable<double> GST_RATE { get; set; }
        /// <summary>
        /// LINKED_ID and LINKED_TYPE are meant to be read together, since the id alone doesn't say
        /// which kind of record it names. Nothing forces both to be set at once.
        /// </summary>
        public Nullable<long> LINKED_ID { get; set; }
        public string LINKED_TYPE { get; set; }
        public Nullable<long> DISCOUNTID { get; set; }
        public Nullable<long> PATIENTID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        public string USER_IDENTIFIER { get; set; }
        /// <summary>
        /// Each export flag has a matching id column, and nothing here keeps a true flag paired
        /// with a set id.
        /// </summary>
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        public Nullable<System.DateTime> ORIG_EXAM_DATE { get; set; }
        public string ONLINE_CLAIMINGSERVICE_TEXT { get; set; }
        public string DVAREASON { get; set; }
        /// <summary>
        /// The claim and lodgement flags are bool?, so a test needs == true or GetValueOrDefault().
        /// A null flag counts as neither true nor false.
        /// </summary>
        public Nullable<bool> HICAPS_CLAIMED { get; set; }
        public Nullable<long> EXAM_ID { get; set; }
        public string HICSERVTXT { get; set; }
        public string HICREFTYP { get; set; }
        public string HICREFVAL { get; set; }
        public Nullable<bool> HICPRNLODG { get; set; }
        public Nullable<System.DateTime> HICLODGEDT { get; set; }
        public string SDDREASON { get; set; }
        public Nullable<bool> HICCLAIMED { get; set; }
        public string HICRESULT { get; set; }
        public Nullable<bool> TYRO_CLAIMED { get; set; }
        public Nullable<decimal> RETURN_APPLIED_AMOUNT { get; set; }
        public string STANDARD_TEXT { get; set; }
        public Nullable<bool> WAS_CASHSALE { get; set; }
        /// <summary>
        /// The deposit and deposit refund columns hold their own amount, date, pay type, banked
        /// flag and export flag and id inside the invoice. They link to banking records only by id
        /// number, with no reference properties.
        /// </summary>
        public Nullable<bool> DEPOSIT_GIVEN { get; set; }
        public Nullable<long> DEPOSIT_BANKED_ID { get; set; }
        public Nullable<decimal> DEPOSIT_AMOUNT { get; set; }
        public Nullable<System.DateTime> DEPOSIT_DATE { get; set; }
        public string DEPOSIT_PAYTYPE { get; set; }
        public string DEPOSIT_PAYMENT_DESCRIPTION { get; set; }
        public string DEPOSIT_CARDTYPE { get; set; }
        public Nullable<bool> DEPOSIT_BANKED { get; set; }
        public Nullable<bool> DEPOSIT_EXPORTED { get; set; }
        public Nullable<long> DEPOSIT_EXPORTED_ID { get; set; }
        public Nullable<decimal> DEPOSIT_REFUND_AMOUNT { get; set; }
        public Nullable<long> DEPOSIT_REFUND_BANKED_ID { get; set; }
        public Nullable<System.DateTime> DEPOSIT_REFUND_DATE { get; set; }
        public string DEPOSIT_REFUND_PAYTYPE { get; set; }
        public string DEPOSIT_REFUND_PAYMENT_DESCRIPTION { get; set; }
        public Nullable<bool> DEPOSIT_REFUND_BANKED { get; set; }
        public Nullable<bool> REFUND_EXPORTED { get; set; }
        public Nullable<long> REFUND_EXPORTED_ID { get; set; }
        public string HEALTH_FUND_IDENTIFIER { get; set; }
        public Nullable<long> RETURN_REASON_ID { get; set; }
        public Nullable<bool> TOUCHCORP_CLAIMED { get; set; }
        public Nullable<bool> TOUCHCORP_CANCELLED { get; set; }
        public Nullable<bool> TOUCHCORP_VOIDED { get; set; }
        public Nullable<long> BACKDATE_ID { get; set; }
        public string BRAVAVEL_RETURN_TYPE { get; set; }
        public Nullable<bool> HCFCLAIMED { get; set; }
        public Nullable<bool> HCFLODGED { get; set; }
        public string BELROZA_REWARD_CARDNO { get; set; }
        public string BRAVAVEL_WAREHOUSE { get; set; }
        public Nullable<bool> WHITECOAT_CLAIMED { get; set; }
        /// <summary>
        /// The _C and _D columns repeat the export flag and id pattern for the invoice, the deposit
        /// and the refund. Each pair is set independently of the plain EXPORTED pair.
        /// </summary>
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
        public Nullable<bool> DEPOSIT_EXPORTED_C { get; set; }
        public Nullable<long> DEPOSIT_EXPORTED_ID_C { get; set; }
        public Nullable<bool> DEPOSIT_EXPORTED_D { get; set; }
        public Nullable<long> DEPOSIT_EXPORTED_ID_D { get; set; }
        public Nullable<bool> REFUND_EXPORTED_C { get; set; }
        public Nullable<long> REFUND_EXPORTED_ID_C { get; set; }
        public Nullable<bool> REFUND_EXPORTED_D { get; set; }
        public Nullable<long> REFUND_EXPORTED_ID_D { get; set; }
        public string MWS_CLAIMID { get; set; }
        public string MWS_RESPONSE { get; set; }
        public string MWS_MESSAGE_ID { get; set; }
        public string MWS_CORRELATION_ID { get; set; }
        public Nullable<System.DateTime> EXPIRE_DATE { get; set; }
        public string CBA_TRANSACTION_GUID { get; set; }
        public Nullable<System.DateTime> COLLECTED_DATE { get; set; }
    
        /// <summary>
        /// The property is virtual, so a derived type can override its getter and setter. Adding an
        /// item to this set doesn't fill that item's INVOICEID or INVOICE; the caller must set
        /// those on the item.
        /// </summary>
        public virtual ICollection<INVOICE_ITEMS> INVOICE_ITEMS { get; set; }
    }
}
