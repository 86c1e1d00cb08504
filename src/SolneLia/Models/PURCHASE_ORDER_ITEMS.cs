/*
 * Holds one purchase order line: the stock it refers to by barcode, supplier code and IDs, ordered
 * and received quantities, QOH and reorder level, discounts, the EX price fields and a required
 * date.
 */
using System;

namespace SolneLia.Models
{
    public class PURCHASE_ORDER_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        /// <summary>
        /// PURCHASE_ORDER_ID and the PURCHASE_ORDER reference below both name the parent order.
        /// Setting one does not update the other.
        /// </summary>
        public Nullable<long> PURCHASE_ORDER_ID { get; set; }
        public string BARCODE { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public Nullable<long> QTY { get; set; }
        public Nullable<long> QTY_RECEIVED { get; set; }
        public Nullable<long> QOH { get; set; }
        public Nullable<long> REORDER_LEVEL { get; set; }
        public string ITEM_COMMENT { get; set; }
        public Nullable<System.DateTime> DATE_REQUIRED { get; set; }
        /// <summary>
        /// DISCOUNT_PERCENT is a double while the money fields are decimal. C# has no implicit
        /// conversion between the two, so arithmetic mixing them needs an explicit cast.
        /// </summary>
        public Nullable<double> DISCOUNT_PERCENT { get; set; }
        public Nullable<decimal> DISCOUNT_DOLLAR { get; set; }
        public Nullable<decimal> LIST_PRICEEX { get; set; }
        public Nullable<decimal> SELL_PRICEEX { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        /// <summary>
        /// EXTENDEDEX is stored rather than computed from QTY, price and discount, so it reflects
        /// whatever value was last written.
        /// </summary>
        public Nullable<decimal> EXTENDEDEX { get; set; }
        public Nullable<long> STOCK_TYPE { get; set; }
        public Nullable<long> LINKED_ID { get; set; }
        public Nullable<long> STOCK_ID { get; set; }
        public Nullable<long> EQ_ARRQTY { get; set; }
    
        public virtual PURCHASE_ORDER PURCHASE_ORDER { get; set; }
    }
}
