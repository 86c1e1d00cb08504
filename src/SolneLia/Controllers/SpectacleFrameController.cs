/*
 * Creates and updates spectacle frame stock items over OData. Post, Put and Patch all go through
 * ProcessRequest, which authenticates, validates, copies the request into a SPECFRAME entity with
 * Transfer and then calls SaveChangesAsync. For Put and Patch, the stored record is first turned
 * into a model with Transform, and the delta is applied to that model, so validation sees the
 * merged record and not just the request body. The inherited db context and error field are shared
 * by every step: a validation failure leaves its details in error, and ProcessRequest turns them
 * into a BadRequest. Transfer also keeps one branch row per branch for the frame and adds QOH
 * audit rows, and SaveChangesAsync stores these with the frame and its stock transaction inside
 * one database transaction.
 */
using Common.ReferenceData;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.OData;
using SolneLia.Models;
using SolneLia.Utils;
using Common.Utils.Http;
using Common.Utils;
using Task = System.Threading.Tasks.Task;

namespace SolneLia.Controllers
{
    #region Write
    /// <summary>
    /// SpectacleFrame API
    /// <para><see cref="TransactionType"/> Action </para>
    /// <para><see cref="HttpMethodType.HttpPost"/> Added </para>
    /// <para><see cref="HttpMethodType.HttpPut"/> Modified </para>
    /// <para><see cref="HttpMethodType.HttpPatch"/> Modified </para>
    /// </summary>
    public class SpectacleFrameController : StockItemBaseODataController
    {
        /// <summary>
        /// Authenticate <see cref="IntegrationUser"/> and insert a new SPECFRAME instance.
        /// </summary>
        /// <param name="model">A new instance of a SPECFRAME.</param>
        /// <returns>A single instance of SPECFRAME.</returns>
        /// <exception cref="ODataErrorException">
        /// The InnerException may be <see cref="DbUpdateConcurrencyException"/>,
        /// <see cref="DbEntityValidationException"/> or <see cref="Exception"/>
        /// </exception>
        public async Task<IHttpActionResult> Post(SpectacleFrameModel model)
        {
            // Post passes key 0 and no delta. Key 0 is what later makes SaveChangesAsync log "Item
            // created" and record the transaction as Added.
            return await ProcessRequest(0, null, model, HttpMethodType.HttpPost).ConfigureAwait(false);
        }

        /// <summary>
        /// Authenticate <see cref="IntegrationUser"/> and update an existing SPECFRAME.
        /// </summary>
        /// <param name="key">The one and only spectacle frame identifier.</param>
        /// <param name="delta">The original instance of a SPECFRAME.</param>
        /// <returns>A single instance of SPECFRAME.</returns>
        /// <exception cref="ODataErrorException">
        /// The InnerException may be <see cref="DbUpdateConcurrencyException"/>,
        /// <see cref="DbEntityValidationException"/> or <see cref="Exception"/>
        /// </exception>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SpectacleFrameModel> delta)
        {
            // Put passes the delta and no model. ProcessRequest builds the model from the stored
            // record before it applies the delta.
            return await ProcessRequest(key, delta, null, HttpMethodType.HttpPut).ConfigureAwait(false);
        }

        /// <summary>
        /// Authenticate <see cref="IntegrationUser"/> and modify an existing SPECFRAME.
        /// </summary>
        /// <param name="key">The one and only spectacle frame identifier.</param>
        /// <param name="delta">The original instance of a SPECFRAME.</param>
        /// <returns>A single instance of SPECFRAME.</returns>
        /// <exception cref="ODataErrorException">
        /// The InnerException may be <see cref="DbUpdateConcurrencyException"/>,
        /// <see cref="DbEntityValidationException"/> or <see cref="Exception"/>
        /// </exception>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SpectacleFrameModel> delta)
        {
            // Patch takes the same path as Put. The differences are that the delta is applied with
            // Patch instead of Put, and that Transfer only overwrites the branch values the
            // request actually supplies.
            return await ProcessRequest(key, delta, null, HttpMethodType.HttpPatch).ConfigureAwait(false);
        }

        /// <summary>
        /// Validate SpectacleFrame model.
        /// </summary>
        /// <param name="model">SPECFRAME instance for Post or Patch</param>
        /// <param name="changedPropertyNames">A list containing changed properties</param>
        /// <param name="method">Http method type</param>
        private bool ModelIsValid(SpectacleFrameModel model, IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            // Only Post normalises and checks the barcode. Transfer copies BARCODE only on Post,
            // so a Put or Patch cannot change an existing frame's barcode.
            if (method == HttpMethodType.HttpPost)
            {
                // barcode is case insensitive in db
                model.BARCODE = model.BARCODE?.Trim().ToUpper();

                // The helper gets the trimmed, upper-cased value, so " ab12 " is checked as
                // "AB12". When any helper reports a problem, this method returns false, and
                // ProcessRequest throws a BadRequest built from the error field.
                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames)) return false;
            }
            #region Validate external keys

