using Common.ReferenceData;
using Common.Utils;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// OData endpoint for spectacle lens tint stock items. POST, PUT, PATCH and MERGE all go
    /// through ProcessRequest.
    /// </summary>
    public class SpectacleLensTintController : StockItemBaseODataController
    {
        #region HTTP POST Methods

        /// <summary>
        /// Creates a new spectacle lens tint in the database
        /// </summary>
        /// <param name="model">Object encapsulating spectacle lens tint information</param>
        /// <returns>Value specifying the status of the request.  If successful, the URI 
        /// to the spectacle lens tint record's OData URL is returned; otherwise error information is 
        /// returned</returns>        
        public async Task<IHttpActionResult> Post(SpectacleLensTintModel model)
        {
            // POST has no key or delta; the key 0 marks the request as a create further on.
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }
        #endregion

        #region HTTP PUT Methods

        /// <summary>
        /// Updates an existing spectacle lens tint in the database
        /// </summary>
        /// <param name="key">Unique identifier for the stock item</param>
        /// <param name="delta">Object encapsulating changes to spectacle lens tint</param>        
        /// <returns>Value specifying the status of the request.  If successful, the URI 
        /// to the spectacle lens tint record's OData URL is returned; otherwise error information is 
        /// returned</returns>        
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SpectacleLensTintModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        #endregion

        #region HTTP PATCH Methods

        /// <summary>
        /// Updates an existing spectacle lens tint in the database
        /// </summary>
        /// <param name="key">Unique identifier for the stock item</param>
        /// <param name="delta">Object encapsulating changes to spectacle lens tint</param>        
        /// <returns>Value specifying the status of the request.  If successful, the URI 
        /// to the spectacle lens tint record's OData URL is returned; otherwise error information is 
        /// returned</returns>        
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SpectacleLensTintModel> delta)
        {
            // MERGE requests take exactly the PATCH path.
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }

        #endregion

        #region

        /// <summary>
        /// Evaluates the specified model for creating or updating and determines if it 
        /// contains the necessary information and that it is valid
        /// </summary>
        /// <param name="model">Object to be evaluated</param>
        /// <param name="changedPropertyNames">Refers to the names of the properties to be 
        /// modified at the database level</param>
        /// <param name="method">Value specifying whether the source parameters are for an add or update 
        /// operation</param>
        /// <returns>True indicates that the model contains all required information and has valid data; 
        /// otherwise false</returns>       
        private bool ModelIsValid(SpectacleLensTintModel model, IEnumerable<string> changedPropertyNames,
            HttpMethodType method)
        {
            // The barcode is trimmed, upper-cased and checked only on POST; for example " ab1 "
            // becomes "AB1". On PUT and PATCH the barcode is never re-checked. Instead, a
            // non-blank BRANCH_INFO.BRANCH_IDENTIFIER must match an existing branch. On POST that
            // identifier is not checked, because POST applies BRANCH_INFO to all branches.
            if (method == HttpMethodType.Post)
            {
                model.BARCODE = model.BARCODE?.Trim().ToUpper();
                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                    return false;
            }
            else if (model.BRANCH_INFO != null && !string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER) &&
                ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER", db.BRANCHes.Any(b =>
                b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)), null))
            {
                return false;
            }
            
            // On POST changedPropertyNames is null. On PUT and PATCH it holds the names the client
            // sent, and the model already carries stored values for the rest.
            if (ValueIsMissing("DESCRIPTION", model.DESCRIPTION, changedPropertyNames))
                return false;

            if (ValueIsMissing("CATEGORY_IDENTIFIER", model.CATEGORY_IDENTIFIER, changedPropertyNames))
                return false;

            if (ValueIsNotFound("CATEGORY_IDENTIFIER", db.ITEMCATEGORies.Any(b =>
                b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER, changedPropertyNames))
                return false;

            if (ValueIsNotFound("SUPPLIER_IDENTIFIER", db.SUPPLIERs.Any(b =>
                b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            // Institution is optional; it is looked up only when non-blank.
            if (!string.IsNullOrWhiteSpace(model.INSTITUTION_IDENTIFIER) &&
                ValueIsNotFound("INSTITUTION_IDENTIFIER", db.INSTITUTIONS.Any(b =>
                b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            // The reference-code controller shares this request's context and is disposed once the
            // TYPE check ends.
            using (var staticReference = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                // A null or empty TYPE skips the lookup. Transfer stores a null TYPE as "Q", while
                // an empty TYPE is stored as it is.
                if (!string.IsNullOrEmpty(model.TYPE) &&
                    ValueIsNotAllowed("TYPE", staticReference.GetSpectacleLensTintTypes(model.TYPE).Any(), changedPropertyNames))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates or updates a spectacle lens tint from the specified model or changes
        /// </summary>
        /// <param name="key">Unique identifier for the spectacle lens tint</param>
        /// <param name="delta">Object encapsulating changes to the spectacle lens tint</param>
        /// <param name="model">Spectacle lens tint information wrapped within an object</param>
        /// <param name="method">Identifies the type of update being processed</param>
        /// <returns>Value specifying the status of the request.  If successful, the URI 
        /// to the spectacle lens tint record's OData URL is returned; otherwise error information is 
        /// returned</returns>        
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<SpectacleLensTintModel> delta,
            SpectacleLensTintModel model, HttpMethodType method)
        {
            // Authentication runs before any validation or database access.
            AuthenticateUser("030", method);
            var tint = new SPECTACLELENS_TINT();

            switch (method)
            {
                case HttpMethodType.Post:
                    if (RequestIsInvalid(model))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    if (!ModelIsValid(model, null, method))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    Transfer(model, tint, method);
                    db.SPECTACLELENS_TINT.Add(tint);
                    break;
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    // Lazy loading is switched on before the lookup so that the
                    // SPECTACLELENS_TINT_BRANCH collection read in Transfer can load when it is
                    // accessed.
                    db.Configuration.LazyLoadingEnabled = true;
                    tint = await db.SPECTACLELENS_TINT.FindAsync(key).ConfigureAwait(false);
                    if (tint == null)
                        return NotFound();

                    // The lock check comes after the existence check, so a missing record gives
                    // 404 rather than a lock error.
                    await CheckRecordIsLockedAsync("SPECTACLELENS_TINT", key).ConfigureAwait(false);
                    // The model is rebuilt from the stored record and the client delta is applied
                    // on top. Put resets every property the client did not send to its default, so
                    // a partial PUT clears omitted fields. Patch keeps stored values for omitted
                    // fields. Transform never fills BRANCH_INFO, so branch values come only from
                    // the request.
                    model = Transform(tint);
                    if (method == HttpMethodType.Put)
                        delta.Put(model);
                    else
                        delta.Patch(model);

                    // Validation runs on the merged model, so stored values are checked alongside
                    // the client's changes.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), method))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    Transfer(model, tint, method);
                    break;
            }
            // Both create and update save through one path. The key is 0 for POST, which selects
            // the "Added" history entry.
            return await SaveChangesAsync(key, tint, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Transforms spectacle lens tint information from the specified database record
        /// to a model object
        /// </summary>
        /// <param name="tint">Object encapsulating spectacle lens information retrieved from the data target</param>
        /// <returns>Object encapsulating spectacle lens tint</returns>
        private static SpectacleLensTintModel Transform(SPECTACLELENS_TINT tint)
        {
            var model = new SpectacleLensTintModel
            {
                DESCRIPTION = tint.DESCRIPTION,
                ACCOUNT_DESCRIPTION = tint.ACCOUNT_DESCRIPTION,
                BARCODE = tint.BARCODE,
                CATEGORY_IDENTIFIER = tint.CATEGORY_IDENTIFIER,
                CR_SURFACING_PRODUCTCODE = tint.CR_SURFACING_PRODUCTCODE,
                INSTITUTION_IDENTIFIER = tint.INSTITUTION_IDENTIFIER,
                IS_GST = tint.IS_GST.GetValueOrDefault(),
                MULTI_HEALTH_FUND = tint.MULTI_HEALTH_FUND,
                NOTES = tint.NOTES,
                NPO_MEMBER_DISCOUNT = tint.NPO_MEMBER_DISCOUNT,
                SINGLE_HEALTH_FUND = tint.SINGLE_HEALTH_FUND,
                SUPPLIER_IDENTIFIER = tint.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = tint.SUPPLIER_STOCK_CODE,
                TYPE = tint.TYPE,
                VISUSTORE_COMMERCIAL_CODE = tint.VISUSTORE_COMMERCIAL_CODE,
                WINLINX_CODE = tint.WINLINX_CODE
            };
            return model;
        }

        /// <summary>
        /// Transfers spectacle lens tint information from source to target
        /// </summary>
        /// <param name="model">Object encapsulating information pertaining to spectacle lens tint to be transferred 
        /// to target</param>
        /// <param name="tint">Database record object which is target of transfer (updates)</param>
        /// <param name="method">Identifies the type of update being processed</param>
        private void Transfer(SpectacleLensTintModel model, SPECTACLELENS_TINT tint, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                // POST clears the edit fields, so a new record carries only the added user and
                // date.
                tint.DATE_ADDED = GetLanlazoAddEditDate();
                tint.USER_ADDED = Username;
                tint.USER_EDITED = null;
                tint.DATE_EDITED = null;
                // The barcode, CATALOG flag and STOCK_TYPE are set only on POST, so updates never
                // change them.
                tint.BARCODE = model.BARCODE;
                tint.CATALOG = false;
                tint.STOCK_TYPE = (int)StockType.SpectacleLensTint;
            }
            else
            {
                tint.DATE_EDITED = GetLanlazoAddEditDate();
                tint.USER_EDITED = Username;
            }

            tint.DESCRIPTION = model.DESCRIPTION;
            tint.ACCOUNT_DESCRIPTION = model.ACCOUNT_DESCRIPTION;
            tint.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            tint.CR_SURFACING_PRODUCTCODE = model.CR_SURFACING_PRODUCTCODE;
            tint.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            tint.IS_GST = model.IS_GST;
            tint.MULTI_HEALTH_FUND = model.MULTI_HEALTH_FUND;
            tint.NOTES = model.NOTES;
            tint.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            tint.SINGLE_HEALTH_FUND = model.SINGLE_HEALTH_FUND;
            tint.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            tint.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            // Only null falls back to "Q"; an empty string is kept.
            tint.TYPE = model.TYPE ?? "Q";
            tint.VISUSTORE_COMMERCIAL_CODE = model.VISUSTORE_COMMERCIAL_CODE;
            tint.WINLINX_CODE = model.WINLINX_CODE;

            // Branch rows are added only when the tint has none at all. A POST therefore gets one
            // row per existing branch. An update that already has rows gets no rows for branches
            // created since.
            if (!tint.SPECTACLELENS_TINT_BRANCH.Any())
            {
                foreach (var branch in db.BRANCHes)
                {
                    tint.SPECTACLELENS_TINT_BRANCH.Add(new SPECTACLELENS_TINT_BRANCH
                    {
                        BRANCH_IDENTIFIER = branch.IDENTIFIER,
                    });
                }
            }

            if (model.BRANCH_INFO != null)
            {
                // BRANCH_INFO goes to every branch row on POST, or when no BRANCH_IDENTIFIER is
                // given. Otherwise it goes only to the row with that identifier. First throws if
                // the tint has no row for it.
                var branches = method.Equals(HttpMethodType.Post) ||
            string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER) ?
                    tint.SPECTACLELENS_TINT_BRANCH.ToList() : new List<SPECTACLELENS_TINT_BRANCH>
                    {
                        tint.SPECTACLELENS_TINT_BRANCH.First(cb => cb.BRANCH_IDENTIFIER
                            .Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                    };

                foreach (var b in branches)
                {
                    if (method.Equals(HttpMethodType.Post))
                    {
                        // Branch dates are local server time formatted as strings with
                        // milliseconds, unlike the header dates from GetLanlazoAddEditDate.
                        b.DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        b.USER_ADDED = Username;
                    }
                    else
                    {
                        b.DATE_EDITED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        b.USER_EDITED = Username;
                    }

                    // PATCH copies only the BRANCH_INFO values that are non-null, so omitted
                    // prices and flags keep their stored values. POST and PUT write every field,
                    // and a missing value becomes zero or false. For example, a PUT without
                    // SELLINC stores FormatItemValue(0).
                    if (method.Equals(HttpMethodType.Patch))
                    {
                        if (model.BRANCH_INFO.COSTINC != null)
                            b.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.Value);

                        if (model.BRANCH_INFO.COSTEX != null)
                            b.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.Value);

                        if (model.BRANCH_INFO.SELLINC != null)
                            b.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.Value);

                        if (model.BRANCH_INFO.MEMBER_SELLINC != null)
                            b.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.Value);

                        if (model.BRANCH_INFO.INACTIVE != null)
                            b.INACTIVE = model.BRANCH_INFO.INACTIVE;

                        if (model.BRANCH_INFO.FAVOURITE != null)
                            b.FAVOURITE = model.BRANCH_INFO.FAVOURITE;
                    }
                    else
                    {
                        b.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.GetValueOrDefault());
                        b.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.GetValueOrDefault());
                        b.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.GetValueOrDefault());
                        b.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.GetValueOrDefault());
                        b.INACTIVE = model.BRANCH_INFO.INACTIVE.GetValueOrDefault();
                        b.FAVOURITE = model.BRANCH_INFO.FAVOURITE.GetValueOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether a spectacle lens addon matching the specified value exists in the data source
        /// </summary>
        /// <param name="key">Unique identifier for the spectacle lens addon</param>
        /// <returns>True if a match was found; otherwise false</returns>
        private bool SpecLensAddonExists(long key)
        {
            return db.SPECTACLELENS_ADDON.Any(e => e.ID.Equals(key));
        }

        /// <summary>
        /// Attempts to save potential updates from the user to the database
        /// </summary>
        /// <param name="key">Unique identifier for the stock item</param>
        /// <param name="record">Spectacle Lens information wrapped within an object</param>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, SPECTACLELENS_TINT record, HttpMethodType method)
        {
            var transactionDescriptions = new List<TransactionDescription>();
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // A key of 0 means POST. A new item is logged with a single "Item created"
                    // entry instead of per-property changes.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription
                        {
                            Description = "Item created",
                        });
                    }
                    else
                    {
                        // Property changes are read before the first SaveChangesAsync. After a
                        // save, Entity Framework resets the tracked original values, so reading
                        // them later would find no differences.
                        foreach (var propertyChange in GetPropertyChanges())
                        {
                            var updateInformation = GetPropertyApplicationNames(propertyChange);
                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(new Tuple<string, string, string>
                                    (updateInformation.ItemName, updateInformation.OriginalValue,
                                    updateInformation.CurrentValue)),
                                BranchIdentifier = updateInformation.BranchIdentifier,
                            });
                        }
                    }

                    // The first save writes the tint, so record.ID is filled in before it is used
                    // as StockId. The second save writes the stock transactions. Both saves share
                    // dbTransaction, so a failure in either rolls back both.
                    await db.SaveChangesAsync().ConfigureAwait(false);
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = StockType.SpectacleLensTint,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList(),
                        },
                    });

                    await db.SaveChangesAsync().ConfigureAwait(false);
                    dbTransaction.Commit();
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    if (!SpecLensAddonExists(key))
                        return NotFound();

                    // On any failure the transaction is rolled back and the error is kept in
                    // error. The method then still falls through to GetActionResult.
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

            return GetActionResult(record.ID, method);
        }

        /// <summary>
        /// Maps column names to the labels shown in the stock item history. Names not listed pass
        /// through unchanged, and BranchIdentifier is always copied.
        /// </summary>
        private PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            string itemName, originalValue = propertyChange.OriginalValue, currentValue = propertyChange.CurrentValue;

            switch (propertyChange.ItemName)
            {
                case "ACCOUNT_DESCRIPTION":
                    itemName = "Invoice Description";
                    break;
                case "CATEGORY_IDENTIFIER":
                    itemName = "Category";
                    break;
                case "DESCRIPTION":
                    itemName = "Description";
                    break;
                case "IS_GST":
                    itemName = "Taxable";
                    break;
                case "MULTI_HEALTH_FUND":
                    itemName = "Multi Health Fund Number";
                    break;
                case "NOTES":
                    itemName = "Notes";
                    break;
                case "NPO_MEMBER_DISCOUNT":
                    itemName = "Member Discount";
                    break;
                case "SINGLE_HEALTH_FUND":
                    itemName = "Single Health Fund Number";
                    break;
                case "SUPPLIER_IDENTIFIER":
                    itemName = "Supplier";
                    break;
                case "SUPPLIER_STOCK_CODE":
                    itemName = "Supplier Stock Code";
                    break;
                case "TYPE":
                    using (var staticReference = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        itemName = "Type";
                        // Type codes are shown by their reference NAME when one exists. Otherwise
                        // the raw code is kept.
                        originalValue = staticReference.GetSpectacleLensTintTypes(originalValue)
                            .FirstOrDefault()?.NAME ?? originalValue;
                        currentValue = staticReference.GetSpectacleLensTintTypes(currentValue)
                            .FirstOrDefault()?.NAME ?? currentValue;
                    }
                    break;
                case "COSTINC":
                    itemName = "Cost (Inc-Tax)";
                    // Blank money values stay blank. Non-blank values get a "$" prefix after
                    // FormatDecimalString.
                    if (!string.IsNullOrWhiteSpace(originalValue))
                        originalValue = $"${Formats.FormatDecimalString(originalValue)}";
                    if (!string.IsNullOrWhiteSpace(currentValue))
                        currentValue = $"${Formats.FormatDecimalString(currentValue)}";
                    break;
                case "COSTEX":
                    itemName = "Cost (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                        originalValue = $"${Formats.FormatDecimalString(originalValue)}";
                    if (!string.IsNullOrWhiteSpace(currentValue))
                        currentValue = $"${Formats.FormatDecimalString(currentValue)}";
                    break;
                case "SELLINC":
                    itemName = "Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                        originalValue = $"${Formats.FormatDecimalString(originalValue)}";
                    if (!string.IsNullOrWhiteSpace(currentValue))
                        currentValue = $"${Formats.FormatDecimalString(currentValue)}";
                    break;
                case "MEMBER_SELLINC":
                    itemName = "Member Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                        originalValue = $"${Formats.FormatDecimalString(originalValue)}";
                    if (!string.IsNullOrWhiteSpace(currentValue))
                        currentValue = $"${Formats.FormatDecimalString(currentValue)}";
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
            };
        }

        #endregion
    }
}
