/*
 * Publishes stock arrival records, each with its line items, as a read-only OData feed.
 * GetInventoryArrivals first checks the caller and then builds a projection of every STOCK_ARRIVAL
 * row into an InventoryArrivalsModel, renaming some columns on the way, such as JOB_ID to
 * ORDER_ID. Get reuses that projection and filters it by ID, so both endpoints share the same
 * check and the same output shape. Both return unexecuted queries, so EnableQuery can apply the
 * client's filter, sort and paging before the database is read.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Web.Http;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    /// <summary>
    /// The db context and AuthenticateUser are inherited, because neither is declared in this
    /// class.
    /// </summary>
    public class InventoryArrivalsController : BaseODataController
    {
        [EnableQuery]
        public IQueryable<InventoryArrivalsModel> GetInventoryArrivals()
        {
            // The check runs before the query is built, so single-key lookups through Get pass
            // through it too.
            AuthenticateUser("021", HttpMethodType.Get);

            // Null item columns are replaced with defaults. For example, an item with a null QTY,
            // STOCK_ID and IS_GST comes out with QTY 0, ID 0 and IS_TAXABLE false. A null
            // ITEM_COMMENT stays null.
            return db.STOCK_ARRIVAL.Select(
                invetoryArrival => new InventoryArrivalsModel()
                {
                    ID = invetoryArrival.ID,
                    DATE_ADDED = invetoryArrival.DATE_ADDED,
                    DATE_EDITED = invetoryArrival.DATE_EDITED,
                    BRANCH_IDENTIFIER = invetoryArrival.BRANCH_IDENTIFIER,
                    ARRIVAL_DATE = invetoryArrival.ARRIVAL_DATE,
                    ARRIVAL_TYPE = (int?) invetoryArrival.ARRIVAL_TYPE,
                    COMMENTS = invetoryArrival.COMMENTS,
                    DISCOUNT = invetoryArrival.DISCOUNT,
                    FREIGHT_EXGST = invetoryArrival.FREIGHT_EXGST,
                    FREIGHT_INCGST = invetoryArrival.FREIGHT_INCGST,
                    FREIGHT_IS_GST = invetoryArrival.FREIGHT_IS_GST,
                    FROM_PURCH_ORDER = invetoryArrival.FROM_PURCH_ORDER,
                    INVOICE_DATE = invetoryArrival.INVOICE_DATE,
                    INVOICE_NUMBER = invetoryArrival.INVOICE_NUMBER,
                    ORDER_ID = invetoryArrival.JOB_ID,
                    ORDER_TYPE = (int?) invetoryArrival.JOB_TYPE,
                    OTHERITEM_AMOUNTEX = invetoryArrival.OTHERITEM_AMOUNTEX,
                    OTHERITEM_AMOUNTINC = invetoryArrival.OTHERITEM_AMOUNTINC,
                    OTHERITEM_DETAILS = invetoryArrival.OTHERITEM_DETAILS,
                    OTHERITEM_IS_GST = invetoryArrival.OTHERITEM_IS_GST,
                    PURCH_ORDER_ID = invetoryArrival.PURCH_ORDER_NUM,
                    REFERENCE = invetoryArrival.REFERENCE,
                    SUB_TOTAL = invetoryArrival.SUB_TOTAL,
                    SUPPLIER_IDENTIFIER = invetoryArrival.SUPPLIER_IDENTIFIER,
                    TOTAL = invetoryArrival.TOTAL,
                    TOTAL_GST = invetoryArrival.TOTAL_GST,
                    USER_ADDED = invetoryArrival.USER_ADDED,
                    USER_EDITED = invetoryArrival.USER_EDITED,
                    ITEMS = invetoryArrival.STOCK_ARRIVAL_ITEMS.Select(sai => new InventoryArrivalItemsModel()
                    {
                        ID = (long)(sai.STOCK_ID ?? 0),
                        UNIQUE_ITEM_ID = sai.ID,
                        STOCK_TYPE_ID = (int)(sai.STOCK_TYPE ?? 0),
                        DISCOUNT_PERCENT = sai.DISCOUNT_PERCENT ?? 0,
                        LIST_PRICEEX = sai.LIST_PRICEEX ?? 0,
                        QTY = (int?)(sai.QTY ?? 0),
                        IS_TAXABLE = sai.IS_GST ?? false,
                        EXTENDED_PRICEEX = sai.EXTENDEDEX ?? 0,
                        ITEM_COMMENT = sai.ITEM_COMMENT
                    }).AsQueryable()
                }
            );
        }

        [EnableQuery]
        public SingleResult<InventoryArrivalsModel> Get([FromODataUri] long key)
        {
            // Equals on the projected ID is applied inside the query, so the filter runs in the
            // database. If no row matches, SingleResult holds nothing and the client gets a
            // not-found response.
            return SingleResult.Create(GetInventoryArrivals().Where(i => i.ID.Equals(key)));
        }
    }
}
