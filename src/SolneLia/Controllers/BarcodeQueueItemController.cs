/*
 * Adds one row to the barcode queue through a POST. The caller is authenticated, and the model is
 * checked against reference data and against the branch stock tables. The stock row found during
 * that check gives the barcode, description and quantity that Transfer copies into a new
 * BARCODE_QUEUE record before it is saved. The stb field is the state shared between ModelIsValid
 * and Transfer, so validation must run first in the same request. ResourceExists and GetRecordId
 * let the base controller find BARCODE_QUEUE records and identify them by ID.
 */
using Common.Utils.Http;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class BarcodeQueueItemController : BaseODataController
    {
        /// <summary>
        /// Holds the stock row matched by ModelIsValid so that Transfer can read its barcode,
        /// description and quantity; it is filled only in the switch cases that run a join.
        /// </summary>
        private StockItemBranch stb;

        /// <summary>
        /// Authenticates, validates, maps the model onto a new entity, adds it to the context and
        /// hands it to the base save with key 0. Any failed check throws instead of returning.
        /// </summary>
        public async Task<IHttpActionResult> Post(BarcodeQueueItemModel model)
        {
            AuthenticateUser("016", HttpMethodType.Post);
            if (!ModelIsValid(model))
            {
                // The error thrown here is the one held in the error field; the code 810 branch in
                // ModelIsValid sets it before returning false.
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            BARCODE_QUEUE barcodeQueue = new BARCODE_QUEUE();
            // Transfer depends on stb, which the successful ModelIsValid call above has just set.
            Transfer(model, barcodeQueue);

            db.BARCODE_QUEUE.Add(barcodeQueue);
            return await SaveChangesAsync(0, barcodeQueue, HttpMethodType.Post).ConfigureAwait(false);
        }

        /// <summary>
        /// The checks run in order and stop at the first failure: request, stock type present,
        /// stock type allowed, branch present, branch exists, stock id present, then the stock row
        /// for that branch.
        /// </summary>
        private bool ModelIsValid(BarcodeQueueItemModel model)
        {
            if (RequestIsInvalid(model))
            {
                return false;
            }

            if (ValueIsMissing("STOCK_TYPE", model.STOCK_TYPE))
            {
                return false;
            }

            // A temporary reference controller shares this request's context for the stock type
            // lookup and is disposed when the block ends.
            using (var controller = new StaticReferenceIdController { RequestContext = RequestContext })
            {
                // The stock type only passes if at least one matching stock type has BARCODE_QUEUE
                // set to true; false or null does not count.
                if (ValueIsNotFound("STOCK_TYPE", controller.GetStockTypes(model.STOCK_TYPE).Any(st => st.BARCODE_QUEUE == true)))
                {
                    return false;
                }
            }

            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER))
            {
                return false;
            }

            // The branch must exist as an IDENTIFIER in BRANCHes, apart from whether the stock
            // item is stocked there.
            if (ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
            {
                return false;
            }

            if (ValueIsMissing("STOCK_ID", model.STOCK_ID))
            {
                return false;
            }

            bool valid = true;
            // Each case checks that STOCK_ID has a branch row for BRANCH_IDENTIFIER in the table
            // for that stock type. Any STOCK_TYPE value outside these cases leaves valid true.
            switch (model.STOCK_TYPE)
            {
                case 5:
                    // The item is joined to its branch row by ID. FirstOrDefault yields null when
                    // the item has no row for this branch, and a null QOH becomes quantity 0. For
                    // example, a branch row with QOH null gives Qty 0, and one with QOH 4 gives
                    // Qty 4.
                    stb = db.CONTACTLENSES.Join(db.CONTACTLENSES_BRANCH, i => i.ID, b => b.CONTACTLENSESID, (i, b) => new { i, b })
                                            .Where(h => h.i.ID.Equals(model.STOCK_ID) && h.b.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))
                                            .Select(h => new StockItemBranch
                                            {
                                                Barcode = h.i.BARCODE,
                                                Description = h.i.DESCRIPTION,
                                                Qty = h.b.QOH ?? 0
                                            })
                                            .FirstOrDefault();
                    if (stb == null)
                    {
                        valid = false;
                    }
                    break;
                case 10:
                    // Tint, add-on and spectacle tint types (10, 8 and 9) only test that a branch
                    // row exists; a null foreign id is compared as 0.
                    if (!db.CONTACTLENS_TINT_BRANCH.Any(e => (e.CONTACTLENS_TINTID ?? 0).Equals(model.STOCK_ID) && e.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)))
                    {
                        valid = false;
                    }
                    break;
                case 7:
                    stb = db.ITEMS.Join(db.ITEMS_BRANCH, i => i.ID, b => b.ITEMSID, (i, b) => new { i, b })
                                            .Where(h => h.i.ID.Equals(model.STOCK_ID) && h.b.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))
                                            .Select(h => new StockItemBranch
                                            {
                                                Barcode = h.i.BARCODE,
                                                Description = h.i.DESCRIPTION,
                                                Qty = h.b.QOH ?? 0
                                            })
                                            .FirstOrDefault();
                    if (stb == null)
                    {
                        valid = false;
                    }
                    break;
                case 6:
                    stb = db.SOLUTIONS.Join(db.SOLUTIONS_BRANCH, i => i.ID, b => b.SOLUTIONSID, (i, b) => new { i, b })
                                            .Where(h => h.i.ID.Equals(model.STOCK_ID) && h.b.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))
                                            .Select(h => new StockItemBranch
                                            {
                                                Barcode = h.i.BARCODE,
                                                Description = h.i.DESCRIPTION,
                                                Qty = h.b.QOH ?? 0
                                            })
                                            .FirstOrDefault();
                    if (stb == null)
                    {
                        valid = false;
                    }
                    break;
                case 2:
                    stb = db.SPECFRAMEs.Join(db.SPECFRAME_BRANCH, i => i.ID, b => b.SPECFRAMEID, (i, b) => new { i, b })
                                            .Where(h => h.i.ID.Equals(model.STOCK_ID) && h.b.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))
                                            .Select(h => new StockItemBranch
                                            {
                                                Barcode = h.i.BARCODE,
                                                Description = h.i.DESCRIPTION,
                                                Qty = h.b.QOH ?? 0
                                            })
                                            .FirstOrDefault();
                    if (stb == null)
                    {
                        valid = false;
                    }
                    break;
                case 4:
                    stb = db.SPECLENSES.Join(db.SPECLENSES_BRANCH, i => i.ID, b => b.SPECLENSESID, (i, b) => new { i, b })
                                            .Where(h => h.i.ID.Equals(model.STOCK_ID) && h.b.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))
                                            .Select(h => new StockItemBranch
                                            {
                                                Barcode = h.i.BARCODE,
                                                Description = h.i.DESCRIPTION,
                                                Qty = h.b.QOH ?? 0
                                            })
                                            .FirstOrDefault();
                    if (stb == null)
                    {
                        valid = false;
                    }
                    break;
                case 8:
                    if (!db.SPECTACLELENS_ADDON_BRANCH.Any(e => (e.SPECTACLELENS_ADDONID ?? 0).Equals(model.STOCK_ID) && e.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)))
                    {
                        valid = false;
                    }
                    break;
                case 9:
                    if (!db.SPECTACLELENS_TINT_BRANCH.Any(e => (e.SPECTACLELENS_TINTID ?? 0).Equals(model.STOCK_ID) && e.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)))
                    {
                        valid = false;
                    }
                    break;
                case 3:
                    stb = db.SUNGLASSes.Join(db.SUNGLASS_BRANCH, i => i.ID, b => b.SUNGLASSID, (i, b) => new { i, b })
                                            .Where(h => h.i.ID.Equals(model.STOCK_ID) && h.b.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))
                                            .Select(h => new StockItemBranch
                                            {
                                                Barcode = h.i.BARCODE,
                                                Description = h.i.DESCRIPTION,
                                                Qty = h.b.QOH ?? 0
                                            })
                                            .FirstOrDefault();
                    if (stb == null)
                    {
                        valid = false;
                    }
                    break;
            }

            // Every stock lookup failure shares code 810. Earlier failures return before reaching
            // this point.
            if (!valid)
            {
                error = new ErrorMessageLocal()
                {
                    Code = "810",
                    Message = "The STOCK_ID cannot be found for the given BRANCH_IDENTIFIER!"
                };
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills audit fields for a new record and takes the item's barcode, description and
        /// quantity from stb rather than from the request model.
        /// </summary>
        private void Transfer(BarcodeQueueItemModel barcodeQueueModel, BARCODE_QUEUE barcodeQueue)
        {
            barcodeQueue.DATE_ADDED = GetLanlazoAddEditDate();
            barcodeQueue.USER_ADDED = Username;
            // Edit fields stay empty on insert and are only filled when the record is later
            // changed.
            barcodeQueue.USER_EDITED = null; //not set until change is saved
            barcodeQueue.DATE_EDITED = default(DateTime?); //not set until change is saved

            barcodeQueue.BARCODE = stb.Barcode;
            barcodeQueue.BRANCH_IDENTIFIER = barcodeQueueModel.BRANCH_IDENTIFIER;
            barcodeQueue.DESCRIPTION = stb.Description;
            // New queue entries always start with INCLUDE set to true.
            barcodeQueue.INCLUDE = true;
            barcodeQueue.STOCK_ID = barcodeQueueModel.STOCK_ID;
            // STOCK_TYPE has already passed the checks above, so this conversion works on a value
            // that is present.
            barcodeQueue.STOCK_TYPE = Convert.ToInt32(barcodeQueueModel.STOCK_TYPE);
            barcodeQueue.QTY = stb.Qty;
        }

        /// <summary>
        /// Lets the base controller test whether a BARCODE_QUEUE row with this ID exists.
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            return db.BARCODE_QUEUE.Any(e => e.ID.Equals(key));
        }

        /// <summary>
        /// The record must be a BARCODE_QUEUE; any other type makes the cast throw.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            return ((BARCODE_QUEUE)record).ID;
        }
    }
}
