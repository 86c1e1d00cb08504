/*
 * Serves stock returns over OData. The collection action checks the caller, then maps each stock
 * return that has at least one item, together with its items, into response models. The keyed
 * action reuses that query and filters it by ID, so both actions apply the same check and the same
 * mapping.
 */
using Microsoft.AspNet.OData;
using Newtonsoft.Json;
using SolneLia.Models;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class InventoryReturnsController : BaseODataController
    {
        public IQueryable<InventoryReturnsModel> GetInventoryReturns()
        {
            // Runs before the query is built, so each request made through either action is
            // checked first.
            AuthenticateUser("044", Common.Utils.Http.HttpMethodType.Get);

            try
            {
                // The query stays unexecuted here, so OData options such as filter or top still
                // run in the database. Returns with no items are left out. In each item, a null
                // stock ID, stock type, price or quantity becomes 0, and a null tax flag becomes
                // false.
                var inventoryReturn = db.STOCK_RETURN
                .Where(invetoryReturn => invetoryReturn.STOCK_RETURN_ITEMS.Any()).AsQueryable()
                .Select(i => new InventoryReturnsModel
                {
                    ID = i.ID,
                    DATE_ADDED = i.DATE_ADDED,
                    DATE_EDITED = i.DATE_EDITED,
                    BRANCH_IDENTIFIER = i.BRANCH_IDENTIFIER,
                    COMMENTS = i.COMMENTS,
                    CREDIT_DATE = i.RETURN_CREDIT_DATE,
                    CREDIT_ENT_DATE = i.RETURN_CREDIT_ENT_DATE,
                    CREDITNOTE_NO = i.RETURN_CREDITNOTE_NO,
                    FREIGHT_EXGST = i.RETURN_FREIGHT_EXGST,
                    FREIGHT_INCGST = i.RETURN_FREIGHT_INCGST,
                    FREIGHT_IS_GST = i.RETURN_FREIGHT_IS_GST,
                    OTHERITEM_AMOUNTEX = i.RETURN_OTHERITEM_AMOUNTEX,
                    OTHERITEM_AMOUNTINC = i.RETURN_OTHERITEM_AMOUNTINC,
                    OTHERITEM_DETAILS = i.RETURN_OTHERITEM_DETAILS,
                    OTHERITEM_IS_GST = i.RETURN_OTHERITEM_IS_GST,
                    REFERENCE = i.REFERENCE,
                    RETURN_DATE = i.RETURN_DATE,
                    RETURN_TYPE_ID = (int?)i.RETURN_TYPE,
                    SUB_TOTAL = i.SUB_TOTAL,
                    SUPPLIER_IDENTIFIER = i.SUPPLIER_IDENTIFIER,
                    TOTAL = i.TOTAL,
                    TOTAL_GST = i.TOTAL_GST,
                    USER_ADDED = i.USER_ADDED,
                    USER_EDITED = i.USER_EDITED,
                    ITEMS = i.STOCK_RETURN_ITEMS.Select(sri => new InventoryReturnItemsModel
                    {
                        ID = (long)(sri.STOCK_ID ?? 0),
                        UNIQUE_ITEM_ID = sri.ID,
                        EXTENDED_PRICEEX = (decimal?)(sri.EXTENDEDEX ?? default(decimal)),
                        STOCK_TYPE_ID = (int)(sri.STOCK_TYPE ?? 0),
                        LIST_PRICEEX = (decimal?)sri.LIST_PRICEEX ?? default(decimal),
                        IS_TAXABLE = (bool?)(sri.IS_GST ?? false),
                        QTY = (int?)(int)(sri.QTY ?? 0)
                    }).AsQueryable()
                });

                return inventoryReturn;
            }
            catch(NullReferenceException nrex)
            {
            }

            // Reached only when the catch block has run; the caller then gets null.
            return null;
        }

        public SingleResult<InventoryReturnsModel> Get([FromODataUri] long key)
        {
            // Filters the same projection, so a return without items has no match under its key.
            var inventoryReturn = GetInventoryReturns().Where(i => i.ID.Equals(key));

            // Wraps the zero or one matching row so OData can still apply query options to it.
            return SingleResult.Create(inventoryReturn);
        }
    }
}