            else if (model.BRANCH_INFO != null && !string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
            {
                // This branch check is an else-if on the Post test, so it runs only for Put and
                // Patch. It also passes null instead of the changed names. As a result, any
                // non-blank BRANCH_IDENTIFIER must exist in BRANCHes before Transfer looks up that
                // branch's row.
                if (ValueIsNotFound(nameof(model.BRANCH_INFO) + "." + nameof(model.BRANCH_INFO.BRANCH_IDENTIFIER),
                        db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)),
                        null)) return false;
            }

            #endregion

            // Post passes null for the changed names, and Put and Patch pass the delta's changed
            // property names, so one set of checks serves all three verbs.
            if (ValueIsMissing(nameof(model.DESCRIPTION), model.DESCRIPTION, changedPropertyNames)) return false;

            // Presence is checked before the category lookup, so an absent category fails as
            // missing rather than as not found.
            if (ValueIsMissing(nameof(model.CATEGORY_IDENTIFIER), model.CATEGORY_IDENTIFIER, changedPropertyNames)) return false;
            if (ValueIsNotFound(nameof(model.CATEGORY_IDENTIFIER),
                db.ITEMCATEGORies.Any(b => b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)),
                changedPropertyNames)) return false;

            // The supplier, like the category, is required and must match an IDENTIFIER in
            // SUPPLIERs.
            if (ValueIsMissing(nameof(model.SUPPLIER_IDENTIFIER), model.SUPPLIER_IDENTIFIER, changedPropertyNames)) return false;
            if (ValueIsNotFound(nameof(model.SUPPLIER_IDENTIFIER),
                db.SUPPLIERs.Any(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)),
                changedPropertyNames)) return false;

            #region Optional lookups with charges against them

            // Brand is optional. A blank or whitespace brand skips the lookup and passes.
            if (!string.IsNullOrWhiteSpace(model.BRAND_IDENTIFIER))
            {
                if (ValueIsNotFound(nameof(model.BRAND_IDENTIFIER),
                    db.FRAMEBRANDS.Any(b => b.IDENTIFIER.Equals(model.BRAND_IDENTIFIER)),
                    changedPropertyNames)) return false;
            }

            #endregion

            // SIZE is checked as text of at most 4 characters. For example, 52 becomes "52" and
            // passes, while 12345 becomes "12345" and fails.
            if (ValueIsTooLong(nameof(model.SIZE), model.SIZE.ToString(), 4, changedPropertyNames)) return false;

            // The reference-code controller shares this request's RequestContext and is disposed
            // once the gender and status checks finish.
            using (StaticReferenceCodeController staticReferenceCodeController = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                if (ValueIsMissing(nameof(model.GENDER_CODE), model.GENDER_CODE, changedPropertyNames)) return false;
                // A gender code is allowed only when the reference lookup returns at least one
                // entry for it.
                if (ValueIsNotAllowed(nameof(model.GENDER_CODE),
                    staticReferenceCodeController.GetStockItemGender(model.GENDER_CODE).Any(),
                    changedPropertyNames)) return false;

                if (ValueIsMissing(nameof(model.STATUS), model.STATUS, changedPropertyNames)) return false;
                // Status follows the same rule: it must be present and must be known to the stock
                // item status reference list.
                if (ValueIsNotAllowed(nameof(model.STATUS),
                    staticReferenceCodeController.GetStockItemStatuses(model.STATUS).Any(),
                    changedPropertyNames)) return false;
            }

            #region Optional lookups

            // Material, construction and institution are optional. Each one is looked up only when
            // it is non-blank.
            if (!string.IsNullOrWhiteSpace(model.MATERIAL_IDENTIFIER))
            {
                if (ValueIsNotFound(nameof(model.MATERIAL_IDENTIFIER),
                    db.FRAMEMATERIALS.Any(b => b.IDENTIFIER.Equals(model.MATERIAL_IDENTIFIER)),
                    changedPropertyNames)) return false;
            }

            if (!string.IsNullOrWhiteSpace(model.CONSTRUCTION_IDENTIFIER))
            {
                if (ValueIsNotFound(nameof(model.CONSTRUCTION_IDENTIFIER),
                    db.FRAMECONSTRUCTIONs.Any(b => b.IDENTIFIER.Equals(model.CONSTRUCTION_IDENTIFIER)),
                    changedPropertyNames)) return false;
            }

            if (!string.IsNullOrWhiteSpace(model.INSTITUTION_IDENTIFIER))
            {
                if (ValueIsNotFound(nameof(model.INSTITUTION_IDENTIFIER),
                    db.INSTITUTIONS.Any(b => b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)),
                    changedPropertyNames)) return false;
            }

            #endregion

            // This is reached only when every check above has passed.
            return true;
        }

        #region Process

        /// <summary>
        /// Authenticate <see cref="IntegrationUser"/> and insert or update an existing SPECFRAME.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="delta">The original instance of a SPECFRAME.</param>
        /// <param name="model"></param>
        /// <param name="method">Http Method Type <see cref="HttpMethodType"/></param>
        /// <exception cref="ODataErrorException">
        /// The InnerException may be <see cref="DbUpdateConcurrencyException"/>,
        /// <see cref="DbEntityValidationException"/> or <see cref="Exception"/>
        /// </exception>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<SpectacleFrameModel> delta, SpectacleFrameModel model,
            HttpMethodType method)
        {
            // Authentication runs before any database read or write, using this controller's fixed
            // code and the request method.
            AuthenticateUser("027", method);

            // Post fills and adds this new entity. Put and Patch replace it with the tracked
            // record that FindAsync loads.
            SPECFRAME spectacleFrame = new SPECFRAME();
            switch (method)
            {
                case HttpMethodType.HttpPost:

                    // The raw request is checked first, and the field-level rules are applied only
                    // after it passes.
                    if (RequestIsInvalid(model))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Post has no delta, so no changed names are passed and the full rule set
                    // applies.
                    if (!ModelIsValid(model, null, method))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Transfer fills the entity and its branch rows, and Add marks it for insert.
                    // Nothing is written until SaveChangesAsync.
                    Transfer(model, spectacleFrame, method);

                    db.SPECFRAMEs.Add(spectacleFrame);
                    break;
                case HttpMethodType.HttpPut:
                case HttpMethodType.HttpPatch:

                    // Put and Patch check the delta itself before anything is loaded.
                    if (RequestIsInvalid(delta))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Lazy loading is turned on before the record is loaded, so navigation
                    // collections such as SPECFRAME_BRANCH can load when Transfer reads them.
                    db.Configuration.LazyLoadingEnabled = true;

                    spectacleFrame = await db.SPECFRAMEs.FindAsync(key).ConfigureAwait(false);

                    // A missing key ends the request with 404. It returns a result instead of
                    // throwing.
                    if (spectacleFrame == null)
                    {
                        return NotFound();
                    }

                    // The lock check is awaited after the record is found and before any of its
                    // values change.
                    await CheckRecordIsLockedAsync("SPECFRAME", key).ConfigureAwait(false);

                    // Transform copies the stored values into a model, so the delta is applied on
                    // top of the current record. BRANCH_INFO is not part of Transform, so it can
                    // only come from the delta.
                    model = Transform(spectacleFrame);

                    if (method == HttpMethodType.HttpPut)
                    {
                        // Put replaces the model with the delta's values, and properties missing
                        // from the body fall back to their defaults. For example, a Put without
                        // DESCRIPTION leaves it empty, and the required-field check then fails.
                        delta.Put(model);
                    }
                    else
                    {
                        // Patch changes only the properties present in the body and keeps the
                        // stored values for the rest.
                        delta.Patch(model);
                    }

                    // Put and Patch pass the delta's changed property names to the validation
                    // helpers.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), method))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // The loaded entity is tracked by the context, so writing the merged model
                    // into it is enough for the save to update the row.
                    Transfer(model, spectacleFrame, method);
                    break;
            }
            // Put and Patch pass the real key. Post passes 0, which SaveChangesAsync treats as an
            // insert.
            return await SaveChangesAsync(key, spectacleFrame, method).ConfigureAwait(false);
        }
        #endregion Process

        #region Write

        #region Transform

        /// <summary>
        /// Nullable numeric and flag columns become 0 or false here. For example, a null DEPTH
        /// reads as 0, and Transfer then writes that 0 back to the record. Branch data is not
        /// copied.
        /// </summary>
        private static SpectacleFrameModel Transform(SPECFRAME spectacleFrame)
        {
            return new SpectacleFrameModel
            {
                ACCOUNT_DESCRIPTION = spectacleFrame.ACCOUNT_DESCRIPTION,
                BARCODE = spectacleFrame.BARCODE,
                BRAND_IDENTIFIER = spectacleFrame.BRAND_IDENTIFIER,
                CATEGORY_IDENTIFIER = spectacleFrame.CATEGORY_IDENTIFIER,
                COLOUR_CODE = spectacleFrame.COLOUR_CODE,
                COLOUR_DESCRIPTION = spectacleFrame.COLOUR_DESCRIPTION,
                CONSTRUCTION_IDENTIFIER = spectacleFrame.CONSTRUCTION_IDENTIFIER,
                DEPTH = spectacleFrame.DEPTH.GetValueOrDefault(),
                DESCRIPTION = spectacleFrame.DESCRIPTION,
                DIAG = spectacleFrame.DIAG.GetValueOrDefault(),
                GENDER_CODE = spectacleFrame.GENDER_CODE,
                HEALTH_FUND = spectacleFrame.HEALTH_FUND,
                INSTITUTION_IDENTIFIER = spectacleFrame.INSTITUTION_IDENTIFIER,
                IS_GST = spectacleFrame.IS_GST.GetValueOrDefault(),
                MATERIAL_IDENTIFIER = spectacleFrame.MATERIAL_IDENTIFIER,
                MODEL = spectacleFrame.MODEL,
                NOTES = spectacleFrame.NOTES,
                NPO_MEMBER_DISCOUNT = spectacleFrame.NPO_MEMBER_DISCOUNT,
                SERIALNUMBER = spectacleFrame.SERIALNUMBER,
                SIZE = spectacleFrame.SIZE.GetValueOrDefault(),
                STATUS = spectacleFrame.STATUS,
                SUPPLIER_IDENTIFIER = spectacleFrame.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = spectacleFrame.SUPPLIER_STOCK_CODE,
                TEMPLE = spectacleFrame.TEMPLE.GetValueOrDefault(),
                WEB_ADDRESS = spectacleFrame.WEB_ADDRESS
            };
        }
        #endregion Transform

        #region Transfer

        /// <summary>
        /// Transfer the Model fields to the SpecFrame instance.
        /// </summary>
        /// <param name="model">SPECFRAME model</param>
        /// <param name="spectacleFrame">The original instance of a SPECFRAME.</param>
        /// <param name="method">Http Method Type <see cref="HttpMethodType"/></param>
        /// <exception cref="Exception">Any IT error</exception>
        private void Transfer(SpectacleFrameModel model, SPECFRAME spectacleFrame, HttpMethodType method)
        {
            #region Standard

            // Only Post sets the creation stamps, clears the edit stamps, copies the barcode and
            // fixes BRIDGE, CATALOG and STOCK_TYPE.
            if (method.Equals(HttpMethodType.HttpPost))
            {
                spectacleFrame.DATE_ADDED = GetLanlazoAddEditDate();
                spectacleFrame.USER_ADDED = Username;
                spectacleFrame.USER_EDITED = null;
                spectacleFrame.DATE_EDITED = null;

                spectacleFrame.BARCODE = model.BARCODE;
                spectacleFrame.BRIDGE = 0;
                spectacleFrame.CATALOG = false;
                spectacleFrame.STOCK_TYPE = (int)StockType.SpecFrame;
            }
            else
            {
                // Put and Patch only refresh the edit stamps and keep the creation fields and
                // barcode as stored.
                spectacleFrame.DATE_EDITED = GetLanlazoAddEditDate();
                spectacleFrame.USER_EDITED = Username;
            }

            // The shared descriptive fields are copied on every verb. For Put and Patch the model
            // already holds the stored values merged with the delta.
            spectacleFrame.ACCOUNT_DESCRIPTION = model.ACCOUNT_DESCRIPTION;
            spectacleFrame.BRAND_IDENTIFIER = model.BRAND_IDENTIFIER;
            spectacleFrame.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            spectacleFrame.COLOUR_CODE = model.COLOUR_CODE;
            spectacleFrame.COLOUR_DESCRIPTION = model.COLOUR_DESCRIPTION;
            spectacleFrame.CONSTRUCTION_IDENTIFIER = model.CONSTRUCTION_IDENTIFIER;
            spectacleFrame.DEPTH = model.DEPTH;
            spectacleFrame.DESCRIPTION = model.DESCRIPTION;
            spectacleFrame.DIAG = model.DIAG;
            spectacleFrame.GENDER_CODE = model.GENDER_CODE;
            spectacleFrame.HEALTH_FUND = model.HEALTH_FUND;
            spectacleFrame.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            spectacleFrame.IS_GST = model.IS_GST;
            spectacleFrame.MATERIAL_IDENTIFIER = model.MATERIAL_IDENTIFIER;
            spectacleFrame.MODEL = model.MODEL;
            spectacleFrame.NOTES = model.NOTES;
            spectacleFrame.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            spectacleFrame.SERIALNUMBER = model.SERIALNUMBER;
            spectacleFrame.SIZE = model.SIZE;
            spectacleFrame.STATUS = model.STATUS;
            spectacleFrame.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            spectacleFrame.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            spectacleFrame.TEMPLE = model.TEMPLE;
            spectacleFrame.WEB_ADDRESS = model.WEB_ADDRESS;
            #endregion Standard

            #region Item into Branches

            // A frame with no branch rows gets one row for each branch in BRANCHes. A new entity
            // always takes this path, so with 3 branches it starts with 3 rows. A frame that
            // already has rows gets none added.
            if (!spectacleFrame.SPECFRAME_BRANCH.Any())
            {
                foreach (var b in db.BRANCHes)
                {
                    spectacleFrame.SPECFRAME_BRANCH.Add(new SPECFRAME_BRANCH { BRANCH_IDENTIFIER = b.IDENTIFIER });
                }
            }

            // Branch-level values are only written when the request carries BRANCH_INFO.
            if (model.BRANCH_INFO != null)
            {
                List<SPECFRAME_BRANCH> frameBranches;
                // Post, or a blank branch identifier, applies the values to every branch row.
                // Otherwise only the row for the named branch is changed.
                if (method.Equals(HttpMethodType.HttpPost) || string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    frameBranches = spectacleFrame.SPECFRAME_BRANCH.ToList();
                }
                else
                {
                    // First picks the frame's single row for that branch identifier.
                    frameBranches = new List<SPECFRAME_BRANCH> { spectacleFrame.SPECFRAME_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)) };
                }

                foreach (var frameBranch in frameBranches)
                {
                    // The old quantity is taken before any change, with null counted as 0. It is
                    // the baseline for the audit comparison below.
                    long previousQoh = frameBranch.QOH ?? 0;
                    if (method.Equals(HttpMethodType.HttpPost))
                    {
                        // Branch rows are stamped with Formats.FormatDate of the current time,
                        // while the frame itself uses GetLanlazoAddEditDate.
                        frameBranch.DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        frameBranch.USER_ADDED = Username;

                        // Reorder level and quantity are set only on Post. Put and Patch leave
                        // them as stored.
                        frameBranch.REORDER_LEVEL = model.BRANCH_INFO.REORDER_LEVEL;
                        frameBranch.REORDER_QUANTITY = model.BRANCH_INFO.REORDER_QUANTITY;
                        frameBranch.COUNTED = false;
                        frameBranch.ON_LOAN = 0;
                    }
                    else
                    {
                        frameBranch.DATE_EDITED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        frameBranch.USER_EDITED = Username;
                    }
                    // Only Patch keeps stored branch values for fields the request leaves out.
                    // Post and Put both take the else branch.
                    if (method.Equals(HttpMethodType.HttpPatch)) {
                        if (model.BRANCH_INFO.COSTINC.HasValue)
                        {
                            // Each price that is supplied goes through FormatItemValue before it
                            // is stored.
                            frameBranch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.Value);
                        }
                        if (model.BRANCH_INFO.COSTEX.HasValue)
                        {
                            frameBranch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.Value);
                        }

                        if (model.BRANCH_INFO.SELLINC.HasValue)
                        {
                            frameBranch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.Value);
                        }

                        if (model.BRANCH_INFO.MEMBER_SELLINC.HasValue)
                        {
                            frameBranch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.Value);
                        }

                        if (model.BRANCH_INFO.LISTPRICEEX.HasValue)
                        {
                            frameBranch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.Value);
                        }

                        if (model.BRANCH_INFO.RRPINC.HasValue)
                        {
                            frameBranch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.Value);
                        }

                        if (model.BRANCH_INFO.CONSIGNMENT.HasValue)
                        {
                            frameBranch.CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT.Value;
                        }

                        if (model.BRANCH_INFO.DISPLAY.HasValue)
                        {
                            frameBranch.DISPLAY = model.BRANCH_INFO.DISPLAY.Value;
                        }

                        if (model.BRANCH_INFO.INVENTORY.HasValue)
                        {
                            frameBranch.INVENTORY = model.BRANCH_INFO.INVENTORY.Value;
                        }

                        if (model.BRANCH_INFO.FAVOURITE.HasValue)
                        {
                            frameBranch.FAVOURITE = model.BRANCH_INFO.FAVOURITE.Value;
                        }

                        // With inventory on, QOH takes the request value, or keeps the old one
                        // when none is sent. With inventory off, QOH is 0. For example, an old QOH
                        // of 5 with INVENTORY true and no QOH stays 5, but becomes 0 if INVENTORY
                        // is false.
                        frameBranch.QOH = (frameBranch.INVENTORY.GetValueOrDefault() ? model.BRANCH_INFO.QOH.GetValueOrDefault(previousQoh) : 0);
                    }
                    else//Post
                    {
                        // On Post and Put, a price that is not supplied is stored as the formatted
                        // value of 0.
                        frameBranch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.GetValueOrDefault());
                        frameBranch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.GetValueOrDefault());
                        frameBranch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.GetValueOrDefault());
                        frameBranch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.GetValueOrDefault());
                        frameBranch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.GetValueOrDefault());
                        frameBranch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.GetValueOrDefault());
                        // The flags not supplied become false on Post and Put.
                        frameBranch.CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT.GetValueOrDefault();
                        frameBranch.DISPLAY = model.BRANCH_INFO.DISPLAY.GetValueOrDefault();
                        frameBranch.INVENTORY = model.BRANCH_INFO.INVENTORY.GetValueOrDefault();
                        frameBranch.FAVOURITE = model.BRANCH_INFO.FAVOURITE.GetValueOrDefault();
                        // QOH is the request value, or 0 when none is sent, but only if inventory
                        // is on. Otherwise it is 0.
                        frameBranch.QOH = (frameBranch.INVENTORY.GetValueOrDefault() ? model.BRANCH_INFO.QOH.GetValueOrDefault() : 0);
                    }

                    // An audit row is added only when the quantity changed and inventory is on.
                    // The request's INVENTORY flag is used if given, otherwise the row's own flag.
                    if (frameBranch.QOH != previousQoh && (model.BRANCH_INFO.INVENTORY ?? frameBranch.INVENTORY).GetValueOrDefault())
                    {
                        // QTY is the new quantity minus the old one. For example, 5 going to 8
                        // records QTY 3, PRE_QOH 5 and POST_QOH 8. The row is only added to the
                        // context and is saved with the frame.
                        db.QOH_AUDIT.Add(
                            new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = frameBranch.BRANCH_IDENTIFIER,
                                TYPE = (long)QOHAuditType.StockTakeAmended,
                                QTY = model.BRANCH_INFO.QOH.GetValueOrDefault() - previousQoh,
                                PRE_QOH = previousQoh,
                                POST_QOH = model.BRANCH_INFO.QOH.GetValueOrDefault(),
                                BARCODE = spectacleFrame.BARCODE,
                                SUPPLIER_STOCK_CODE = spectacleFrame.SUPPLIER_STOCK_CODE,
                                INVENTORY_DESCRIPTION = spectacleFrame.DESCRIPTION,
                                INVENTORY_TYPE = (long)InventoryType.Spectacle_Frame,
                                DISPLAY = model.BRANCH_INFO.DISPLAY.GetValueOrDefault(),
                                CONSIGNMENT = model.BRANCH_INFO.CONSIGNMENT.GetValueOrDefault(),
                                SUPPLIER_IDENTIFIER = spectacleFrame.SUPPLIER_IDENTIFIER
                            });
                    }
                }
            }

            #endregion Item into Branches

        }
        #endregion Transfer
        #endregion Write

        #region Read

        /// <summary>
        /// Determines if a row within the specFrame table has this key.
        /// </summary>
        /// <param name="key">The one and only identifier.</param>
        /// <returns>True if the key is found within the table.</returns>
        private bool SpecFrameExists(long key)
        {
            // SaveChangesAsync uses this after a concurrency failure to tell a deleted record,
            // answered with 404, from other conflicts.
            return db.SPECFRAMEs.Any(e => e.ID == key);
        }
        #endregion

        #region Save / Async

        /// <summary>
        /// Save the changes and the stock transaction within one database transaction.
        /// On failure the transaction is rolled back, hence nothing will be saved in
        /// the database.
        /// </summary>
        /// <param name="key">The one and only spectacle frame identifier.</param>
        /// <param name="record">The original instance of a SPECFRAME.</param>
        /// <param name="method">Http Method Type <see cref="HttpMethodType"/></param>
        /// <returns>OK (200) or Created (201) or NotFound (404) or InternalServerError (500)</returns>
        /// <exception cref="ODataErrorException">
        /// The innerException may be <see cref="DbUpdateConcurrencyException"/>,
        /// <see cref="DbEntityValidationException"/> or <see cref="Exception"/>
        /// </exception>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, SPECFRAME record, HttpMethodType method)
        {
            // The change descriptions are gathered before the first save call, while the changes
            // are still pending in the context.
            List<TransactionDescription> transactionDescriptions = new List<TransactionDescription>();
            // Both save calls run inside this transaction, so the frame, its branch and audit rows
            // and its stock transaction are committed together or rolled back together.
            using (DbContextTransaction dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // Key 0 means Post, which logs a single "Item created" entry instead of a
                    // per-property list.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription { Description = "Item created" });
                    }
                    else
                    {
                        // Each change is turned into display text by GetPropertyApplicationNames
                        // and keeps its branch identifier and QOH.
                        foreach (PropertyChange propertyChange in GetPropertyChanges())
                        {
                            PropertyChange t = GetPropertyApplicationNames(propertyChange);
                            transactionDescriptions.Add(
                                new TransactionDescription
                                {
                                    Description = TransactionAction.Updated(
new Tuple<string, string, string> (t.ItemName, t.OriginalValue, t.CurrentValue)),
                                    BranchIdentifier = t.BranchIdentifier,
                                    QOH = t.QOH
                                });
                        }
                    }

                    // The first save writes the frame and its related rows. The stock transaction
                    // below is then built from record.ID and record.BARCODE.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // The transaction type is Added for key 0 and Modified otherwise. Distinct
                    // drops repeated descriptions according to how TransactionDescription
                    // compares.
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? TransactionType.Added : TransactionType.Modified,
                            StockType = StockType.SpecFrame,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList()
                        }
                    });

                    // The second save writes the stock transaction rows inside the same database
                    // transaction.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    // The commit comes only after both saves succeed, and the result is built from
                    // the saved record's ID.
                    dbTransaction.Commit();
                    return GetActionResult(record.ID, method);
                }
                catch (DbUpdateConcurrencyException dbUpdateConcurrencyException)
                {
                    // When the conflicting record no longer exists, the request returns 404 and
                    // the transaction is disposed by the using block.
                    if (!SpecFrameExists(key))
                    {
                        return NotFound();
                    }

                    // Each catch stores the failure details in error and then falls through to the
                    // rollback.
                    error = ErrorGeneratorLocal.AppendDbSaveException(dbUpdateConcurrencyException);
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    error = ErrorGeneratorLocal.AppendDbValidationException(dbEntityValidationException);
                }
                catch (Exception e)
                {
                    error = ErrorGeneratorLocal.AppendDbSaveException(e);
                }
                // Rolling back discards both saves, including the branch and audit rows added by
                // Transfer.
                dbTransaction.Rollback();
            }
            // This is reached only after a failure, with error set by one of the catch blocks. It
            // is the same GetActionResult call that the success path uses.
            return GetActionResult(record.ID, method);
        }
        #endregion Save / Async

        #region Log event messages

        /// <summary>
        /// Log event messages for snapshot purposes
        /// </summary>
        /// <param name="propertyChange"></param>
        private PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            // Turns a column-level change into the labels and values shown in the stock
            // transaction log. It returns a new PropertyChange and leaves the input unchanged.
            string transactionActionDescription;
            //Overrides
            string originalValue = propertyChange.OriginalValue;
            string currentValue = propertyChange.CurrentValue;
            switch (propertyChange.ItemName)
            {
                case nameof(SpectacleFrameModel.ACCOUNT_DESCRIPTION):
                    transactionActionDescription = "Invoice Description";
                    break;
                case nameof(SpectacleFrameModel.BRAND_IDENTIFIER):
                    transactionActionDescription = "Brand";
                    break;
                case nameof(SpectacleFrameModel.CATEGORY_IDENTIFIER):
                    transactionActionDescription = "Category";
                    break;
                case nameof(SpectacleFrameModel.COLOUR_CODE):
                    transactionActionDescription = "Colour";
                    break;
                case nameof(SpectacleFrameModel.COLOUR_DESCRIPTION):
                    transactionActionDescription = "Colour Description";
                    break;
                case nameof(SpectacleFrameModel.CONSTRUCTION_IDENTIFIER):
                    transactionActionDescription = "Construction";
                    break;
                case nameof(SpectacleFrameModel.DEPTH):
                    transactionActionDescription = "Depth";
                    break;
                case nameof(SpectacleFrameModel.DESCRIPTION):
                    transactionActionDescription = "Description";
                    break;
                case nameof(SpectacleFrameModel.DIAG):
                    transactionActionDescription = "Diag";
                    break;
                case nameof(SpectacleFrameModel.GENDER_CODE):
                    using (StaticReferenceCodeController staticReferenceCodeController = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        transactionActionDescription = "Gender";
                        // Gender codes are logged by their reference name. If no name is found,
                        // the raw code is kept.
                        originalValue = staticReferenceCodeController.GetStockItemGender(originalValue).FirstOrDefault()?.NAME ??
                                               originalValue;
                        currentValue = staticReferenceCodeController.GetStockItemGender(currentValue).FirstOrDefault()?.NAME ??
                                               currentValue;
                    }
                    break;
                case nameof(SpectacleFrameModel.HEALTH_FUND):
                    transactionActionDescription = "Health Fund Number";
                    break;
                case nameof(SpectacleFrameModel.INSTITUTION_IDENTIFIER):
                    transactionActionDescription = "Default Institution";
                    break;
                case nameof(SpectacleFrameModel.IS_GST):
                    transactionActionDescription = "Taxable";
                    break;
                case nameof(SpectacleFrameModel.MATERIAL_IDENTIFIER):
                    transactionActionDescription = "Material";
                    break;
                case nameof(SpectacleFrameModel.MODEL):
                    transactionActionDescription = "Model";
                    break;
                case nameof(SpectacleFrameModel.NOTES):
                    transactionActionDescription = "Notes";
                    break;
                case nameof(SpectacleFrameModel.NPO_MEMBER_DISCOUNT):
                    transactionActionDescription = "Member Discount";
                    break;
                case nameof(SpectacleFrameModel.SERIALNUMBER):
                    transactionActionDescription = "Serial Number";
                    break;
                case nameof(SpectacleFrameModel.SIZE):
                    transactionActionDescription = "Size";
                    break;
                case nameof(SpectacleFrameModel.STATUS):
                    using (StaticReferenceCodeController staticReferenceCodeController = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        transactionActionDescription = "Status";
                        // Status codes are swapped for their reference names in the same way, and
                        // fall back to the raw code.
                        originalValue = staticReferenceCodeController.GetStockItemStatuses(originalValue).FirstOrDefault()?.NAME ??
                                        originalValue;
                        currentValue =  staticReferenceCodeController.GetStockItemStatuses(currentValue).FirstOrDefault()?.NAME ??
                                        currentValue;
                    }
                    break;
                case nameof(SpectacleFrameModel.SUPPLIER_IDENTIFIER):
                    transactionActionDescription = "Supplier";
                    break;
                case nameof(SpectacleFrameModel.SUPPLIER_STOCK_CODE):
                    transactionActionDescription = "Supplier Stock Code";
                    break;
                case nameof(SpectacleFrameModel.TEMPLE):
                    transactionActionDescription = "Temple";
                    break;
                case nameof(SpectacleFrameModel.WEB_ADDRESS):
                    transactionActionDescription = "Web Address";
                    break;
                case nameof(StockItemBranchModel.QOH):
                    transactionActionDescription = "QOH";
                    break;
                case nameof(StockItemBranchModel.COSTINC):
                    transactionActionDescription = "Cost (Inc-Tax)";
                    // Price values are prefixed with "$" and formatted to 2 places by
                    // Formats.FormatDecimalString. Blank values stay blank and get no "$".
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case nameof(StockItemBranchModel.COSTEX):
                    transactionActionDescription = "Cost (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case nameof(StockItemBranchModel.SELLINC):
                    transactionActionDescription = "Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case nameof(StockItemBranchModel.MEMBER_SELLINC):
                    transactionActionDescription = "Member Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case nameof(StockItemBranchModel.LISTPRICEEX):
                    transactionActionDescription = "List Price (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case nameof(StockItemBranchModel.RRPINC):
                    transactionActionDescription = "RRP (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case nameof(StockItemBranchModel.CONSIGNMENT):
                    transactionActionDescription = "Consignment";
                    break;
                case nameof(StockItemBranchModel.DISPLAY):
                    transactionActionDescription = "Display Item";
                    break;
                case nameof(StockItemBranchModel.INVENTORY):
                    transactionActionDescription = "Inventory Item";
                    break;
                case nameof(StockItemBranchModel.FAVOURITE):
                    transactionActionDescription = "Favourite";
                    break;
                // Any property without a label here is logged under its raw property name.
                default:
                    transactionActionDescription = propertyChange.ItemName;
                    break;
            }
            // The branch identifier and QOH are carried over unchanged, so branch-level changes
            // keep their branch in the log.
            return new PropertyChange
            {
                ItemName = transactionActionDescription,
                OriginalValue = originalValue,
                CurrentValue = currentValue,
                BranchIdentifier = propertyChange.BranchIdentifier,
                QOH = propertyChange.QOH,
            };
        }
        #endregion Log event messages
    }
    #endregion Write
}
