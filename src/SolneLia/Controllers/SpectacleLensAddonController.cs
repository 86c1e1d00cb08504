/*
 * Exposes OData POST, PUT and PATCH endpoints that create or edit spectacle lens add-on stock
 * records together with their per-branch pricing rows. Every verb funnels into ProcessRequest,
 * which authenticates, validates the model, copies its values onto the entity with Transfer and
 * then calls SaveChangesAsync. For edits, the stored entity is first turned into a model by
 * Transform, and the incoming delta is applied on top of it before validation. SaveChangesAsync
 * builds readable change descriptions through GetPropertyApplicationNames, saves, records a stock
 * transaction and saves again, all inside one database transaction. Failures land in the inherited
 * error field, and GetActionResult turns them into the response.
 */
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
    /// Relies on the inherited db context, error, Username and validation helpers. All three write
    /// verbs share the single ProcessRequest pipeline below.
    /// </summary>
    public class SpectacleLensAddonController : StockItemBaseODataController
    {
        /// <summary>
        /// Passes key 0 and a null delta. SaveChangesAsync later treats key 0 as a newly created
        /// record.
        /// </summary>
        public async Task<IHttpActionResult> Post(SpectacleLensAddonModel model)
        {
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }

        /// <summary>
        /// Delta.Put overwrites the model with the delta's values and resets properties the delta
        /// did not carry to their defaults.
        /// </summary>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SpectacleLensAddonModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        /// <summary>
        /// PATCH and MERGE both route here. Delta.Patch copies only the properties the client
        /// actually sent.
        /// </summary>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SpectacleLensAddonModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false at the first failing check, and the caller then throws using the inherited
        /// error's code and message. changedPropertyNames is null for POST and holds the delta's
        /// changed names otherwise.
        /// </summary>
        bool ModelIsValid(SpectacleLensAddonModel model, IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            if (method == HttpMethodType.Post)
            {
                // The barcode is normalised before it is checked, so " ab12 " becomes "AB12", and
                // this is the value Transfer stores. A null barcode stays null through the ?.
                // operator.
                model.BARCODE = model.BARCODE?.Trim().ToUpper();

                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                {
                    return false;
                }
            }
            else
            {
                // On edits, a branch identifier sent in BRANCH_INFO must exist in the BRANCHes
                // table. This check passes null rather than the changed names.
                if (model.BRANCH_INFO != null && !string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    if (ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)), null))
                    {
                        return false;
                    }
                }
            }

            // Presence is checked before existence, so a missing category reports as missing
            // rather than not found.
            if (ValueIsMissing(nameof(model.DESCRIPTION), model.DESCRIPTION, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing(nameof(model.CATEGORY_IDENTIFIER), model.CATEGORY_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsNotFound(nameof(model.CATEGORY_IDENTIFIER), db.ITEMCATEGORies.Any(b => b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing(nameof(model.SUPPLIER_IDENTIFIER), model.SUPPLIER_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsNotFound(nameof(model.SUPPLIER_IDENTIFIER), db.SUPPLIERs.Any(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            // Institution is optional and is looked up only when it is non-blank.
            if (!string.IsNullOrWhiteSpace(model.INSTITUTION_IDENTIFIER))
            {
                if (ValueIsNotFound(nameof(model.INSTITUTION_IDENTIFIER), db.INSTITUTIONS.Any(b => b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)), changedPropertyNames))
                {
                    return false;
                }
            }

            // The coating type is optional, but when present it must exactly match one of the five
            // listed values. Contains is case-sensitive, so "uv" is rejected.
            if (!string.IsNullOrWhiteSpace(model.VISUSTORE_COATING_TYPE))
            {
                if (ValueIsNotAllowed(nameof(model.VISUSTORE_COATING_TYPE), new List<string>() { "COLOR", "UV", "ANTIREFLEX", "HARD", "CLEAN" }.Contains(model.VISUSTORE_COATING_TYPE), changedPropertyNames))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For POST only model is used, and for PUT/PATCH only key and delta are used. The model
        /// for edits is rebuilt from the database.
        /// </summary>
        async Task<IHttpActionResult> ProcessRequest(long key, Delta<SpectacleLensAddonModel> delta, SpectacleLensAddonModel model, HttpMethodType method)
        {
            // Authentication runs before any database access for every verb.
            AuthenticateUser("029", method);

            // This new entity is kept for POST and replaced by the loaded entity for edits.
            var addOn = new SPECTACLELENS_ADDON();

            switch (method)
            {
                case HttpMethodType.Post:
                    if (RequestIsInvalid(model))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    if (!ModelIsValid(model, null, method))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    Transfer(model, addOn, method);

                    db.SPECTACLELENS_ADDON.Add(addOn);

                    break;
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Enabled before FindAsync so the entity's related branch rows can be loaded
                    // when Transfer reads SPECTACLELENS_ADDON_BRANCH.
                    db.Configuration.LazyLoadingEnabled = true;

                    addOn = await db.SPECTACLELENS_ADDON.FindAsync(key).ConfigureAwait(false);

                    // A missing record returns 404 before the lock check or any validation.
                    if (addOn == null)
                    {
                        return NotFound();
                    }

                    await CheckRecordIsLockedAsync("SPECTACLELENS_ADDON", key).ConfigureAwait(false);

                    // The delta is applied over the stored values, so PATCH keeps everything the
                    // client did not send. Transform does not fill BRANCH_INFO, so branch data
                    // comes only from the delta. BARCODE is included, but Transfer writes it only
                    // on POST.
                    model = Transform(addOn);

                    if (method == HttpMethodType.Put)
                    {
                        delta.Put(model);
                    }
                    else
                    {
                        delta.Patch(model);
                    }

                    // Validation runs on the merged model, after the delta is applied.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), method))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    Transfer(model, addOn, method);

                    break;
            }

            // Both paths end here. For POST the key is 0, which SaveChangesAsync reads as a
            // creation.
            return await SaveChangesAsync(key, addOn, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies the stored columns into a model. A null IS_GST becomes false.
        /// </summary>
        static SpectacleLensAddonModel Transform(SPECTACLELENS_ADDON addOn)
        {
            return new SpectacleLensAddonModel
            {
                DESCRIPTION = addOn.DESCRIPTION,
                ACCOUNT_BENEFITS = addOn.ACCOUNT_BENEFITS,
                ACCOUNT_DESCRIPTION = addOn.ACCOUNT_DESCRIPTION,
                BARCODE = addOn.BARCODE,
                CATEGORY_IDENTIFIER = addOn.CATEGORY_IDENTIFIER,
                CR_SURFACING_PRODUCTCODE = addOn.CR_SURFACING_PRODUCTCODE,
                INSTITUTION_IDENTIFIER = addOn.INSTITUTION_IDENTIFIER,
                IS_GST = addOn.IS_GST.GetValueOrDefault(),
                MULTI_HEALTH_FUND = addOn.MULTI_HEALTH_FUND,
                NOTES = addOn.NOTES,
                NPO_MEMBER_DISCOUNT = addOn.NPO_MEMBER_DISCOUNT,
                SINGLE_HEALTH_FUND = addOn.SINGLE_HEALTH_FUND,
                SUPPLIER_IDENTIFIER = addOn.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = addOn.SUPPLIER_STOCK_CODE,
                VISUSTORE_COATING_TYPE = addOn.VISUSTORE_COATING_TYPE,
                VISUSTORE_COMMERCIAL_CODE = addOn.VISUSTORE_COMMERCIAL_CODE,
                WINLINX_CODE = addOn.WINLINX_CODE
            };
        }

        /// <summary>
        /// Copies model values onto the entity and maintains the branch pricing rows. The barcode,
        /// catalog flag and stock type are set only on POST.
        /// </summary>
        void Transfer(SpectacleLensAddonModel model, SPECTACLELENS_ADDON addOn, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                // POST stamps the add details and clears the edit details. Edits stamp only the
                // edit details, so the original add details survive.
                addOn.DATE_ADDED = GetLanlazoAddEditDate();
                addOn.USER_ADDED = Username;
                addOn.USER_EDITED = null;
                addOn.DATE_EDITED = null;
                addOn.BARCODE = model.BARCODE;
                addOn.CATALOG = false;
                addOn.STOCK_TYPE = (int)StockType.OpticalConsumable;
            }
            else
            {
                addOn.DATE_EDITED = GetLanlazoAddEditDate();
                addOn.USER_EDITED = Username;
            }

            addOn.DESCRIPTION = model.DESCRIPTION;
            addOn.ACCOUNT_BENEFITS = model.ACCOUNT_BENEFITS;
            addOn.ACCOUNT_DESCRIPTION = model.ACCOUNT_DESCRIPTION;
            addOn.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            addOn.CR_SURFACING_PRODUCTCODE = model.CR_SURFACING_PRODUCTCODE;
            addOn.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            addOn.IS_GST = model.IS_GST;
            addOn.MULTI_HEALTH_FUND = model.MULTI_HEALTH_FUND;
            addOn.NOTES = model.NOTES;
            addOn.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            addOn.SINGLE_HEALTH_FUND = model.SINGLE_HEALTH_FUND;
            addOn.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            addOn.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            addOn.VISUSTORE_COATING_TYPE = model.VISUSTORE_COATING_TYPE;
            addOn.VISUSTORE_COMMERCIAL_CODE = model.VISUSTORE_COMMERCIAL_CODE;
            addOn.WINLINX_CODE = model.WINLINX_CODE;

            // When the add-on has no branch rows, one row is added per existing branch. On POST
            // this seeds a pricing row for every branch before BRANCH_INFO values are applied.
            if (!addOn.SPECTACLELENS_ADDON_BRANCH.Any())
            {
                foreach (var branch in db.BRANCHes)
                {
                    addOn.SPECTACLELENS_ADDON_BRANCH.Add(new SPECTACLELENS_ADDON_BRANCH
                    {
                        BRANCH_IDENTIFIER = branch.IDENTIFIER
                    });
                }
            }

            if (model.BRANCH_INFO != null)
            {
                List<SPECTACLELENS_ADDON_BRANCH> branches;

                // Decides which rows receive BRANCH_INFO. POST, or a blank identifier, updates
                // every row; otherwise only the row matching the identifier is updated, and First
                // throws InvalidOperationException if the add-on has no row for it.
                if (method.Equals(HttpMethodType.Post) || string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    branches = addOn.SPECTACLELENS_ADDON_BRANCH.ToList();
                }
                else
                {
                    branches = new List<SPECTACLELENS_ADDON_BRANCH>
                    {
                        addOn.SPECTACLELENS_ADDON_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                    };
                }

                foreach (var branch in branches)
                {
                    if (method.Equals(HttpMethodType.Post))
                    {
                        // Branch timestamps use DateTime.Now formatted with milliseconds, unlike
                        // the entity, which uses GetLanlazoAddEditDate.
                        branch.DATE_ADDED = DateTime.Now.FormatDate(Formats.DateWithMilliseconds);
                        branch.USER_ADDED = Username;
                    }
                    else
                    {
                        branch.DATE_EDITED = DateTime.Now.FormatDate(Formats.DateWithMilliseconds);
                        branch.USER_EDITED = Username;
                    }

                    // PATCH writes only the price and flag values that were sent. POST and PUT
                    // write all six, turning nulls into 0 or false. For example, a PATCH carrying
                    // only SELLINC 12.5 leaves COSTINC untouched, while a PUT with the same body
                    // sets COSTINC to FormatItemValue(0).
                    if (method.Equals(HttpMethodType.Patch))
                    {
                        if (model.BRANCH_INFO.COSTINC != null)
                        {
                            branch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.Value);
                        }

                        if (model.BRANCH_INFO.COSTEX != null)
                        {
                            branch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.Value);
                        }

                        if (model.BRANCH_INFO.SELLINC != null)
                        {
                            branch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.Value);
                        }

                        if (model.BRANCH_INFO.MEMBER_SELLINC != null)
                        {
                            branch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.Value);
                        }

                        if (model.BRANCH_INFO.INACTIVE != null)
                        {
                            branch.INACTIVE = model.BRANCH_INFO.INACTIVE;
                        }

                        if (model.BRANCH_INFO.FAVOURITE != null)
                        {
                            branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE;
                        }
                    }
                    else
                    {
                        branch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.GetValueOrDefault());
                        branch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.GetValueOrDefault());
                        branch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.GetValueOrDefault());
                        branch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.GetValueOrDefault());
                        branch.INACTIVE = model.BRANCH_INFO.INACTIVE.GetValueOrDefault();
                        branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE.GetValueOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Used after a concurrency failure to tell a record that no longer exists apart from a
        /// conflicting update.
        /// </summary>
        bool SpecLensAddonExists(long key)
        {
            return db.SPECTACLELENS_ADDON.Any(e => e.ID.Equals(key));
        }

        /// <summary>
        /// Wraps both saves in one database transaction, so the record and its stock transaction
        /// are committed together or rolled back together. Errors are stored in error instead of
        /// being rethrown.
        /// </summary>
        async Task<IHttpActionResult> SaveChangesAsync(long key, SPECTACLELENS_ADDON record, HttpMethodType method)
        {
            var transactionDescriptions = new List<TransactionDescription>();

            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // Key 0 yields a single "Item created" entry. Otherwise one entry is built per
                    // property change, collected before the first save while the context still
                    // holds the pending changes.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription { Description = "Item created" });
                    }
                    else
                    {
                        foreach (var propertyChange in GetPropertyChanges())
                        {
                            var propertyChangeFormatted = GetPropertyApplicationNames(propertyChange);

                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(new Tuple<string, string, string>(propertyChangeFormatted.ItemName, propertyChangeFormatted.OriginalValue, propertyChangeFormatted.CurrentValue)),
                                BranchIdentifier = propertyChangeFormatted.BranchIdentifier
                            });
                        }
                    }

                    // The first save runs before the stock transaction is built so that record.ID
                    // holds the stored key.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = StockType.OpticalConsumable,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList()
                        }
                    });

                    // The second save persists the stock transaction. Commit happens only after
                    // both saves succeed.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    dbTransaction.Commit();
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    // A concurrency failure on a record that no longer exists returns 404
                    // directly. Any other failure is recorded and rolled back.
                    if (!SpecLensAddonExists(key))
                    {
                        return NotFound();
                    }

                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
                    dbTransaction.Rollback();
                }
                catch (DbEntityValidationException ex)
                {
                    // Validation failures are recorded, the transaction is rolled back, and
                    // control falls through to GetActionResult.
                    error = ErrorGeneratorLocal.AppendDbValidationException(ex);
                    dbTransaction.Rollback();
                }
                catch (Exception ex)
                {
                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
                    dbTransaction.Rollback();
                }
            }

            // Reached after a commit or after a caught failure. Any recorded error is left in the
            // inherited error field.
            return GetActionResult(record.ID, method);
        }

        /// <summary>
        /// Maps column names to display labels for the change history and keeps the branch
        /// identifier. For the four price columns, non-blank values are formatted to two places
        /// with a "$" prefix. For example, a COSTINC change from "10" to "12.5" is labelled Cost
        /// (Inc-Tax) with both values dollar-prefixed.
        /// </summary>
        static PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            string itemName;
            var originalValue = propertyChange.OriginalValue;
            var currentValue = propertyChange.CurrentValue;

            switch (propertyChange.ItemName)
            {
                case "ACCOUNT_BENEFITS": itemName = "Invoice Benefits"; break;
                case "ACCOUNT_DESCRIPTION": itemName = "Invoice Description"; break;
                case "BASE_CURVE": itemName = "Base Curve"; break;
                case "CATEGORY_IDENTIFIER": itemName = "Category"; break;
                case "DESCRIPTION": itemName = "Description"; break;
                case "DIAMETER": itemName = "Diameter"; break;
                case "EYETALK_BOOKCODE": itemName = "Eyetalk Bookcode"; break;
                case "EYETALK_PERMID": itemName = "Eyetalk Perm ID"; break;
                case "IS_GST": itemName = "Taxable"; break;
                case "INSTITUTION_IDENTIFIER": itemName = "Default Institution"; break;
                case "MULTI_HEALTH_FUND": itemName = "Multi Health Fund Number"; break;
                case "NOTES": itemName = "Notes"; break;
                case "NPO_MEMBER_DISCOUNT": itemName = "Member Discount"; break;
                case "SINGLE_HEALTH_FUND": itemName = "Single Health Fund Number"; break;
                case "SUPPLIER_IDENTIFIER": itemName = "Supplier"; break;
                case "SUPPLIER_STOCK_CODE": itemName = "Supplier Stock Code"; break;
                case "COSTINC":
                    itemName = "Cost (Inc-Tax)";

                    // Blank values are left as they are, so an empty original stays empty rather
                    // than becoming a bare "$".
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = string.Concat("$", originalValue.FormatDecimalString(2));
                    }

                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = string.Concat("$", currentValue.FormatDecimalString(2));
                    }

                    break;
                case "COSTEX":
                    itemName = "Cost (Ex-Tax)";

                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = string.Concat("$", originalValue.FormatDecimalString(2));
                    }

                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = string.Concat("$", currentValue.FormatDecimalString(2));
                    }

                    break;
                case "SELLINC":
                    itemName = "Sell (Inc-Tax)";

                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = string.Concat("$", originalValue.FormatDecimalString(2));
                    }

                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = string.Concat("$", currentValue.FormatDecimalString(2));
                    }

                    break;
                case "MEMBER_SELLINC":
                    itemName = "Member Sell (Inc-Tax)";

                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = string.Concat("$", originalValue.FormatDecimalString(2));
                    }

                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = string.Concat("$", currentValue.FormatDecimalString(2));
                    }

                    break;
                case "FAVOURITE": itemName = "Favourite"; break;
                case "INACTIVE": itemName = "Inactive"; break;
                // Names without a mapping pass through unchanged as their column names.
                default: itemName = propertyChange.ItemName; break;
            }

            // A new PropertyChange is returned and the input is left unmodified. The branch
            // identifier is carried over so per-branch edits stay attributed to their branch.
            return new PropertyChange { ItemName = itemName, OriginalValue = originalValue, CurrentValue = currentValue, BranchIdentifier = propertyChange.BranchIdentifier };
        }
    }
}
