/*
 * Holds one line of a stock arrival: the item's barcode and codes, quantity, discounts, list, sell
 * and cost prices with and without GST, and export and job-order links. It belongs to a header
 * through STOCK_ARRIVAL_ID and the STOCK_ARRIVAL reference. These are separate auto-properties, so
 * setting one does not update the other, and code that moves a line between arrivals has to set
 * both.
 */
namespace SolneLia.Models
{
    using System;
    
    public class STOCK_ARRIVAL_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> STOCK_ARRIVAL_ID { get; set; }
        public string BARCODE { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string COMMENT { get; set; }
        public Nullable<long> QTY { get; set; }
        public string ITEM_COMMENT { get; set; }
        public Nullable<double> DISCOUNT_PERCENT { get; set; }
        public Nullable<decimal> DISCOUNT_DOLLAR_EX { get; set; }
        public Nullable<decimal> DISCOUNT_DOLLAR_INC { get; set; }
        public Nullable<decimal> LIST_PRICEEX { get; set; }
        public Nullable<decimal> SELL_PRICEINC { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        public Nullable<decimal> COSTINC { get; set; }
        public Nullable<decimal> GST { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public Nullable<decimal> EXTENDEDEX { get; set; }
        public Nullable<bool> BARCODE_QUEUE { get; set; }
        public Nullable<bool> DISPLAY_STOCK { get; set; }
        public Nullable<long> LINKED_ID { get; set; }
        public Nullable<double> STOCK_TYPE { get; set; }
        /// <summary>
        /// STOCK_ID and STOCK_TYPE are double here but long on STOCK_TRANSACTIONS. Values moved
        /// between them need a cast, and a cast to long truncates.
        /// </summary>
        public Nullable<double> STOCK_ID { get; set; }
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        public Nullable<long> EQ_JOB_NUM { get; set; }
        public string EQ_PONUM { get; set; }
        public Nullable<long> EQ_POID { get; set; }
        public Nullable<long> EQ_POQTY { get; set; }
        public Nullable<long> EQ_POLINE { get; set; }
        public Nullable<long> EQ_JOB_TYPE { get; set; }
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
    
        /// <summary>
        /// Declared virtual, so a derived class can override how the owning arrival is read or
        /// stored.
        /// </summary>
        public virtual STOCK_ARRIVAL STOCK_ARRIVAL { get; set; }
    }
}
