/*
 * Holds one return of stock to a supplier as a header record. It records dates, credit note
 * details, other-item and freight charges with and without GST, totals, export flags, and links
 * back to the arrival and to job or order records. Its lines are the STOCK_RETURN_ITEMS
 * collection, which the constructor starts empty. Apart from ID, every value is nullable, so
 * fields that were never set read as null.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public class STOCK_RETURN
    {
        /// <summary>
        /// Creates an empty HashSet that compares by reference. The collection is therefore not
        /// null on a new instance, and the same item object can be held only once.
        /// </summary>
        public STOCK_RETURN()
        {
            this.STOCK_RETURN_ITEMS = new HashSet<STOCK_RETURN_ITEMS>();
        }
    
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string REFERENCE { get; set; }
        public Nullable<System.DateTime> RETURN_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string RETURN_CREDITNOTE_NO { get; set; }
        public Nullable<System.DateTime> RETURN_CREDIT_ENT_DATE { get; set; }
        public Nullable<System.DateTime> RETURN_CREDIT_DATE { get; set; }
        public string RETURN_OTHERITEM_DETAILS { get; set; }
        /// <summary>
        /// RETURN_OTHERITEM_GST is a string while RETURN_OTHERITEM_IS_GST below is a bool. They are
        /// separate properties, and nothing here keeps them consistent.
        /// </summary>
        public string RETURN_OTHERITEM_GST { get; set; }
        public Nullable<decimal> RETURN_OTHERITEM_AMOUNTEX { get; set; }
        public Nullable<decimal> RETURN_OTHERITEM_AMOUNTINC { get; set; }
        public Nullable<bool> RETURN_OTHERITEM_IS_GST { get; set; }
        public Nullable<decimal> RETURN_FREIGHT_EXGST { get; set; }
        public Nullable<decimal> RETURN_FREIGHT_INCGST { get; set; }
        public Nullable<bool> RETURN_FREIGHT_IS_GST { get; set; }
        public Nullable<decimal> TOTAL_GST { get; set; }
        public Nullable<double> RETURN_TYPE { get; set; }
        /// <summary>
        /// GST_RATE is decimal here but double on STOCK_ARRIVAL, so copying a rate from an arrival
        /// needs an explicit conversion.
        /// </summary>
        public Nullable<decimal> GST_RATE { get; set; }
        public Nullable<double> STOCK_TYPE { get; set; }
        public Nullable<decimal> SUB_TOTAL { get; set; }
        public Nullable<decimal> TOTAL { get; set; }
        public Nullable<decimal> PAID { get; set; }
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        public Nullable<long> PREMIER_CREDIT_NO { get; set; }
        /// <summary>
        /// STOCK_ARRIVAL_ID and STOCK_ARRIVAL_INVOICE_NUMBER are plain values with no navigation
        /// property, so the related arrival is not reachable through this class.
        /// </summary>
        public Nullable<long> STOCK_ARRIVAL_ID { get; set; }
        public string STOCK_ARRIVAL_INVOICE_NUMBER { get; set; }
        public Nullable<System.DateTime> EQ_EXPDATE { get; set; }
        public Nullable<bool> EQ_HOLD { get; set; }
        public string EQ_INVNUM { get; set; }
        public Nullable<long> EQ_INVID { get; set; }
        public string EQ_PONUM { get; set; }
        public Nullable<long> EQ_POID { get; set; }
        public Nullable<long> EQ_JOBNUM { get; set; }
        public Nullable<long> EQ_JOBTYPE { get; set; }
        public Nullable<System.DateTime> EQ_JOBDATE { get; set; }
        public Nullable<bool> EQ_CREDIT_APPLIED { get; set; }
        public Nullable<long> EQ_CREDIT_ID { get; set; }
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
    
        public virtual ICollection<STOCK_RETURN_ITEMS> STOCK_RETURN_ITEMS { get; set; }
    }
}
