/*
 * Holds one line of a stock transfer: the item code, description, colour, quantity and cost
 * excluding tax. It is linked to its transfer only by the plain TRANSFERID value, with no
 * navigation property.
 */
namespace SolneLia.Models
{
    using System;
    
    public class STOCK_TRANSFER_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> TRANSFERID { get; set; }
        public Nullable<long> STOCKID { get; set; }
        public string ITEM { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// QTY is a double here, while arrival and return lines use long quantities.
        /// </summary>
        public Nullable<double> QTY { get; set; }
        public Nullable<decimal> COSTEXTAX { get; set; }
        public string COLOUR_DESCR { get; set; }
        public Nullable<long> STOCKTYPE { get; set; }
    }
}
