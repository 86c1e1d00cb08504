/*
 * Creates a supplier inventory return for a branch from a single POST request. Post authenticates
 * the caller, then ModelIsValid checks the request and loads each requested stock item into Items
 * with its quantity and price. Transfer fills in the STOCK_RETURN header, which is saved once.
 * TransferItems then adds the return lines, lowers branch stock on hand with audit rows, builds
 * stock transactions into Transactions and accumulates the header totals. Both saves run inside
 * one database transaction that is committed at the end or rolled back on failure, so ModelIsValid
 * must run before TransferItems, which reads the Items list it builds.
 */
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using ReferenceData = Common.ReferenceData;
using Formats = Common.Utils.Formats;
using HttpMethodType = Common.Utils.Http.HttpMethodType;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Items and Transactions carry state from the validation step to the persistence steps within
    /// one Post call.
    /// </summary>
    public class InventoryReturnController : StockItemBaseODataController
    {
        /// <summary>
        /// Compared against RETURN_TYPE. For this type, each line records zero GST and zero
        /// extended value, and branch stock on hand and QOH audit rows are left untouched.
        /// </summary>
        private const int CreditReturnType = 3;
        /// <summary>
        /// For this type the header SUB_TOTAL, TOTAL_GST and TOTAL are never accumulated, so they
        /// keep the zeros that Transfer sets.
        /// </summary>
        private const int TransferReturnType = 2;

        /// <summary>
        /// Validates the request, then builds and saves the return header, its lines, the
        /// stock-on-hand changes and the stock transactions within one database transaction. Caught
        /// save failures are not rethrown: they only set error, and GetActionResult builds the
        /// response in both cases.
        /// </summary>
        public async Task<IHttpActionResult> Post(InventoryReturnModel model)
        {
            // Authentication runs before validation, so no database lookups are made for a caller
            // that fails it.
            AuthenticateUser("021", HttpMethodType.Update);

            // error holds the code and message of the first check that failed in ModelIsValid,
            // because that method stops at its first failure.
            if (!ModelIsValid(model))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            // Created outside the try block so that GetActionResult can still read its ID after a
            // rollback.
            var inventoryReturn = new STOCK_RETURN();
            // Covers both SaveChangesAsync calls, so a failure while saving the items also reverts
            // the header row that the first save wrote.
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // Fills only header fields and starts the totals at zero; the lines and totals
                    // are added later by TransferItems.
                    await Transfer(model, inventoryReturn).ConfigureAwait(false);
                    db.STOCK_RETURN.Add(inventoryReturn);

                    // The header is saved before the items are built because TransferItems reads
                    // inventoryReturn.ID for each transaction's LocationId and for its description
                    // text.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // Relies on Items from ModelIsValid. It also changes tracked branch stock rows
                    // and queues QOH_AUDIT rows, and all of these are written by the second save.
                    await TransferItems(model, inventoryReturn).ConfigureAwait(false);

                    // Receives every transaction that TransferItems collected, one for each item
                    // that has a branch record.
                    AddStockTransactionsAsync(Transactions);

                    // Writes the lines, the updated totals, the QOH changes and the audit rows.
                    // The transaction is committed only after this save succeeds.
                    await db.SaveChangesAsync().ConfigureAwait(false);
                    dbTransaction.Commit();
                }
                catch (DbEntityValidationException e)
                {
                    // Validation errors from either save are turned into error before the
                    // rollback, so the response can report them.
                    error = ErrorGeneratorLocal.AppendDbValidationException(e);
                    dbTransaction.Rollback();
                }
                catch (Exception e)
                {
                    error = ErrorGeneratorLocal.AppendDbSaveException(e);
                    dbTransaction.Rollback();
                }
            }

            return GetActionResult(inventoryReturn.ID, HttpMethodType.Update);
        }

        /// <summary>
        /// Checks the request in a fixed order and returns false at the first failure, leaving the
        /// reason in error. On success it rebuilds Items, which holds one loaded StockItem for each
        /// requested item, with the request's quantity and, if given, its list price.
        /// </summary>
        private bool ModelIsValid(InventoryReturnModel model)
        {
            if (RequestIsInvalid(model))
                return false;

            // The branch and the supplier must both be present and must exist in their tables
            // before any item is looked up, because the item lookup is filtered by both of them.
            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER))
                return false;
            else if (ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(p => p.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
                return false;

            if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER))
                return false;
            else if (ValueIsNotFound("SUPPLIER_IDENTIFIER", db.SUPPLIERs.Any(s => s.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER))))
                return false;

            // Only the date part is compared with today, so a value later today passes and any
            // value from tomorrow onward is rejected. A null date skips the check.
            if (model.RETURN_DATE != null && model.RETURN_DATE.Value.Date > DateTime.Today)
            {
                error = new ErrorMessageLocal
                {
                    Code = "851",
                    Message = "The RETURN_DATE cannot be a future date"
                };
                return false;
            }

            if (model.CREDIT_ENT_DATE != null && model.CREDIT_ENT_DATE.Value.Date > DateTime.Today)
            {
                error = new ErrorMessageLocal
                {
                    Code = "852",
                    Message = "The CREDIT_ENT_DATE cannot be a future date"
                };
                return false;
            }

            if (model.CREDIT_DATE != null && model.CREDIT_DATE.Value.Date > DateTime.Today)
            {
                error = new ErrorMessageLocal
                {
                    Code = "853",
                    Message = "The CREDIT_DATE cannot be a future date"
                };
                return false;
            }

            // The return type must be present and must be known to StaticReferenceIdController.
            // TransferItems later calls First on the same lookup, which depends on this check.
            if (ValueIsMissing("RETURN_TYPE_ID", model.RETURN_TYPE_ID.ToString()))
                return false;

            // One reference controller, sharing this request's context, is used for the return
            // type check and for each item's stock type check, and it is disposed when validation
            // ends.
            using (var sIdController = new StaticReferenceIdController { RequestContext = RequestContext })
            {
                if (ValueIsNotFound("RETURN_TYPE_ID", sIdController.GetReturnTypes(model.RETURN_TYPE_ID).Any()))
                    return false;

                // A null or empty item list is rejected with code 850 before Items is created.
                if (model.ITEMS == null || !model.ITEMS.Any())
                {
                    error = new ErrorMessageLocal()
                    {
                        Code = "850",
                        Message = "At least one ITEM needs to be included in the Inventory Return!"
                    };
                    return false;
                }

                // Rebuilt on every call, so stale items from an earlier call are discarded.
                Items = new List<StockItem>();
                foreach (var item in model.ITEMS)
                {
                    if (ValueIsMissing("ITEMS.STOCK_TYPE_ID", item.STOCK_TYPE_ID))
                        return false;
                    else if (ValueIsNotFound("ITEMS.STOCK_TYPE_ID", item.STOCK_TYPE_ID, sIdController.GetStockTypes(item.STOCK_TYPE_ID).Any()))
                        return false;

                    if (ValueIsMissing("ITEMS.ID", item.ID))
                        return false;
                    // The item is looked up by ID and stock type, within the request's supplier
                    // and branch. A null result means the item is not found for that supplier, and
                    // validation stops.
                    var stockItem = GetStockItem(item.ID, item.STOCK_TYPE_ID, model.SUPPLIER_IDENTIFIER, model.BRANCH_IDENTIFIER);
                    if (ValueIsNotFound("ITEMS.ID", item.ID, (stockItem != null), "for the given supplier", null))
                        return false;

                    // Quantity must be present and strictly positive: for example, 0 or -1 is
                    // rejected, while 1 passes.
                    if (ValueIsMissing("ITEMS.QTY", item.QTY))
                        return false;
                    else if (ValueIsNotAllowed("ITEMS.QTY", item.QTY, (item.QTY.Value > 0)))
                        return false;

                    // A list price is optional, but when one is given it must be zero or more.
                    // Zero is allowed.
                    if (item.LIST_PRICEEX != null && ValueIsNotAllowed("ITEMS.LIST_PRICEEX", item.LIST_PRICEEX, (item.LIST_PRICEEX.Value >= 0)))
                        return false;


                    // Overwrites the loaded item's quantity with the requested one. TransferItems
                    // uses this value for the line, the totals and the QOH reduction.
                    stockItem.Qty = item.QTY.Value;
                    // A missing request price keeps the price loaded with the stock item. For
                    // example, if LIST_PRICEEX is null and the stored price is 12.50, the line
                    // uses 12.50.
                    stockItem.ListPriceEx = item.LIST_PRICEEX ?? stockItem.ListPriceEx;
                    Items.Add(stockItem);
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the request onto a new header entity, applies defaults for the optional fields,
        /// and computes the tax-inclusive freight and other-item amounts. It does not touch the
        /// lines or the accumulated totals.
        /// </summary>
        private async Task Transfer(InventoryReturnModel inventoryReturnModel, STOCK_RETURN inventoryReturn)
        {
            // A zero passed through Formats.FormatDecimal with 2 places, reused for the header
            // fields that start at zero.
            var zero = Formats.FormatDecimal(0m, 2);

            // Prepare data.
            inventoryReturn.DATE_ADDED = GetLanlazoAddEditDate();
            inventoryReturn.USER_ADDED = Username;
            inventoryReturn.USER_EDITED = null;
            inventoryReturn.DATE_EDITED = null;
            inventoryReturn.BRANCH_IDENTIFIER = inventoryReturnModel.BRANCH_IDENTIFIER;
            inventoryReturn.COMMENTS = inventoryReturnModel.COMMENTS;
            inventoryReturn.EXPORTED = false;
            inventoryReturn.EXPORTED_C = false;
            inventoryReturn.EXPORTED_D = false;
            inventoryReturn.EQ_CREDIT_APPLIED = false;
            inventoryReturn.EQ_HOLD = false;
            inventoryReturn.EQ_CREDIT_APPLIED = false;
            // The header GST rate and paid amount are stored as zero. Tax amounts come from
            // CalculateTaxAmountWithRate instead.
            inventoryReturn.GST_RATE = zero;
            inventoryReturn.PAID = zero;
            inventoryReturn.RETURN_FREIGHT_IS_GST = inventoryReturnModel.FREIGHT_IS_GST ?? false;
            inventoryReturn.RETURN_FREIGHT_EXGST = Formats.FormatDecimal(inventoryReturnModel.FREIGHT_EXGST ?? 0, 2);
            // Tax is added only when FREIGHT_IS_GST is true; a null flag counts as false. For
            // example, if the ex-GST freight is 10.00 and the tax returned is 1.00, the inc-GST
            // value is 11.00. Otherwise the inc and ex values are equal.
            inventoryReturn.RETURN_FREIGHT_INCGST = Formats.FormatDecimal((inventoryReturn.RETURN_FREIGHT_EXGST.Value +
                                                                            (decimal)(inventoryReturn.RETURN_FREIGHT_IS_GST.Value
                                                                                ? await CalculateTaxAmountWithRate(
                                                                                        inventoryReturn.RETURN_FREIGHT_EXGST.Value)
                                                                                    .ConfigureAwait(false)
                                                                                : 0)),
                2);
            inventoryReturn.RETURN_OTHERITEM_AMOUNTEX = Formats.FormatDecimal(inventoryReturnModel.OTHERITEM_AMOUNTEX ?? 0, 2);
            inventoryReturn.RETURN_OTHERITEM_IS_GST = inventoryReturnModel.OTHERITEM_IS_GST ?? false;
            // Uses the same rule as freight. TransferItems later adds the difference between the
            // inc and ex values to TOTAL_GST.
            inventoryReturn.RETURN_OTHERITEM_AMOUNTINC = Formats.FormatDecimal((inventoryReturn.RETURN_OTHERITEM_AMOUNTEX.Value +
                                                                                (decimal)(inventoryReturn.RETURN_OTHERITEM_IS_GST.Value
                                                                                    ? await CalculateTaxAmountWithRate(inventoryReturn.RETURN_OTHERITEM_AMOUNTEX.Value).ConfigureAwait(false)
                                                                                    : 0)),
                2);
            inventoryReturn.RETURN_OTHERITEM_DETAILS = inventoryReturnModel.OTHERITEM_DETAILS;
            inventoryReturn.REFERENCE = inventoryReturnModel.REFERENCE;
            inventoryReturn.RETURN_CREDIT_DATE = inventoryReturnModel.CREDIT_DATE;
            inventoryReturn.RETURN_CREDIT_ENT_DATE = inventoryReturnModel.CREDIT_ENT_DATE;
            inventoryReturn.RETURN_CREDITNOTE_NO = inventoryReturnModel.CREDITNOTE_NO;
            // A missing return date defaults to today, and the time part is always removed.
            inventoryReturn.RETURN_DATE = (inventoryReturnModel.RETURN_DATE ?? DateTime.Today).Date;
            inventoryReturn.RETURN_OTHERITEM_DETAILS = inventoryReturnModel.OTHERITEM_DETAILS;
            inventoryReturn.RETURN_TYPE = inventoryReturnModel.RETURN_TYPE_ID;
            // The totals start at zero because TransferItems adds to them with +=.
            inventoryReturn.SUB_TOTAL = 0;
            inventoryReturn.SUPPLIER_IDENTIFIER = inventoryReturnModel.SUPPLIER_IDENTIFIER;
            inventoryReturn.TOTAL = 0;
            inventoryReturn.TOTAL_GST = 0;
        }

        /// <summary>
        /// For each validated item, adds a return line and, when the item has a branch record,
        /// updates stock on hand, adds an audit row and adds a stock transaction. It then adds the
        /// freight and other-item amounts to the header totals. Header totals are skipped for
        /// transfer returns.
        /// </summary>
        private async Task TransferItems(InventoryReturnModel inventoryReturnModel, STOCK_RETURN inventoryReturn)
        {
            var zero = Formats.FormatDecimal(0m, 2);
            foreach (var item in Items)
            {
                // The tax is calculated on the extended amount, price times quantity, for taxable
                // items only. For example, 12.50 × 4 gives 50.00 as the base for the tax.
                var itemGst = (item.IsTaxable)
                    ? await CalculateTaxAmountWithRate((item.ListPriceEx * item.Qty)).ConfigureAwait(false)
                    : 0;
                // The same itemGst and extended value go to the line, except that credit returns
                // store zero for both GST and EXTENDEDEX.
                inventoryReturn.STOCK_RETURN_ITEMS.Add(new STOCK_RETURN_ITEMS()
                {
                    BARCODE = item.Barcode,
                    GST = (inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType)
                            ? zero
                            : Formats.FormatDecimal(itemGst, 2)),
                    IS_GST = item.IsTaxable,
                    LIST_PRICEEX = Formats.FormatDecimal(item.ListPriceEx, 2),
                    EXTENDEDEX = (inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType)
                            ? zero
                            : Formats.FormatDecimal((item.ListPriceEx * item.Qty), 2)),
                    QTY = item.Qty,
                    STOCK_TYPE = (int)item.StockType,
                    STOCK_ID = item.StockId,
                    COSTEX = zero,

                    DATE_ADDED = inventoryReturn.DATE_ADDED,
                    USER_ADDED = inventoryReturn.USER_ADDED,
                    DESCRIPTION = item.Description,

                    EXPORTED = false,
                    EXPORTED_C = false,
                    EXPORTED_D = false,
                    EQ_CREDIT_APPLIED = false,

                    SELL_PRICEEX = zero
                });

                // For every type except transfer, including credit returns, the header totals use
                // the computed itemGst and extended amount rather than the line fields. For
                // example, a price of 12.50 and a quantity of 4 add 50.00 to SUB_TOTAL.
                if (!inventoryReturn.RETURN_TYPE.Value.Equals(TransferReturnType))
                {
                    inventoryReturn.TOTAL_GST += itemGst;
                    inventoryReturn.SUB_TOTAL += (item.ListPriceEx * item.Qty);

                }

                // Items without a branch record get a line and totals, but no stock change and no
                // transaction.
                if (item.ItemBranch != null)
                {
                    // LocationId takes the header ID that the first save produced in Post.
                    var itemTransaction = new StockItemTransaction
                    {
                        UserAdded = inventoryReturn.USER_ADDED,
                        StockId = item.StockId,
                        StockType = item.StockType,
                        TransactionType = "Modified",
                        Barcode = item.Barcode,

                        Changes = new List<TransactionDescription>(),

                        Location = "Inventory Return",
                        LocationId = inventoryReturn.ID
                    };

                    // Each case casts ItemBranch to the branch type for its stock type, so a
                    // mismatched record throws an InvalidCastException, which the catch in Post
                    // handles. Stock types not listed here get no QOH change, but a transaction is
                    // still recorded for them.
                    switch (item.StockType)
                    {
                        case ReferenceData.StockType.contactLens:
                            var contact = (CONTACTLENSES_BRANCH)item.ItemBranch;

                            // Stock on hand changes only for non-credit returns, and only for
                            // branch records flagged INVENTORY true. A null or false flag leaves
                            // stock unchanged.
                            if (!inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType))
                            {
                                if (contact.INVENTORY == true)
                                {
                                    contact.USER_EDITED = inventoryReturn.USER_ADDED;
                                    contact.DATE_EDITED = inventoryReturn.DATE_ADDED;

                                    var preQoh = contact.QOH;
                                    // A null QOH is treated as 0. For example, a QOH of 5 with a
                                    // quantity of 2 leaves 3, and a null QOH with a quantity of 2
                                    // leaves -2.
                                    contact.QOH = contact.QOH.GetValueOrDefault() - item.Qty;

                                    // The audit row records the quantity and the QOH values from
                                    // before and after the change.
                                    db.QOH_AUDIT.Add(new QOH_AUDIT()
                                    {
                                        DATE_ADDED = GetLanlazoAddEditDate(),
                                        USER_ADDED = Username,

                                        BRANCH_IDENTIFIER = contact.BRANCH_IDENTIFIER,
                                        TYPE = (long)ReferenceData.QOHType.TransferIN,
                                        QTY = item.Qty,
                                        PRE_QOH = preQoh,
                                        POST_QOH = contact.QOH,
                                        BARCODE = item.Barcode,
                                        SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                        INVENTORY_DESCRIPTION = item.Description,
                                        INVENTORY_TYPE = (long)ReferenceData.InventoryType.contactLens,
                                        DISPLAY = false,
                                        CONSIGNMENT = false,
                                        SUPPLIER_IDENTIFIER = inventoryReturnModel.SUPPLIER_IDENTIFIER
                                    });
                                }
                            }
                            break;


                        case ReferenceData.StockType.solution:
                            // Same steps as contact lenses, except that CONSIGNMENT is taken from
                            // the branch record, with null counting as false.
                            var item_solution = (SOLUTIONS_BRANCH)item.ItemBranch;

                            if (!inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType))
                            {
                                if (item_solution.INVENTORY == true)
                                {
                                    item_solution.USER_EDITED = inventoryReturn.USER_ADDED;
                                    item_solution.DATE_EDITED = inventoryReturn.DATE_ADDED;

                                    var preQoh = item_solution.QOH;
                                    item_solution.QOH = item_solution.QOH.GetValueOrDefault() - item.Qty;

                                    db.QOH_AUDIT.Add(new QOH_AUDIT()
                                    {
                                        DATE_ADDED = GetLanlazoAddEditDate(),
                                        USER_ADDED = Username,

                                        BRANCH_IDENTIFIER = item_solution.BRANCH_IDENTIFIER,
                                        TYPE = (long)ReferenceData.QOHType.TransferIN,
                                        QTY = item.Qty,
                                        PRE_QOH = preQoh,
                                        POST_QOH = item_solution.QOH,
                                        BARCODE = item.Barcode,
                                        SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                        INVENTORY_DESCRIPTION = item.Description,
                                        INVENTORY_TYPE = (long)ReferenceData.InventoryType.solutions,
                                        DISPLAY = false,
                                        CONSIGNMENT = item_solution.CONSIGNMENT ?? false,
                                        SUPPLIER_IDENTIFIER = inventoryReturnModel.SUPPLIER_IDENTIFIER
                                    });
                                }
                            }
                            break;

                        case ReferenceData.StockType.accessory:
                            // Same steps as solutions: CONSIGNMENT comes from the branch record,
                            // and DISPLAY is always false.
                            var accessory = (ITEMS_BRANCH)item.ItemBranch;

                            if (!inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType))
                            {
                                if (accessory.INVENTORY == true)
                                {
                                    accessory.USER_EDITED = inventoryReturn.USER_ADDED;
                                    accessory.DATE_EDITED = inventoryReturn.DATE_ADDED;

                                    var preQoh = accessory.QOH;
                                    accessory.QOH = accessory.QOH.GetValueOrDefault() - item.Qty;

                                    db.QOH_AUDIT.Add(new QOH_AUDIT()
                                    {
                                        DATE_ADDED = GetLanlazoAddEditDate(),
                                        USER_ADDED = Username,

                                        BRANCH_IDENTIFIER = accessory.BRANCH_IDENTIFIER,
                                        TYPE = (long)ReferenceData.QOHType.TransferIN,
                                        QTY = item.Qty,
                                        PRE_QOH = preQoh,
                                        POST_QOH = accessory.QOH,
                                        BARCODE = item.Barcode,
                                        SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                        INVENTORY_DESCRIPTION = item.Description,
                                        INVENTORY_TYPE = (long)ReferenceData.InventoryType.accessories,
                                        DISPLAY = false,
                                        CONSIGNMENT = accessory.CONSIGNMENT ?? false,
                                        SUPPLIER_IDENTIFIER = inventoryReturnModel.SUPPLIER_IDENTIFIER
                                    });
                                }
                            }
                            break;

                        case ReferenceData.StockType.frame:
                            // Frames take both DISPLAY and CONSIGNMENT from the branch record. A
                            // null value counts as false for each.
                            var frame = (SPECFRAME_BRANCH)item.ItemBranch;

                            if (!inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType))
                            {
                                if (frame.INVENTORY == true)
                                {
                                    frame.USER_EDITED = inventoryReturn.USER_ADDED;
                                    frame.DATE_EDITED = inventoryReturn.DATE_ADDED;

                                    var preQoh = frame.QOH;
                                    frame.QOH = frame.QOH.GetValueOrDefault() - item.Qty;

                                    db.QOH_AUDIT.Add(new QOH_AUDIT()
                                    {
                                        DATE_ADDED = GetLanlazoAddEditDate(),
                                        USER_ADDED = Username,

                                        BRANCH_IDENTIFIER = frame.BRANCH_IDENTIFIER,
                                        TYPE = (long)ReferenceData.QOHType.TransferIN,
                                        QTY = item.Qty,
                                        PRE_QOH = preQoh,
                                        POST_QOH = frame.QOH,
                                        BARCODE = item.Barcode,
                                        SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                        INVENTORY_DESCRIPTION = item.Description,
                                        INVENTORY_TYPE = (long)ReferenceData.InventoryType.frames,
                                        DISPLAY = frame.DISPLAY == true ? true : false,
                                        CONSIGNMENT = frame.CONSIGNMENT ?? false,
                                        SUPPLIER_IDENTIFIER = inventoryReturnModel.SUPPLIER_IDENTIFIER
                                    });
                                }
                            }
                            break;

                        case ReferenceData.StockType.specLens:
                            // Like contact lenses, both DISPLAY and CONSIGNMENT are always false
                            // for spectacle lenses.
                            var spectacleLens = (SPECLENSES_BRANCH)item.ItemBranch;

                            if (!inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType))
                            {
                                if (spectacleLens.INVENTORY == true)
                                {
                                    spectacleLens.USER_EDITED = inventoryReturn.USER_ADDED;
                                    spectacleLens.DATE_EDITED = inventoryReturn.DATE_ADDED;

                                    var preQoh = spectacleLens.QOH;
                                    spectacleLens.QOH = spectacleLens.QOH.GetValueOrDefault() - item.Qty;

                                    db.QOH_AUDIT.Add(new QOH_AUDIT()
                                    {
                                        DATE_ADDED = GetLanlazoAddEditDate(),
                                        USER_ADDED = Username,

                                        BRANCH_IDENTIFIER = spectacleLens.BRANCH_IDENTIFIER,
                                        TYPE = (long)ReferenceData.QOHType.TransferIN,
                                        QTY = item.Qty,
                                        PRE_QOH = preQoh,
                                        POST_QOH = spectacleLens.QOH,
                                        BARCODE = item.Barcode,
                                        SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                        INVENTORY_DESCRIPTION = item.Description,
                                        INVENTORY_TYPE = (long)ReferenceData.InventoryType.specLens,
                                        DISPLAY = false,
                                        CONSIGNMENT = false,
                                        SUPPLIER_IDENTIFIER = inventoryReturnModel.SUPPLIER_IDENTIFIER
                                    });
                                }
                            }
                            break;

                        case ReferenceData.StockType.sunglass:
                            // Sunglasses take DISPLAY and CONSIGNMENT from the branch record, with
                            // null counting as false.
                            var sunglass = (SUNGLASS_BRANCH)item.ItemBranch;

                            if (!inventoryReturn.RETURN_TYPE.Value.Equals(CreditReturnType))
                            {
                                if (sunglass.INVENTORY == true)
                                {
                                    sunglass.USER_EDITED = inventoryReturn.USER_ADDED;
                                    sunglass.DATE_EDITED = inventoryReturn.DATE_ADDED;

                                    var preQoh = sunglass.QOH;
                                    sunglass.QOH = sunglass.QOH.GetValueOrDefault() - item.Qty;

                                    db.QOH_AUDIT.Add(new QOH_AUDIT()
                                    {
                                        DATE_ADDED = GetLanlazoAddEditDate(),
                                        USER_ADDED = Username,

                                        BRANCH_IDENTIFIER = sunglass.BRANCH_IDENTIFIER,
                                        TYPE = (long)ReferenceData.QOHType.TransferIN,
                                        QTY = item.Qty,
                                        PRE_QOH = preQoh,
                                        POST_QOH = sunglass.QOH,
                                        BARCODE = item.Barcode,
                                        SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                        INVENTORY_DESCRIPTION = item.Description,
                                        INVENTORY_TYPE = (long)ReferenceData.InventoryType.sunglasses,
                                        DISPLAY = sunglass.DISPLAY ?? false,
                                        CONSIGNMENT = sunglass.CONSIGNMENT ?? false,
                                        SUPPLIER_IDENTIFIER = inventoryReturnModel.SUPPLIER_IDENTIFIER
                                    });
                                }
                            }
                            break;
                    }

                    // The description joins the quantity, the return type's NAME and the header
                    // ID. First is safe to call here only because ModelIsValid has already
                    // confirmed that the return type exists.
                    using (var sIdController = new StaticReferenceIdController { RequestContext = RequestContext })
                        itemTransaction.Changes.Add(new TransactionDescription
                        {
                            Description = $"{item.Qty} unit{((item.Qty.Equals(1)) ? "" : "s")} returned on {string.Format("{0} {1}", sIdController.GetReturnTypes((int)inventoryReturn.RETURN_TYPE).First().NAME, inventoryReturn.ID)}",
                            BranchIdentifier = inventoryReturnModel.BRANCH_IDENTIFIER
                        });

                    // Collected here and passed to AddStockTransactionsAsync by Post after this
                    // method returns.
                    Transactions.Add(itemTransaction);
                }
            }

            // Adds the freight and other-item amounts after the loop, because the item GST and
            // subtotal must already be summed.
            if (!inventoryReturn.RETURN_TYPE.Value.Equals(TransferReturnType))
            {
                // Adds the tax part of freight and of other items, each taken as the inc value
                // minus the ex value. For example, with freight of 10.00/11.00 and other items of
                // 20.00/22.00, this adds 1.00 + 2.00.
                inventoryReturn.TOTAL_GST += (inventoryReturn.RETURN_FREIGHT_INCGST.Value - inventoryReturn.RETURN_FREIGHT_EXGST.Value) + (inventoryReturn.RETURN_OTHERITEM_AMOUNTINC.Value - inventoryReturn.RETURN_OTHERITEM_AMOUNTEX.Value);

                // Add other properties to subtotal.
                inventoryReturn.SUB_TOTAL += inventoryReturn.RETURN_OTHERITEM_AMOUNTEX.Value;

                // Freight is added at its ex-GST value here, since its tax is already in
                // TOTAL_GST. For example, a subtotal of 70.00, freight of 10.00 and GST of 8.00
                // give a total of 88.00.
                inventoryReturn.TOTAL = Formats.FormatDecimal(inventoryReturn.SUB_TOTAL.Value + inventoryReturn.RETURN_FREIGHT_EXGST.Value + inventoryReturn.TOTAL_GST.Value, 2);
            }
        }

        /// <summary>
        /// Casts the record to STOCK_RETURN and returns its ID, so any other type throws an
        /// InvalidCastException.
        /// </summary>
        internal override long GetRecordId(object record) { return ((STOCK_RETURN)record).ID; }

        /// <summary>
        /// Set by ModelIsValid and read by TransferItems, so it is null until validation has
        /// succeeded in this call.
        /// </summary>
        private List<StockItem> Items { get; set; }
        /// <summary>
        /// Starts empty, is filled by TransferItems and is handed to AddStockTransactionsAsync in
        /// Post.
        /// </summary>
        private List<StockItemTransaction> Transactions { get; set; } = new List<StockItemTransaction>();
    }
}
