/*
 * Holds one received stock delivery from a supplier as a header record. It records who created and
 * edited it, the invoice and arrival details, freight and other charges with and without GST,
 * totals, export flags and job links. Its line items are in STOCK_ARRIVAL_ITEMS, and each item
 * points back through its STOCK_ARRIVAL_ID and STOCK_ARRIVAL reference. The class has no logic
 * beyond properties. Every value other than ID is nullable, so an unset field reads as null rather
 * than zero or false.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public class STOCK_ARRIVAL
    {
        /// <summary>
        /// Starts STOCK_ARRIVAL_ITEMS as an empty HashSet, so items can be added to a new instance
        /// without a null check. The set compares by reference because STOCK_ARRIVAL_ITEMS does not
        /// override Equals or GetHashCode. Adding the same object twice keeps one entry, but two
        /// separate objects with the same ID are both kept.
        /// </summary>
        public STOCK_ARRIVAL()
        {
            this.STOCK_ARRIVAL_ITEMS = new HashSet<STOCK_ARRIVAL_ITEMS>();
        }
    
        /// <summary>
        /// This is not nullable, so a new instance holds 0 until a value is assigned.
        /// </summary>
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string INVOICE_NUMBER { get; set; }
        public string REFERENCE { get; set; }
        public Nullable<System.DateTime> ARRIVAL_DATE { get; set; }
        public Nullable<System.DateTime> INVOICE_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string OTHERITEM_DETAILS { get; set; }
        public Nullable<bool> OTHERITEM_IS_GST { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTEX { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTINC { get; set; }
        public Nullable<bool> FREIGHT_IS_GST { get; set; }
        public Nullable<decimal> FREIGHT_EXGST { get; set; }
        public Nullable<decimal> FREIGHT_INCGST { get; set; }
        public Nullable<decimal> DISCOUNT { get; set; }
        public Nullable<decimal> TOTAL_GST { get; set; }
        /// <summary>
        /// ARRIVAL_TYPE, GST_RATE and STOCK_TYPE are double while the job fields are long. Copying
        /// one of them into a long needs an explicit cast, which drops any fractional part (2.7
        /// becomes 2).
        /// </summary>
        public Nullable<double> ARRIVAL_TYPE { get; set; }
        public Nullable<bool> FROM_PURCH_ORDER { get; set; }
        public string PURCH_ORDER_NUM { get; set; }
        public Nullable<double> GST_RATE { get; set; }
        public Nullable<double> STOCK_TYPE { get; set; }
        public Nullable<decimal> SUB_TOTAL { get; set; }
        public Nullable<decimal> TOTAL { get; set; }
        public Nullable<decimal> PAID { get; set; }
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        public Nullable<long> PREMIER_BFB_NO { get; set; }
        public Nullable<bool> FROM_JOB { get; set; }
        public Nullable<long> JOB_TYPE { get; set; }
        public Nullable<long> JOB_ID { get; set; }
        public Nullable<bool> EQ_COMPLETED { get; set; }
        public Nullable<System.DateTime> EQ_EXP_DATE { get; set; }
        public Nullable<long> EQ_JOB_NUM { get; set; }
        public Nullable<bool> EQ_HOLD { get; set; }
        public string EQ_PONUM { get; set; }
        public string EQ_COM_STAFF { get; set; }
        public Nullable<long> EQ_JOB_TYPE { get; set; }
        public Nullable<System.DateTime> EQ_JOB_DATE { get; set; }
        public Nullable<bool> EQ_HOLD_OVRR { get; set; }
        public Nullable<bool> EQ_STAFF_JOB { get; set; }
        public string BRAVAVEL_DELIVERY_DOCKET { get; set; }
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
        public Nullable<long> PROACCOUNTS_ID { get; set; }
        public Nullable<long> TOTAL_TAX_CALCULATION { get; set; }
        public string EINVOICE { get; set; }
        public Nullable<System.DateTime> EINVOICE_DATE { get; set; }
    
        public virtual ICollection<STOCK_ARRIVAL_ITEMS> STOCK_ARRIVAL_ITEMS { get; set; }
    }
}
