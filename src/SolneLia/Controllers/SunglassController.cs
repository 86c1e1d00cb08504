/*
 * Serves OData create, full-replace and partial-update requests for sunglass stock items, together
 * with their per-branch stock rows. Post, Put and Patch all pass into ProcessRequest.
 * ProcessRequest authenticates the user, validates a model through ModelIsValid, copies the model
 * onto the entity with Transfer, and persists it through SaveChangesAsync. For updates, the stored
 * entity is first turned back into a model by Transform and the incoming delta is applied to it.
 * Validation therefore sees the record as it would become. The shared db context, the error field
 * that failed checks feed into the thrown BadRequest, and Username all come from the base
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Common.ReferenceData;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using static Common.Utils.Formats;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Adds sunglass-specific validation, entity mapping and change-history labels on top of the
    /// inherited stock-item controller helpers.
    /// </summary>
    public class SunglassController : StockItemBaseODataController
    {
        #region INSERT VIA POST
        /// <summary>
        /// Takes JSON representing a record of SUNGLASS and inserts that record into the LANLAZO database
        /// The content list has one element for each branch in BRANCH
        /// POST: odata/Sunglass
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<IHttpActionResult> Post(SunglassModel model)
        {
            // Key 0 and a null delta mark this as a creation; SaveChangesAsync later relies on key
            // 0 to record "Item created" and the "Added" transaction type.
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }
        #endregion

        #region UPDATE VIA PUT
        /// <summary>
        /// Recieves a Sunglasses record Identifier (Key) and uses a blank form of Model Sunglasses to 
        /// overwrite all fields in the database in the record being edited.
        /// Changed properties (if any) are identified and applied to /model/
        /// Updates the editing Username and Date fields in LANLAZO
        /// PUT: odata/Sunglasses(5)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="delta"></param>
        /// <returns></returns>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SunglassModel> delta)
        {
            // No model is passed; ProcessRequest rebuilds one from the stored record and lets the
            // delta overwrite it.
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }
        #endregion

        #region UPDATE VIA PATCH
        /// <summary>
        /// Identifies the items sent in the JSON object and applies them to the record of 
        /// Sunglasses with the supplied Key
        /// PATCH: odata/Sunglasses(5)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="delta"></param>
        /// <returns></returns>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SunglassModel> delta)
        {
            // The attribute also routes MERGE requests here, and they are handled exactly like
            // PATCH.
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Runs the checks in a fixed order and returns false at the first failure, so later fields
        /// are not examined once one fails. ProcessRequest answers false by throwing a BadRequest
        /// built from the shared error field. On POST the changed-name list is null; on updates it
        /// is the delta's changed property names.
        /// </summary>
        private bool ModelIsValid(SunglassModel model, IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            #region BARCODE
            // The barcode is normalised and checked only on POST. Transfer also copies BARCODE
            // only on POST, so an update never alters the stored barcode.
            if (method == HttpMethodType.Post)
            {
                // Trims and upper-cases before checking, so " ab12 " is stored and checked as
                // "AB12"; a null barcode stays null through the null-conditional call.
                model.BARCODE = model.BARCODE?.Trim().ToUpper();

                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                {
                    return false;
                }
            }
            #endregion

            #region BRANCH
            else if ((model.BRANCH_INFO != null) && !string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
            {
                // This branch check belongs to the else of the POST test, so it runs only on
                // PUT/PATCH and only when a branch identifier is supplied. A POST never checks it,
                // because Transfer applies POST branch values to every branch row.
                if (ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER",
                    db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)),
                    (IEnumerable<string>)null))
                {
                    return false;
                }
            }
            #endregion

            #region DESCRIPTION
            // Description is required on every method.
            if (ValueIsMissing("DESCRIPTION", model.DESCRIPTION, changedPropertyNames))
            {
                return false;
            }
            #endregion

            #region CATEGORY
            // The category must be present and must then match an IDENTIFIER in ITEMCATEGORies;
            // the existence query runs only once the presence check has passed.
            if (ValueIsMissing("CATEGORY_IDENTIFIER", model.CATEGORY_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsNotFound("CATEGORY_IDENTIFIER",
                db.ITEMCATEGORies.Any(b => b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)),
                changedPropertyNames))
            {
                return false;
            }
            #endregion

            #region SUPPLIER
            // The supplier follows the same rule as the category: required, then looked up in
            // SUPPLIERs.
            if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsNotFound("SUPPLIER_IDENTIFIER",
                db.SUPPLIERs.Any(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)),
                changedPropertyNames))
            {
                return false;
            }
            #endregion

            #region BRAND
            // The brand is optional; the FRAMEBRANDS lookup happens only for a non-blank
            // identifier, so null or whitespace passes.
            if (!string.IsNullOrWhiteSpace(model.BRAND_IDENTIFIER))
            {
                if (ValueIsNotFound("BRAND_IDENTIFIER",
                    db.FRAMEBRANDS.Any(b => b.IDENTIFIER.Equals(model.BRAND_IDENTIFIER)),
                    changedPropertyNames))
                {
                    return false;
                }
            }
            #endregion

            #region SIZE
            // Compares the text form of SIZE with a limit of 4. A size whose ToString gives five
            // or more characters, such as 12345, is reported as too long.
            if (ValueIsTooLong(nameof(model.SIZE), model.SIZE.ToString(), 4, changedPropertyNames))
            {
                return false;
            }
            #endregion

            // A reference-code controller sharing this request's context supplies the allowed
            // gender and status codes; the using block disposes it once both checks are done.
            using (var staticController = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                #region GENDER
                // Gender must be present and must return at least one entry from
                // GetStockItemGender for the given code.
                if (ValueIsMissing("GENDER_CODE", model.GENDER_CODE, changedPropertyNames))
                {
                    return false;
                }

                if (ValueIsNotAllowed("GENDER_CODE", staticController.GetStockItemGender(model.GENDER_CODE).Any(), changedPropertyNames))
                {
                    return false;
                }
                #endregion

                #region STATUS
                // Status follows the same present-then-allowed pattern, using
                // GetStockItemStatuses.
                if (ValueIsMissing("STATUS", model.STATUS, changedPropertyNames))
                {
                    return false;
                }

                if (ValueIsNotAllowed("STATUS", staticController.GetStockItemStatuses(model.STATUS).Any(), changedPropertyNames))
                {
                    return false;
                }
                #endregion
            }

            #region MATERIAL
            // Material, construction and institution below are optional references, each checked
            // against its own table only when non-blank.
            if (!string.IsNullOrWhiteSpace(model.MATERIAL_IDENTIFIER))
            {
                if (ValueIsNotFound("MATERIAL_IDENTIFIER",
                    db.FRAMEMATERIALS.Any(b => b.IDENTIFIER.Equals(model.MATERIAL_IDENTIFIER)),
                    changedPropertyNames))
                {
                    return false;
                }
            }
            #endregion

            #region CONSTRUCTION
            if (!string.IsNullOrWhiteSpace(model.CONSTRUCTION_IDENTIFIER))
            {
                if (ValueIsNotFound("CONSTRUCTION_IDENTIFIER",
                    db.FRAMECONSTRUCTIONs.Any(b => b.IDENTIFIER.Equals(model.CONSTRUCTION_IDENTIFIER)),
                    changedPropertyNames))
                {
                    return false;
                }
            }
            #endregion

            #region INSTITUTION

            if (!string.IsNullOrWhiteSpace(model.INSTITUTION_IDENTIFIER))
            {
                if (ValueIsNotFound("INSTITUTION_IDENTIFIER",
                    db.INSTITUTIONS.Any(b => b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)),
                    changedPropertyNames))
                {
                    return false;
                }
            }
            #endregion

            // A second reference controller, this one keyed by numeric IDs, validates the UV
            // rating.
            using (var staticReferenceController = new StaticReferenceIdController { RequestContext = RequestContext })
            {
                #region UVRATING
                // A null UV rating is accepted; GetValueOrDefault is only reached once a value is
                // known to exist.
                if (model.UVRATING != null)
                {
                    if (ValueIsNotAllowed("UVRATING", staticReferenceController.GetSunglassesUvRating(model.UVRATING.GetValueOrDefault()).Any(), changedPropertyNames))
                    {
                        return false;
                    }
                }
                #endregion
            }

            // Reached only when every check above has passed.
            return true;
        }

        /// <summary>
        /// Does the shared work for all three verbs. For POST, the model is checked and a new
        /// entity is added. For PUT/PATCH, the stored entity is loaded, the delta is merged onto a
        /// model rebuilt from it, and that merged model is validated. Both paths end in
        /// SaveChangesAsync, which commits or rolls back.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<SunglassModel> delta, 
               SunglassModel model, HttpMethodType method)
        {
            /// Identify authenticated user
            AuthenticateUser("032", method);

            // A fresh entity for POST; the update path replaces it with the tracked entity loaded
            // by key.
            SUNGLASS sunglass = new SUNGLASS();

            switch (method)
            {
                case HttpMethodType.Post:

                    #region CHECKS
                    // Every failed check throws rather than returning, so nothing is added to the
                    // context for an invalid request.
                    if (RequestIsInvalid(model))
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    if (!ModelIsValid(model, null, method))
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }
                    #endregion

                    // Transfer fills the entity and its branch rows before it is added, so the new
                    // branch rows are inserted with it on save.
                    Transfer(model, sunglass, method);
                    db.SUNGLASSes.Add(sunglass);
                    break;

                case HttpMethodType.Put:
                case HttpMethodType.Patch:

                    #region CHECKS
                    // Validates the delta itself before any database read.
                    if (RequestIsInvalid(delta))
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Turns on lazy loading so that navigation collections such as
                    // SUNGLASS_BRANCH, which Transfer reads and changes, can load when they are
                    // accessed.
                    db.Configuration.LazyLoadingEnabled = true;

                    // An unknown key ends the request with NotFound before any lock check or
                    // change.
                    sunglass = await db.SUNGLASSes.FindAsync(key).ConfigureAwait(false);

                    if (sunglass == null)
                    {
                        return NotFound();
                    }

                    // The lock check runs before the delta is applied, so a locked record is not
                    // modified.
                    await CheckRecordIsLockedAsync("SUNGLASS", key).ConfigureAwait(false);

                    // Transform does not fill BRANCH_INFO, so branch pricing and stock reach
                    // Transfer on an update only when the delta itself carries BRANCH_INFO.
                    model = Transform(sunglass);

                    // PUT copies every property from the delta, so properties left out take
                    // default values. PATCH copies only the properties that were sent and keeps
                    // the stored values for the rest.
                    if (method == HttpMethodType.Put)
                    {
                        delta.Put(model);
                    }
                    else
                    {
                        delta.Patch(model);
                    }

                    // Validates the merged result, passing the names the client actually changed.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), method))
                    {
                        throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
                    }
                    #endregion

                    // No Add is needed here because the entity came from FindAsync and is already
                    // tracked.
                    Transfer(model, sunglass, method);
                    break;
            }

            // POST passes key 0 here, which SaveChangesAsync treats as a creation.
            return await SaveChangesAsync(key, sunglass, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds an API model from a stored entity so a delta can be applied to it. Nullable
        /// numeric columns collapse to defaults, so a stored null DEPTH becomes 0, and a later
        /// Transfer writes 0 back. The UV rating is narrowed from the entity's type to int?.
        /// BRANCH_INFO is left unset.
        /// </summary>
        private static SunglassModel Transform(SUNGLASS sunglass)
        {
            return new SunglassModel
            {
                ACCOUNT_DESCRIPTION = sunglass.ACCOUNT_DESCRIPTION,
                BARCODE = sunglass.BARCODE,
                BRAND_IDENTIFIER = sunglass.BRAND_IDENTIFIER,
                CATEGORY_IDENTIFIER = sunglass.CATEGORY_IDENTIFIER,
                COLOUR_CODE = sunglass.COLOUR_CODE,
                COLOUR_DESCRIPTION = sunglass.COLOUR_DESCRIPTION,
                CONSTRUCTION_IDENTIFIER = sunglass.CONSTRUCTION_IDENTIFIER,
                DEPTH = sunglass.DEPTH.GetValueOrDefault(),
                DESCRIPTION = sunglass.DESCRIPTION,
                DIAG = sunglass.DIAG.GetValueOrDefault(),
                GENDER_CODE = sunglass.GENDER_CODE,
                HEALTH_FUND = sunglass.HEALTH_FUND,
                INSTITUTION_IDENTIFIER = sunglass.INSTITUTION_IDENTIFIER,
                IS_GST = sunglass.IS_GST.GetValueOrDefault(),
                MATERIAL_IDENTIFIER = sunglass.MATERIAL_IDENTIFIER,
                MODEL = sunglass.MODEL,
                NOTES = sunglass.NOTES,
                NPO_MEMBER_DISCOUNT = sunglass.NPO_MEMBER_DISCOUNT,
                SERIALNUMBER = sunglass.SERIALNUMBER,
                SIZE = sunglass.SIZE.GetValueOrDefault(),
                STATUS = sunglass.STATUS,
                SUPPLIER_IDENTIFIER = sunglass.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = sunglass.SUPPLIER_STOCK_CODE,
                TEMPLE = sunglass.TEMPLE.GetValueOrDefault(),
                WEB_ADDRESS = sunglass.WEB_ADDRESS,
                RX = sunglass.RX.GetValueOrDefault(),
                UVRATING = (int?)sunglass.UVRATING
            };
        }

        /// <summary>
        /// Copies model values onto the entity and then maintains its per-branch rows. When a
        /// quantity-on-hand change applies, it also adds a QOH_AUDIT row. The method decides
        /// between insert and edit stamps, and between full and partial branch updates, only from
        /// the HTTP method.
        /// </summary>
        private void Transfer(SunglassModel model, SUNGLASS sunglass, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                // A new item records who added it and when, and has its edit stamps explicitly
                // cleared.
                sunglass.DATE_ADDED = GetLanlazoAddEditDate();
                sunglass.USER_ADDED = Username;
                sunglass.USER_EDITED = null;
                sunglass.DATE_EDITED = null;

                // BARCODE, BRIDGE, CATALOG and STOCK_TYPE are set only on creation; updates leave
                // them as stored.
                sunglass.BARCODE = model.BARCODE;
                sunglass.BRIDGE = 0;
                sunglass.CATALOG = false;
                sunglass.STOCK_TYPE = (int?)StockType.SUNGLASSES;
            }
            else
            {
                // Updates touch only the edit stamps; the creation stamps stay untouched.
                sunglass.DATE_EDITED = GetLanlazoAddEditDate();
                sunglass.USER_EDITED = Username;
            }

            // These fields are copied on every method. After a PUT they reflect the delta's full
            // replacement, and after a PATCH they reflect the stored values merged with the sent
            // ones.
            sunglass.ACCOUNT_DESCRIPTION = model.ACCOUNT_DESCRIPTION;
            sunglass.BRAND_IDENTIFIER = model.BRAND_IDENTIFIER;
            sunglass.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            sunglass.COLOUR_CODE = model.COLOUR_CODE;
            sunglass.COLOUR_DESCRIPTION = model.COLOUR_DESCRIPTION;
            sunglass.CONSTRUCTION_IDENTIFIER = model.CONSTRUCTION_IDENTIFIER;
            sunglass.DEPTH = model.DEPTH;
            sunglass.DESCRIPTION = model.DESCRIPTION;
            sunglass.DIAG = model.DIAG;
            sunglass.GENDER_CODE = model.GENDER_CODE;
            sunglass.HEALTH_FUND = model.HEALTH_FUND;
            sunglass.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            sunglass.IS_GST = model.IS_GST;
            sunglass.MATERIAL_IDENTIFIER = model.MATERIAL_IDENTIFIER;
            sunglass.MODEL = model.MODEL;
            sunglass.NOTES = model.NOTES;
            sunglass.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            sunglass.SERIALNUMBER = model.SERIALNUMBER;
            sunglass.SIZE = model.SIZE;
            sunglass.STATUS = model.STATUS;
            sunglass.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            sunglass.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            sunglass.TEMPLE = model.TEMPLE;
            sunglass.WEB_ADDRESS = model.WEB_ADDRESS;
            sunglass.RX = model.RX;
            // Widens the model's int? UV rating back to the entity's long? column.
            sunglass.UVRATING = (long?)model.UVRATING;

            // An item with no branch rows, as on every POST, gets one row per BRANCH record. An
            // item that already has rows keeps them unchanged, and no rows are added for branches
            // created later.
            if (!sunglass.SUNGLASS_BRANCH.Any())
            {
                foreach (BRANCH branch in db.BRANCHes)
                {
                    sunglass.SUNGLASS_BRANCH.Add(new SUNGLASS_BRANCH { BRANCH_IDENTIFIER = branch.IDENTIFIER });
                }
            }

            // Branch pricing, flags and stock are touched only when the request carries
            // BRANCH_INFO.
            if (model.BRANCH_INFO != null)
            {
                List<SUNGLASS_BRANCH> branchesToProcess;
                // A POST, or an update without a branch identifier, applies BRANCH_INFO to every
                // branch row.
                if (method.Equals(HttpMethodType.Post) || string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    branchesToProcess = sunglass.SUNGLASS_BRANCH.ToList();
                }
                else
                {
                    // An update with a branch identifier targets only that branch's row; First
                    // throws if the item has no row for it.
                    branchesToProcess = new List<SUNGLASS_BRANCH>(1) { sunglass.SUNGLASS_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)) };
                }

                foreach (SUNGLASS_BRANCH branch in branchesToProcess)
                {
                    // Keeps the quantity on hand from before this request, with null read as 0,
                    // for the audit comparison below.
                    var prePostQoh = branch.QOH.GetValueOrDefault();

                    // Reorder settings, loan flag and COUNTED are set only when creating; updates
                    // leave them unchanged.
                    if (method.Equals(HttpMethodType.Post))
                    {
                        branch.DATE_ADDED = FormatDate(DateTime.Now, DateWithMilliseconds);
                        branch.USER_ADDED = Username;
                        branch.REORDER_LEVEL = model.BRANCH_INFO.REORDER_LEVEL.GetValueOrDefault();
                        branch.REORDER_QUANTITY = model.BRANCH_INFO.REORDER_QUANTITY.GetValueOrDefault();
                        branch.ON_LOAN = model.BRANCH_INFO.ON_LOAN;
                        branch.COUNTED = false;
                    }
                    else
                    {
                        branch.DATE_EDITED = FormatDate(DateTime.Now, DateWithMilliseconds);
                        branch.USER_EDITED = Username;
                    }

                    // PATCH changes only the amounts and flags that were sent. Monetary values
                    // still pass through FormatItemValue, the same as on POST and PUT.
                    if (method.Equals(HttpMethodType.Patch))
                    {
                        if (model.BRANCH_INFO.COSTINC != null) branch.COSTINC = FormatItemValue((decimal)model.BRANCH_INFO.COSTINC);
                        if (model.BRANCH_INFO.COSTEX != null) branch.COSTEX = FormatItemValue((decimal)model.BRANCH_INFO.COSTEX);
                        if (model.BRANCH_INFO.SELLINC != null) branch.SELLINC = FormatItemValue((decimal)model.BRANCH_INFO.SELLINC);
                        if (model.BRANCH_INFO.MEMBER_SELLINC != null) branch.MEMBER_SELLINC = FormatItemValue((decimal)model.BRANCH_INFO.MEMBER_SELLINC);
                        if (model.BRANCH_INFO.LISTPRICEEX != null) branch.LISTPRICEEX = FormatItemValue((decimal)model.BRANCH_INFO.LISTPRICEEX);
                        if (model.BRANCH_INFO.RRPINC != null) branch.RRPINC = FormatItemValue((decimal)model.BRANCH_INFO.RRPINC);
                        if (model.BRANCH_INFO.CONSIGNMENT != null) branch.CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT;
                        if (model.BRANCH_INFO.DISPLAY != null) branch.DISPLAY = model.BRANCH_INFO.DISPLAY;
                        if (model.BRANCH_INFO.INVENTORY != null) branch.INVENTORY = model.BRANCH_INFO.INVENTORY;
                        if (model.BRANCH_INFO.FAVOURITE != null) branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE;
                        // With INVENTORY true after the patch, QOH takes the sent value or keeps
                        // the previous one; otherwise it is forced to 0. For example, a previous 5
                        // with no QOH sent stays 5, while switching INVENTORY off sets it to 0.
                        branch.QOH = branch.INVENTORY.GetValueOrDefault() ? model.BRANCH_INFO.QOH ?? prePostQoh : 0;
                    }
                    else
                    {
                        // POST and PUT replace everything: any amount not sent becomes
                        // FormatItemValue(0), and any flag not sent becomes false.
                        branch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.GetValueOrDefault());
                        branch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.GetValueOrDefault());
                        branch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.GetValueOrDefault());
                        branch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.GetValueOrDefault());
                        branch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.GetValueOrDefault());
                        branch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.GetValueOrDefault());
                        branch.CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT.GetValueOrDefault();
                        branch.DISPLAY = model.BRANCH_INFO.DISPLAY.GetValueOrDefault();
                        branch.INVENTORY = model.BRANCH_INFO.INVENTORY.GetValueOrDefault();
                        branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE.GetValueOrDefault();
                        // Stock is kept only for inventory items; a null QOH is read as 0.
                        branch.QOH = branch.INVENTORY.GetValueOrDefault() ? model.BRANCH_INFO.QOH.GetValueOrDefault() : 0;
                    }

                    // Writes an audit row only when QOH actually changed and the item counts as
                    // inventory, using the sent INVENTORY flag or else the branch's. Example:
                    // previous 5, sent 8 gives QTY 3, PRE_QOH 5, POST_QOH 8. Switching INVENTORY
                    // off zeroes QOH without adding an audit row.
                    if (branch.QOH.GetValueOrDefault() != prePostQoh && (model.BRANCH_INFO.INVENTORY ?? branch.INVENTORY).GetValueOrDefault())
                    {
                        db.QOH_AUDIT.Add(new QOH_AUDIT
                        {
                            DATE_ADDED = GetLanlazoAddEditDate(),
                            USER_ADDED = Username,
                            BRANCH_IDENTIFIER = branch.BRANCH_IDENTIFIER,
                            TYPE = (long?)AdjustmentCode.UserAdjustmentPlusMinus,
                            QTY = (model.BRANCH_INFO.QOH.GetValueOrDefault() - prePostQoh),
                            PRE_QOH = prePostQoh,
                            POST_QOH = model.BRANCH_INFO.QOH.GetValueOrDefault(),
                            BARCODE = sunglass.BARCODE,
                            SUPPLIER_STOCK_CODE = sunglass.SUPPLIER_STOCK_CODE,
                            INVENTORY_DESCRIPTION = sunglass.DESCRIPTION,
                            INVENTORY_TYPE = (long?)StockType.SUNGLASSES,
                            DISPLAY = model.BRANCH_INFO.DISPLAY.GetValueOrDefault(),
                            CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT.GetValueOrDefault(),
                            SUPPLIER_IDENTIFIER = sunglass.SUPPLIER_IDENTIFIER
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Used after a concurrency failure to tell a deleted record, which gives NotFound, from a
        /// conflicting edit.
        /// </summary>
        private bool SunglassExists(long key)
        {
            return db.SUNGLASSes.Any(e => e.ID == key);
        }

        /// <summary>
        /// Saves inside one database transaction in two passes. The first pass saves the item,
        /// after which record.ID is used. The second pass saves the stock transaction history that
        /// describes the change. Any caught exception rolls back both passes and leaves its details
        /// in error.
        /// </summary>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, SUNGLASS record, HttpMethodType method)
        {
            // The change descriptions are built before the first save, while the context still
            // holds the pending changes.
            var transactionDescriptions = new List<TransactionDescription>();
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                #region TRY...CATCH
                try
                {
                    // Key 0 is the POST marker, so a creation is logged as a single entry rather
                    // than as a list of field changes.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription
                        {
                            Description = "Item created"
                        });
                    }
                    else
                    {
                        // Each tracked property change is renamed to its application label by
                        // GetPropertyApplicationNames before it becomes a history entry.
                        foreach (PropertyChange propertyChange in GetPropertyChanges())
                        {
                            var changeInformation = GetPropertyApplicationNames(propertyChange);

                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(new Tuple<string, string, string>(changeInformation.ItemName, changeInformation.OriginalValue, changeInformation.CurrentValue)),
                                BranchIdentifier = changeInformation.BranchIdentifier,
                                QOH = changeInformation.QOH
                            });
                        }
                    }

                    // The first save writes the item and its branch rows so that record.ID can be
                    // used in the transaction record that follows.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // The descriptions are passed through Distinct before they are attached to the
                    // "Added" or "Modified" transaction.
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = StockType.SUNGLASSES,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList()
                        }
                    });

                    // The second save persists the transaction history, and the commit then makes
                    // both saves permanent together.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    dbTransaction.Commit();
                    return GetActionResult(record.ID, method);
                }
                catch (DbUpdateConcurrencyException ex)
                {
                    // A concurrency failure on a record that no longer exists returns NotFound
                    // straight away; the using block then disposes the uncommitted transaction.
                    if (!SunglassExists(key))
                    {
                        return NotFound();
                    }
                    // Every catch block only records the failure in error, so control falls
                    // through to the rollback below.
                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
                }
                catch (DbEntityValidationException dbEx)
                {
                    error = ErrorGeneratorLocal.AppendDbValidationException(dbEx);
                }
                catch (Exception ex)
                {
                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
                }
                #endregion

                // Undoes both saves, so a failed history write does not leave the item change
                // committed.
                dbTransaction.Rollback();
            }

            // Reached only after a caught exception and rollback; error now holds the failure
            // details.
            return GetActionResult(record.ID, method);
        }

        /// <summary>
        /// Turns a raw column-level change into what the history shows. The column name becomes its
        /// label. Gender and status codes become their reference names, falling back to the raw
        /// code when the lookup finds nothing. Money values become two-decimal strings with a "$"
        /// prefix. Blank money values are left as they are, and any unlisted column keeps its own
        /// name. The branch identifier and QOH are copied through unchanged.
        /// </summary>
        private PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            /// This methods sets the description and application names for a single edited item.
            /// The description of each item is transferred directly from the Application
            /// The application name is the name as seen in the Application, which may or may not
            /// relate to the property name

            var description = string.Empty;
            var original = propertyChange.OriginalValue;
            var current = propertyChange.CurrentValue;

            switch (propertyChange.ItemName)
            {
                case "ACCOUNT_DESCRIPTION":
                    description = "Invoice Description";
                    break;
                case "BRAND_IDENTIFIER":
                    description = "Brand";
                    break;
                case "CATEGORY_IDENTIFIER":
                    description = "Category";
                    break;
                case "COLOUR_CODE":
                    description = "Colour";
                    break;
                case "COLOUR_DESCRIPTION":
                    description = "Colour Description";
                    break;
                case "CONSTRUCTION_IDENTIFIER":
                    description = "Construction";
                    break;
                case "DEPTH":
                    description = "Depth";
                    break;
                case "DESCRIPTION":
                    description = "Description";
                    break;
                case "DIAG":
                    description = "Diag";
                    break;
                case "GENDER_CODE":
                    // Both the old and new gender codes are looked up, so the history shows
                    // readable names on both sides.
                    using (var staticController = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        description = "Gender";
                        original = staticController.GetStockItemGender(original).FirstOrDefault()?.NAME ?? original;
                        current = staticController.GetStockItemGender(current).FirstOrDefault()?.NAME ?? current;
                    }
                    break;
                case "HEALTH_FUND":
                    description = "Health Fund Number";
                    break;
                case "INSTITUTION_IDENTIFIER":
                    description = "Default Institution";
                    break;
                case "IS_GST":
                    description = "Taxable";
                    break;
                case "MATERIAL_IDENTIFIER":
                    description = "Material";
                    break;
                case "MODEL":
                    description = "Model";
                    break;
                case "NOTES":
                    description = "Notes";
                    break;
                case "NPO_MEMBER_DISCOUNT":
                    description = "Member Discount";
                    break;
                case "RX":
                    description = "Rx";
                    break;
                case "SERIALNUMBER":
                    description = "Serial Number";
                    break;
                case "SIZE":
                    description = "Size";
                    break;
                case "STATUS":
                    using (var staticController = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        description = "Status";
                        original = staticController.GetStockItemStatuses(original).FirstOrDefault()?.NAME ?? original;
                        current = staticController.GetStockItemStatuses(current).FirstOrDefault()?.NAME ?? current;
                    }
                    break;
                case "SUPPLIER_IDENTIFIER":
                    description = "Supplier";
                    break;
                case "SUPPLIER_STOCK_CODE":
                    description = "Supplier Stock Code";
                    break;
                case "TEMPLE":
                    description = "Temple";
                    break;
                case "WEB_ADDRESS":
                    description = "Web Address";
                    break;
                case "UVRATING":
                    description = "UV Rating";
                    break;
                case "QOH":
                    description = "QOH";
                    break;
                case "COSTINC":
                    description = "Cost (Inc-Tax)";
                    // Blank values skip formatting, so a missing amount does not become a bare
                    // "$".
                    original = string.IsNullOrWhiteSpace(original) ? original : "$" + FormatDecimalString(original, 2);
                    current = string.IsNullOrWhiteSpace(current) ? current : "$" + FormatDecimalString(current, 2);
                    break;
                case "COSTEX":
                    description = "Cost (Ex-Tax)";
                    original = string.IsNullOrWhiteSpace(original) ? original : "$" + FormatDecimalString(original, 2);
                    current = string.IsNullOrWhiteSpace(current) ? current : "$" + FormatDecimalString(current, 2);
                    break;
                case "SELLINC":
                    description = "Sell (Inc-Tax)";
                    original = string.IsNullOrWhiteSpace(original) ? original : "$" + FormatDecimalString(original, 2);
                    current = string.IsNullOrWhiteSpace(current) ? current : "$" + FormatDecimalString(current, 2);
                    break;
                case "MEMBER_SELLINC":
                    description = "Member Sell (Inc-Tax)";
                    original = string.IsNullOrWhiteSpace(original) ? original : "$" + FormatDecimalString(original, 2);
                    current = string.IsNullOrWhiteSpace(current) ? current : "$" + FormatDecimalString(current, 2);
                    break;
                case "LISTPRICEEX":
                    description = "List Price (Ex-Tax)";
                    original = string.IsNullOrWhiteSpace(original) ? original : "$" + FormatDecimalString(original, 2);
                    current = string.IsNullOrWhiteSpace(current) ? current : "$" + FormatDecimalString(current, 2);
                    break;
                case "RRPINC":
                    description = "RRP (Inc-Tax)";
                    original = string.IsNullOrWhiteSpace(original) ? original : "$" + FormatDecimalString(original, 2);
                    current = string.IsNullOrWhiteSpace(current) ? current : "$" + FormatDecimalString(current, 2);
                    break;
                case "CONSIGNMENT":
                    description = "Consignment";
                    break;
                case "DISPLAY":
                    description = "Display Item";
                    break;
                case "INVENTORY":
                    description = "Inventory Item";
                    break;
                case "FAVOURITE":
                    description = "Favourite";
                    break;
                // Columns without a mapping, such as BRIDGE, appear under their raw column name.
                default:
                    description = propertyChange.ItemName;
                    break;
            }
            // Returns a new object rather than changing the one passed in.
            return new PropertyChange
            {
                ItemName = description,
                OriginalValue = original,
                CurrentValue = current,
                BranchIdentifier = propertyChange.BranchIdentifier,
                QOH = propertyChange.QOH
            };
        }
        #endregion
    }
}
