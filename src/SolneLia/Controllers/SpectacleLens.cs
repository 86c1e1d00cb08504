/*
 * Handles OData create, full-replace and partial-update requests for spectacle lens stock items,
 * with their per-branch stock rows and health-fund add-ons. Post, Put and Patch all go through
 * ProcessRequest. ProcessRequest authenticates, validates with ModelIsValid, and copies request
 * values onto the tracked entity with TransferAsync, then SaveChangesAsync writes everything in
 * one database transaction together with a readable change log. On updates, the stored entity is
 * turned into a model by Transform and the request delta is laid over it, so validation and
 * transfer see the merged values. The work shares the base class's db context and its error field,
 * which every failed check reads when it throws.
 */
using Common.ReferenceData;
using Common.Utils;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Provides access to the SpectacleLens
    /// </summary>
    public class SpectacleLensController : StockItemBaseODataController
    {
        /// <summary>
        /// Add new record
        /// </summary>
        /// <param name="model">Model to add</param>
        /// <returns></returns>
        public async Task<IHttpActionResult> Post(SpectacleLensModel model)
        {
            // A key of 0 with no delta marks a create. ModelIsValid and SaveChangesAsync both test
            // for key 0 to pick their create-only paths.
            return await ProcessRequest(0, null, model, HttpMethodType.POST).ConfigureAwait(false);
        }

        /// <summary>
        /// Update a record
        /// </summary>
        /// <param name="key">Record identifier</param>
        /// <param name="delta">Attribute values to update</param>
        /// <returns></returns>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SpectacleLensModel> delta)
        {
            // No model is passed here. ProcessRequest builds it from the stored record and then
            // applies the delta over it.
            return await ProcessRequest(key, delta, null, HttpMethodType.PUT).ConfigureAwait(false);
        }

        /// <summary>
        /// Update a record
        /// </summary>
        /// <param name="key">Record identifier</param>
        /// <param name="delta">Attribute values to update</param>
        /// <returns></returns>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SpectacleLensModel> delta)
        {
            // Shares the PUT path. Only the Delta.Patch call and the PATCH-only branch rules in
            // TransferAsync differ.
            return await ProcessRequest(key, delta, null, HttpMethodType.PATCH).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared body of Post, Put and Patch. It runs the steps in a fixed order: authenticate,
        /// check the request, load or create the entity, merge, validate, transfer, save. Create
        /// paths use the model argument and update paths use the delta, so exactly one of them is
        /// expected to be set. Failed checks throw a 400 built from the shared error field. A
        /// missing record returns NotFound before any change is made.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<SpectacleLensModel> delta, SpectacleLensModel model,
            HttpMethodType method)
        {
            // Runs first, before the body is inspected or the database is read.
            AuthenticateUser("028", method);

            // Kept for POST, which fills it and adds it to the set. The update paths replace it
            // with the loaded record. SaveChangesAsync reads its ID after saving.
            var spectacleLens = new SPECLENS();

            switch (method)
            {
                case HttpMethodType.POST:
                {
                    if (RequestIsInvalid(model))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }
                    // Key 0 sends validation down the create path, which normalises and checks the
                    // barcode.
                    if (!ModelIsValid(model, null, 0))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }
                    // Values are transferred before the entity joins the set. The branch rows and
                    // add-ons attached to its collections are then inserted along with it on save.
                    await TransferAsync(model, spectacleLens, method).ConfigureAwait(false);
                    db.SPECLENSES.Add(spectacleLens);
                    break;
                }
                case HttpMethodType.PUT:
                case HttpMethodType.PATCH:
                {
                    if (RequestIsInvalid(delta))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }
                    // Turned on before the load so that the branch and add-on collections
                    // TransferAsync reads later can be loaded on first access.
                    db.Configuration.LazyLoadingEnabled = true;
                    spectacleLens = await db.SPECLENSES.FindAsync(key).ConfigureAwait(false);

                    if (spectacleLens == null)
                    {
                        return NotFound();
                    }
                    // The lock check comes after the existence check and before the model is
                    // merged or anything is written.
                    await CheckRecordIsLockedAsync("SPECLENSES", key).ConfigureAwait(false);

                    // Transform leaves BRANCH_INFO and ADDONS unset, so on updates those only come
                    // from the delta. Stored nulls in value fields become the type's default (for
                    // example 0 or false) and are written back that way by TransferAsync.
                    model = Transform(spectacleLens);

                    if (method == HttpMethodType.PUT)
                    {
                        // Delta.Put copies the sent properties and resets every property not sent
                        // to the value of a newly constructed model. A PUT that omits NOTES
                        // therefore clears it.
                        delta.Put(model);
                    }
                    else
                    {
                        // Delta.Patch copies only the properties present in the request and leaves
                        // the stored values for the rest.
                        delta.Patch(model);
                    }
                    // Validation runs on the merged model. The changed property names are handed
                    // to each check helper so it knows which fields this request set.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), key))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }
                    await TransferAsync(model, spectacleLens, method).ConfigureAwait(false);
                    break;
                }
            }
            // Both methods end here. For POST the key is still 0, which tells SaveChangesAsync to
            // log a creation.
            return await SaveChangesAsync(key, spectacleLens, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false at the first failed check. The caller then throws a 400 built from the
        /// shared error field. Key 0 means create and any other key means update. The key decides
        /// which barcode, branch and add-on rules apply.
        /// </summary>
        private bool ModelIsValid(SpectacleLensModel model, IEnumerable<string> changedPropertyNames, long key)
        {
            if (key.Equals(0))
            {
                // Normalises the barcode in place, for example " ab12 " becomes "AB12".
                // TransferAsync copies BARCODE only on POST, so a lens's barcode cannot change
                // through an update.
                model.BARCODE = model.BARCODE?.Trim().ToUpper();
                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                {
                    return false;
                }
            }
            else
            {
                // On updates, a named branch must exist. TransferAsync then edits only that
                // branch's row instead of every row.
                if ((model.BRANCH_INFO != null) && !string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    // A null is passed instead of the changed names, so this check applies however
                    // the request was built.
                    if (ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER",
                        db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)), null))
                    {
                        return false;
                    }
                }
            }
            // Description, category and supplier are required on every request. Category and
            // supplier must also match an existing IDENTIFIER.
            if (ValueIsMissing(nameof(model.DESCRIPTION), model.DESCRIPTION, changedPropertyNames))
            {
                return false;
            }
            if (ValueIsMissing(nameof(model.CATEGORY_IDENTIFIER), model.CATEGORY_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }
            if (ValueIsNotFound(nameof(model.CATEGORY_IDENTIFIER),
                db.ITEMCATEGORies.Any(
                    b => b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)),
                changedPropertyNames))
            {
                return false;
            }
            if (ValueIsMissing(nameof(model.SUPPLIER_IDENTIFIER), model.SUPPLIER_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }
            if (ValueIsNotFound(nameof(model.SUPPLIER_IDENTIFIER),
                db.SUPPLIERs.Any(
                    b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)),
                changedPropertyNames))
            {
                return false;
            }
            // The reference-code controller gets this request's context and is disposed once the
            // checks finish. Each lookup below is filtered by the submitted code and counts as
            // allowed when it returns any entry.
            using (var controller = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                // Optional codes are only checked when non-blank. Empty or whitespace values pass
                // unchecked.
                if (!string.IsNullOrWhiteSpace(model.STOCKGRIND))
                {
                    if (ValueIsNotAllowed(nameof(model.STOCKGRIND),
                        controller.GetSpectacleLensStockGrind(model.STOCKGRIND).Any(),
                        changedPropertyNames))
                    {
                        return false;
                    }
                }
                if (!string.IsNullOrWhiteSpace(model.MATERIAL))
                {
                    if (ValueIsNotAllowed(nameof(model.MATERIAL),
                        controller.GetSpectacleLensMaterials(model.MATERIAL).Any(),
                        changedPropertyNames))
                    {
                        return false;
                    }
                }
                if (!string.IsNullOrWhiteSpace(model.LENSTYPE))
                {
                    if (ValueIsNotAllowed(nameof(model.LENSTYPE),
                        controller.GetSpectacleLensTypes(model.LENSTYPE).Any(),
                        changedPropertyNames))
                    {
                        return false;
                    }
                }
                if (!string.IsNullOrWhiteSpace(model.INSTITUTION_IDENTIFIER))
                {
                    if (ValueIsNotFound(nameof(model.INSTITUTION_IDENTIFIER),
                        db.INSTITUTIONS.Any(
                            b => b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)),
                        changedPropertyNames))
                    {
                        return false;
                    }
                }
                if (!string.IsNullOrWhiteSpace(model.OPTILINKGROUP))
                {
                    if (ValueIsNotAllowed(nameof(model.OPTILINKGROUP),
                        controller.GetOptilinkLensGroups(model.OPTILINKGROUP).Any(),
                        changedPropertyNames))
                    {
                        return false;
                    }
                }
                if (model.ADDONS != null)
                {
                    // Each add-on entry is checked on its own. Any failure rejects the whole
                    // request.
                    foreach (var addOn in model.ADDONS)
                    {
                        if (ValueIsMissing("ADDONS_INPUT.OPERATION", addOn.OPERATION, null))
                        {
                            return false;
                        }
                        // A new lens has no add-ons yet, so "C" is the only operation accepted on
                        // create. An entry marked "U" is rejected here.
                        if (key.Equals(0))
                        {
                            if (ValueIsNotAllowed("ADDONS_INPUT.OPERATION", addOn.OPERATION, addOn.OPERATION.Equals("C"), null))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // On update, the operation must be one listed by
                            // GetResourceOperations. TransferAsync acts on "C", "U" and "D".
                            if (ValueIsNotAllowed("ADDONS_INPUT.OPERATION", addOn.OPERATION,
                                controller.GetResourceOperations(addOn.OPERATION).Any(), null))
                            {
                                return false;
                            }
                        }
                        // A create needs the ID of an existing add-on lookup row. TransferAsync
                        // reads the lookup's MULTI and SINGLE values from that row.
                        if (addOn.OPERATION.Equals("C"))
                        {
                            if (ValueIsMissing("ADDONS_INPUT.SPECLENS_ADDON_LOOKUP_ID",
                                addOn.SPECLENS_ADDON_DESCRIPTION_ID, "OPERATION: C", null))
                            {
                                return false;
                            }
                            if (ValueIsNotFound("ADDONS_INPUT.SPECLENS_ADDON_LOOKUP_ID",
                                addOn.SPECLENS_ADDON_DESCRIPTION_ID,
                                db.SPECLENS_ADDON_LOOKUP.Any(s => s.ID.Equals(addOn.SPECLENS_ADDON_DESCRIPTION_ID)),
                                null))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // Other operations name an existing add-on by ID. It must belong to
                            // this lens; a null SPECLENSESID is treated as 0, which never equals
                            // an update key.
                            if (ValueIsMissing("ADDONS_INPUT.ID", addOn.ID, "OPERATION: " + addOn.OPERATION, null))
                            {
                                return false;
                            }
                            if (ValueIsNotFound("ADDONS_INPUT.ID", addOn.ID,
                                db.SPECLENSADDONS.Any(
                                    s => s.ID.Equals(addOn.ID) && (s.SPECLENSESID ?? 0).Equals(key)),
                                null))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a model from a stored record for the update paths. Fields keep their names except
        /// ACCOUNT_DESCRIPTION1, which maps to ACCOUNT_DESCRIPTION. Nullable values are collapsed
        /// with GetValueOrDefault. Branch and add-on data are not mapped.
        /// </summary>
        private static SpectacleLensModel Transform(SPECLENS spectacleLens)
        {
            return new SpectacleLensModel
            {
                DESCRIPTION = spectacleLens.DESCRIPTION,
                ACCOUNT_DESCRIPTION = spectacleLens.ACCOUNT_DESCRIPTION1,
                BARCODE = spectacleLens.BARCODE,
                BASE_CURVE = spectacleLens.BASE_CURVE.GetValueOrDefault(),
                CATEGORY_IDENTIFIER = spectacleLens.CATEGORY_IDENTIFIER,
                CR_SURFACING_COAT1CODE = spectacleLens.CR_SURFACING_COAT1CODE,
                CR_SURFACING_COAT2CODE = spectacleLens.CR_SURFACING_COAT2CODE,
                CR_SURFACING_PRODUCTCODE = spectacleLens.CR_SURFACING_PRODUCTCODE,
                CR_SURFACING_TINTCODE = spectacleLens.CR_SURFACING_TINTCODE,
                DIAMETER = spectacleLens.DIAMETER.GetValueOrDefault(),
                HIGHEST_SPH = spectacleLens.HIGHEST_SPH.GetValueOrDefault(),
                HOYACOAT = spectacleLens.HOYACOAT,
                HOYACODE = spectacleLens.HOYACODE,
                HOYATINT = spectacleLens.HOYATINT,
                INSTITUTION_IDENTIFIER = spectacleLens.INSTITUTION_IDENTIFIER,
                IS_GST = spectacleLens.IS_GST.GetValueOrDefault(),
                LENSTYPE = spectacleLens.LENSTYPE,
                LOWEST_SPH = spectacleLens.LOWEST_SPH.GetValueOrDefault(),
                MATERIAL = spectacleLens.MATERIAL,
                MAX_CYL = spectacleLens.MAX_CYL.GetValueOrDefault(),
                MULTI_HEALTH_FUND = spectacleLens.MULTI_HEALTH_FUND,
                NODAYSATLAB = spectacleLens.NODAYSATLAB.GetValueOrDefault(),
                NOTES = spectacleLens.NOTES,
                NPO_MEMBER_DISCOUNT = spectacleLens.NPO_MEMBER_DISCOUNT,
                OPTILINKCODE = spectacleLens.OPTILINKCODE,
                OPTILINKGROUP = spectacleLens.OPTILINKGROUP,
                POLARISED = spectacleLens.POLARISED.GetValueOrDefault(),
                REFACTIVE_INDEX = spectacleLens.REFACTIVE_INDEX.GetValueOrDefault(),
                RXOFFICECODE = spectacleLens.RXOFFICECODE,
                SEG_SIZE = spectacleLens.SEG_SIZE.GetValueOrDefault(),
                SHAMIRCODE = spectacleLens.SHAMIRCODE,
                SINGLE_HEALTH_FUND = spectacleLens.SINGLE_HEALTH_FUND,
                STOCKGRIND = spectacleLens.STOCKGRIND,
                SUPPLIER_IDENTIFIER = spectacleLens.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = spectacleLens.SUPPLIER_STOCK_CODE,
                SWISSCOAT_COAT1CODE = spectacleLens.SWISSCOAT_COAT1CODE,
                SWISSCOAT_COAT2CODE = spectacleLens.SWISSCOAT_COAT2CODE,
                SWISSCOAT_LENSCODE = spectacleLens.SWISSCOAT_LENSCODE,
                SWISSCOAT_TINTCODE = spectacleLens.SWISSCOAT_TINTCODE,
                TRANSITIONS = spectacleLens.TRANSITIONS.GetValueOrDefault(),
                VISUSTORE_COMMERCIAL_CODE = spectacleLens.VISUSTORE_COMMERCIAL_CODE,
                WEB_ADDRESS = spectacleLens.WEB_ADDRESS,
                WINFITCODE = spectacleLens.WINFITCODE,
                WINLINX_ADD_CODE = spectacleLens.WINLINX_ADD_CODE,
                WINLINX_CODE = spectacleLens.WINLINX_CODE
            };
        }

        /// <summary>
        /// Copies the validated model onto the tracked entity and makes the related branch, audit
        /// and add-on changes. Nothing is saved here; SaveChangesAsync commits it all. The method
        /// decides POST, PUT or PATCH behaviour, and for updates it relies on the entity's
        /// collections being loadable.
        /// </summary>
        private async Task TransferAsync(SpectacleLensModel model, SPECLENS spectacleLens, HttpMethodType method)
        {
            // Only a create sets the added stamps, clears the edit stamps, and fixes barcode,
            // CATALOG and STOCK_TYPE. Updates never touch these fields.
            if (method.Equals(HttpMethodType.POST))
            {
                spectacleLens.DATE_ADDED = GetLanlazoAddEditDate();
                spectacleLens.USER_ADDED = Username;
                spectacleLens.USER_EDITED = null;
                spectacleLens.DATE_EDITED = null;
                spectacleLens.BARCODE = model.BARCODE;
                spectacleLens.CATALOG = false;
                spectacleLens.STOCK_TYPE = (int)StockType.SpectacleLens;
            }
            else
            {
                // Updates only refresh the edit stamps. DATE_ADDED and USER_ADDED keep their
                // stored values.
                spectacleLens.DATE_EDITED = GetLanlazoAddEditDate();
                spectacleLens.USER_EDITED = Username;
            }
            // Every scalar field is copied on every method. For PUT and PATCH the model already
            // holds the merged stored and requested values.
            spectacleLens.ACCOUNT_DESCRIPTION1 = model.ACCOUNT_DESCRIPTION;
            spectacleLens.BASE_CURVE = model.BASE_CURVE;
            spectacleLens.DESCRIPTION = model.DESCRIPTION;
            spectacleLens.HIGHEST_SPH = model.HIGHEST_SPH;
            spectacleLens.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            spectacleLens.CR_SURFACING_COAT1CODE = model.CR_SURFACING_COAT1CODE;
            spectacleLens.CR_SURFACING_COAT2CODE = model.CR_SURFACING_COAT2CODE;
            spectacleLens.CR_SURFACING_PRODUCTCODE = model.CR_SURFACING_PRODUCTCODE;
            spectacleLens.CR_SURFACING_TINTCODE = model.CR_SURFACING_TINTCODE;
            spectacleLens.LENSTYPE = model.LENSTYPE;
            spectacleLens.DIAMETER = model.DIAMETER;
            spectacleLens.HOYACOAT = model.HOYACOAT;
            spectacleLens.HOYACODE = model.HOYACODE;
            spectacleLens.HOYATINT = model.HOYATINT;
            spectacleLens.LOWEST_SPH = model.LOWEST_SPH;
            spectacleLens.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            spectacleLens.IS_GST = model.IS_GST;
            spectacleLens.MATERIAL = model.MATERIAL;
            spectacleLens.MAX_CYL = model.MAX_CYL;
            spectacleLens.MULTI_HEALTH_FUND = model.MULTI_HEALTH_FUND;
            spectacleLens.NODAYSATLAB = model.NODAYSATLAB;
            spectacleLens.NOTES = model.NOTES;
            spectacleLens.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            spectacleLens.OPTILINKCODE = model.OPTILINKCODE;
            spectacleLens.OPTILINKGROUP = model.OPTILINKGROUP;
            spectacleLens.POLARISED = model.POLARISED;
            spectacleLens.REFACTIVE_INDEX = model.REFACTIVE_INDEX;
            spectacleLens.RXOFFICECODE = model.RXOFFICECODE;
            spectacleLens.SEG_SIZE = model.SEG_SIZE;
            spectacleLens.SHAMIRCODE = model.SHAMIRCODE;
            spectacleLens.SINGLE_HEALTH_FUND = model.SINGLE_HEALTH_FUND;
            spectacleLens.STOCKGRIND = model.STOCKGRIND;
            spectacleLens.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            spectacleLens.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            spectacleLens.SWISSCOAT_COAT1CODE = model.SWISSCOAT_COAT1CODE;
            spectacleLens.SWISSCOAT_COAT2CODE = model.SWISSCOAT_COAT2CODE;
            spectacleLens.SWISSCOAT_LENSCODE = model.SWISSCOAT_LENSCODE;
            spectacleLens.SWISSCOAT_TINTCODE = model.SWISSCOAT_TINTCODE;
            spectacleLens.TRANSITIONS = model.TRANSITIONS;
            spectacleLens.VISUSTORE_COMMERCIAL_CODE = model.VISUSTORE_COMMERCIAL_CODE;
            spectacleLens.WEB_ADDRESS = model.WEB_ADDRESS;
            spectacleLens.WINFITCODE = model.WINFITCODE;
            spectacleLens.WINLINX_ADD_CODE = model.WINLINX_ADD_CODE;
            spectacleLens.WINLINX_CODE = model.WINLINX_CODE;
            // A lens with no branch rows gets one row per branch in BRANCHes. With three branches,
            // three rows are added, each carrying only its identifier. This always happens for a
            // new lens.
            if (!spectacleLens.SPECLENSES_BRANCH.Any())
            {
                foreach (var branch in db.BRANCHes)
                {
                    spectacleLens.SPECLENSES_BRANCH.Add(new SPECLENSES_BRANCH
                    {
                        BRANCH_IDENTIFIER = branch.IDENTIFIER
                    });
                }
            }
            if (model.BRANCH_INFO != null)
            {
                List<SPECLENSES_BRANCH> branches;
                // A POST, or an update with no branch identifier, applies the branch values to
                // every row. An update naming a branch, for example "B1", edits only the row whose
                // BRANCH_IDENTIFIER equals "B1".
                if (method.Equals(HttpMethodType.POST) ||
                    string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    branches = spectacleLens.SPECLENSES_BRANCH.ToList();
                }
                else
                {
                    branches = new List<SPECLENSES_BRANCH>
                    {
                        spectacleLens.SPECLENSES_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO
                            .BRANCH_IDENTIFIER))
                    };
                }
                //v2.10.6.1 - Saved initial QOH to determine audit was required
                //When Branch Site has its first QOH adjustment, no Audit entry is created as quantity is 0
                long qoh;
                foreach (var branch in branches)
                {
                    // Holds the row's quantity before this request (null counts as 0). It is
                    // compared with the new quantity to decide on an audit entry.
                    qoh = branch.QOH ?? 0;
                    // Reorder level, reorder quantity and COUNTED are set only when the lens is
                    // created. Later requests leave them as they are.
                    if (method.Equals(HttpMethodType.POST))
                    {
                        branch.DATE_ADDED = DateTime.Now.FormatDate(Formats.DateWithMilliseconds);
                        branch.USER_ADDED = Username;
                        branch.REORDER_LEVEL = model.BRANCH_INFO.REORDER_LEVEL;
                        branch.REORDER_QUANTITY = model.BRANCH_INFO.REORDER_QUANTITY;
                        branch.COUNTED = false;
                    }
                    else
                    {
                        branch.DATE_EDITED = DateTime.Now.FormatDate(Formats.DateWithMilliseconds);
                        branch.USER_EDITED = Username;
                    }
                    // PATCH overwrites only the branch values the request supplied. Prices pass
                    // through FormatItemValue. QOH follows the updated INVENTORY flag: with
                    // INVENTORY true, a missing QOH and a stored 5, QOH stays 5; with INVENTORY
                    // false, QOH becomes 0.
                    if (method.Equals(HttpMethodType.PATCH))
                    {
                        if (model.BRANCH_INFO.COSTINC != null)
                            branch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.Value);
                        if (model.BRANCH_INFO.COSTEX != null)
                            branch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.Value);
                        if (model.BRANCH_INFO.SELLINC != null)
                            branch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.Value);
                        if (model.BRANCH_INFO.MEMBER_SELLINC != null)
                            branch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.Value);
                        if (model.BRANCH_INFO.LISTPRICEEX != null)
                            branch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.Value);
                        if (model.BRANCH_INFO.RRPINC != null)
                            branch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.Value);
                        if (model.BRANCH_INFO.INVENTORY != null)
                            branch.INVENTORY = model.BRANCH_INFO.INVENTORY;
                        if (model.BRANCH_INFO.INACTIVE != null)
                            branch.INACTIVE = model.BRANCH_INFO.INACTIVE;
                        if (model.BRANCH_INFO.FAVOURITE != null)
                            branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE;
                        if (model.BRANCH_INFO.DEFAULT_SELLQTY != null)
                            branch.DEFAULTSELLQTY = model.BRANCH_INFO.DEFAULT_SELLQTY;
                        branch.QOH = (branch.INVENTORY == true ? model.BRANCH_INFO.QOH ?? qoh : 0);
                    }
                    else
                    {
                        // POST and PUT treat every missing branch value as 0 or false. A PUT that
                        // sends only SELLINC therefore resets the other prices to
                        // FormatItemValue(0) and turns INVENTORY off.
                        branch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC ?? 0);
                        branch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX ?? 0);
                        branch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC ?? 0);
                        branch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC ?? 0);
                        branch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX ?? 0);
                        branch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC ?? 0);
                        branch.INVENTORY = model.BRANCH_INFO.INVENTORY ?? false;
                        branch.INACTIVE = model.BRANCH_INFO.INACTIVE ?? false;
                        branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE ?? false;
                        branch.DEFAULTSELLQTY = model.BRANCH_INFO.DEFAULT_SELLQTY ?? 0;
                        // QOH is kept only for inventory rows. With INVENTORY false, a sent QOH of
                        // 10 is stored as 0.
                        branch.QOH = (branch.INVENTORY == true ? model.BRANCH_INFO.QOH ?? 0 : 0);
                    }
                    // An audit row is written only when the quantity really changed and the item
                    // counts as inventory. From a stored 2 to a sent 7, QTY is 5, PRE_QOH is 2 and
                    // POST_QOH is 7. Switching INVENTORY off drops QOH to 0 without an audit row.
                    if (branch.QOH != qoh)
                    {
                        if (model.BRANCH_INFO.INVENTORY ?? branch.INVENTORY ?? false)
                        {
                            db.QOH_AUDIT.Add(new QOH_AUDIT
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                BRANCH_IDENTIFIER = branch.BRANCH_IDENTIFIER,
                                TYPE = (long)AdjustmentType.UserAdjustment,
                                QTY = (model.BRANCH_INFO.QOH ?? 0) - qoh,
                                PRE_QOH = qoh,
                                POST_QOH = model.BRANCH_INFO.QOH ?? 0,
                                BARCODE = spectacleLens.BARCODE,
                                SUPPLIER_STOCK_CODE = spectacleLens.SUPPLIER_STOCK_CODE,
                                INVENTORY_DESCRIPTION = spectacleLens.DESCRIPTION,
                                INVENTORY_TYPE = (int)StockType.SpectacleLens,
                                DISPLAY = false,
                                CONSIGNMENT = false,
                                SUPPLIER_IDENTIFIER = spectacleLens.SUPPLIER_IDENTIFIER
                            });
                        }
                    }
                }
            }
            // Add-on entries are applied in request order. For updates, the add-on collection is
            // loaded on access.
            if (model.ADDONS != null)
            {
                SPECLENSADDON addOn = null;
                foreach (var hfAddon in model.ADDONS)
                {
                    // The lookup row is fetched for every entry, but only "C" entries read its
                    // MULTI and SINGLE values.
                    var label = await db.SPECLENS_ADDON_LOOKUP.FindAsync(hfAddon.SPECLENS_ADDON_DESCRIPTION_ID)
                        .ConfigureAwait(false);
                    if (hfAddon.OPERATION.Equals("C"))
                    {
                        // A create is skipped without error when the lens already has an add-on
                        // with the same multi and single fund pair. Duplicate "C" entries
                        // therefore add one add-on. Its amount is stored as given, or 0 when
                        // absent.
                        if (!spectacleLens.SPECLENSADDONS.Any(s => (s.MULTI_HEALTH_FUND.Equals(label.MULTI)) && (s.SINGLE_HEALTH_FUND.Equals(label.SINGLE))))
                        {
                            addOn = new SPECLENSADDON()
                            {
                                DATE_ADDED = DateTime.Now.FormatDate(Formats.DateWithMilliseconds),
                                USER_ADDED = Username,
                                MULTI_HEALTH_FUND = label.MULTI,
                                SINGLE_HEALTH_FUND = label.SINGLE,
                                AMOUNT = hfAddon.AMOUNT ?? 0
                            };
                            spectacleLens.SPECLENSADDONS.Add(addOn);
                        }
                    }
                    else
                    {
                        // "U" and "D" act only on updates and only on an add-on of this lens with
                        // the given ID. An unmatched ID is skipped, since validation has already
                        // required it to exist.
                        if (!method.Equals(HttpMethodType.POST))
                        {
                            addOn = spectacleLens.SPECLENSADDONS.Where(c => c.ID.Equals(hfAddon.ID)).FirstOrDefault();
                            if (addOn != null)
                            {
                                if (hfAddon.OPERATION.Equals("U"))
                                {
                                    addOn.DATE_EDITED = DateTime.Now.FormatDate(Formats.DateWithMilliseconds);
                                    addOn.USER_EDITED = Username;
                                    // The amount is passed through FormatItemValue, and a missing
                                    // amount becomes 0.
                                    addOn.AMOUNT = FormatItemValue(hfAddon.AMOUNT ?? 0);
                                }
                                else if (hfAddon.OPERATION.Equals("D"))
                                {
                                    spectacleLens.SPECLENSADDONS.Remove(addOn);
                                    // Removing the row from the set as well marks it Deleted.
                                    // SaveChangesAsync looks for that state when it logs removed
                                    // add-ons.
                                    db.SPECLENSADDONS.Remove(addOn);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used after a concurrency failure to decide whether the record has gone, in which case
        /// the result is NotFound.
        /// </summary>
        private bool SpecLensExists(long key)
        {
            return db.SPECLENSES.Any(e => e.ID == key);
        }

        /// <summary>
        /// Saves the pending changes and a stock transaction describing them, inside one database
        /// transaction. The change descriptions are gathered before the first save because after a
        /// save the tracker no longer reports entries as Added or Deleted, nor the original values.
        /// A caught failure records the error and rolls back both saves.
        /// </summary>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, SPECLENS record, HttpMethodType method)
        {
            var transactionDescriptions = new List<TransactionDescription>();
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // A create is logged as a single "Item created" line instead of one line per
                    // property.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription
                        {
                            Description = "Item created"
                        });
                    }
                    else
                    {
                        PropertyChange propertyChange;
                        // Each tracked property change is turned into a readable label and values
                        // by GetPropertyApplicationNames. The branch and QOH context of each
                        // change is kept.
                        foreach (var change in GetPropertyChanges())
                        {
                            propertyChange = GetPropertyApplicationNames(change);
                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(Tuple.Create(propertyChange.ItemName,
                                    propertyChange.OriginalValue, propertyChange.CurrentValue)),
                                BranchIdentifier = propertyChange.BranchIdentifier,
                                QOH = propertyChange.QOH
                            });
                        }
                    }
                    //Handle Add-On modifications within SpectacleLens
                    foreach (var entry in db.ChangeTracker.Entries().Where(p =>
                        p.State.Equals(EntityState.Added)).ToList())
                    {
                        // Newly created add-ons are matched by exact type, since they were built
                        // with new in TransferAsync.
                        if (entry.Entity.GetType().Equals(typeof(SPECLENSADDON)))
                        {
                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = "Add-On '" + (entry.Entity as SPECLENSADDON).SINGLE_HEALTH_FUND +
                                    "','" + (entry.Entity as SPECLENSADDON).MULTI_HEALTH_FUND + "' created"
                            });
                        }
                    }
                    foreach (var entry in db.ChangeTracker.Entries().Where(p =>
                        p.State.Equals(EntityState.Deleted)).ToList())
                    {
                        // Deleted add-ons were loaded from the database. With lazy loading on,
                        // they can be proxy subclasses, so their base type is compared instead.
                        if (entry.Entity.GetType().BaseType.Equals(typeof(SPECLENSADDON)))
                        {
                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = "Add-On '" + (entry.Entity as SPECLENSADDON).SINGLE_HEALTH_FUND +
                                    "','" + (entry.Entity as SPECLENSADDON).MULTI_HEALTH_FUND + "' deleted"
                            });
                        }
                    }
                    // The first save writes the lens and its related rows, which makes record.ID
                    // available for a new lens. The stock transaction below needs that ID.
                    await db.SaveChangesAsync().ConfigureAwait(false);
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = StockType.SpectacleLens,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList()
                        }
                    });
                    // The second save writes the stock transaction. The commit then makes both
                    // saves permanent together.
                    await db.SaveChangesAsync().ConfigureAwait(false);
                    dbTransaction.Commit();
                    return GetActionResult(record.ID, method);
                }
                catch (DbUpdateConcurrencyException exception)
                {
                    // A concurrency failure on a record that no longer exists becomes NotFound.
                    // Otherwise the error is recorded and the transaction rolled back.
                    if (!SpecLensExists(key))
                    {
                        return NotFound();
                    }
                    error = ErrorGeneratorLocal.AppendDbSaveException(exception);
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException exception)
                {
                    error = ErrorGeneratorLocal.AppendDbValidationException(exception);
                }
                catch (System.Exception exception)
                {
                    error = ErrorGeneratorLocal.AppendDbSaveException(exception);
                }
                // Reached only after one of the catch blocks, since a successful save returns
                // inside the try.
                dbTransaction.Rollback();
            }
            // The same call as on success. By this point a catch block has filled the shared error
            // field.
            return GetActionResult(record.ID, method);
        }

        /// <summary>
        /// Turns a raw property change into the label and values shown in the change log. Codes are
        /// replaced by their reference names when found. Money fields get a "$" prefix with two
        /// decimals, and a blank value stays blank so no lone "$" appears. Unknown properties keep
        /// their raw name. The cases match on property name only, so any entity's property with a
        /// listed name gets that label.
        /// </summary>
        private PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            string name;
            var originalValue = propertyChange.OriginalValue;
            var currentValue = propertyChange.CurrentValue;
            switch (propertyChange.ItemName)
            {
                case nameof(SPECLENS.ACCOUNT_DESCRIPTION1):
                    name = "Invoice Description";
                    break;

                case nameof(SPECLENS.BASE_CURVE):
                    name = "Base Curve";
                    break;

                case nameof(SPECLENS.CATEGORY_IDENTIFIER):
                    name = "Category";
                    break;

                case nameof(SPECLENS.DESCRIPTION):
                    name = "Description";
                    break;

                case nameof(SPECLENS.DIAMETER):
                    name = "Diameter";
                    break;

                case nameof(SPECLENS.EYETALK_BOOKCODE):
                    name = "Eyetalk Bookcode";
                    break;

                case nameof(SPECLENS.EYETALK_PERMID):
                    name = "Eyetalk Perm ID";
                    break;

                case nameof(SPECLENS.IS_GST):
                    name = "Taxable";
                    break;

                case nameof(SPECLENS.INSTITUTION_IDENTIFIER):
                    name = "Default Institution";
                    break;

                case nameof(SPECLENS.HIGHEST_SPH):
                    name = "Highest Sph";
                    break;

                case nameof(SPECLENS.LOWEST_SPH):
                    name = "Lowest Sph";
                    break;

                case nameof(SPECLENS.LENSTYPE):
                    using (var controller = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        name = "Lens Type";
                        // A code with no matching entry keeps its raw value. For example, a
                        // retired code still appears in the log as the code itself.
                        originalValue = controller.GetSpectacleLensTypes(originalValue).FirstOrDefault()?.NAME ??
                                        originalValue;
                        currentValue = controller.GetSpectacleLensTypes(currentValue).FirstOrDefault()?.NAME ??
                                       currentValue;
                    }
                    break;

                case nameof(SPECLENS.MAX_CYL):
                    name = "Max Cyl";
                    break;

                case nameof(SPECLENS.MATERIAL):
                    using (var controller = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        name = "Lens Material";
                        originalValue = controller.GetSpectacleLensMaterials(originalValue).FirstOrDefault()?.NAME ??
                                        originalValue;
                        currentValue = controller.GetSpectacleLensMaterials(currentValue).FirstOrDefault()?.NAME ??
                                       currentValue;
                    }
                    break;

                case nameof(SPECLENS.MULTI_HEALTH_FUND):
                    name = "Multi Health Fund Number";
                    break;

                case nameof(SPECLENS.NODAYSATLAB):
                    name = "Days At Lab";
                    break;

                case nameof(SPECLENS.NOTES):
                    name = "Notes";
                    break;

                case nameof(SPECLENS.NPO_MEMBER_DISCOUNT):
                    name = "Member Discount";
                    break;

                case nameof(SPECLENS.POLARISED):
                    name = "Polarised";
                    break;

                case nameof(SPECLENS.REFACTIVE_INDEX):
                    name = "Refractive Index";
                    break;

                case nameof(SPECLENS.SINGLE_HEALTH_FUND):
                    name = "Single Health Fund Number";
                    break;

                case nameof(SPECLENS.SEG_SIZE):
                    name = "Seg Size";
                    break;

                case nameof(SPECLENS.STOCKGRIND):
                    using (var controller = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        name = "Lens";
                        originalValue = controller.GetSpectacleLensStockGrind(originalValue).FirstOrDefault()
                                            ?.NAME ?? originalValue;
                        currentValue = controller.GetSpectacleLensStockGrind(currentValue).FirstOrDefault()?.NAME ??
                                       currentValue;
                    }
                    break;

                case nameof(SPECLENS.SUPPLIER_IDENTIFIER):
                    name = "Supplier";
                    break;

                case nameof(SPECLENS.SUPPLIER_STOCK_CODE):
                    name = "Supplier Stock Code";
                    break;

                case nameof(SPECLENS.TRANSITIONS):
                    name = "Transitions";
                    break;

                case nameof(SPECLENS.WEB_ADDRESS):
                    name = "Web Address";
                    break;

                case nameof(SPECLENSES_BRANCH.QOH):
                    name = "QOH";
                    break;

                case nameof(SPECLENSES_BRANCH.COSTINC):
                    name = "Cost (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + originalValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + currentValue.FormatDecimalString(2);
                    }
                    break;

                case nameof(SPECLENSES_BRANCH.COSTEX):
                    name = "Cost (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + originalValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + currentValue.FormatDecimalString(2);
                    }
                    break;

                case nameof(SPECLENSES_BRANCH.SELLINC):
                    name = "Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + originalValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + currentValue.FormatDecimalString(2);
                    }
                    break;

                case nameof(SPECLENSES_BRANCH.MEMBER_SELLINC):
                    name = "Member Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + originalValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + currentValue.FormatDecimalString(2);
                    }
                    break;

                case nameof(SPECLENSES_BRANCH.LISTPRICEEX):
                    name = "List Price (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + originalValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + currentValue.FormatDecimalString(2);
                    }
                    break;

                case nameof(SPECLENSES_BRANCH.RRPINC):
                    name = "RRP (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + originalValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + currentValue.FormatDecimalString(2);
                    }
                    break;

                case nameof(SPECLENSES_BRANCH.INVENTORY):
                    name = "Inventory Item";
                    break;

                case nameof(SPECLENSES_BRANCH.FAVOURITE):
                    name = "Favourite";
                    break;

                case nameof(SPECLENSES_BRANCH.INACTIVE):
                    name = "Inactive";
                    break;

                case nameof(SPECLENSADDON.AMOUNT):
                    // The label includes the change's Info text so the log shows which add-on
                    // amount changed.
                    name = "Add-On " + propertyChange.Info;
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + originalValue.FormatDecimalString(2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + currentValue.FormatDecimalString(2);
                    }
                    break;

                default:
                    // Properties without a case, such as the add-on fund numbers, are logged under
                    // their raw names.
                    name = propertyChange.ItemName;
                    break;
            }
            // A new change is returned rather than the input being edited. Branch identifier and
            // QOH are carried over unchanged.
            return new PropertyChange
            {
                ItemName = name,
                OriginalValue = originalValue,
                CurrentValue = currentValue,
                BranchIdentifier = propertyChange.BranchIdentifier,
                QOH = propertyChange.QOH
            };
        }
    }
}
