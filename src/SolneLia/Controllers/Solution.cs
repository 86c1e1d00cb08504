/*
 * Creates and updates stock solution records and their per-branch stock rows for OData POST, PUT,
 * PATCH and MERGE requests. Each action passes into ProcessRequest, which authenticates,
 * validates, copies the request onto a SOLUTION entity through Transfer, and then calls
 * SaveChangesAsync to write everything in one database transaction. For updates, the stored record
 * is first turned back into a model by Transform and the request delta is applied over it, so
 * validation and Transfer see the merged state rather than only the sent fields. The methods share
 * the inherited db context, Username and the error field, which the throw statements read and
 * which the save path fills on failure before GetActionResult builds the response.
 */
namespace SolneLia.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Common.ReferenceData;
    using Common.Utils;
    using Common.Utils.Http;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Routing;
    using Models;
    using Utils;
    using StockType = Common.ReferenceData.StockType;

    /// <summary>
    /// Handles requests for stock solutions
    /// </summary>
    public class SolutionController : StockItemBaseODataController
    {
        /// <summary>
        ///     Processes stock solution POST requests
        /// </summary>
        /// <param name="model">Represents the solution model with which to create the solution with</param>
        /// <returns>
        ///     An http action result representing either, created result; 
        ///     or an error detailing reasons and information for failure.
        /// </returns>
        public async Task<IHttpActionResult> Post(SolutionModel model)
        {
            // Key 0 is how SaveChangesAsync tells a create from an update: it makes it log a
            // single "Item created" description and an "Added" stock transaction.
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }

        /// <summary>
        ///     Processes stock solution PUT requests
        /// </summary>
        /// <param name="key">The lanlazo identification number of the stock solution</param>
        /// <param name="delta">Represents the solution model with the request changes</param>
        /// <returns>
        ///     An http action result representing either, updated result; 
        ///     or an error detailing reasons and information for failure.
        /// </returns>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SolutionModel> delta)
        {
            // No model is passed because ProcessRequest rebuilds one from the stored record and
            // applies this delta over it.
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        /// <summary>
        ///     Processes stock solution PATCH/MERGE requests
        /// </summary>
        /// <param name="key">The lanlazo identification number of the stock solution</param>
        /// <param name="delta">Represents the solution model with the request changes</param>
        /// <returns>
        ///     An http action result representing either, updated result; 
        ///     or an error detailing reasons and information for failure.
        /// </returns>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SolutionModel> delta)
        {
            // PATCH and MERGE share this path, which differs from PUT only in applying the delta
            // with Patch and in Transfer's field-by-field branch handling.
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }

        /// <summary>
        /// Determines whether the given model is eligible for the associated request
        /// </summary>
        /// <param name="model">Represents the elements of the request that are to be persisted</param>
        /// <param name="changedPropertyNames">Represents the property names that are to be changed via a PUT or PATCH request</param>
        /// <param name="method">Represents the HTTP request type</param>
        /// <returns>true if the model is considered valid; otherwise false</returns>
        private bool ModelIsValid(SolutionModel model, IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            // Only a create normalises and checks the barcode, because Transfer writes BARCODE
            // only on Post, so an update can never change it.
            if (method == HttpMethodType.Post)
            {
                // The model is changed in place, so the normalised value is both the one checked
                // and the one Transfer later stores; for example " ab12 " becomes "AB12", and a
                // null barcode stays null through the ?. operator.
                model.BARCODE = model.BARCODE?.Trim().ToUpper();
                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                {
                    return false;
                }
            }
            else
            {
                // On an update, a non-blank branch identifier limits Transfer to that branch's
                // row, so it must name an existing branch; a blank identifier means every branch
                // and needs no lookup.
                if (model.BRANCH_INFO != null && !string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    if (ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER))))
                    {
                        return false;
                    }
                }
            }

            // The remaining checks run for every method in a fixed order and return at the first
            // failure, so only one error is reported; on updates the model already holds stored
            // values merged with the delta.
            if (ValueIsMissing("DESCRIPTION", model.DESCRIPTION, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing("CATEGORY_IDENTIFIER", model.CATEGORY_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            // The existence query comes after the missing-value check, so a blank category is
            // reported as missing rather than as not found.
            if (ValueIsNotFound("CATEGORY_IDENTIFIER", db.ITEMCATEGORies.Any(b => b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsNotFound("SUPPLIER_IDENTIFIER", db.SUPPLIERs.Any(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            // The institution is optional: a null or whitespace identifier skips the lookup and
            // passes.
            if (!string.IsNullOrWhiteSpace(model.INSTITUTION_IDENTIFIER))
            {
                if (ValueIsNotFound("INSTITUTION_IDENTIFIER", db.INSTITUTIONS.Any(b => b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)), changedPropertyNames))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Processes an incoming request
        /// </summary>
        /// <param name="key">The lanlazo identification number of the record being acted upon</param>
        /// <param name="delta">Represents the model with any changes to be applied if the request is a mutation of the record</param>
        /// <param name="model">Represents the model of the request if it is a POST request method</param>
        /// <param name="method">Represents the HTTP request type</param>
        /// <returns>HttpActionResult that results in either a successful request or an error response</returns>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<SolutionModel> delta, SolutionModel model, HttpMethodType method)
        {
            AuthenticateUser("026", method);
            // For Post this new entity is the record that gets inserted; for updates it is
            // replaced by the tracked record from FindAsync, and SaveChangesAsync reads its ID
            // after saving.
            var solution = new SOLUTION();
            switch (method)
            {
                case HttpMethodType.Post:
                    // A create is checked in two stages, the request first and then the field
                    // rules; a failure in either becomes a 400 built from the error field.
                    if (RequestIsInvalid(model))
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    if (ModelIsValid(model, null, method) == false)
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Transfer runs before Add so the audit fields, barcode, stock type and branch
                    // rows are all set when the entity is attached for insertion.
                    Transfer(model, solution, method);

                    db.SOLUTIONS.Add(solution);
                    break;
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta))
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // This lets navigation collections read later in Transfer, such as
                    // SOLUTIONS_BRANCH, load on first access; the setting stays on for the rest of
                    // this context's life.
                    db.Configuration.LazyLoadingEnabled = true;
                    solution = await db.SOLUTIONS.FindAsync(key).ConfigureAwait(false);

                    if (solution == null)
                    {
                        // A missing record returns 404 before the lock check or any validation
                        // runs.
                        return NotFound();
                    }

                    // The lock check is awaited before the stored values are read into a model or
                    // any change is applied to the entity.
                    await CheckRecordIsLockedAsync("SOLUTIONS", key).ConfigureAwait(false);

                    // The delta is applied over a model built from stored values, so unsent fields
                    // keep their current values; Transform never sets BRANCH_INFO, so branch
                    // changes happen only when the request itself carries them.
                    model = Transform(solution);
                    if (method == HttpMethodType.Put)
                    {
                        // OData's Delta.Put resets properties the request did not send to their
                        // defaults, whereas Patch copies only the properties that were sent.
                        delta.Put(model);
                    }
                    else
                    {
                        delta.Patch(model);
                    }

                    // The changed property names go to the validation helpers so they can take
                    // into account which fields this request touched.
                    if (ModelIsValid(model, delta?.GetChangedPropertyNames(), method) == false)
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    Transfer(model, solution, method);
                    break;
            }

            // Both the create and the update path end here; for Post the key is still 0.
            return await SaveChangesAsync(key, solution, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Transforms the given record into a data model
        /// </summary>
        /// <param name="solution">Represents the source for the required transformation</param>
        /// <returns>The transformed data model of the given record</returns>
        private static SolutionModel Transform(SOLUTION solution)
        {
            // IS_GST is nullable on the record and becomes false when unset; ID and BRANCH_INFO
            // are not copied.
            return new()
            {
                BARCODE = solution.BARCODE,
                CATEGORY_IDENTIFIER = solution.CATEGORY_IDENTIFIER,
                DESCRIPTION = solution.DESCRIPTION,
                EYETALK_BOOKCODE = solution.EYETALK_BOOKCODE,
                EYETALK_PERMID = solution.EYETALK_PERMID,
                HEALTH_FUND = solution.HEALTH_FUND,
                INSTITUTION_IDENTIFIER = solution.INSTITUTION_IDENTIFIER,
                IS_GST = solution.IS_GST.GetValueOrDefault(),
                NOTES = solution.NOTES,
                NPO_MEMBER_DISCOUNT = solution.NPO_MEMBER_DISCOUNT,
                SUPPLIER_IDENTIFIER = solution.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = solution.SUPPLIER_STOCK_CODE,
                WEB_ADDRESS = solution.WEB_ADDRESS
            };
        }

        /// <summary>
        /// Transfers the given changes in the model to the given record
        /// </summary>
        /// <param name="model">Represents the source model</param>
        /// <param name="solution">Represents the destination record</param>
        /// <param name="method">Represents the HTTP method</param>
        private void Transfer(SolutionModel model, SOLUTION solution, HttpMethodType method)
        {
            // A create stamps the added fields, clears the edited ones and alone sets BARCODE,
            // CATALOG and the stock type; an update only stamps the edited fields, which keeps the
            // barcode fixed after creation.
            if (method.Equals(HttpMethodType.Post))
            {
                solution.DATE_ADDED = GetLanlazoAddEditDate();
                solution.USER_ADDED = Username;
                solution.USER_EDITED = null;
                solution.DATE_EDITED = null;

                solution.BARCODE = model.BARCODE;
                solution.CATALOG = false;
                solution.STOCK_TYPE = (int)StockType.StockSolution;
            }
            else
            {
                solution.DATE_EDITED = GetLanlazoAddEditDate();
                solution.USER_EDITED = Username;
            }

            // These fields are copied for every method; on an update the model was merged from
            // stored values, so fields the request did not change are rewritten unchanged.
            solution.DESCRIPTION = model.DESCRIPTION;
            solution.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            solution.EYETALK_BOOKCODE = model.EYETALK_BOOKCODE;
            solution.EYETALK_PERMID = model.EYETALK_PERMID;
            solution.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            solution.IS_GST = model.IS_GST;
            solution.HEALTH_FUND = model.HEALTH_FUND;
            solution.NOTES = model.NOTES;
            solution.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            solution.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            solution.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            solution.WEB_ADDRESS = model.WEB_ADDRESS;

            // When the solution has no branch rows, as with a newly created entity, one row is
            // added for each branch in BRANCHes with only its identifier set; a record that
            // already has rows gets none added here.
            if (!solution.SOLUTIONS_BRANCH.Any())
            {
                foreach (var branch in db.BRANCHes)
                {
                    solution.SOLUTIONS_BRANCH.Add(new SOLUTIONS_BRANCH
                    {
                        BRANCH_IDENTIFIER = branch.IDENTIFIER,
                    });
                }
            }

            if (model.BRANCH_INFO != null)
            {
                var branches = new List<SOLUTIONS_BRANCH>();

                // Post or a blank identifier targets every branch row, while an update naming a
                // branch targets only that row; for example, a PATCH with "B1" changes one row,
                // but a POST with "B1" still changes them all.
                if (method.Equals(HttpMethodType.Post) || string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    branches = solution.SOLUTIONS_BRANCH.ToList();
                }
                else
                {
                    branches.Add(solution.SOLUTIONS_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)));
                }

                foreach (var current in branches)
                {
                    // The quantity before this request, with null treated as 0, is kept so a
                    // change can be detected and audited below.
                    var oldQOH = current.QOH ?? 0;

                    if (method.Equals(HttpMethodType.Post))
                    {
                        // Reorder level, reorder quantity and COUNTED are set only on create;
                        // later updates leave them as they are.
                        current.DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        current.USER_ADDED = Username;
                        current.REORDER_LEVEL = model.BRANCH_INFO.REORDER_LEVEL;
                        current.REORDER_QUANTITY = model.BRANCH_INFO.REORDER_QUANTITY;
                        current.COUNTED = false;
                    }
                    else
                    {
                        current.DATE_EDITED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        current.USER_EDITED = Username;
                    }

                    // On Patch only the price and flag values the request supplied are applied, so
                    // a null value leaves the stored one unchanged.
                    if (method.Equals(HttpMethodType.Patch))
                    {
                        if (model.BRANCH_INFO.COSTINC.HasValue)
                        {
                            current.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.Value);
                        }

                        if (model.BRANCH_INFO.COSTEX.HasValue)
                        {
                            current.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.Value);
                        }

                        if (model.BRANCH_INFO.SELLINC.HasValue)
                        {
                            current.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.Value);
                        }

                        if (model.BRANCH_INFO.MEMBER_SELLINC.HasValue)
                        {
                            current.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.Value);
                        }

                        if (model.BRANCH_INFO.LISTPRICEEX.HasValue)
                        {
                            current.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.Value);
                        }

                        if (model.BRANCH_INFO.RRPINC.HasValue)
                        {
                            current.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.Value);
                        }

                        if (model.BRANCH_INFO.INVENTORY.HasValue)
                        {
                            current.INVENTORY = model.BRANCH_INFO.INVENTORY;
                        }

                        if (model.BRANCH_INFO.INACTIVE.HasValue)
                        {
                            current.INACTIVE = model.BRANCH_INFO.INACTIVE;
                        }

                        if (model.BRANCH_INFO.FAVOURITE.HasValue)
                        {
                            current.FAVOURITE = model.BRANCH_INFO.FAVOURITE;
                        }

                        // Stock on hand is kept only for inventory rows: when INVENTORY is true
                        // the sent QOH is used, or the old value if none was sent; otherwise it is
                        // forced to 0. For example, an old quantity of 5 with no QOH sent stays 5,
                        // but becomes 0 if INVENTORY is false.
                        current.QOH = (current.INVENTORY != null && current.INVENTORY.Value ? (model.BRANCH_INFO.QOH ?? oldQOH) : 0);
                    }
                    else
                    {
                        // Post and Put overwrite every price and flag, with unsent values becoming
                        // 0 or false, so a PUT whose BRANCH_INFO omits SELLINC sets it to 0.
                        current.COSTINC = FormatItemValue((decimal)(model.BRANCH_INFO.COSTINC ?? 0));
                        current.COSTEX = FormatItemValue((decimal)(model.BRANCH_INFO.COSTEX ?? 0));
                        current.SELLINC = FormatItemValue((decimal)(model.BRANCH_INFO.SELLINC ?? 0));
                        current.MEMBER_SELLINC = FormatItemValue((decimal)(model.BRANCH_INFO.MEMBER_SELLINC ?? 0));
                        current.LISTPRICEEX = FormatItemValue((decimal)(model.BRANCH_INFO.LISTPRICEEX ?? 0));
                        current.RRPINC = FormatItemValue((decimal)(model.BRANCH_INFO.RRPINC ?? 0));
                        current.CONSIGNMENT = (model.BRANCH_INFO.CONSIGNMENT ?? false);
                        current.INVENTORY = (model.BRANCH_INFO.INVENTORY ?? false);
                        current.INACTIVE = (model.BRANCH_INFO.INACTIVE ?? false);
                        current.FAVOURITE = (model.BRANCH_INFO.FAVOURITE ?? false);
                        // Unlike Patch, a missing QOH here becomes 0 rather than the old value;
                        // for example, a PUT with INVENTORY true and no QOH turns an old quantity
                        // of 5 into 0 and produces an audit row of -5.
                        current.QOH = (current.INVENTORY != null && current.INVENTORY.Value ? (model.BRANCH_INFO.QOH ?? 0) : 0);
                    }

                    // An audit row is written only when the quantity actually changed and the row
                    // is an inventory item, taking INVENTORY from the request and falling back to
                    // the row. For example, old 5 and a sent QOH of 8 give QTY 3, PRE_QOH 5 and
                    // POST_QOH 8.
                    if ((current.QOH ?? 0) != oldQOH)
                    {
                        if ((model.BRANCH_INFO.INVENTORY ?? current.INVENTORY).GetValueOrDefault())
                        {
                            // The audit row is only added to the context here, and it is written
                            // by the first save inside SaveChangesAsync together with the
                            // solution; barcode, description and supplier are read from the
                            // solution after the fields above were copied.
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = current.BRANCH_IDENTIFIER,
                                QTY = (model.BRANCH_INFO.QOH ?? 0) - oldQOH,
                                PRE_QOH = oldQOH,
                                POST_QOH = (model.BRANCH_INFO.QOH ?? 0),
                                BARCODE = solution.BARCODE,
                                SUPPLIER_STOCK_CODE = solution.SUPPLIER_STOCK_CODE,
                                INVENTORY_DESCRIPTION = solution.DESCRIPTION,
                                INVENTORY_TYPE = (long)StockType.StockSolution,
                                TYPE = (long)TransactionType.AdjustmentSet,
                                DISPLAY = false,
                                CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT ?? false,
                                SUPPLIER_IDENTIFIER = solution.SUPPLIER_IDENTIFIER,
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the given stock solution exists
        /// </summary>
        /// <param name="key">The id assigned to the stock solution in question</param>
        /// <returns>true if the stock solution exists; otherwise false</returns>
        private bool SolutionExists(long key)
        {
            // The concurrency handler below uses this to tell a record that no longer exists apart
            // from a conflicting edit.
            return db.SOLUTIONS.Any(e => e.ID == key);
        }

        /// <summary>
        /// Saves changes made to this records context/state
        /// </summary>
        /// <param name="key">The lanlazo identification number of the given record</param>
        /// <param name="record">Represents the record to save</param>
        /// <param name="method">Represents the HTTP request type</param>
        /// <returns>An action result that represents the results of the operation</returns>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, SOLUTION record, HttpMethodType method)
        {
            var transactionDescriptions = new List<TransactionDescription>();

            // Both saves run in one transaction, so the solution, branch rows, audit rows and
            // stock transactions are committed or rolled back together.
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    #region Transaction Descriptions

                    // Key 0 marks a create, which gets one summary description instead of one
                    // description per changed property.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription
                        {
                            Description = "Item created",
                        });
                    }
                    else
                    {
                        // The descriptions are built before the first save, while the context
                        // still holds the pending changes.
                        var changes = GetPropertyChanges();

                        foreach (var change in changes)
                        {
                            // Each raw column change is turned into a display label, with currency
                            // formatting for price columns, before it is worded as an update.
                            var values = GetPropertyApplicationNames(change);

                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(new Tuple<string, string, string>(values.ItemName, values.OriginalValue, values.CurrentValue)),
                                BranchIdentifier = values.BranchIdentifier,
                                QOH = values.QOH,
                            });
                        }
                    }

                    #endregion

                    // The first save writes the solution, so a newly created record has its ID
                    // assigned before record.ID is used in the stock transaction.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // Identical descriptions are collapsed with Distinct before they are attached
                    // to the single stock transaction for this request.
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new()
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = Common.ReferenceData.StockType.StockSolution,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList(),
                        },
                    });

                    // This second save writes anything added to the context after the first save,
                    // still inside the same transaction.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // The transaction is committed only after both saves succeed.
                    dbTransaction.Commit();
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    if (!SolutionExists(key))
                    {
                        // A record that no longer exists returns 404; leaving the using block
                        // without a commit disposes of the transaction, which rolls it back.
                        return NotFound();
                    }

                    // Other failures are stored in the error field rather than thrown, and the
                    // transaction is rolled back so no partial write remains.
                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
                    dbTransaction.Rollback();
                }
                catch (DbEntityValidationException ex)
                {
                    error = ErrorGeneratorLocal.AppendDbValidationException(ex);
                    dbTransaction.Rollback();
                }
                catch (Exception ex)
                {
                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
                    dbTransaction.Rollback();
                }
            }

            // This is reached both on success and after a caught failure; GetActionResult gets the
            // record's ID, which is the newly assigned one on a create.
            return GetActionResult(record.ID, method);
        }

        /// <summary>
        /// Converts the given property change into its display names and values
        /// </summary>
        /// <param name="propertyChange">Represents the recorded property change</param>
        /// <returns>The property change with display friendly names and values</returns>
        private static PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            // Known column names are mapped to display labels, price columns have both their old
            // and new values formatted as currency, and any unknown name passes through unchanged;
            // branch identifier and QOH are copied as they are.
            string itemName;
            var originalValue = propertyChange.OriginalValue;
            var currentValue = propertyChange.CurrentValue;

            switch (propertyChange.ItemName)
            {
                case "CATEGORY_IDENTIFIER":
                    itemName = "Category";
                    break;
                case "DESCRIPTION":
                    itemName = "Description";
                    break;
                case "EYETALK_BOOKCODE":
                    itemName = "Eyetalk Bookcode";
                    break;
                case "EYETALK_PERMID":
                    itemName = "Eyetalk Perm ID";
                    break;
                case "HEALTH_FUND":
                    itemName = "Health Fund Number";
                    break;
                case "INSTITUTION_IDENTIFIER":
                    itemName = "Default Institution";
                    break;
                case "IS_GST":
                    itemName = "Taxable";
                    break;
                case "NOTES":
                    itemName = "Notes";
                    break;
                case "NPO_MEMBER_DISCOUNT":
                    itemName = "Member Discount";
                    break;
                case "SUPPLIER_IDENTIFIER":
                    itemName = "Supplier";
                    break;
                case "SUPPLIER_STOCK_CODE":
                    itemName = "Supplier Stock Code";
                    break;
                case "WEB_ADDRESS":
                    itemName = "Web Address";
                    break;
                case "QOH":
                    itemName = "QOH";
                    break;
                case "COSTINC":
                    itemName = "Cost (Inc-Tax)";
                    originalValue = FormatCurrency(originalValue);
                    currentValue = FormatCurrency(currentValue);
                    break;
                case "COSTEX":
                    itemName = "Cost (Ex-Tax)";
                    originalValue = FormatCurrency(originalValue);
                    currentValue = FormatCurrency(currentValue);
                    break;
                case "SELLINC":
                    itemName = "Sell (Inc-Tax)";
                    originalValue = FormatCurrency(originalValue);
                    currentValue = FormatCurrency(currentValue);
                    break;
                case "MEMBER_SELLINC":
                    itemName = "Member Sell (Inc-Tax)";
                    originalValue = FormatCurrency(originalValue);
                    currentValue = FormatCurrency(currentValue);
                    break;
                case "LISTPRICEEX":
                    itemName = "List Price (Ex-Tax)";
                    originalValue = FormatCurrency(originalValue);
                    currentValue = FormatCurrency(currentValue);
                    break;
                case "RRPINC":
                    itemName = "RRP (Inc-Tax)";
                    originalValue = FormatCurrency(originalValue);
                    currentValue = FormatCurrency(currentValue);
                    break;
                case "CONSIGNMENT":
                    itemName = "Consignment";
                    break;
                case "INVENTORY":
                    itemName = "Inventory Item";
                    break;
                case "FAVOURITE":
                    itemName = "Favourite";
                    break;
                case "INACTIVE":
                    itemName = "Inactive";
                    break;
                default:
                    itemName = propertyChange.ItemName;
                    break;
            }

            return new PropertyChange
            {
                ItemName = itemName,
                OriginalValue = originalValue,
                CurrentValue = currentValue,
                BranchIdentifier = propertyChange.BranchIdentifier,
                QOH = propertyChange.QOH,
            };
        }

        /// <summary>
        /// Formats the given value as a currency amount when it holds a value
        /// </summary>
        /// <param name="value">Represents the value to format</param>
        /// <returns>The formatted value, or the given value when it is blank</returns>
        private static string FormatCurrency(string value)
        {
            // Blank values, meaning null, empty or whitespace, are returned untouched so a missing
            // old or new value stays blank; any other value is formatted by FormatDecimalString
            // with 2u and prefixed with a dollar sign.
            return string.IsNullOrWhiteSpace(value) ? value : "$" + Formats.FormatDecimalString(value, 2u);
        }
    }
}
