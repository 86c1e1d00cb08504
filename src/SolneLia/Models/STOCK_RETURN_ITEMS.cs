/*
 * Holds one line of a stock return. It records the barcode, description, quantity, prices and cost
 * excluding GST, the GST flag and amount, stock links, and fields tied to job, invoice and credit
 * records. The owning return is reached through STOCK_RETURN_ID and the virtual STOCK_RETURN
 * reference, which are set independently of each other.
 */
namespace SolneLia.Models
{
    using System;
    
    public class STOCK_RETURN_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> STOCK_RETURN_ID { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public Nullable<long> QTY { get; set; }
        public Nullable<decimal> LIST_PRICEEX { get; set; }
        /// <summary>
        /// Unlike STOCK_ARRIVAL_ITEMS, a return line has an ex-GST sell price and no inc-GST cost
        /// or discount fields. Copying an arrival line into a return line can therefore map only
        /// the fields they share.
        /// </summary>
        public Nullable<decimal> SELL_PRICEEX { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        public Nullable<decimal> GST { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public Nullable<decimal> EXTENDEDEX { get; set; }
        public Nullable<double> STOCK_TYPE { get; set; }
        public Nullable<long> LINKED_ID { get; set; }
        public Nullable<double> STOCK_ID { get; set; }
        public Nullable<bool> EXPORTED { get; set; }
        public Nullable<long> EXPORTED_ID { get; set; }
        public string EQ_PONUM { get; set; }
        public Nullable<long> EQ_JOBNUM { get; set; }
        public string EQ_INVNUM { get; set; }
        public Nullable<long> EQ_ORDQTY { get; set; }
        public Nullable<long> EQ_JOBTYPE { get; set; }
        public Nullable<bool> EQ_CREDIT_APPLIED { get; set; }
        public Nullable<long> EQ_CREDIT_ID { get; set; }
        public Nullable<long> EQ_CREDIT_QTY { get; set; }
        public Nullable<bool> EXPORTED_C { get; set; }
        public Nullable<long> EXPORTED_ID_C { get; set; }
        public Nullable<bool> EXPORTED_D { get; set; }
        public Nullable<long> EXPORTED_ID_D { get; set; }
    
        public virtual STOCK_RETURN STOCK_RETURN { get; set; }
    }
}
