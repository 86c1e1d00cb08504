/*
 * Records a stock arrival (goods received against an invoice from a supplier) for one branch
 * through an OData POST. Post checks the user, then runs ModelIsValidAsync, which checks the
 * request and fills Items with the stock items looked up for this branch. Inside one database
 * transaction, Transfer fills the arrival header and a first save assigns its ID. TransferItems
 * then adds one line per item, updates each item's branch record (costs, list price, quantity on
 * hand, consignment and display flags), writes QOH_AUDIT rows and builds the history entries in
 * Transactions. A final save and commit follow; any exception rolls the whole arrival back.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Common.Utils;
using Common.Utils.Http;
using SolneLia.Models;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Holds state for a single request: Items is filled during validation and Transactions during
    /// item transfer, and Post hands both on in that order.
    /// </summary>
    public class InventoryArrivalController : StockItemBaseODataController
    {
        /// <summary>
        /// History entries, one for each arrival line whose stock item has a branch record. Post
        /// passes them to AddStockTransactionsAsync after TransferItems has filled them.
        /// </summary>
        private List<StockItemTransaction> Transactions { get; set; } = new List<StockItemTransaction>();
        /// <summary>
        /// Null until ModelIsValidAsync runs. TransferItems iterates it, so validation must come
        /// first. It holds one entry per request item, carrying the quantity, price and discount
        /// taken from the request.
        /// </summary>
        private List<StockItem> Items { get; set; }
        // POST
        public async Task<IHttpActionResult> Post(InventoryArrivalModel model)
        {
            // Done before validation, so a request the user may not make never reaches the
            // database checks.
            AuthenticateUser("021", HttpMethodType.Post);

            // Validation also fills Items. A false result stops here before any transaction is
            // opened, so nothing is written.
            if (!await ModelIsValidAsync(model).ConfigureAwait(false))
            {
                // Returns a 400 built from the code and message in error, as left by the check
                // that failed (for example code 815 when there are neither items nor other-item
                // details).
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            // Created outside the transaction so that the return statement below can read its ID
            // on both the success and the failure path.
            var inventoryArrival = new STOCK_ARRIVAL();

            // Both SaveChanges calls run in this one transaction. If a later step fails, the
            // rollback also undoes the header row saved by the first call.
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // Fills the header fields and sets DISCOUNT, TOTAL_GST, SUB_TOTAL and TOTAL to
                    // 0, the starting values that TransferItems adds to.
                    await Transfer(model, inventoryArrival).ConfigureAwait(false);
                    db.STOCK_ARRIVAL.Add(inventoryArrival);
                    // This first save gives inventoryArrival its database ID. TransferItems copies
                    // that ID into each history entry's LocationId, so the save has to come before
                    // it.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // Adds the arrival lines and changes the tracked branch entities and QOH_AUDIT
                    // rows. None of this is written until the next save.
                    await TransferItems(model, inventoryArrival).ConfigureAwait(false);

                    // Takes the history entries collected by TransferItems, so it must run after
                    // that call and before the final save.
                    AddStockTransactionsAsync(Transactions);
                    await db.SaveChangesAsync().ConfigureAwait(false);
                    // Commit happens only when both saves succeed. Each catch below rolls back
                    // instead and records the failure in error.
                    dbTransaction.Commit();
                }
                catch (DbEntityValidationException exS)
                {
                    // Validation failures reported by Entity Framework get their own error, built
                    // from the validation exception. Every other exception goes to the general
                    // handler below.
                    error = ErrorGeneratorLocal.AppendDbValidationException(exS);
                    dbTransaction.Rollback();
                }
                catch (Exception ex)
                {
                    // Catches everything else, including failures in Transfer, TransferItems and
                    // either save. The exception is stored in error and is not rethrown.
                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
                    dbTransaction.Rollback();
                }
            }

            // Return 
            return GetActionResult(inventoryArrival.ID, HttpMethodType.Post);
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns false at the first one that fails. Each
        /// ValueIs... helper returns true when its check fails. On success, Items holds one
        /// prepared StockItem for each request item. An empty item list passes only when
        /// OTHERITEM_DETAILS is given.
        /// </summary>
        private async Task<bool> ModelIsValidAsync(InventoryArrivalModel model)
        {
            // A false result from this first check ends validation before any field is looked at.
            if (RequestIsInvalid(model))
            {
                return false;
            }

            // Check mandatory attributes
            if (ValueIsMissing("INVOICE_NUMBER", model.INVOICE_NUMBER)) return false;
            // The branch identifier is checked for presence here, and the next statement checks
            // that it exists in BRANCHes. The item lookups further down rely on this branch.
            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER)) return false;

            // Check foreign keys
            if (ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(p => p.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)))) return false;

            // The supplier is checked the same way: first that it is present, then that it exists
            // in SUPPLIERs.
            if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER)) return false;
            if (ValueIsNotFound("SUPPLIER_IDENTIFIER", db.SUPPLIERs.Any(s => s.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)))) return false;

            // The purchase order is optional. It is looked up by key only when an ID is supplied,
            // and a missing order is reported under the name PURCH_ORDER_NUM.
            if (model.PURCH_ORDER_ID.HasValue &&
                ValueIsNotFound("PURCH_ORDER_NUM", await db.PURCHASE_ORDER.FindAsync(model.PURCH_ORDER_ID.Value).ConfigureAwait(false) != null))
            {
                return false;
            }

            // The arrival type must be present and must also be one of the types returned by the
            // reference controller. That is why GetArrivalTypes(...).First() in TransferItems
            // finds a name.
            if (ValueIsMissing("ARRIVAL_TYPE", model.ARRIVAL_TYPE.ToString())) return false;
            // The reference controller shares this request's context. It stays open for the
            // arrival-type check and for every stock-type check in the item loop.
            using (var refCtrl = new StaticReferenceIdController { RequestContext = RequestContext })
            {
                // An arrival type with no match among the reference arrival types fails here,
                // before any item is examined.
                if (ValueIsNotFound("ARRIVAL_TYPE", refCtrl.GetArrivalTypes(model.ARRIVAL_TYPE).Any())) return false;

                // A null or empty item list is accepted only when OTHERITEM_DETAILS has text, so
                // an arrival made up only of other items is still allowed.
                if (model.ITEMS == null || !model.ITEMS.Any())
                {
                    if (string.IsNullOrEmpty(model.OTHERITEM_DETAILS))
                    {
                        // This is the only failure that sets error directly rather than through a
                        // helper.
                        error = new ErrorMessageLocal
                        {
                            Code = "815",
                            Message = "At least one ITEM needs to be included in the Inventory Arrival!"
                        };
                        return false;
                    }
                }

                // Rebuilt on every validation call. If validation fails partway through, Items
                // keeps only the items that were checked before the failure.
                Items = new List<StockItem>();
                if (model.ITEMS != null && model.ITEMS.Any())
                {
                    // The checks for each item run in order: the stock type is present and known,
                    // the ID is present, the stock item is found at this branch, the quantity is
                    // present and above zero, and the list price and discount, when given, are not
                    // negative.
                    foreach (var item in model.ITEMS)
                    {
                        // Check mandatory attributes
                        if (ValueIsMissing("ITEMS.STOCK_TYPE_ID", item.STOCK_TYPE_ID)) return false;
                        // The stock type must be known to the reference data before it is passed
                        // to GetStockItem below.
                        if (
                            ValueIsNotFound("ITEMS.STOCK_TYPE_ID", item.STOCK_TYPE_ID, refCtrl.GetStockTypes(item.STOCK_TYPE_ID).Any())
                        ) return false;
                        if (ValueIsMissing("ITEMS.ID", item.ID)) return false;
                        // The lookup uses the item ID, the stock type and the request's branch. A
                        // null result fails the next check, so stockItem is never null after that
                        // point.
                        var stockItem = GetStockItem(item.ID, item.STOCK_TYPE_ID, branchIdentifier:model.BRANCH_IDENTIFIER);
                        if (ValueIsNotFound("ITEMS.ID", item.ID, stockItem != null)) return false;
                        // The quantity must be present and greater than zero. For example, 0 or -2
                        // fails as not allowed.
                        if (ValueIsMissing("ITEMS.QTY", item.QTY)) return false;
                        // The presence check just above makes .Value safe here.
                        if (ValueIsNotAllowed("ITEMS.QTY", item.QTY, item.QTY.Value > 0)) return false;
                        // A list price or discount is checked only when it is supplied. Zero is
                        // allowed for both.
                        if (item.LIST_PRICEEX.HasValue && ValueIsNotAllowed("ITEMS.LIST_PRICEEX", item.LIST_PRICEEX, item.LIST_PRICEEX.Value >= 0)) return false;
                        if (item.DISCOUNT_PERCENT.HasValue && ValueIsNotAllowed("ITEMS.DISCOUNT_PERCENT", item.DISCOUNT_PERCENT, item.DISCOUNT_PERCENT.Value >= 0)) return false;
                        // The request values are copied onto the looked-up stock item, which
                        // TransferItems reads later.
                        stockItem.ItemComment = item.ITEM_COMMENT;
                        stockItem.Qty = item.QTY.Value;
                        // When no list price is sent, the stock item's existing list price is
                        // kept.
                        stockItem.ListPriceEx = item.LIST_PRICEEX ?? stockItem.ListPriceEx;
                        // A missing discount becomes 0, and a given one is rounded to two places.
                        // For example, 12.3456 becomes 12.35.
                        stockItem.DiscountPercent = Math.Round(item.DISCOUNT_PERCENT ?? 0, 2);
                        Items.Add(stockItem);
                    }
                }
            } 
            
            // Reached only after every check has passed, with Items fully prepared.
            return true;
        }

        // Populate record from the incoming model
        private async Task Transfer(InventoryArrivalModel inventoryArrivalModel,
            STOCK_ARRIVAL inventoryArrival)
        {
            // The add date and user are set once here. TransferItems copies them onto each arrival
            // line and onto the edit stamps of the changed branch records.
            inventoryArrival.DATE_ADDED = GetLanlazoAddEditDate();
            inventoryArrival.USER_ADDED = Username;
            inventoryArrival.USER_EDITED = null;
            inventoryArrival.DATE_EDITED = null;
            // A missing arrival date falls back to today. Only the date part is kept, so a time
            // sent with the request is dropped.
            inventoryArrival.ARRIVAL_DATE = (inventoryArrivalModel.ARRIVAL_DATE ?? DateTime.Today).Date;
            inventoryArrival.ARRIVAL_TYPE = inventoryArrivalModel.ARRIVAL_TYPE;
            inventoryArrival.BRANCH_IDENTIFIER = inventoryArrivalModel.BRANCH_IDENTIFIER;
            inventoryArrival.COMMENTS = inventoryArrivalModel.COMMENTS;
            // Freight counts as taxable unless the request says otherwise, whereas other items
            // (below) count as not taxable by default.
            inventoryArrival.FREIGHT_IS_GST = inventoryArrivalModel.FREIGHT_IS_GST ?? true;
            // Freight is formatted to two places first, so the inclusive amount is worked out from
            // the formatted value.
            inventoryArrival.FREIGHT_EXGST = (inventoryArrivalModel.FREIGHT_EXGST ?? 0).FormatDecimal(2);
            // The inclusive amount is the exclusive amount plus the tax on it, or the exclusive
            // amount alone when freight is not taxable. For example, freight of 10 with
            // FREIGHT_IS_GST false gives 10.
            inventoryArrival.FREIGHT_INCGST = (inventoryArrival.FREIGHT_EXGST.Value +
                (inventoryArrival.FREIGHT_IS_GST.Value
                    ? await CalculateTaxAmountWithRate(inventoryArrival.FREIGHT_EXGST.Value).ConfigureAwait(false)
                    : 0)).FormatDecimal(2);
            inventoryArrival.FROM_PURCH_ORDER = inventoryArrivalModel.FROM_PURCH_ORDER ?? false;
            inventoryArrival.INVOICE_DATE = (inventoryArrivalModel.INVOICE_DATE ?? DateTime.Today).Date;
            inventoryArrival.INVOICE_NUMBER = inventoryArrivalModel.INVOICE_NUMBER;
            // A missing other-item amount becomes 0. It is formatted before its inclusive amount
            // is derived below.
            inventoryArrival.OTHERITEM_AMOUNTEX = (inventoryArrivalModel.OTHERITEM_AMOUNTEX ?? 0).FormatDecimal(2);
            inventoryArrival.OTHERITEM_IS_GST = inventoryArrivalModel.OTHERITEM_IS_GST ?? false;
            // Built the same way as freight: the exclusive amount, plus tax only when
            // OTHERITEM_IS_GST is true. TransferItems later adds the tax part to TOTAL_GST.
            inventoryArrival.OTHERITEM_AMOUNTINC = (inventoryArrival.OTHERITEM_AMOUNTEX.Value +
                (inventoryArrival.OTHERITEM_IS_GST.Value
                    ? await CalculateTaxAmountWithRate(inventoryArrival.OTHERITEM_AMOUNTEX.Value).ConfigureAwait(false)
                    : 0)).FormatDecimal(2);
            inventoryArrival.OTHERITEM_DETAILS = inventoryArrivalModel.OTHERITEM_DETAILS;
            // A new arrival always starts with nothing paid.
            inventoryArrival.PAID = 0m.FormatDecimal(2);
            // The optional purchase order ID is stored as text. When no order is given it stays
            // null.
            inventoryArrival.PURCH_ORDER_NUM = inventoryArrivalModel.PURCH_ORDER_ID?.ToString();
            inventoryArrival.REFERENCE = inventoryArrivalModel.REFERENCE;
            inventoryArrival.SUPPLIER_IDENTIFIER = inventoryArrivalModel.SUPPLIER_IDENTIFIER;

            // The export, job and EQ flags all start false for a new arrival.
            inventoryArrival.EXPORTED = false;
            inventoryArrival.EXPORTED_C = false;
            inventoryArrival.EXPORTED_D = false;
            inventoryArrival.FROM_JOB = false;
            inventoryArrival.EQ_COMPLETED = false;
            inventoryArrival.EQ_HOLD = false;
            inventoryArrival.EQ_HOLD_OVRR = false;
            inventoryArrival.EQ_STAFF_JOB = false;
            // The four totals start at 0. TransferItems adds to them with ?? 0 and derives TOTAL
            // from them at the end.
            inventoryArrival.DISCOUNT = 0;
            inventoryArrival.TOTAL_GST = 0;
            inventoryArrival.SUB_TOTAL = 0;
            inventoryArrival.TOTAL = 0;
        }

        /// <summary>
        /// For each prepared item, adds one arrival line and adds to the header totals. When the
        /// item has a branch record, it also updates that record for the stock type and records a
        /// history entry. After the loop, freight and other items are folded into the totals,
        /// except for arrival type 3.
        /// </summary>
        private async Task TransferItems(InventoryArrivalModel inventoryArrivalModel, STOCK_ARRIVAL inventoryArrival)
        {
            // STOCK_ARRIVAL_ITEMS - stock_arrival_items
            foreach (var item in Items)
            {
                // The line's exclusive amount before discount. For example, a list price of 10
                // with a quantity of 3 gives 30.
                var listPriceEx = item.ListPriceEx * item.Qty;
                // The discount is a percentage of the line amount. For example, 10% of 30 is 3.
                var discountAmountEx = listPriceEx * ((decimal)item.DiscountPercent / 100);
                // Tax is worked out on the discounted amount, 27 in the example, and only for
                // taxable items. Type 3 still computes it, but it is neither stored nor totalled.
                var taxAmount = item.IsTaxable ? await CalculateTaxAmountWithRate(listPriceEx - discountAmountEx).ConfigureAwait(false) : 0;
                inventoryArrival.STOCK_ARRIVAL_ITEMS.Add(new STOCK_ARRIVAL_ITEMS
                {
                    BARCODE = item.Barcode,
                    DATE_ADDED = inventoryArrival.DATE_ADDED,
                    USER_ADDED = inventoryArrival.USER_ADDED,
                    DESCRIPTION = item.Description,
                    // Commit discount
                    DISCOUNT_PERCENT = item.DiscountPercent,
                    DISCOUNT_DOLLAR_EX = discountAmountEx.FormatDecimal(),
                    DISCOUNT_DOLLAR_INC = 0,
                    // If inventory transfer then tax is 0
                    GST = inventoryArrival.ARRIVAL_TYPE == 3 ? 0 : taxAmount,
                    IS_GST = item.IsTaxable,
                    // If ARRIVAL_TYPE == "Cons. Sale", DISPLAY_STOCK = 1 OR if specframes/sunglasses with type "Display", DISPLAY_STOCK = 1
                    DISPLAY_STOCK = inventoryArrival.ARRIVAL_TYPE == 5 && (item.StockType == Common.ReferenceData.StockType.SpecFrame || item.StockType == Common.ReferenceData.StockType.Sunglass) ? true : item.IsDisplay,
                    ITEM_COMMENT = item.ItemComment,
                    LIST_PRICEEX = FormatItemValue(item.ListPriceEx),
                    // If inventory transfer then EXTENDEDEX is 0
                    EXTENDEDEX = inventoryArrival.ARRIVAL_TYPE == 3 ? 0 : (listPriceEx - discountAmountEx).FormatDecimal(),
                    QTY = item.Qty,
                    SELL_PRICEINC = item.SellPriceInc,
                    STOCK_TYPE = (int)item.StockType,
                    STOCK_ID = item.StockId,
                    SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                    COSTEX = 0,
                    COSTINC = 0,
                    BARCODE_QUEUE = false,
                    EXPORTED = false
                });

                // The discount is added to the header for every arrival type, but for type 3 TOTAL
                // is never recomputed, so it stays 0.
                inventoryArrival.DISCOUNT = (inventoryArrival.DISCOUNT ?? 0) + discountAmountEx;
                // The tax and the undiscounted line amount are added to the header only when the
                // type is not 3. The discount comes off later, in the TOTAL formula.
                if (inventoryArrival.ARRIVAL_TYPE != 3)
                {
                    inventoryArrival.TOTAL_GST = (inventoryArrival.TOTAL_GST ?? 0) + taxAmount;
                    inventoryArrival.SUB_TOTAL = (inventoryArrival.SUB_TOTAL ?? 0) + listPriceEx;
                }

                // Items with no branch record still get their arrival line and count in the
                // totals. Only the branch updates and the history entry are skipped.
                if (item.ItemBranch == null) continue;

                // Per-unit costs come from the formatted list price, not the line total. For
                // example, a list price of 10 with a 10% discount gives costEx 9. costInc adds the
                // tax on 9 only when the item is taxable.
                var listPriceExSanitized = FormatItemValue(item.ListPriceEx);
                var costEx = listPriceExSanitized - listPriceExSanitized * ((decimal)item.DiscountPercent / 100);
                var costInc = costEx + (item.IsTaxable ? await CalculateTaxAmountWithRate(costEx).ConfigureAwait(false) : 0);
                // STOCK SPECIFIC --- CONTACTLENSES_BRANCH, CONTACTLENS_BRANCH, ITEMS_BRANCH, SOLUTIONS_BRANCH
                var transactionData = new StockItemTransaction
                {
                    UserAdded = inventoryArrival.USER_ADDED,
                    StockId = item.StockId,
                    StockType = item.StockType,
                    TransactionType = TransactionType.Modified.ToString(),
                    Barcode = item.Barcode,
                    Changes = new List<TransactionDescription>(),
                    Location = "Inventory Arrival",
                    LocationId = inventoryArrival.ID,
                };
                // preQoh and postQoh stay null unless the stock type's quantity branch runs. A
                // null postQoh ends up in the QOH of the arrival history entry.
                long? preQoh = null;
                long? postQoh = null;
                // Reset for each item. When set, it stamps the branch record with the arrival's
                // user and date.
                var changeMade = false;
                // Each case casts ItemBranch to the branch entity for its stock type. A stock type
                // with no case makes no branch change but still gets the arrival history entry.
                switch (item.StockType)
                {
                    // Contact lenses: prices change unless the type is 3, and stock on hand
                    // changes unless the type is 2 or 5. Consignment and display are never
                    // touched.
                    case Common.ReferenceData.StockType.ContactLens:
                        var contactLens = (CONTACTLENSES_BRANCH)item.ItemBranch;
                        // For type 3 the recorded costs and list price are left alone. Otherwise
                        // each field that differs is logged with its old and new value and then
                        // overwritten.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (contactLens.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(contactLens.COSTEX), contactLens.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                contactLens.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (contactLens.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(contactLens.COSTINC), contactLens.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                contactLens.COSTINC = costInc;
                                changeMade = true;
                            }
                            if (contactLens.LISTPRICEEX != listPriceExSanitized)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(contactLens.LISTPRICEEX), contactLens.LISTPRICEEX?.ToString(), listPriceExSanitized.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                contactLens.LISTPRICEEX = listPriceExSanitized;
                                changeMade = true;
                            }
                        }
                        // Only items with INVENTORY true get stock on hand. For example, a QOH of
                        // null with a quantity of 3 gives pre 0 and post 3.
                        if (inventoryArrival.ARRIVAL_TYPE != 2 && inventoryArrival.ARRIVAL_TYPE != 5 && contactLens.INVENTORY == true)
                        {
                            preQoh = contactLens.QOH ?? 0;
                            contactLens.QOH = (contactLens.QOH ?? 0) + item.Qty;
                            postQoh = contactLens.QOH;
                            changeMade = true;
                            // The audit row records the branch, the quantity and the before and
                            // after counts. For contact lenses, consignment and display are always
                            // recorded as false.
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = contactLens.BRANCH_IDENTIFIER,
                                TYPE = (int)StockTransaction.Arrived,
                                QTY = item.Qty,
                                PRE_QOH = preQoh,
                                POST_QOH = contactLens.QOH,
                                BARCODE = item.Barcode,
                                SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                INVENTORY_DESCRIPTION = item.Description,
                                INVENTORY_TYPE = (int)item.StockType,
                                CONSIGNMENT = false,
                                SUPPLIER_IDENTIFIER = inventoryArrivalModel.SUPPLIER_IDENTIFIER,
                                DISPLAY = false
                            });
                        }
                        // The edit stamp is set only when a cost, price or quantity actually
                        // changed for this item.
                        if (changeMade)
                        {
                            contactLens.USER_EDITED = inventoryArrival.USER_ADDED;
                            contactLens.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Contact lens tints only have their two cost fields updated. There is no
                    // list-price, quantity or audit handling, so postQoh stays null.
                    case Common.ReferenceData.StockType.ContactLensTint:
                        var contactLensTint = (CONTACTLENS_TINT_BRANCH)item.ItemBranch;
                        // Type 3 leaves tint costs as they are.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (contactLensTint.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(contactLensTint.COSTEX), contactLensTint.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                contactLensTint.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (contactLensTint.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(contactLensTint.COSTINC), contactLensTint.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                contactLensTint.COSTINC = costInc;
                                changeMade = true;
                            }
                        }
                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            contactLensTint.USER_EDITED = inventoryArrival.USER_ADDED;
                            contactLensTint.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Lenses follow the contact-lens rules for prices and quantity, and also get
                    // the consignment flag set for every type except 1.
                    case Common.ReferenceData.StockType.Lens:
                        var lens = (ITEMS_BRANCH)item.ItemBranch;
                        // Price updates are skipped for type 3, as in the contact-lens case.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (lens.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(lens.COSTEX), lens.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                lens.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (lens.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(lens.COSTINC), lens.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                lens.COSTINC = costInc;
                                changeMade = true;
                            }
                            if (lens.LISTPRICEEX != listPriceExSanitized)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(lens.LISTPRICEEX), lens.LISTPRICEEX?.ToString(), listPriceExSanitized.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                lens.LISTPRICEEX = listPriceExSanitized;
                                changeMade = true;
                            }
                        }
                        // Same quantity rule as contact lenses. The audit row takes the lens's
                        // current CONSIGNMENT value, which is read before the consignment step
                        // below can change it.
                        if (inventoryArrival.ARRIVAL_TYPE != 2 && inventoryArrival.ARRIVAL_TYPE != 5 && lens.INVENTORY == true)
                        {
                            preQoh = lens.QOH ?? 0;
                            lens.QOH = (lens.QOH ?? 0) + item.Qty;
                            postQoh = lens.QOH;
                            changeMade = true;
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = lens.BRANCH_IDENTIFIER,
                                TYPE = (int)StockTransaction.Arrived,
                                QTY = item.Qty,
                                PRE_QOH = preQoh,
                                POST_QOH = lens.QOH,
                                BARCODE = item.Barcode,
                                SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                INVENTORY_DESCRIPTION = item.Description,
                                INVENTORY_TYPE = (int)item.StockType,
                                CONSIGNMENT = lens.CONSIGNMENT ?? false,
                                SUPPLIER_IDENTIFIER = inventoryArrivalModel.SUPPLIER_IDENTIFIER,
                                DISPLAY = false
                            });
                        }
                        // For any type other than 1, a lens not already on consignment is switched
                        // to it and the change is logged. A null flag counts as not on
                        // consignment.
                        if (inventoryArrival.ARRIVAL_TYPE != 1 && lens.CONSIGNMENT != true)
                        {
                            transactionData.Changes.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(lens.CONSIGNMENT), lens.CONSIGNMENT?.ToString(), true.ToString())),
                                BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                            });
                            lens.CONSIGNMENT = true;
                            changeMade = true;
                        }
                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            lens.USER_EDITED = inventoryArrival.USER_ADDED;
                            lens.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Solutions follow exactly the lens rules: prices, quantity with audit, then
                    // consignment for every type except 1.
                    case Common.ReferenceData.StockType.Solution:
                        var solution = (SOLUTIONS_BRANCH)item.ItemBranch;
                        // Price updates are skipped for type 3.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (solution.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(solution.COSTEX), solution.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                solution.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (solution.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(solution.COSTINC), solution.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                solution.COSTINC = costInc;
                                changeMade = true;
                            }
                            if (solution.LISTPRICEEX != listPriceExSanitized)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(solution.LISTPRICEEX), solution.LISTPRICEEX?.ToString(), listPriceExSanitized.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                solution.LISTPRICEEX = listPriceExSanitized;
                                changeMade = true;
                            }
                        }
                        // The audit row takes CONSIGNMENT as it was before the consignment step
                        // below.
                        if (inventoryArrival.ARRIVAL_TYPE != 2 && inventoryArrival.ARRIVAL_TYPE != 5 && solution.INVENTORY == true)
                        {
                            preQoh = solution.QOH ?? 0;
                            solution.QOH = (solution.QOH ?? 0) + item.Qty;
                            postQoh = solution.QOH;
                            changeMade = true;
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = solution.BRANCH_IDENTIFIER,
                                TYPE = (int)StockTransaction.Arrived,
                                QTY = item.Qty,
                                PRE_QOH = preQoh,
                                POST_QOH = solution.QOH,
                                BARCODE = item.Barcode,
                                SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                INVENTORY_DESCRIPTION = item.Description,
                                INVENTORY_TYPE = (int)item.StockType,
                                CONSIGNMENT = solution.CONSIGNMENT ?? false,
                                SUPPLIER_IDENTIFIER = inventoryArrivalModel.SUPPLIER_IDENTIFIER,
                                DISPLAY = false
                            });
                        }
                        // The consignment flag is switched on for any type other than 1 when it is
                        // not already true.
                        if (inventoryArrival.ARRIVAL_TYPE != 1 && solution.CONSIGNMENT != true)
                        {
                            transactionData.Changes.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(solution.CONSIGNMENT), solution.CONSIGNMENT?.ToString(), true.ToString())),
                                BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                            });
                            solution.CONSIGNMENT = true;
                            changeMade = true;
                        }
                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            solution.USER_EDITED = inventoryArrival.USER_ADDED;
                            solution.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Spectacle frames have the same price and quantity rules, but consignment and
                    // display depend on the arrival type instead.
                    case Common.ReferenceData.StockType.SpecFrame:
                        var specFrame = (SPECFRAME_BRANCH)item.ItemBranch;
                        // Price updates are skipped for type 3.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (specFrame.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specFrame.COSTEX), specFrame.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specFrame.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (specFrame.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specFrame.COSTINC), specFrame.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specFrame.COSTINC = costInc;
                                changeMade = true;
                            }
                            if (specFrame.LISTPRICEEX != listPriceExSanitized)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specFrame.LISTPRICEEX), specFrame.LISTPRICEEX?.ToString(), listPriceExSanitized.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specFrame.LISTPRICEEX = listPriceExSanitized;
                                changeMade = true;
                            }
                        }
                        // The audit row records the frame's current display and consignment flags,
                        // read before either step below changes them.
                        if (inventoryArrival.ARRIVAL_TYPE != 2 && inventoryArrival.ARRIVAL_TYPE != 5 && specFrame.INVENTORY == true)
                        {
                            preQoh = specFrame.QOH ?? 0;
                            specFrame.QOH = (specFrame.QOH ?? 0) + item.Qty;
                            postQoh = specFrame.QOH;
                            changeMade = true;
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = specFrame.BRANCH_IDENTIFIER,
                                TYPE = (int)StockTransaction.Arrived,
                                QTY = item.Qty,
                                PRE_QOH = preQoh,
                                POST_QOH = specFrame.QOH,
                                BARCODE = item.Barcode,
                                SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                INVENTORY_DESCRIPTION = item.Description,
                                INVENTORY_TYPE = (int)item.StockType,
                                DISPLAY = specFrame.DISPLAY ?? false,
                                CONSIGNMENT = specFrame.CONSIGNMENT ?? false,
                                SUPPLIER_IDENTIFIER = inventoryArrivalModel.SUPPLIER_IDENTIFIER
                            });
                        }
                        // Consignment is switched on for type 3, or for type 2 when the frame is
                        // not already marked as display. A type 2 display frame keeps its
                        // consignment flag.
                        if (inventoryArrival.ARRIVAL_TYPE == 3 || (inventoryArrival.ARRIVAL_TYPE == 2 && specFrame.DISPLAY != true))
                        {
                            if (specFrame.CONSIGNMENT != true)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specFrame.CONSIGNMENT), specFrame.CONSIGNMENT?.ToString(), true.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specFrame.CONSIGNMENT = true;
                                changeMade = true;
                            }
                        }
                        // Type 5 marks the frame as display. This matches the DISPLAY_STOCK rule
                        // used for the arrival line above.
                        if (inventoryArrival.ARRIVAL_TYPE == 5)
                        {
                            if (specFrame.DISPLAY != true)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specFrame.DISPLAY), specFrame.DISPLAY?.ToString(), true.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specFrame.DISPLAY = true;
                                changeMade = true;
                            }
                        }
                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            specFrame.USER_EDITED = inventoryArrival.USER_ADDED;
                            specFrame.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Spectacle lenses get prices and quantity only. Their audit row always
                    // records consignment and display as false, and no flags are changed.
                    case Common.ReferenceData.StockType.SpecLens:
                        var specLens = (SPECLENSES_BRANCH)item.ItemBranch;
                        // Price updates are skipped for type 3.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (specLens.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specLens.COSTEX), specLens.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specLens.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (specLens.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specLens.COSTINC), specLens.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specLens.COSTINC = costInc;
                                changeMade = true;
                            }
                            if (specLens.LISTPRICEEX != listPriceExSanitized)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specLens.LISTPRICEEX), specLens.LISTPRICEEX?.ToString(), listPriceExSanitized.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specLens.LISTPRICEEX = listPriceExSanitized;
                                changeMade = true;
                            }
                        }
                        // Stock on hand changes only when the type is not 2 or 5 and INVENTORY is
                        // true.
                        if (inventoryArrival.ARRIVAL_TYPE != 2 && inventoryArrival.ARRIVAL_TYPE != 5 && specLens.INVENTORY == true)
                        {
                            preQoh = specLens.QOH ?? 0;
                            specLens.QOH = (specLens.QOH ?? 0) + item.Qty;
                            postQoh = specLens.QOH;
                            changeMade = true;
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = specLens.BRANCH_IDENTIFIER,
                                TYPE = (int)StockTransaction.Arrived,
                                QTY = item.Qty,
                                PRE_QOH = preQoh,
                                POST_QOH = specLens.QOH,
                                BARCODE = item.Barcode,
                                SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                INVENTORY_DESCRIPTION = item.Description,
                                INVENTORY_TYPE = (int)item.StockType,
                                CONSIGNMENT = false,
                                SUPPLIER_IDENTIFIER = inventoryArrivalModel.SUPPLIER_IDENTIFIER,
                                DISPLAY = false
                            });
                        }
                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            specLens.USER_EDITED = inventoryArrival.USER_ADDED;
                            specLens.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Spectacle lens add-ons only have their costs updated, like the tint cases.
                    // There is no list-price or quantity handling.
                    case Common.ReferenceData.StockType.SpectacleLensAddon:
                        var specLensAddon = (SPECTACLELENS_ADDON_BRANCH)item.ItemBranch;
                        // Cost updates are skipped for type 3.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (specLensAddon.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specLensAddon.COSTEX), specLensAddon.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specLensAddon.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (specLensAddon.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specLensAddon.COSTINC), specLensAddon.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specLensAddon.COSTINC = costInc;
                                changeMade = true;
                            }
                        }

                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            specLensAddon.USER_EDITED = inventoryArrival.USER_ADDED;
                            specLensAddon.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Spectacle lens tints only have their costs updated. There is no list-price
                    // or quantity handling.
                    case Common.ReferenceData.StockType.SpectacleLensTint:
                        var specLensTint = (SPECTACLELENS_TINT_BRANCH)item.ItemBranch;
                        // Cost updates are skipped for type 3.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (specLensTint.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specLensTint.COSTEX), specLensTint.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specLensTint.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (specLensTint.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(specLensTint.COSTINC), specLensTint.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                specLensTint.COSTINC = costInc;
                                changeMade = true;
                            }
                        }

                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            specLensTint.USER_EDITED = inventoryArrival.USER_ADDED;
                            specLensTint.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                    // Sunglasses follow exactly the spectacle-frame rules, including the
                    // consignment rule for type 3 or non-display type 2 and the display rule for
                    // type 5.
                    case Common.ReferenceData.StockType.Sunglass:
                        var sunglass = (SUNGLASS_BRANCH)item.ItemBranch;
                        // Price updates are skipped for type 3.
                        if (inventoryArrival.ARRIVAL_TYPE != 3)
                        {
                            if (sunglass.COSTEX != costEx)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(sunglass.COSTEX), sunglass.COSTEX?.ToString(), costEx.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                sunglass.COSTEX = costEx;
                                changeMade = true;
                            }
                            if (sunglass.COSTINC != costInc)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(sunglass.COSTINC), sunglass.COSTINC?.ToString(), costInc.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                sunglass.COSTINC = costInc;
                                changeMade = true;
                            }
                            if (sunglass.LISTPRICEEX != listPriceExSanitized)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(sunglass.LISTPRICEEX), sunglass.LISTPRICEEX?.ToString(), listPriceExSanitized.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                sunglass.LISTPRICEEX = listPriceExSanitized;
                                changeMade = true;
                            }
                        }
                        // The audit row records the display and consignment flags as they were
                        // before the steps below.
                        if (inventoryArrival.ARRIVAL_TYPE != 2 && inventoryArrival.ARRIVAL_TYPE != 5 && sunglass.INVENTORY == true)
                        {
                            preQoh = sunglass.QOH ?? 0;
                            sunglass.QOH = (sunglass.QOH ?? 0) + item.Qty;
                            postQoh = sunglass.QOH;
                            changeMade = true;
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = sunglass.BRANCH_IDENTIFIER,
                                TYPE = (int)StockTransaction.Arrived,
                                QTY = item.Qty,
                                PRE_QOH = preQoh,
                                POST_QOH = sunglass.QOH,
                                BARCODE = item.Barcode,
                                SUPPLIER_STOCK_CODE = item.SupplierStockCode,
                                INVENTORY_DESCRIPTION = item.Description,
                                INVENTORY_TYPE = (int)item.StockType,
                                DISPLAY = sunglass.DISPLAY ?? false,
                                CONSIGNMENT = sunglass.CONSIGNMENT ?? false,
                                SUPPLIER_IDENTIFIER = inventoryArrivalModel.SUPPLIER_IDENTIFIER
                            });
                        }
                        // Consignment is switched on for type 3, or for type 2 when the sunglasses
                        // are not already marked as display.
                        if (inventoryArrival.ARRIVAL_TYPE == 3 || (inventoryArrival.ARRIVAL_TYPE == 2 && sunglass.DISPLAY != true))
                        {
                            if (sunglass.CONSIGNMENT != true)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(sunglass.CONSIGNMENT), sunglass.CONSIGNMENT?.ToString(), true.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                sunglass.CONSIGNMENT = true;
                                changeMade = true;
                            }
                        }
                        // Type 5 marks the sunglasses as display when they are not already.
                        if (inventoryArrival.ARRIVAL_TYPE == 5)
                        {
                            if (sunglass.DISPLAY != true)
                            {
                                transactionData.Changes.Add(new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(GetPropertyApplicationNames(nameof(sunglass.DISPLAY), sunglass.DISPLAY?.ToString(), true.ToString())),
                                    BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER
                                });
                                sunglass.DISPLAY = true;
                                changeMade = true;
                            }
                        }
                        // Edit stamp, as in the other cases.
                        if (changeMade)
                        {
                            sunglass.USER_EDITED = inventoryArrival.USER_ADDED;
                            sunglass.DATE_EDITED = inventoryArrival.DATE_ADDED;
                        }
                        break;
                }
                // Every entry ends with an arrival line, whether or not a field changed. For
                // example, a quantity of 1 gives "1 unit arrived on" followed by the arrival
                // type's name and the invoice number, and a quantity of 3 gives "3 units". First()
                // is safe because validation checked that the type exists.
                using (var refCtrl = new StaticReferenceIdController { RequestContext = RequestContext })
                {
                    transactionData.Changes.Add(new TransactionDescription
                    {
                        Description = $"{item.Qty} unit{(item.Qty.Equals(1) ? "" : "s")} arrived on {refCtrl.GetArrivalTypes((int)inventoryArrival.ARRIVAL_TYPE.Value).First().NAME} {inventoryArrivalModel.INVOICE_NUMBER}",
                        BranchIdentifier = inventoryArrivalModel.BRANCH_IDENTIFIER,
                        QOH = postQoh
                    });
                }
                // Only items that reached this point, meaning those with a branch record, add an
                // entry to Transactions.
                Transactions.Add(transactionData);
            }
            // INVENTORY_ARRIVAL - calc total amount
            if (inventoryArrival.ARRIVAL_TYPE != 3)
            {
                // Only the tax parts of freight and other items are added. For example, freight of
                // 10 ex and 11 inc plus other items of 5 ex and 5 inc add 1 to TOTAL_GST.
                inventoryArrival.TOTAL_GST = (inventoryArrival.TOTAL_GST ?? 0) + inventoryArrival.FREIGHT_INCGST.Value -
                                             inventoryArrival.FREIGHT_EXGST.Value +
                                             inventoryArrival.OTHERITEM_AMOUNTINC.Value -
                                             inventoryArrival.OTHERITEM_AMOUNTEX.Value;
                // The item lines have already added their undiscounted amounts. Here the exclusive
                // other-item amount is added. For example, item lines of 30 plus other items of 5
                // give 35.
                inventoryArrival.SUB_TOTAL = (inventoryArrival.SUB_TOTAL ?? 0) + inventoryArrival.OTHERITEM_AMOUNTEX.Value;

                // Inventory IncTax = (SubTotal - Discount + Freight.ExGST + TotalGST)
                inventoryArrival.TOTAL = (inventoryArrival.SUB_TOTAL.Value - inventoryArrival.DISCOUNT.Value +
                                            inventoryArrival.FREIGHT_EXGST.Value + inventoryArrival.TOTAL_GST.Value).FormatDecimal();
            }
        }

        #region UpdateStockHistory

        /// <summary>
        /// Gives the base controller the key of a saved arrival. Passing any object that is not a
        /// STOCK_ARRIVAL throws InvalidCastException.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            var model = (STOCK_ARRIVAL)record;
            return model.ID;
        }

        #endregion

        #region DocumentHistory

        /// <summary>
        /// Turns a column name and its old and new text into the label and values used in the
        /// history descriptions. The three money columns get a display label and a "$" prefix on
        /// values formatted to two places. CONSIGNMENT is only relabelled. Any other name, such as
        /// DISPLAY, passes through unchanged.
        /// </summary>
        private Tuple<string, string, string> GetPropertyApplicationNames(string dbName, string orgValue, string curValue)
        {
            switch (dbName)
            {
                case "COSTINC":
                    dbName = "Cost (Inc-Tax)";
                    // Null or blank values are left as they are. For example, a branch with no
                    // previous cost keeps a null old value instead of becoming "$".
                    if (!string.IsNullOrWhiteSpace(orgValue))
                    {
                        orgValue = "$" + orgValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(curValue))
                    {
                        curValue = "$" + curValue.FormatDecimalString(2);
                    }
                    break;
                case "COSTEX":
                    dbName = "Cost (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(orgValue))
                    {
                        orgValue = "$" + orgValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(curValue))
                    {
                        curValue = "$" + curValue.FormatDecimalString(2);
                    }
                    break;
                case "LISTPRICEEX":
                    dbName = "List Price (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(orgValue))
                    {
                        orgValue = "$" + orgValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(curValue))
                    {
                        curValue = "$" + curValue.FormatDecimalString(2);
                    }
                    break;
                // Consignment values are the text of a bool, so only the label changes and the
                // values are not formatted.
                case "CONSIGNMENT":
                    dbName = "Consignment";
                    break;
            }
            // Item1 is the label, Item2 the old value and Item3 the new value, in the order
            // TransactionAction.Updated receives them.
            return new Tuple<string, string, string>(dbName, orgValue, curValue);
        }

        #endregion
    }
}
