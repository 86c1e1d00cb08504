/*
 * Defines three shapes for purchase orders. PurchaseOrdersModel is a list-style order with audit
 * stamps, TOTAL and a queryable set of lines. PurchaseOrderModel is a leaner single order with a
 * List of lines and no audit stamps or TOTAL. PurchaseOrderItemsModel is the line shape both use.
 * Unlike PURCHASE_ORDER, both orders keep one BRANCH_IDENTIFIER, drop the BRANCH_ prefix from the
 * invoice and delivery fields and have no delivery ABN, so code copying between them must pair the
 * fields by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SolneLia.Models
{

    /// <summary>
    /// A list-style order shape that carries audit stamps and TOTAL, and has
    /// SPECTACLE_LENS_ORDER_ID where PURCHASE_ORDER has ORDERID.
    /// </summary>
    public class PurchaseOrdersModel
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string IDENTIFIER { get; set; }
        public string REFERENCE { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string NAME_INVOICE { get; set; }
        public string ADDRESS_INVOICE { get; set; }
        public string SUBURB_INVOICE { get; set; }
        public string STATE_INVOICE { get; set; }
        public string POSTCODE_INVOICE { get; set; }
        public string ABN_INVOICE { get; set; }
        public string NAME_DELIVERY { get; set; }
        public string ADDRESS_DELIVERY { get; set; }
        public string SUBURB_DELIVERY { get; set; }
        public string STATE_DELIVERY { get; set; }
        public string POSTCODE_DELIVERY { get; set; }
        public Nullable<System.DateTime> PURCHASE_DATE { get; set; }
        public Nullable<System.DateTime> ORDERED_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string PURCHASE_ORDER_STATUS { get; set; }
        public Nullable<decimal> TOTAL { get; set; }
        public Nullable<long> SPECTACLE_LENS_ORDER_ID { get; set; }
        /// <summary>
        /// IQueryable, so the lines can stay unevaluated until enumerated. Enumerating them more
        /// than once can run the underlying query again.
        /// </summary>
        public IQueryable<PurchaseOrderItemsModel> ITEMS { get; set; }
    }

    /// <summary>
    /// A single-order shape with no audit stamps and no TOTAL, so a total has to come from
    /// elsewhere or be worked out from the lines.
    /// </summary>
    public class PurchaseOrderModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string REFERENCE { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string NAME_INVOICE { get; set; }
        public string ADDRESS_INVOICE { get; set; }
        public string SUBURB_INVOICE { get; set; }
        public string STATE_INVOICE { get; set; }
        public string POSTCODE_INVOICE { get; set; }
        public string ABN_INVOICE { get; set; }
        public string NAME_DELIVERY { get; set; }
        public string ADDRESS_DELIVERY { get; set; }
        public string SUBURB_DELIVERY { get; set; }
        public string STATE_DELIVERY { get; set; }
        public string POSTCODE_DELIVERY { get; set; }
        public Nullable<System.DateTime> PURCHASE_DATE { get; set; }
        public Nullable<System.DateTime> ORDERED_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string PURCHASE_ORDER_STATUS { get; set; }
        public Nullable<long> SPECTACLE_LENS_ORDER_ID { get; set; }
        /// <summary>
        /// A List, already materialised, and null until set because no constructor creates it.
        /// </summary>
        public List<PurchaseOrderItemsModel> ITEMS { get; set; }
    }

    /// <summary>
    /// A line shape that refers to stock only by STOCK_ITEM_ID and STOCK_TYPE_ID. Unlike
    /// PURCHASE_ORDER_ITEMS, it has no barcode, supplier code, received quantity or parent order
    /// ID.
    /// </summary>
    public class PurchaseOrderItemsModel
    {
        public long ID { get; set; }
        public long STOCK_ITEM_ID { get; set; }
        /// <summary>
        /// A non-nullable int, while PURCHASE_ORDER_ITEMS.STOCK_TYPE is a nullable long, so an
        /// unset value reads 0 here and converting that way needs a cast.
        /// </summary>
        public int STOCK_TYPE_ID { get; set; }
        /// <summary>
        /// A nullable int, while PURCHASE_ORDER_ITEMS.QTY is a nullable long, so copying that way
        /// needs a cast and a value beyond int range will not fit.
        /// </summary>
        public Nullable<int> QTY { get; set; }
        public Nullable<System.DateTime> DATE_REQUIRED { get; set; }
        public string ITEM_COMMENT { get; set; }
        public Nullable<double> DISCOUNT_PERCENT { get; set; }
        public Nullable<decimal> LIST_PRICEEX { get; set; }
        /// <summary>
        /// Named EXTENDED_PRICEEX here but EXTENDEDEX on PURCHASE_ORDER_ITEMS, and stored rather
        /// than computed from QTY, price and discount.
        /// </summary>
        public Nullable<decimal> EXTENDED_PRICEEX { get; set; }
    }
}
