/*
 * Exposes the barcode queue as a read-only OData feed by projecting each BARCODE_QUEUE row into
 * BarcodeQueueItemsModel with null columns replaced by defaults. The single-item GET filters that
 * same projection by ID.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using Common.Utils.Http;

namespace SolneLia.Controllers
{
    public class BarcodeQueueItemsController : BaseODataController
    {
        // GET: OData/BarcodeQueueItems
        public IQueryable<BarcodeQueueItemsModel> GetBarcodeQueueItems()
        {
            
            AuthenticateUser("016", HttpMethodType.Get);

            // A null INCLUDE becomes false, and null QTY or STOCK_ID become 0, with QTY narrowed
            // to int. Returning IQueryable lets OData query options run against this projection.
            return db.BARCODE_QUEUE.Select(barcodeQueue => new BarcodeQueueItemsModel
            {
                ID = barcodeQueue.ID,
                DATE_ADDED = barcodeQueue.DATE_ADDED,
                BARCODE = barcodeQueue.BARCODE,
                BRANCH_IDENTIFIER = barcodeQueue.BRANCH_IDENTIFIER,
                DESCRIPTION = barcodeQueue.DESCRIPTION,
                INCLUDE = barcodeQueue.INCLUDE ?? false,
                QTY = (int)(barcodeQueue.QTY ?? 0),
                STOCK_ID = barcodeQueue.STOCK_ID ?? 0,
                STOCK_TYPE = barcodeQueue.STOCK_TYPE,
                USER_ADDED = barcodeQueue.USER_ADDED
            });
        }

        // GET: OData/BarcodeQueueItems(5)
        public SingleResult<BarcodeQueueItemsModel> Get([FromODataUri] long key)
        {
            // Reusing the list query keeps the same authorisation and defaults. SingleResult lets
            // OData answer 404 when no row matches.
            return SingleResult.Create(GetBarcodeQueueItems().Where(bq => bq.ID.Equals(key)));
        }
    }
}
