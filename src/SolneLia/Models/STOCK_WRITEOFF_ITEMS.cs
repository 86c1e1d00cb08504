/*
 * Holds one written-off line: the item code, description, quantity and cost excluding tax, linked
 * to its write-off by WRITEOFF_ID.
 */
namespace SolneLia.Models
{
    using System;
    
    public class STOCK_WRITEOFF_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> WRITEOFF_ID { get; set; }
        public string ITEM { get; set; }
        public string DESCRIPTION { get; set; }
        public Nullable<double> QTY { get; set; }
        public Nullable<decimal> COSTEXTAX { get; set; }
        /// <summary>
        /// STOCKTYPE and STOCKID are double here but long on STOCK_TRANSFER_ITEMS, so matching or
        /// copying them across needs a cast.
        /// </summary>
        public Nullable<double> STOCKTYPE { get; set; }
        public Nullable<double> STOCKID { get; set; }
    }
}
