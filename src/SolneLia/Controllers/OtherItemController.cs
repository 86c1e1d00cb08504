/*
 * Handles OData create, full-update and partial-update requests for stock items of the other kind.
 * Post, Put and Patch all feed ProcessRequest with a method tag. On updates the stored record is
 * turned into a model by Transform, the delta is applied, ModelIsValid checks the result, and
 * Transfer writes it back onto the ITEM entity and its per-branch ITEMS_BRANCH rows, adding
 * QOH_AUDIT rows when a branch quantity changes. SaveChangesAsync then builds readable change
 * descriptions with GetPropertyApplicationNames, saves twice inside one database transaction and
 * commits, or rolls back and stores the failure in the shared error field. All steps share the
 * base controller's db context and that error field.
 */
using Common.ReferenceData;
using Common.Utils;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class OtherItemController : StockItemBaseODataController
    {
		/// <summary>
		/// Create entry point: the full body arrives as model, with no delta and key 0;
		/// SaveChangesAsync later relies on that 0 to label the change as a creation.
		/// </summary>
		public async Task<IHttpActionResult> Post(OtherItemModel model)
        {
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }

        /// <summary>
        /// Full update: the delta is applied over the stored values, and Transfer then overwrites
        /// every branch price and flag in the request's branch scope.
        /// </summary>
        public async Task<IHttpActionResult> Put([FromODataUri]long key, Delta<OtherItemModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        /// <summary>
        /// Partial update for both PATCH and MERGE verbs: only properties named in the delta
        /// change, and in Transfer only the branch values that carry a value overwrite the stored
        /// ones.
        /// </summary>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri]long key, Delta<OtherItemModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared pipeline for all three verbs. Post uses model directly. Put and Patch ignore the
        /// model argument and build one from the stored record. Every validation failure throws an
        /// OData error with status 400 and the error field's code and message. An unknown key
        /// returns NotFound before any lock check.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<OtherItemModel> delta, OtherItemModel model, HttpMethodType method)
        {
            // Runs before any validation or database access.
            AuthenticateUser("022", method);

            // Post keeps this new entity; Put and Patch replace it with the loaded record.
            ITEM @record = new ITEM();

            switch (method)
            {
                case HttpMethodType.Post:
                    {
                        // The request-level check comes before model validation; either failure
                        // ends the request with BadRequest.
                        if (RequestIsInvalid(model))
                        {
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                        }
                        else if (!ModelIsValid(model, null, method))
                        {
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                        }

                        // The entity is filled, including its branch rows, before it is added to
                        // the context, so the whole graph is inserted by the later save.
                        Transfer(model, record, method);
                        db.ITEMS.Add(@record);

                        break;
                    }
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    {
                        if (RequestIsInvalid(delta))
                        {
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                        }

                        // Lazy loading lets Transfer read the loaded record's ITEMS_BRANCH
                        // collection without an explicit include.
                        db.Configuration.LazyLoadingEnabled = true;
                        record = await db.ITEMS.FindAsync(key).ConfigureAwait(false);

                        if (@record == null)
                        {
                            return NotFound();
                        }

                        // Called only after the record is known to exist.
                        await CheckRecordIsLockedAsync("ITEMS", key).ConfigureAwait(false);

                        // The delta is applied on top of the current stored values. Transform
                        // leaves BRANCH_INFO null, so branch data can only come from the delta.
                        model = Transform(@record);

                        // Delta.Put also resets properties absent from the request to their
                        // defaults, while Delta.Patch copies only the changed ones.
                        if (method == HttpMethodType.Put)
                        {
                            delta.Put(model);
                        }
                        else
                        {
                            delta.Patch(model);
                        }

                        // The changed property names are passed so that checks can take into
                        // account which fields the request actually touched.
                        if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), method))
                        {
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                        }

                        // With Put or Patch, Transfer stamps the edit date and user instead of the
                        // added fields.
                        Transfer(model, record, method);

                        break;
                    }
            }

            // Post reaches this point with key 0, updates with the real key; the record's ID is
            // read after saving.
            return await SaveChangesAsync(key, @record, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns false at the first one that fails; the
        /// caller then throws. Post trims and upper-cases BARCODE in place before checking it, so "
        /// ab12 " is stored as "AB12". Updates skip the barcode entirely because Transfer copies it
        /// only on Post. Updates instead check an optional branch identifier.
        /// </summary>
        private bool ModelIsValid(OtherItemModel model, IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            if (method == HttpMethodType.Post)
            {
                // The normalised value is written back to the model, so Transfer stores this form.
                model.BARCODE = model.BARCODE?.Trim().ToUpper();

                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                {
                    return false;
                }
            }
            else
            {
                //BRANCH_IDENTIFIER
                if ((model.BRANCH_INFO != null) && (!string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                    && (ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)), null)))
                {
                    // Only for updates: a non-blank branch identifier must match an existing
                    // BRANCH row, and passing null for the changed names applies this check
                    // regardless of what changed.
                    return false;
                }
            }

            //DESCRIPTION
            if (ValueIsMissing("DESCRIPTION", model.DESCRIPTION, changedPropertyNames))
            {
                // DESCRIPTION, CATEGORY_IDENTIFIER and SUPPLIER_IDENTIFIER are required. On Post
                // the changed-name list is null.
                return false;
            }

            //CATEGORY_IDENTIFIER
            if (ValueIsMissing("CATEGORY_IDENTIFIER", model.CATEGORY_IDENTIFIER, changedPropertyNames))
            {
                // Presence is checked before existence, so an absent category is reported as
                // missing rather than not found.
                return false;
            }
            else if (ValueIsNotFound("CATEGORY_IDENTIFIER", db.ITEMCATEGORies.Any(b => b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            //SUPPLIER_IDENTIFIER
            if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }
            else if (ValueIsNotFound("SUPPLIER_IDENTIFIER", db.SUPPLIERs.Any(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)), changedPropertyNames))
            {
                // Same two-step rule for the supplier: missing first, then lookup in SUPPLIERs.
                return false;
            }

            //INSTITUTION_IDENTIFIER
            if (!string.IsNullOrWhiteSpace(model.INSTITUTION_IDENTIFIER))
            {
                // The institution is optional; a blank or whitespace value skips the lookup
                // entirely.
                if (ValueIsNotFound("INSTITUTION_IDENTIFIER", db.INSTITUTIONS.Any(b => b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)), changedPropertyNames))
                {
                    return false;
                }
            }

            // Reached only when every check above passed.
            return true;
        }

        /// <summary>
        /// Builds a model from a stored item for the update path. Nullable flags collapse to false,
        /// so an IS_GST of null becomes false, and after a Put it would be saved back as false.
        /// BRANCH_INFO is not filled.
        /// </summary>
        private static OtherItemModel Transform(ITEM item)
        {
            return new OtherItemModel
            {
                DESCRIPTION = item.DESCRIPTION,
                BARCODE = item.BARCODE,
                CATEGORY_IDENTIFIER = item.CATEGORY_IDENTIFIER,
                EYETALK_BOOKCODE = item.EYETALK_BOOKCODE,
                EYETALK_PERMID = item.EYETALK_PERMID,
                INSTITUTION_IDENTIFIER = item.INSTITUTION_IDENTIFIER,
                IS_GIFT_VOUCHER = item.IS_GIFT_VOUCHER.GetValueOrDefault(),
                IS_GST = item.IS_GST.GetValueOrDefault(),
                IS_VTE = item.IS_VTE.GetValueOrDefault(),
                HEALTH_FUND = item.HEALTH_FUND,
                NOTES = item.NOTES,
                NPO_MEMBER_DISCOUNT = item.NPO_MEMBER_DISCOUNT,
                SUPPLIER_IDENTIFIER = item.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = item.SUPPLIER_STOCK_CODE,
                WEB_ADDRESS = item.WEB_ADDRESS
            };
        }

        /// <summary>
        /// Copies the model onto the entity. Post stamps the added fields, the barcode, CATALOG and
        /// STOCK_TYPE, while updates stamp the edit fields. Every method then copies the common
        /// fields, makes sure branch rows exist, applies BRANCH_INFO to one or all branches, and
        /// queues quantity audits.
        /// </summary>
        private void Transfer(OtherItemModel model, ITEM item, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                // A new item starts with added stamps and cleared edit stamps.
                item.DATE_ADDED = GetLanlazoAddEditDate();
                item.USER_ADDED = Username;
                item.USER_EDITED = null;
                item.DATE_EDITED = null;

                // The barcode is set only on creation, so updates never change it here.
                item.BARCODE = model.BARCODE;
                item.CATALOG = false;
                item.STOCK_TYPE = 7; // Other
            }
            else
            {
                item.DATE_EDITED = GetLanlazoAddEditDate();
                item.USER_EDITED = Username;
            }

            // Copied for every method. On updates these are the stored values with the delta
            // applied, or defaults for fields a Put left out.
            item.DESCRIPTION = model.DESCRIPTION;
            item.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            item.EYETALK_BOOKCODE = model.EYETALK_BOOKCODE;
            item.EYETALK_PERMID = model.EYETALK_PERMID;
            item.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            item.IS_GIFT_VOUCHER = model.IS_GIFT_VOUCHER;
            item.IS_GST = model.IS_GST;
            item.IS_VTE = model.IS_VTE;
            item.HEALTH_FUND = model.HEALTH_FUND;
            item.NOTES = model.NOTES;
            item.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            item.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            item.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            item.WEB_ADDRESS = model.WEB_ADDRESS;

            // An item without branch rows, such as a new one, gets one row per existing branch, so
            // 3 branches give 3 rows. These rows start with a null QOH.
            if (!item.ITEMS_BRANCH.Any())
            {
                foreach (BRANCH iteratesBranch in db.BRANCHes)
                {
                    item.ITEMS_BRANCH.Add(new ITEMS_BRANCH { BRANCH_IDENTIFIER = iteratesBranch.IDENTIFIER });
                }
            }

            // Without BRANCH_INFO, branch rows are left as they are apart from the creation above.
            if (model.BRANCH_INFO != null)
            {
                IEnumerable<ITEMS_BRANCH> itemsBranches;

                // Post, or an update with a blank branch identifier, applies to every branch row.
                // Otherwise only the row for the named branch is used. ToList takes a snapshot of
                // the rows before the loop.
                if (method.Equals(HttpMethodType.Post) || string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    itemsBranches = item.ITEMS_BRANCH.ToList();
                }
                else
                {
                    itemsBranches = new List<ITEMS_BRANCH> { item.ITEMS_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)) };
                }

                foreach (ITEMS_BRANCH itemsBranch in itemsBranches)
                {
                    // The prior quantity is captured before it is overwritten, with null read as
                    // 0. It feeds the audit comparison below.
                    long qoh = itemsBranch.QOH ?? 0;

                    // Post sets the added stamp, reorder settings and COUNTED=false. Updates only
                    // stamp the edit fields, so reorder settings are not changed by Put or Patch.
                    if (method.Equals(HttpMethodType.Post))
                    {
                        itemsBranch.DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        itemsBranch.USER_ADDED = Username;
                        itemsBranch.REORDER_LEVEL = model.BRANCH_INFO.REORDER_LEVEL;
                        itemsBranch.REORDER_QUANTITY = model.BRANCH_INFO.REORDER_QUANTITY;
                        itemsBranch.COUNTED = false;
                    }
                    else
                    {
                        itemsBranch.DATE_EDITED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        itemsBranch.USER_EDITED = Username;
                    };

                    // Patch overwrites only the values that were sent. If only SELLINC is sent,
                    // only SELLINC changes. QOH keeps the prior value unless a new one is given,
                    // and it becomes 0 when the row is not an inventory item.
                    if (method.Equals(HttpMethodType.Patch))
                    {
                        if (model.BRANCH_INFO.COSTINC.HasValue) { itemsBranch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.Value); }
                        if (model.BRANCH_INFO.COSTEX.HasValue) { itemsBranch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.Value); }
                        if (model.BRANCH_INFO.SELLINC.HasValue) { itemsBranch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.Value); }
                        if (model.BRANCH_INFO.MEMBER_SELLINC.HasValue) { itemsBranch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.Value); }
                        if (model.BRANCH_INFO.LISTPRICEEX.HasValue) { itemsBranch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.Value); }
                        if (model.BRANCH_INFO.RRPINC.HasValue) { itemsBranch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.Value); }
                        if (model.BRANCH_INFO.CONSIGNMENT.HasValue) { itemsBranch.CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT; }
                        if (model.BRANCH_INFO.INVENTORY.HasValue) { itemsBranch.INVENTORY = model.BRANCH_INFO.INVENTORY; }
                        if (model.BRANCH_INFO.INACTIVE.HasValue) { itemsBranch.INACTIVE = model.BRANCH_INFO.INACTIVE; }
                        if (model.BRANCH_INFO.FAVOURITE.HasValue) { itemsBranch.FAVOURITE = model.BRANCH_INFO.FAVOURITE; }
                        itemsBranch.QOH = (itemsBranch.INVENTORY.GetValueOrDefault()) ? model.BRANCH_INFO.QOH.GetValueOrDefault(qoh) : 0;
                    }
                    else
                    {
                        // Post and Put overwrite every field: missing prices become a formatted 0
                        // and missing flags become false.
                        itemsBranch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.GetValueOrDefault());
                        itemsBranch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.GetValueOrDefault());
                        itemsBranch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.GetValueOrDefault());
                        itemsBranch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.GetValueOrDefault());
                        itemsBranch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.GetValueOrDefault());
                        itemsBranch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.GetValueOrDefault());
                        itemsBranch.CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT.GetValueOrDefault();
                        itemsBranch.INVENTORY = model.BRANCH_INFO.INVENTORY.GetValueOrDefault();
                        itemsBranch.INACTIVE = model.BRANCH_INFO.INACTIVE.GetValueOrDefault();
                        itemsBranch.FAVOURITE = model.BRANCH_INFO.FAVOURITE.GetValueOrDefault();
                        // Only inventory rows keep a quantity. With INVENTORY false and QOH 5, 0
                        // is stored.
                        itemsBranch.QOH = (itemsBranch.INVENTORY.GetValueOrDefault()) ? model.BRANCH_INFO.QOH.GetValueOrDefault() : 0;
                    }

                    // An audit row is queued when the stored quantity differs from the prior one
                    // and the item counts as inventory, taking the request's flag over the stored
                    // one. For example, prior 4 and requested 10 give QTY 6, PRE_QOH 4 and
                    // POST_QOH 10.
                    if ((long)itemsBranch.QOH != qoh && (model.BRANCH_INFO.INVENTORY ?? itemsBranch.INVENTORY).GetValueOrDefault())
                    {
                        db.QOH_AUDIT.Add(new QOH_AUDIT
                        {
                            DATE_ADDED = GetLanlazoAddEditDate(),
                            USER_ADDED = Username,
                            BRANCH_IDENTIFIER = itemsBranch.BRANCH_IDENTIFIER,
                            TYPE = 16,
                            QTY = (long)((model.BRANCH_INFO.QOH ?? 0) - qoh),
                            PRE_QOH = qoh,
                            POST_QOH = (long)(model.BRANCH_INFO.QOH ?? 0),
                            BARCODE = item.BARCODE,
                            SUPPLIER_STOCK_CODE = item.SUPPLIER_STOCK_CODE,
                            INVENTORY_DESCRIPTION = item.DESCRIPTION,
                            INVENTORY_TYPE = (long)StockType.Other,
                            DISPLAY = false,
                            CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT ?? false,
                            SUPPLIER_IDENTIFIER = item.SUPPLIER_IDENTIFIER
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Used after a concurrency failure to tell a deleted record apart from a conflicting edit.
        /// </summary>
        private bool ItemExists(long key)
        {
            return db.ITEMS.Any(e => e.ID.Equals(key));
        }

        /// <summary>
        /// Saves in two steps inside one transaction. The first save writes the item; the stock
        /// transaction then reads record.ID; the second save writes again, and the commit happens
        /// only if both saves succeed. Failures are caught, rolled back and stored in the error
        /// field instead of being thrown, and the result is built at the end either way.
        /// </summary>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, ITEM record, HttpMethodType method)
        {
            var transactionDescriptions = new List<TransactionDescription>();

            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // Key 0 means a creation and produces a single "Item created" description;
                    // otherwise one description is made per property change.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription { Description = "Item created" });
                    }
                    else
                    {
                        // Built before saving, because Entity Framework marks tracked entities
                        // unchanged after a successful save.
                        foreach (var change in GetPropertyChanges())
                        {
                            var propertyChange = GetPropertyApplicationNames(change);

                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(new Tuple<string, string, string>(propertyChange.ItemName, propertyChange.OriginalValue, propertyChange.CurrentValue)),
                                BranchIdentifier = propertyChange.BranchIdentifier,
                                QOH = propertyChange.QOH
                            });
                        }
                    }

                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // The transaction type follows the same key-0 rule. Distinct removes repeated
                    // descriptions.
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = StockType.Other,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList()
                        }
                    });

                    await db.SaveChangesAsync().ConfigureAwait(false);

                    dbTransaction.Commit();
                }
                catch (DbUpdateConcurrencyException exception)
                {
                    // If the row is gone, NotFound is returned at once. Leaving the using block
                    // without a commit disposes the transaction, which rolls it back.
                    if (!ItemExists(key))
                    {
                        return NotFound();
                    }
                    else
                    {
                        // The row still exists, so the failure is recorded as a save error and the
                        // transaction is rolled back below.
                        error = ErrorGeneratorLocal.AppendDbSaveException(exception);
                    }

                    dbTransaction.Rollback();
                }
                catch (DbEntityValidationException exception)
                {
                    // Entity validation failures get their own error formatting.
                    error = ErrorGeneratorLocal.AppendDbValidationException(exception);

                    dbTransaction.Rollback();
                }
                catch (Exception exception)
                {
                    // Any other failure is recorded as a save error. None of these branches
                    // rethrows.
                    error = ErrorGeneratorLocal.AppendDbSaveException(exception);

                    dbTransaction.Rollback();
                }
            }

            // Reached after a commit or after a handled failure. The result is built from the
            // record's ID and the method.
            return GetActionResult(record.ID, method);
        }

        /// <summary>
        /// Maps entity property names to display labels and returns a new PropertyChange, leaving
        /// the input untouched. Money fields get a "$" prefix with the value formatted to 2
        /// decimals, while empty or whitespace values are left as they are. Names not listed pass
        /// through unchanged. Branch identifier and QOH are carried over.
        /// </summary>
        private PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            string propertyName;
            string originalValue = propertyChange.OriginalValue;
            string currentValue = propertyChange.CurrentValue;

            switch (propertyChange.ItemName)
            {
                case nameof(ITEM.CATEGORY_IDENTIFIER):
                    {
                        propertyName = "Category";
                        break;
                    }
                case nameof(ITEM.EYETALK_BOOKCODE):
                    {
                        propertyName = "Eyetalk Bookcode";
                        break;
                    }
                case nameof(ITEM.EYETALK_PERMID):
                    {
                        propertyName = "Eyetalk Perm ID";
                        break;
                    }
                case nameof(ITEM.DESCRIPTION):
                    {
                        propertyName = "Description";
                        break;
                    }
                case nameof(ITEM.INSTITUTION_IDENTIFIER):
                    {
                        propertyName = "Default Institution";
                        break;
                    }
                case nameof(ITEM.IS_GIFT_VOUCHER):
                    {
                        propertyName = "Gift Voucher";
                        break;
                    }
                case nameof(ITEM.IS_GST):
                    {
                        propertyName = "Taxable";
                        break;
                    }
                case nameof(ITEM.IS_VTE):
                    {
                        propertyName = "VTE";
                        break;
                    }
                case nameof(ITEM.HEALTH_FUND):
                    {
                        propertyName = "Health Fund Number";
                        break;
                    }
                case nameof(ITEM.NOTES):
                    {
                        propertyName = "Notes";
                        break;
                    }
                case nameof(ITEM.NPO_MEMBER_DISCOUNT):
                    {
                        propertyName = "Member Discount";
                        break;
                    }
                case nameof(ITEM.SUPPLIER_IDENTIFIER):
                    {
                        propertyName = "Supplier";
                        break;
                    }
                case nameof(ITEM.SUPPLIER_STOCK_CODE):
                    {
                        propertyName = "Supplier Stock Code";
                        break;
                    }
                case nameof(ITEM.WEB_ADDRESS):
                    {
                        propertyName = "Web Address";
                        break;
                    }
                case nameof(ITEMS_BRANCH.QOH):
                    {
                        propertyName = "QOH";
                        break;
                    }
                // This case and the money cases below share the same rule: each non-blank side is
                // formatted separately, so a change from empty to a price shows only the new value
                // with "$".
                case nameof(ITEMS_BRANCH.COSTINC):
                    {
                        propertyName = "Cost (Inc-Tax)";

                        if (!string.IsNullOrWhiteSpace(originalValue))
                        {
                            originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                        }

                        if (!string.IsNullOrWhiteSpace(currentValue))
                        {
                            currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                        }
                        break;
                    }
                case nameof(ITEMS_BRANCH.COSTEX):
                    {
                        propertyName = "Cost (Ex-Tax)";

                        if (!string.IsNullOrWhiteSpace(originalValue))
                        {
                            originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                        }

                        if (!string.IsNullOrWhiteSpace(currentValue))
                        {
                            currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                        }
                        break;
                    }
                case nameof(ITEMS_BRANCH.SELLINC):
                    {
                        propertyName = "Sell (Inc-Tax)";

                        if (!string.IsNullOrWhiteSpace(originalValue))
                        {
                            originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                        }

                        if (!string.IsNullOrWhiteSpace(currentValue))
                        {
                            currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                        }
                        break;
                    }
                case nameof(ITEMS_BRANCH.MEMBER_SELLINC):
                    {
                        propertyName = "Member Sell (Inc-Tax)";

                        if (!string.IsNullOrWhiteSpace(originalValue))
                        {
                            originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                        }

                        if (!string.IsNullOrWhiteSpace(currentValue))
                        {
                            currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                        }
                        break;
                    }
                case nameof(ITEMS_BRANCH.LISTPRICEEX):
                    {
                        propertyName = "List Price (Ex-Tax)";

                        if (!string.IsNullOrWhiteSpace(originalValue))
                        {
                            originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                        }

                        if (!string.IsNullOrWhiteSpace(currentValue))
                        {
                            currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                        }
                        break;
                    }
                case nameof(ITEMS_BRANCH.RRPINC):
                    {
                        propertyName = "RRP (Inc-Tax)";

                        if (!string.IsNullOrWhiteSpace(originalValue))
                        {
                            originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                        }

                        if (!string.IsNullOrWhiteSpace(currentValue))
                        {
                            currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                        }
                        break;
                    }
                case nameof(ITEMS_BRANCH.CONSIGNMENT):
                    {
                        propertyName = "Consignment";
                        break;
                    }
                case nameof(ITEMS_BRANCH.INVENTORY):
                    {
                        propertyName = "Inventory Item";
                        break;
                    }
                case nameof(ITEMS_BRANCH.FAVOURITE):
                    {
                        propertyName = "Favourite";
                        break;
                    }
                case nameof(ITEMS_BRANCH.INACTIVE):
                    {
                        propertyName = "Inactive";
                        break;
                    }
                default:
                    {
                        // Unmapped properties keep their raw property name as the label.
                        propertyName = propertyChange.ItemName;
                        break;
                    }
            }

            // A fresh object is returned, so the caller's original change list is not modified.
            return new PropertyChange
            {
                ItemName = propertyName,
                OriginalValue = originalValue,
                CurrentValue = currentValue,
                BranchIdentifier = propertyChange.BranchIdentifier,
                QOH = propertyChange.QOH
            };
        }
	}
}
