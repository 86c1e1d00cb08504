/*
 * Holds one per-branch row for a SPECFRAME, with prices as nullable decimals, stock quantities as
 * nullable longs, sale and purchase dates, and flags. It matches SOLUTIONS_BRANCH in most fields,
 * but adds DISPLAY and ON_LOAN and has no INACTIVE flag.
 */
namespace SolneLia.Models
{
    using System;
    
    public class SPECFRAME_BRANCH
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// Nullable, and compared with SPECFRAME.ID by nothing in this class, so a row may carry a
        /// number that disagrees with its SPECFRAME object.
        /// </summary>
        public Nullable<long> SPECFRAMEID { get; set; }
        public Nullable<decimal> COSTINC { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        public Nullable<decimal> SELLINC { get; set; }
        public Nullable<decimal> MEMBER_SELLINC { get; set; }
        public Nullable<decimal> LISTPRICEEX { get; set; }
        public Nullable<decimal> RRPINC { get; set; }
        public Nullable<long> QOH { get; set; }
        public Nullable<long> REORDER_LEVEL { get; set; }
        public Nullable<long> REORDER_QUANTITY { get; set; }
        public Nullable<long> STOCK_COUNTED { get; set; }
        public Nullable<bool> COUNTED { get; set; }
        public Nullable<System.DateTime> LAST_SOLD { get; set; }
        public Nullable<System.DateTime> FIRST_PURCHASED { get; set; }
        public Nullable<System.DateTime> LAST_PURCHASED { get; set; }
        public Nullable<bool> CONSIGNMENT { get; set; }
        public Nullable<bool> DISPLAY { get; set; }
        public Nullable<bool> INVENTORY { get; set; }
        public Nullable<bool> FAVOURITE { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        /// <summary>
        /// ON_LOAN is a nullable long rather than a bool and is separate from QOH; nothing here
        /// subtracts one from the other.
        /// </summary>
        public Nullable<long> ON_LOAN { get; set; }
        public Nullable<System.DateTime> GM_PRICE_UPDATED { get; set; }
        public string BELROZA_STATUS { get; set; }
    
        public virtual SPECFRAME SPECFRAME { get; set; }
    }
}
