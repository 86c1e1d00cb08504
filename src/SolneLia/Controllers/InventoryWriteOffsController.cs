/*
 * Serves stock write-off records over OData as read-only projections. The list query maps each
 * write-off row to an InventoryWriteOffsModel and nests its item rows. The single-record endpoint
 * filters that same query by key, so both endpoints share one projection and the same
 * authentication call.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;

namespace SolneLia.Controllers
{
    public class InventoryWriteOffsController : BaseODataController
    {
        public IQueryable<InventoryWriteOffsModel> GetInventoryWriteOffs()
        {
            // Called before the query is built, so the key lookup below goes through the same
            // check.
            AuthenticateUser("058", HttpMethodType.GET);

            return db.STOCK_WRITEOFFS
                .Select(invetoryWriteOff => new InventoryWriteOffsModel
                {
                    ID = invetoryWriteOff.ID,
                    DATE_ADDED = invetoryWriteOff.DATE_ADDED,
                    DATE_EDITED = invetoryWriteOff.DATE_EDITED,
                    BRANCH_IDENTIFIER = invetoryWriteOff.BRANCH_IDENTIFIER,
                    COMMENT = invetoryWriteOff.COMMENT,
                    WRITEOFF_DATE = invetoryWriteOff.WRITEOFF_DATE,
                    WRITEOFF_REASON = invetoryWriteOff.WRITE_OFF_REASON,
                    USER_IDENTIFIER = invetoryWriteOff.USER,
                    USER_ADDED = invetoryWriteOff.USER_ADDED,
                    USER_EDITED = invetoryWriteOff.USER_EDITED,
                    ITEMS = db.STOCK_WRITEOFF_ITEMS.Where(swi => swi.WRITEOFF_ID == invetoryWriteOff.ID)
                    .Select(swi => new InventoryWriteOffItemsModel
                    {
                        ID = (long)(swi.STOCKID ?? 0),
                        DESCRIPTION = swi.DESCRIPTION ?? "",
                        COSTEXTAX = swi.COSTEXTAX ?? 0,
                        ITEM_BARCODE = swi.ITEM ?? "",
                        STOCK_TYPE_ID = swi.STOCKTYPE ?? 0,
                        QTY = swi.QTY ?? 0
                    }).AsQueryable()
                });
        }

        public SingleResult<InventoryWriteOffsModel> Get([FromODataUri] long key)
        {
            // Filtering the shared query reuses its projection, and a key that matches nothing
            // gives an empty SingleResult.
            return SingleResult.Create(GetInventoryWriteOffs().Where(i => i.ID.Equals(key)));
        }
    }
}
