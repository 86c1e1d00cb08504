/*
 * Serves purchase orders with their line items as OData query results. GetPurchaseOrders calls
 * AuthenticateUser, then builds a deferred query that keeps only orders having items and projects
 * each order and its items into API models. Get(key) narrows that same query by ID, so it inherits
 * the same access call, item filter and null defaults.
 */
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using SolneLia.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class PurchaseOrdersController : BaseODataController
    {
        /// <summary>
        /// Returns an unexecuted IQueryable, so callers can add further operators, as Get does,
        /// before any database round trip.
        /// </summary>
        public IQueryable<PurchaseOrdersModel> GetPurchaseOrders()
        {
            // The code string and GET method are passed as given, ahead of building the query.
            AuthenticateUser("025", Common.Utils.Http.HttpMethodType.GET);

            // Orders with no items are dropped. Nullable columns get defaults: a null TOTAL
            // becomes 0, and item STOCK_ID, STOCK_TYPE, DISCOUNT_PERCENT, LIST_PRICEEX, QTY and
            // EXTENDEDEX become 0. A null STOCK_TYPE therefore gives STOCK_TYPE_ID 0. Items are
            // matched with a null PURCHASE_ORDER_ID read as 0, so such items only join an order
            // whose ID is 0.
            var purchaseOrders = db.PURCHASE_ORDER.Where(purchaseOrder => purchaseOrder.PURCHASE_ORDER_ITEMS.Any() == true).Select(
                purchaseOrder => new PurchaseOrdersModel
                {
                    ID = purchaseOrder.ID,
                    DATE_ADDED = purchaseOrder.DATE_ADDED,
                    DATE_EDITED = purchaseOrder.DATE_EDITED,
                    BRANCH_IDENTIFIER = purchaseOrder.BRANCH_IDENTIFIER_INVOICE,
                    ABN_INVOICE = purchaseOrder.BRANCH_ABN_INVOICE,
                    ADDRESS_DELIVERY = purchaseOrder.BRANCH_ADDRESS_DELIVERY,
                    ADDRESS_INVOICE = purchaseOrder.BRANCH_ADDRESS_INVOICE,
                    NAME_DELIVERY = purchaseOrder.BRANCH_NAME_DELIVERY,
                    NAME_INVOICE = purchaseOrder.BRANCH_NAME_INVOICE,
                    POSTCODE_DELIVERY = purchaseOrder.BRANCH_POSTCODE_DELIVERY,
                    POSTCODE_INVOICE = purchaseOrder.BRANCH_POSTCODE_INVOICE,
                    STATE_DELIVERY = purchaseOrder.BRANCH_STATE_DELIVERY,
                    STATE_INVOICE = purchaseOrder.BRANCH_STATE_INVOICE,
                    SUBURB_DELIVERY = purchaseOrder.BRANCH_SUBURB_DELIVERY,
                    SUBURB_INVOICE = purchaseOrder.BRANCH_SUBURB_INVOICE,
                    COMMENTS = purchaseOrder.COMMENTS,
                    IDENTIFIER = purchaseOrder.IDENTIFIER,
                    ORDERED_DATE = purchaseOrder.ORDERED_DATE,
                    SPECTACLE_LENS_ORDER_ID = purchaseOrder.ORDERID,
                    PURCHASE_DATE = purchaseOrder.PURCHASE_DATE,
                    PURCHASE_ORDER_STATUS = purchaseOrder.PURCHASE_ORDER_STATUS,
                    REFERENCE = purchaseOrder.REFERENCE,
                    SUPPLIER_IDENTIFIER = purchaseOrder.SUPPLIER_IDENTIFIER,
                    TOTAL = purchaseOrder.TOTAL ?? 0,
                    USER_ADDED = purchaseOrder.USER_ADDED,
                    USER_EDITED = purchaseOrder.USER_EDITED,
                    ITEMS = db.PURCHASE_ORDER_ITEMS.Where(poi => (poi.PURCHASE_ORDER_ID ?? 0).Equals(purchaseOrder.ID)).Select(poi =>
                        new PurchaseOrderItemsModel
                        {
                            ID = poi.ID,
                            STOCK_ITEM_ID = poi.STOCK_ID ?? 0,
                            STOCK_TYPE_ID = (int) (poi.STOCK_TYPE ?? 0),
                            DATE_REQUIRED = poi.DATE_REQUIRED,
                            DISCOUNT_PERCENT = poi.DISCOUNT_PERCENT ?? 0,
                            LIST_PRICEEX = poi.LIST_PRICEEX ?? 0,
                            QTY = (int?) (poi.QTY ?? 0),
                            EXTENDED_PRICEEX = (poi.EXTENDEDEX ?? 0),
                            ITEM_COMMENT = poi.ITEM_COMMENT
                        })
                }
            );

            // Nothing has run yet; the query executes when enumerated.
            return purchaseOrders;
        }

        /// <summary>
        /// Get a single Purchase Order by its key
        /// </summary>
        public SingleResult<PurchaseOrdersModel> Get([FromODataUri] long key)
        {
            // The result is empty both when no order has this ID and when the order exists but has
            // no items.
            return SingleResult.Create(GetPurchaseOrders().Where(cl => cl.ID.Equals(key)));
        }
    }
}
