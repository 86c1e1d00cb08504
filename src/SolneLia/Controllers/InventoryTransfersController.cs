/*
 * Serves stock transfers over OData, with each STOCK_TRANSFERS row projected into a model and its
 * line items nested as ITEMS. The collection action authenticates the caller and builds the query,
 * and the keyed action filters that query by transfer ID. Several nullable source columns are
 * replaced with defaults in the projection.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Newtonsoft.Json.Linq;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class InventoryTransfersController : BaseODataController
    {
        [EnableQuery(MaxExpansionDepth = 5)]
        public IQueryable<InventoryTransfersModel> GetInventoryTransfers()
        {
            AuthenticateUser("057", HttpMethodType.Get);
            // A transfer whose RECEIVED flag is null is reported as not received. Line items are
            // matched to the transfer by TRANSFERID through a correlated subquery inside the
            // projection. In each item, missing numbers become 0 and missing text becomes an empty
            // string, so a line with a null STOCKID reports ID 0. COLOUR_DESCRIPTION is passed
            // through unchanged and may be null.
            return db.STOCK_TRANSFERS.Select(invetoryTransfer => new InventoryTransfersModel
            {
                ID = invetoryTransfer.ID,
                DATE_ADDED = invetoryTransfer.DATE_ADDED,
                DATE_EDITED = invetoryTransfer.DATE_EDITED,
                COMMENT = invetoryTransfer.COMMENT,
                FROM_BRANCH_IDENTIFIER = invetoryTransfer.FROM_BRANCH,
                INVOICE_ID = invetoryTransfer.INVOICE_ID,
                IS_RECEIVED = invetoryTransfer.RECEIVED ?? false,
                RECEIVED_USER_IDENTIFIER = invetoryTransfer.RECEIVED_USER_IDENTIFIER,
                TO_BRANCH_IDENTIFIER = invetoryTransfer.TO_BRANCH,
                TRANSFER_DATE = invetoryTransfer.TRANSFER_DATE,
                TRANSFER_REASON = invetoryTransfer.TRANSFER_REASON,
                RECEIVED_DATE = invetoryTransfer.RECEIVED_DATE,
                USER_ADDED = invetoryTransfer.USER_ADDED,
                USER_EDITED = invetoryTransfer.USER_EDITED,
                ITEMS = db.STOCK_TRANSFER_ITEMS.Where(sti => sti.TRANSFERID == invetoryTransfer.ID).Select(sti => new InventoryTransferItemsModel
                {
                    ID = sti.STOCKID ?? 0,
                    DESCRIPTION = sti.DESCRIPTION ?? "",
                    COLOUR_DESCRIPTION = sti.COLOUR_DESCR,
                    COSTEXTAX = sti.COSTEXTAX ?? 0,
                    ITEM_BARCODE = sti.ITEM ?? "",
                    STOCK_TYPE_ID = sti.STOCKTYPE ?? 0,
                    QTY = sti.QTY ?? 0
                }).AsQueryable()
            });
        }

        [EnableQuery(MaxExpansionDepth = 5)]
        public SingleResult<InventoryTransfersModel> Get([FromODataUri] long key)
        {
            // Filters the full collection query by ID, so authentication and item nesting match
            // the list action.
            return SingleResult.Create(GetInventoryTransfers().Where(i => i.ID.Equals(key)));
        }
    }
}
