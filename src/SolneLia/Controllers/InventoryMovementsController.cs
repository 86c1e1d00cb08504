/*
 * Exposes inventory movement audit rows over OData for reading only. The collection action
 * authenticates the caller and projects each QOH_AUDIT row into an InventoryMovementsModel. The
 * keyed action narrows that same query to one ID. Both return deferred queries, so OData options
 * are applied on top of the projection rather than after loading every row.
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
    public class InventoryMovementsController : BaseODataController
    {
        /// <summary>
        /// EnableQuery applies the request's OData options, such as $filter and $select, to the
        /// returned query, and limits $expand nesting to five levels.
        /// </summary>
        [EnableQuery(MaxExpansionDepth = 5)]
        public IQueryable<InventoryMovementsModel> GetInventoryMovements()
        {
            // Runs before the query is built, so every request passes this check first, including
            // one made through the keyed Get.
            AuthenticateUser("056", HttpMethodType.Get);
            return db.QOH_AUDIT.Select(b => new InventoryMovementsModel
            {
                ID = b.ID,
                DATE_ADDED = b.DATE_ADDED,
                DATE_EDITED = b.DATE_EDITED,
                ADJUSTMENT_REASON = b.ADJUSTMENT_REASON,
                BARCODE = b.BARCODE,
                BRANCH_IDENTIFIER = b.BRANCH_IDENTIFIER,
                CONSIGNMENT = b.CONSIGNMENT,
                TRANSFER_BRANCH_IDENTIFIER = b.TRANSFER_BRANCH_IDENTIFIER,
                INVENTORY_DESCRIPTION = b.INVENTORY_DESCRIPTION,
                INVENTORY_TYPE = b.INVENTORY_TYPE,
                DISPLAY = b.DISPLAY,
                SUPPLIER_IDENTIFIER = b.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = b.SUPPLIER_STOCK_CODE,
                POST_QOH = b.POST_QOH,
                PRE_QOH = b.PRE_QOH,
                TYPE = b.TYPE,
                QTY = b.QTY,
                USER_ADDED = b.USER_ADDED,
                USER_EDITED = b.USER_EDITED
            });
        }

        [EnableQuery(MaxExpansionDepth = 5)]
        public SingleResult<InventoryMovementsModel> Get([FromODataUri] long key)
        {
            // Reuses the collection query, so the same check and field mapping apply; the ID
            // filter is added to the projection, and SingleResult returns the match as one entity
            // rather than as a collection.
            return SingleResult.Create(GetInventoryMovements().Where(e => e.ID.Equals(key)));
        }
    }
}
