/*
 * Holds one invoice line with its quantity, cost, price, discount, tax and claim fields, plus
 * return, package and export columns; every column except ID is nullable. An item is tied to its
 * invoice in two ways, the INVOICEID number and the INVOICE reference, and nothing here keeps them
 * in step. No member computes a value, so EXTENDED, GST_AMOUNT and the ORIGINAL_ columns hold
 * whatever the caller stored.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class INVOICE_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        /// <summary>
        /// INVOICEID is a separate scalar from the INVOICE property below, so changing one leaves
        /// the other as it was.
        /// </summary>
        public Nullable<long> INVOICEID { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        public string ITEM_BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// QTY is long? and UNITPRICE is decimal?, and long converts to decimal implicitly. So QTY
        /// * UNITPRICE compiles and gives a decimal?: 3 times 19.95m is 59.85m, and the result is
        /// null if either side is null.
        /// </summary>
        public Nullable<long> QTY { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        public Nullable<decimal> COSTINC { get; set; }
        public Nullable<decimal> UNITPRICE { get; set; }
        /// <summary>
        /// DISCOUNT_PERCENT is double? but ORIGINAL_DISCOUNT_PERCENT is decimal?, so copying one
        /// into the other needs an explicit cast.
        /// </summary>
        public Nullable<double> DISCOUNT_PERCENT { get; set; }
        public Nullable<decimal> DISCOUNT_AMOUNT { get; set; }
        public Nullable<decimal> EXTENDED { get; set; }
        public Nullable<long> STOCK_TYPE { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public Nullable<decimal> GST_AMOUNT { get; set; }
        public Nullable<decimal> SUPPLIER_LIST { get; set; }
        public string CHARGETO { get; set; }
        public Nullable<decimal> INSTIT_AMOUNT { get; set; }
        public Nullable<bool> DISPLAY { get; set; }
        public Nullable<bool> DISPLAY_UPDATE { get; set; }
        public Nullable<decimal> REBATE { get; set; }
        public Nullable<decimal> REBATE_PAID { get; set; }
        public string CLAIM_NUMBER { get; set; }
        public Nullable<double> INSPAY_NUMBER { get; set; }
        public Nullable<double> STOCK_ID { get; set; }
        public Nullable<long> LINK_ID { get; set; }
        public Nullable<long> LINK_ITEM_ID { get; set; }
        /// <summary>
        /// RETURN_TOTAL_QTY and the RETURNED_ ids point at other items and invoices by number only,
        /// with no reference properties behind them.
        /// </summary>
        public Nullable<long> RETURN_TOTAL_QTY { get; set; }
        public Nullable<long> RETURNED_INVITEM_ID { get; set; }
        public Nullable<long> RETURNED_INVOICE_ID { get; set; }
        public Nullable<bool> RESUBMIT { get; set; }
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        /// <summary>
        /// RETURN_TOTAL_APPLIED and its _C and _S forms are three separate amounts, and this class
        /// sets no rule among them.
        /// </summary>
        public Nullable<decimal> RETURN_TOTAL_APPLIED { get; set; }
        public Nullable<decimal> RETURN_TOTAL_APPLIED_C { get; set; }
        public Nullable<decimal> RETURN_TOTAL_APPLIED_S { get; set; }
        public Nullable<bool> DISCOUNT_ITEM { get; set; }
        public string HIXECPCODE { get; set; }
        public Nullable<decimal> HICBENAMOUNT { get; set; }
        public string SERVICEID { get; set; }
        public string HICPCIMESS { get; set; }
        public string HICSERVERR { get; set; }
        public Nullable<bool> HICPCIPAID { get; set; }
        public Nullable<bool> DONT_RETURN_QOH { get; set; }
        public Nullable<decimal> HCFBSTAM { get; set; }
        public Nullable<bool> HCFITMCLM { get; set; }
        public Nullable<bool> LINENUM { get; set; }
        public Nullable<long> HCFITMCLM2 { get; set; }
        public Nullable<long> LINENUM2 { get; set; }
        public Nullable<decimal> HCFGAP { get; set; }
        public Nullable<bool> BRAVAVEL_DISPLAY_REMOVED { get; set; }
        public Nullable<decimal> BELROZA_STAFFDISC { get; set; }
        public string BRAVAVEL_WAREHOUSE { get; set; }
        public string BRAVAVEL_RETURN_CHOICE { get; set; }
        /// <summary>
        /// These are the same flag and id export pairs as on INVOICE, each set independently.
        /// </summary>
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
        public Nullable<long> DISCOUNT_ITEM_ID { get; set; }
        public Nullable<bool> DISCOUNT_USED { get; set; }
        public string MWS_ASSESMENT_CODE { get; set; }
        public string MWS_ERROR_CODE { get; set; }
        public string MWS_ERROR_MESSAGE { get; set; }
        /// <summary>
        /// The ORIGINAL_ columns sit beside the live price fields but are plain auto-properties.
        /// They don't change when UNITPRICE, DISCOUNT_AMOUNT or EXTENDED change.
        /// </summary>
        public Nullable<decimal> ORIGINAL_UNITPRICE { get; set; }
        public Nullable<decimal> ORIGINAL_DISCOUNT_AMOUNT { get; set; }
        public Nullable<decimal> ORIGINAL_DISCOUNT_PERCENT { get; set; }
        public Nullable<decimal> ORIGINAL_EXTENDED { get; set; }
        public Nullable<decimal> ORIGINAL_GST_AMOUNT { get; set; }
        public Nullable<decimal> PACKAGE_DISCOUNT { get; set; }
        /// <summary>
        /// PACKAGE_ID and LINKED_PACKAGE_ID name packages by number only.
        /// </summary>
        public Nullable<long> PACKAGE_ID { get; set; }
        public Nullable<long> LINKED_PACKAGE_ID { get; set; }
        public Nullable<decimal> NPO_DISCOUNT_AMOUNT { get; set; }
        public Nullable<double> NPO_DISCOUNT_PERCENT { get; set; }
    
        /// <summary>
        /// The property is virtual and starts null. Setting it neither adds this item to the
        /// invoice's INVOICE_ITEMS set nor sets INVOICEID.
        /// </summary>
        public virtual INVOICE INVOICE { get; set; }
    }
}
