/*
 * Records one change to stock on hand: the branch and location, a type and description, and the
 * stock item by type, ID and code. It also holds the reason for the change and a current quantity
 * on hand.
 */
namespace SolneLia.Models
{
    using System;
    
    public class STOCK_TRANSACTIONS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
        public string TYPE { get; set; }
        public string LOCATION { get; set; }
        public Nullable<long> LOCATION_ID { get; set; }
        /// <summary>
        /// STOCK_TYPE and STOCKID are long here, unlike the double fields on the arrival, return
        /// and write-off item classes.
        /// </summary>
        public Nullable<long> STOCK_TYPE { get; set; }
        public Nullable<long> STOCKID { get; set; }
        public string ITEM_CODE { get; set; }
        public string QOH_CHANGE_REASON { get; set; }
        public string BRANCH_LOCATION { get; set; }
        public Nullable<long> CURRENT_QOH { get; set; }
    }
}
