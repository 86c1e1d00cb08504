/*
 * Handles OData POST, PUT and PATCH/MERGE requests that create or update contact lens stock
 * records, routing all three through one shared ProcessRequest path. A POST validates the incoming
 * model and copies it onto a new CONTACTLENS entity. An update loads the stored entity, converts
 * it back into a model with Transform, applies the request delta to that model, validates the
 * result and copies it back with Transfer. Transfer also maintains per-branch rows, QOH audit rows
 * and measure rows on the same context. SaveChangesAsync then writes the record and a stock
 * transaction history inside one database transaction, using GetPropertyApplicationNames to turn
 * changed column names into display labels.
 */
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
    /// The Lanlazo web API resource for updating contact lens stock items via HTTP requests - extends StockItemBaseODataController abstract base class.
    /// </summary>
    public class ContactLensController : StockItemBaseODataController
    {
        /// <summary>
        /// The web API method processes HTTP POST requests to add a contact lens.
        /// </summary>
        /// <param name="model">The contact lens model transformed from the request body.</param>
        /// <returns>The result of the requested action.</returns>
        public async Task<IHttpActionResult> Post(ContactLensModel model)
        {
            // Key 0 and a null delta mark a create; ModelIsValid and SaveChangesAsync both read
            // key 0 as the create case.
            return await ProcessRequest(0, null, model, HttpMethodType.HttpPost).ConfigureAwait(false);
        }

        /// <summary>
        /// The web API method processes HTTP PUT requests to update a contact lens.
        /// </summary>
        /// <param name="key">The ID key identifying the contact lens.</param>
        /// <param name="delta">The contact lens delta transformed from the request body.</param>
        /// <returns>The result of the requested action.</returns>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<ContactLensModel> delta)
        {
            // PUT passes only the delta; ProcessRequest builds the model from the stored record,
            // and delta.Put then replaces the whole model, so properties absent from the body fall
            // back to their defaults.
            return await ProcessRequest(key, delta, null, HttpMethodType.HttpPut).ConfigureAwait(false);
        }

        /// <summary>
        /// The web API method processes HTTP MERGE/PATCH requests to update a contact lens.
        /// </summary>
        /// <param name="key">The ID key identifying the contact lens.</param>
        /// <param name="delta">The contact lens delta transformed from the request body.</param>
        /// <returns>The result of the requested action.</returns>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<ContactLensModel> delta)
        {
            // MERGE is accepted alongside PATCH through AcceptVerbs, so both verbs reach the same
            // partial-update path.
            return await ProcessRequest(key, delta, null, HttpMethodType.HttpPatch).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared pipeline of authorise, validate, map onto the entity, then save. Each validation
        /// failure is raised as an OData error exception with BadRequest, while an unknown key on
        /// update returns NotFound before the lock check runs.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<ContactLensModel> delta, ContactLensModel model, HttpMethodType method)
        {
            // Called with the code "017" and the method before any part of the body is read.
            AuthenticateUser("017", method);

            // A fresh entity is created up front; for updates it is replaced by the loaded record,
            // so only the POST branch adds an entity to the context.
            var contactLens = new CONTACTLENS();

            switch (method)
            {
                // Process POST request
                case HttpMethodType.HttpPost:
                    // The thrown exception carries the code and message held in the error field.
                    if (RequestIsInvalid(model))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Null changed-property names with key 0 put ModelIsValid on its create
                    // branch, which normalises and checks the barcode instead of checking a
                    // default branch.
                    if (!ModelIsValid(model, null, 0))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Transfer runs before Add, so the new entity is fully populated, including
                    // its branch rows and measures, when it joins the context.
                    Transfer(model, contactLens, method);
                    db.CONTACTLENSES.Add(contactLens);

                    break;
                // Process PUT or MERGE/PATCH request
                case HttpMethodType.HttpPut:
                case HttpMethodType.HttpPatch:
                    if (RequestIsInvalid(delta))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Lazy loading is switched on before FindAsync so that navigation collections
                    // such as CONTACTLENSES_BRANCH and CONTACTLENSESMEASUREs can load when
                    // Transfer walks them.
                    db.Configuration.LazyLoadingEnabled = true;
                    // FindAsync returns the tracked entity for the key, or null when no row
                    // matches.
                    contactLens = await db.CONTACTLENSES.FindAsync(key).ConfigureAwait(false);
                    if (contactLens == null)
                    {
                        return NotFound();
                    }

                    // The lock check follows the existence check, so a missing record yields
                    // NotFound rather than a lock result.
                    await CheckRecordIsLockedAsync("CONTACTLENSES", key).ConfigureAwait(false);

                    // The model is rebuilt from the stored entity so the delta lands on current
                    // values; Transform sets no BRANCH_INFO or MEASURES, so those can only come
                    // from the request body.
                    model = Transform(contactLens);

                    if (method == HttpMethodType.HttpPut)
                    {
                        // For PUT, every model property not sent in the body is reset, not kept
                        // from the stored record.
                        delta.Put(model);
                    }
                    else
                    {
                        // Patch copies only the properties the body set, leaving the rest at the
                        // stored values from Transform.
                        delta.Patch(model);
                    }

                    // The changed-property names are handed to the validators so they know which
                    // fields the request touched.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), key))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // With PUT or PATCH, Transfer stamps edit fields instead of add fields and may
                    // change branch rows and measures on the loaded entity.
                    Transfer(model, contactLens, method);

                    break;
            }

            // For a POST the key is still 0 here, which SaveChangesAsync reads as a create; the
            // record itself is passed so its ID can be read after saving.
            return await SaveChangesAsync(key, contactLens, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Stops at the first failing rule and returns false, and ProcessRequest then throws using
        /// the error field. Rules run in a fixed order: barcode or default branch, description,
        /// category, supplier, brand, frequency, institution, then each measure.
        /// </summary>
        private bool ModelIsValid(ContactLensModel model, IEnumerable<string> changedPropertyNames, long key)
        {
            // Only a create checks the barcode, matching Transfer, which copies BARCODE onto the
            // entity only for a POST.
            if (key.Equals(0))
            {
                // The trimmed, upper-cased value is written back into the model, so the stored
                // barcode is the normalised form; for example " ab12 " becomes "AB12".
                model.BARCODE = model.BARCODE?.Trim().ToUpper();
                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                {
                    return false;
                }
            }
            else
            {
                // Check default branch is valid
                if (model.BRANCH_INFO?.BRANCH_IDENTIFIER != null && !string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    // On update, a non-blank BRANCH_INFO.BRANCH_IDENTIFIER must exist in BRANCHes;
                    // Transfer later picks that branch's row with First.
                    if (ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER))))
                    {
                        return false;
                    }
                }
            }

            // Description, category and supplier are each required, and each presence check runs
            // before the matching existence lookup.
            if (ValueIsMissing("DESCRIPTION", model.DESCRIPTION, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing("CATEGORY_IDENTIFIER", model.CATEGORY_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            // Category must match an ITEMCATEGORies identifier; the Any query runs through the
            // database context.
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

            // Brand is optional: a null or empty value skips the lookup, and any other value must
            // exist in CONTACTLENSBRANDS.
            if (!string.IsNullOrEmpty(model.BRAND_IDENTIFIER))
            {
                if (ValueIsNotFound("BRAND_IDENTIFIER", db.CONTACTLENSBRANDS.Any(b => b.IDENTIFIER.Equals(model.BRAND_IDENTIFIER)), changedPropertyNames))
                {
                    return false;
                }
            }

            // A StaticReferenceCodeController sharing this request's context supplies the allowed
            // reference codes; it is disposed when validation ends, including on an early return.
            using (var srcController = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                // An empty frequency is accepted; a non-empty one must match at least one
                // reference frequency.
                if (!string.IsNullOrEmpty(model.FREQUENCY) && ValueIsNotAllowed("FREQUENCY", srcController.GetContactLensFrequencies(model.FREQUENCY).Any(), changedPropertyNames))
                {
                    return false;
                }

                // Institution is optional in the same way as brand and must exist in INSTITUTIONS
                // when given.
                if (!string.IsNullOrEmpty(model.INSTITUTION_IDENTIFIER))
                {
                    if (ValueIsNotFound("INSTITUTION_IDENTIFIER", db.INSTITUTIONS.Any(b => b.IDENTIFIER.Equals(model.INSTITUTION_IDENTIFIER)), changedPropertyNames))
                    {
                        return false;
                    }
                }

                // Each measure is validated in turn, and one bad entry fails the whole request.
                if (model.MEASURES != null)
                {
                    foreach (var measure in model.MEASURES)
                    {
                        // OPERATION must be present before it is compared with Equals below.
                        if (ValueIsMissing("MEASURES.OPERATION", measure.OPERATION))
                        {
                            return false;
                        }

                        // On a create the only permitted operation is C, since no stored measures
                        // exist yet to update or delete.
                        if (key.Equals(0))
                        {
                            if (ValueIsNotAllowed("MEASURES.OPERATION", measure.OPERATION, measure.OPERATION.Equals("C")))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // On an update the operation must be one of the resource operation
                            // codes; Transfer acts on C, U and D.
                            if (ValueIsNotAllowed("MEASURES.OPERATION", measure.OPERATION, srcController.GetResourceOperations(measure.OPERATION).Any()))
                            {
                                return false;
                            }

                            // Non-C operations target an existing measure, so the ID must be given
                            // and must belong to this contact lens; a measure whose
                            // CONTACTLENSESID is null is compared as 0 and so cannot match a
                            // non-zero key.
                            if (!measure.OPERATION.Equals("C"))
                            {
                                if (ValueIsMissing("MEASURES.ID", measure.ID, "OPERATION: " + measure.OPERATION))
                                {
                                    return false;
                                }

                                if (ValueIsNotFound("MEASURES.ID", measure.ID, db.CONTACTLENSESMEASUREs.Any(s => s.ID.Equals(measure.ID) && (s.CONTACTLENSESID ?? 0).Equals(key))))
                                {
                                    return false;
                                }
                            }
                        }

                        // HML is optional and, when given, must match a measure HML reference
                        // code.
                        if (!string.IsNullOrEmpty(measure.HML) && ValueIsNotAllowed("MEASURES.HML", measure.HML, srcController.GetMeasureHml(measure.HML).Any()))
                        {
                            return false;
                        }
                    }
                }
            }

            // Reached only when every rule above has passed.
            return true;
        }

        /// <summary>
        /// Builds a model from the entity's own columns for the delta to be applied to, mapping
        /// ACCOUNT_DESCRIPTION1 to ACCOUNT_DESCRIPTION. Nullable columns are flattened with
        /// GetValueOrDefault, so a null reads as its type's default. BRANCH_INFO and MEASURES are
        /// left unset.
        /// </summary>
        private static ContactLensModel Transform(CONTACTLENS contactLens)
        {
            return new ContactLensModel
            {
                DESCRIPTION = contactLens.DESCRIPTION,
                AXIS = contactLens.AXIS,
                ACCOUNT_DESCRIPTION = contactLens.ACCOUNT_DESCRIPTION1,
                BARCODE = contactLens.BARCODE,
                BRAND_IDENTIFIER = contactLens.BRAND_IDENTIFIER,
                CATEGORY_IDENTIFIER = contactLens.CATEGORY_IDENTIFIER,
                CIBA_CODE = contactLens.CIBA_CODE,
                DISPOSABLE = contactLens.DISPOSABLE.GetValueOrDefault(),
                EXTENDEDWEAR = contactLens.EXTENDEDWEAR.GetValueOrDefault(),
                EYETALK_BOOKCODE = contactLens.EYETALK_BOOKCODE,
                EYETALK_PERMID = contactLens.EYETALK_PERMID,
                FEATURES = contactLens.FEATURES,
                FREQUENCY = contactLens.FREQUENCY,
                HF_BILL_QTY = contactLens.HF_BILL_QTY.GetValueOrDefault(),
                JJ_PRODUCTCODE = contactLens.JJ_PRODUCTCODE,
                INSTITUTION_IDENTIFIER = contactLens.INSTITUTION_IDENTIFIER,
                IS_GST = contactLens.IS_GST.GetValueOrDefault(),
                MULTI_HEALTH_FUND = contactLens.MULTI_HEALTH_FUND,
                NODAYSATLAB = contactLens.NODAYSATLAB.GetValueOrDefault(),
                NOTES = contactLens.NOTES,
                NPO_MEMBER_DISCOUNT = contactLens.NPO_MEMBER_DISCOUNT,
                NUMBEROFDAYSUSAGE = contactLens.NUMBEROFDAYSUSAGE.GetValueOrDefault(),
                OXYGEN = contactLens.OXYGEN,
                POWER = contactLens.POWER,
                SINGLE_HEALTH_FUND = contactLens.SINGLE_HEALTH_FUND,
                SUPPLIER_IDENTIFIER = contactLens.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = contactLens.SUPPLIER_STOCK_CODE,
                TINT = contactLens.TINT,
                WATERCONTENT = contactLens.WATERCONTENT.GetValueOrDefault(),
                WEB_ADDRESS = contactLens.WEB_ADDRESS
            };
        }

        /// <summary>
        /// Copies model values onto the entity, then updates the branch, audit and measure child
        /// data. The add-or-edit choice comes from the HTTP method, and PUT and PATCH differ only
        /// in how branch values are applied.
        /// </summary>
        private void Transfer(ContactLensModel model, CONTACTLENS contactLens, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.HttpPost))
            {
                // Only a POST sets BARCODE, CATALOG and STOCK_TYPE, so updates never change them
                // here.
                contactLens.DATE_ADDED = GetLanlazoAddEditDate();
                contactLens.USER_ADDED = Username;
                contactLens.USER_EDITED = null;
                contactLens.DATE_EDITED = null;
                contactLens.BARCODE = model.BARCODE;
                contactLens.CATALOG = false;
                contactLens.STOCK_TYPE = (int)Common.ReferenceData.StockType.ContactLens;
            }
            else
            {
                // Updates keep the add stamps and only refresh the edit date and user.
                contactLens.DATE_EDITED = GetLanlazoAddEditDate();
                contactLens.USER_EDITED = Username;
            }

            // Every scalar field is copied unconditionally; for PATCH this keeps untouched fields
            // because the model was pre-filled from the entity by Transform.
            contactLens.DESCRIPTION = model.DESCRIPTION;
            contactLens.AXIS = model.AXIS;
            contactLens.ACCOUNT_DESCRIPTION1 = model.ACCOUNT_DESCRIPTION;
            contactLens.BRAND_IDENTIFIER = model.BRAND_IDENTIFIER;
            contactLens.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            contactLens.CIBA_CODE = model.CIBA_CODE;
            contactLens.DISPOSABLE = model.DISPOSABLE;
            contactLens.EXTENDEDWEAR = model.EXTENDEDWEAR;
            contactLens.EYETALK_BOOKCODE = model.EYETALK_BOOKCODE;
            contactLens.EYETALK_PERMID = model.EYETALK_PERMID;
            contactLens.FEATURES = model.FEATURES;
            contactLens.FREQUENCY = model.FREQUENCY;
            contactLens.HF_BILL_QTY = model.HF_BILL_QTY;
            contactLens.JJ_PRODUCTCODE = model.JJ_PRODUCTCODE;
            contactLens.INSTITUTION_IDENTIFIER = model.INSTITUTION_IDENTIFIER;
            contactLens.IS_GST = model.IS_GST;
            contactLens.MULTI_HEALTH_FUND = model.MULTI_HEALTH_FUND;
            contactLens.NODAYSATLAB = model.NODAYSATLAB;
            contactLens.NOTES = model.NOTES;
            contactLens.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            contactLens.NUMBEROFDAYSUSAGE = model.NUMBEROFDAYSUSAGE;
            contactLens.OXYGEN = model.OXYGEN;
            contactLens.POWER = model.POWER;
            contactLens.SINGLE_HEALTH_FUND = model.SINGLE_HEALTH_FUND;
            contactLens.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            contactLens.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;
            contactLens.TINT = model.TINT;
            contactLens.WATERCONTENT = model.WATERCONTENT;
            contactLens.WEB_ADDRESS = model.WEB_ADDRESS;

            // Add CONTACTLENSES_BRANCH record for each branch if not exists
            if (!contactLens.CONTACTLENSES_BRANCH.Any())
            {
                // The check is all-or-nothing: a new record gets one row per branch in BRANCHes,
                // while a record with any branch row already gets no rows for other branches.
                foreach (var branch in db.BRANCHes)
                {
                    contactLens.CONTACTLENSES_BRANCH.Add(new CONTACTLENSES_BRANCH { BRANCH_IDENTIFIER = branch.IDENTIFIER });
                }
            }

            // Branch prices and flags are applied only when the body includes BRANCH_INFO, which
            // Transform never fills in.
            if (model.BRANCH_INFO != null)
            {
                List<CONTACTLENSES_BRANCH> contactsLensBranches = new List<CONTACTLENSES_BRANCH>();

                // A POST, or an update with a blank branch identifier, applies BRANCH_INFO to
                // every branch row; otherwise only the named branch's row changes.
                if (method.Equals(HttpMethodType.HttpPost) || string.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    // ToList copies the collection, so the loop below iterates a snapshot of the
                    // rows.
                    contactsLensBranches = contactLens.CONTACTLENSES_BRANCH.ToList();
                }
                else
                {
                    // ModelIsValid has already confirmed that this branch identifier exists in
                    // BRANCHes.
                    contactsLensBranches = new List<CONTACTLENSES_BRANCH>
                    {
                        contactLens.CONTACTLENSES_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                    };
                }

                foreach (var contactLensBranch in contactsLensBranches)
                {
                    // The QOH before this request, with null read as 0, drives both the PATCH
                    // fallback and the audit comparison below.
                    var originalQoh = contactLensBranch.QOH ?? 0;

                    if (method.Equals(HttpMethodType.HttpPost))
                    {
                        // New branch rows are stamped with local time formatted to milliseconds;
                        // reorder level and quantity are set only on a POST.
                        contactLensBranch.DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        contactLensBranch.USER_ADDED = Username;
                        contactLensBranch.DEFAULTSELLQTY = 0;
                        contactLensBranch.REORDER_LEVEL = model.BRANCH_INFO.REORDER_LEVEL;
                        contactLensBranch.REORDER_QUANTITY = model.BRANCH_INFO.REORDER_QUANTITY;
                        contactLensBranch.COUNTED = false;
                    }
                    else
                    {
                        contactLensBranch.DATE_EDITED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        contactLensBranch.USER_EDITED = Username;
                    }

                    // PATCH changes only the branch values the body supplied, passing each price
                    // through FormatItemValue.
                    if (method.Equals(HttpMethodType.HttpPatch))
                    {
                        if (model.BRANCH_INFO.COSTINC != null)
                        {
                            contactLensBranch.COSTINC = FormatItemValue((decimal)model.BRANCH_INFO.COSTINC);
                        }
                        if (model.BRANCH_INFO.COSTEX != null)
                        {
                            contactLensBranch.COSTEX = FormatItemValue((decimal)model.BRANCH_INFO.COSTEX);
                        }
                        if (model.BRANCH_INFO.SELLINC != null)
                        {
                            contactLensBranch.SELLINC = FormatItemValue((decimal)model.BRANCH_INFO.SELLINC);
                        }
                        if (model.BRANCH_INFO.MEMBER_SELLINC != null)
                        {
                            contactLensBranch.MEMBER_SELLINC = FormatItemValue((decimal)model.BRANCH_INFO.MEMBER_SELLINC);
                        }
                        if (model.BRANCH_INFO.LISTPRICEEX != null)
                        {
                            contactLensBranch.LISTPRICEEX = FormatItemValue((decimal)model.BRANCH_INFO.LISTPRICEEX);
                        }
                        if (model.BRANCH_INFO.RRPINC != null)
                        {
                            contactLensBranch.RRPINC = FormatItemValue((decimal)model.BRANCH_INFO.RRPINC);
                        }
                        if (model.BRANCH_INFO.INVENTORY != null)
                        {
                            contactLensBranch.INVENTORY = model.BRANCH_INFO.INVENTORY;
                        }
                        if (model.BRANCH_INFO.INACTIVE != null)
                        {
                            contactLensBranch.INACTIVE = model.BRANCH_INFO.INACTIVE;
                        }
                        if (model.BRANCH_INFO.FAVOURITE != null)
                        {
                            contactLensBranch.FAVOURITE = model.BRANCH_INFO.FAVOURITE;
                        }
                        if (model.BRANCH_INFO.DEFAULT_SELLQTY != null)
                        {
                            contactLensBranch.DEFAULTSELLQTY = model.BRANCH_INFO.DEFAULT_SELLQTY;
                        }
                        // QOH is kept only for inventory rows: with INVENTORY true, the body's QOH
                        // wins, else the original stays. For example, original 5 with no QOH sent
                        // stays 5, and INVENTORY false gives 0.
                        contactLensBranch.QOH = contactLensBranch.INVENTORY.GetValueOrDefault() ? (model.BRANCH_INFO.QOH ?? originalQoh) : 0;
                    }
                    else
                    {
                        // POST and PUT treat every branch value as supplied: an omitted price
                        // becomes FormatItemValue(0), omitted flags become false, and
                        // DEFAULTSELLQTY overwrites the 0 set for a POST.
                        contactLensBranch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.GetValueOrDefault());
                        contactLensBranch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.GetValueOrDefault());
                        contactLensBranch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.GetValueOrDefault());
                        contactLensBranch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.GetValueOrDefault());
                        contactLensBranch.LISTPRICEEX = FormatItemValue(model.BRANCH_INFO.LISTPRICEEX.GetValueOrDefault());
                        contactLensBranch.RRPINC = FormatItemValue(model.BRANCH_INFO.RRPINC.GetValueOrDefault());
                        contactLensBranch.INVENTORY = model.BRANCH_INFO.INVENTORY.GetValueOrDefault();
                        contactLensBranch.INACTIVE = model.BRANCH_INFO.INACTIVE.GetValueOrDefault();
                        contactLensBranch.FAVOURITE = model.BRANCH_INFO.FAVOURITE.GetValueOrDefault();
                        contactLensBranch.DEFAULTSELLQTY = model.BRANCH_INFO.DEFAULT_SELLQTY.GetValueOrDefault();
                        // Non-inventory rows get 0, inventory rows get the body's QOH or 0 when it
                        // is absent.
                        contactLensBranch.QOH = contactLensBranch.INVENTORY.GetValueOrDefault() ? model.BRANCH_INFO.QOH.GetValueOrDefault() : 0;
                    }

                    // Add QOH_AUDIT record if quantity has changed
                    if (contactLensBranch.QOH != originalQoh && (model.BRANCH_INFO.INVENTORY ?? contactLensBranch.INVENTORY).GetValueOrDefault())
                    {
                        // Written only when QOH moved and the item counts as inventory, using the
                        // body's INVENTORY flag when sent, else the row's. The figures use the
                        // body's QOH with null as 0, so original 5 and body QOH 8 give QTY 3,
                        // PRE_QOH 5 and POST_QOH 8. Turning INVENTORY off resets QOH to 0 but
                        // writes no audit row.
                        db.QOH_AUDIT.Add(new QOH_AUDIT
                        {
                            DATE_ADDED = GetLanlazoAddEditDate(),
                            USER_ADDED = Username,
                            BRANCH_IDENTIFIER = contactLensBranch.BRANCH_IDENTIFIER,
                            TYPE = (int)Common.ReferenceData.QtyAdjustType.Contactlens,
                            QTY = (model.BRANCH_INFO.QOH ?? 0) - originalQoh,
                            PRE_QOH = originalQoh,
                            POST_QOH = (model.BRANCH_INFO.QOH ?? 0),
                            BARCODE = contactLens.BARCODE,
                            SUPPLIER_STOCK_CODE = contactLens.SUPPLIER_STOCK_CODE,
                            INVENTORY_DESCRIPTION = contactLens.DESCRIPTION,
                            INVENTORY_TYPE = (int)Common.ReferenceData.StockType.ContactLens,
                            DISPLAY = false,
                            CONSIGNMENT = false,
                            SUPPLIER_IDENTIFIER = contactLens.SUPPLIER_IDENTIFIER
                        });
                    }
                }
            }

            // Measures are applied in request order: C adds a new row, U edits an existing row,
            // and D removes one, each matched by ID.
            if (model.MEASURES != null)
            {
                CONTACTLENSESMEASURE measure = null;
                foreach (var mparam in model.MEASURES)
                {
                    // Equals compares case-sensitively, so only the upper-case codes C, U and D
                    // act.
                    if (mparam.OPERATION.Equals("C"))
                    {
                        measure = new CONTACTLENSESMEASURE
                        {
                            DATE_ADDED = Common.Utils.Formats.FormatDate(DateTime.Now, Common.Utils.Formats.DateWithMilliseconds),
                            USER_ADDED = Username,
                            BASECURVE = mparam.BASECURVE.GetValueOrDefault(),
                            DIAMETER = mparam.DIAMETER.GetValueOrDefault(),
                            HML = mparam.HML
                        };
                        // Adding through the navigation collection links the new measure to this
                        // contact lens when the context saves.
                        contactLens.CONTACTLENSESMEASUREs.Add(measure);
                    }
                    else
                    {
                        // Non-C operations are ignored on a POST, and an ID not found in the
                        // entity's collection is skipped without error.
                        if (!method.Equals(HttpMethodType.HttpPost))
                        {
                            measure = contactLens.CONTACTLENSESMEASUREs.Where(c => c.ID.Equals(mparam.ID)).FirstOrDefault();
                            if (measure != null)
                            {
                                if (mparam.OPERATION.Equals("U"))
                                {
                                    measure.DATE_EDITED = Common.Utils.Formats.FormatDate(DateTime.Now, Common.Utils.Formats.DateWithMilliseconds);
                                    measure.USER_EDITED = Username;
                                    measure.BASECURVE = mparam.BASECURVE.GetValueOrDefault();
                                    measure.DIAMETER = mparam.DIAMETER.GetValueOrDefault();
                                    measure.HML = mparam.HML;
                                }
                                else if (mparam.OPERATION.Equals("D"))
                                {
                                    // Because CONTACTLENSESID is nullable, removing from the
                                    // collection alone would only clear the link; the DbSet
                                    // removal marks the row for deletion.
                                    contactLens.CONTACTLENSESMEASUREs.Remove(measure);
                                    db.CONTACTLENSESMEASUREs.Remove(measure);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used by the concurrency handler in SaveChangesAsync to tell a deleted record from a
        /// conflicting edit.
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            return db.CONTACTLENSES.Any(e => e.ID == key);
        }

        /// <summary>
        /// Builds the change history, saves the entity, records a stock transaction and saves
        /// again, all inside one database transaction, so both saves commit together or are rolled
        /// back.
        /// </summary>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, CONTACTLENS record, HttpMethodType method)
        {
            var transactionDescriptions = new List<TransactionDescription>();
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                try
                {
                    // A create records a single "Item created" line; an update turns each tracked
                    // property change into a labelled description carrying its branch and QOH.
                    if (key.Equals(0))
                    {
                        transactionDescriptions.Add(new TransactionDescription { Description = "Item created" });
                    }
                    else
                    {
                        // Change tracking is read before the first save below, while the original
                        // values are still held by the context.
                        var propertyChanges = GetPropertyChanges();
                        foreach (var propertyChange in propertyChanges)
                        {
                            var propertyApplicationNames = GetPropertyApplicationNames(propertyChange);
                            transactionDescriptions.Add(new TransactionDescription { Description = TransactionAction.Updated(new Tuple<string, string, string>(propertyApplicationNames.ItemName, propertyApplicationNames.OriginalValue, propertyApplicationNames.CurrentValue)), BranchIdentifier = propertyApplicationNames.BranchIdentifier, QOH = propertyApplicationNames.QOH });
                        }
                    }

                    // The stock transaction entry built next reads record.ID, so this save comes
                    // first.
                    await db.SaveChangesAsync().ConfigureAwait(false);
                    // The change descriptions pass through Distinct before being stored, and the
                    // transaction type follows the same key 0 test as above.
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = Common.ReferenceData.StockType.ContactLens,
                            StockId = record.ID, Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList()
                        }
                    });
                    // A second save writes what the stock-transaction step added to the context;
                    // Commit follows only when both saves succeed.
                    await db.SaveChangesAsync().ConfigureAwait(false);
                    dbTransaction.Commit();
                }
                catch (DbUpdateConcurrencyException exception)
                {
                    // On a concurrency conflict, a record that no longer exists returns NotFound
                    // instead of an error result.
                    if (!ResourceExists(key))
                    {
                        return NotFound();
                    }

                    // Otherwise the failure is stored in the error field and the transaction is
                    // rolled back; control then falls through to GetActionResult instead of
                    // rethrowing.
                    error = ErrorGeneratorLocal.AppendDbSaveException(exception);
                    dbTransaction.Rollback();
                }
                catch (DbEntityValidationException exception)
                {
                    // Entity validation failures are formatted by their own generator before the
                    // rollback.
                    error = ErrorGeneratorLocal.AppendDbValidationException(exception);
                    dbTransaction.Rollback();
                }
                catch (Exception exception)
                {
                    // Any other exception is handled like a save failure, leaving the error field
                    // set for GetActionResult.
                    error = ErrorGeneratorLocal.AppendDbSaveException(exception);
                    dbTransaction.Rollback();
                }
            }

            // Ends both the success path and handled failures, with the record ID and the original
            // method.
            return GetActionResult(record.ID, method);
        }

        /// <summary>
        /// Maps a database column name to the label shown in the change history and reformats some
        /// values, keeping the branch identifier and QOH; an unlisted name passes through as its
        /// raw column name. The input object is not changed, since a new PropertyChange is
        /// returned.
        /// </summary>
        private PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            string propertyApplicationName;
            var originalValue = propertyChange.OriginalValue;
            var currentValue = propertyChange.CurrentValue;

            switch (propertyChange.ItemName)
            {
                case "AXIS":
                    propertyApplicationName = "Axis";
                    break;
                case "ACCOUNT_DESCRIPTION1":
                    propertyApplicationName = "Invoice Description";
                    break;
                case "BRAND_IDENTIFIER":
                    propertyApplicationName = "Brand";
                    break;
                case "CATEGORY_IDENTIFIER":
                    propertyApplicationName = "Category";
                    break;
                case "CIBA_CODE":
                    propertyApplicationName = "Ciba Stock Code";
                    break;
                case "DESCRIPTION":
                    propertyApplicationName = "Description";
                    break;
                case "DISPOSABLE":
                    propertyApplicationName = "Disposable";
                    break;
                case "EXTENDEDWEAR":
                    propertyApplicationName = "Extended Wear";
                    break;
                case "EYETALK_BOOKCODE":
                    propertyApplicationName = "Eyetalk Bookcode";
                    break;
                case "EYETALK_PERMID":
                    propertyApplicationName = "Eyetalk Perm ID";
                    break;
                case "FEATURES":
                    propertyApplicationName = "Features";
                    break;
                case "FREQUENCY":
                    // Frequency codes are replaced by their reference NAME; a code with no match
                    // keeps its raw value, so an unknown code still shows.
                    using (var srcController = new StaticReferenceCodeController { RequestContext = RequestContext })
                    {
                        propertyApplicationName = "Frequency";
                        originalValue = srcController.GetContactLensFrequencies(originalValue).FirstOrDefault()?.NAME ?? originalValue;
                        currentValue = srcController.GetContactLensFrequencies(currentValue).FirstOrDefault()?.NAME ?? currentValue;
                    }
                    break;
                case "HF_BILL_QTY":
                    propertyApplicationName = "Claiming Multiples";
                    break;
                case "JJ_PRODUCTCODE":
                    propertyApplicationName = "J & J Stock Code";
                    break;
                case "INSTITUTION_IDENTIFIER":
                    propertyApplicationName = "Default Institution";
                    break;
                case "IS_GST":
                    propertyApplicationName = "Taxable";
                    break;
                case "MULTI_HEALTH_FUND":
                    propertyApplicationName = "Multi Health Fund Number";
                    break;
                case "NODAYSATLAB":
                    propertyApplicationName = "Days At Lab";
                    break;
                case "NOTES":
                    propertyApplicationName = "Notes";
                    break;
                case "NPO_MEMBER_DISCOUNT":
                    propertyApplicationName = "Member Discount";
                    break;
                case "NUMBEROFDAYSUSAGE":
                    propertyApplicationName = "Days Usage in Box";
                    break;
                case "OXYGEN":
                    propertyApplicationName = "Oxygen";
                    break;
                case "POWER":
                    propertyApplicationName = "Power";
                    break;
                case "SINGLE_HEALTH_FUND":
                    propertyApplicationName = "Single Health Fund Number";
                    break;
                case "SUPPLIER_IDENTIFIER":
                    propertyApplicationName = "Supplier";
                    break;
                case "SUPPLIER_STOCK_CODE":
                    propertyApplicationName = "Supplier Stock Code";
                    break;
                case "TINT":
                    propertyApplicationName = "Tint";
                    break;
                case "WATERCONTENT":
                    propertyApplicationName = "Water Content";
                    break;
                case "WEB_ADDRESS":
                    propertyApplicationName = "Web Address";
                    break;
                case "QOH":
                    propertyApplicationName = "QOH";
                    break;
                // Price columns prefix "$" to the value formatted by FormatDecimalString with
                // argument 2; blank values stay blank rather than becoming a bare "$".
                case "COSTINC":
                    propertyApplicationName = "Cost (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Common.Utils.Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Common.Utils.Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                // Same treatment as COSTINC, with its own label.
                case "COSTEX":
                    propertyApplicationName = "Cost (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Common.Utils.Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Common.Utils.Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "SELLINC":
                    propertyApplicationName = "Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Common.Utils.Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Common.Utils.Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "MEMBER_SELLINC":
                    propertyApplicationName = "Member Sell (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Common.Utils.Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Common.Utils.Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                // List price follows the same price formatting as the cost and sell columns.
                case "LISTPRICEEX":
                    propertyApplicationName = "List Price (Ex-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Common.Utils.Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Common.Utils.Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "RRPINC":
                    propertyApplicationName = "RRP (Inc-Tax)";
                    if (!string.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Common.Utils.Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Common.Utils.Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "INVENTORY":
                    propertyApplicationName = "Inventory Item";
                    break;
                case "FAVOURITE":
                    propertyApplicationName = "Favourite";
                    break;
                case "INACTIVE":
                    propertyApplicationName = "Inactive";
                    break;
                // Labels for the measure columns BASECURVE and DIAMETER.
                case "BASECURVE":
                    propertyApplicationName = "Base Curve";
                    break;
                case "DIAMETER":
                    propertyApplicationName = "Diameter";
                    break;
                // Any other column keeps its database name as the label and its values unchanged.
                default:
                    propertyApplicationName = propertyChange.ItemName;
                    break;
            }

            return new PropertyChange
            {
                ItemName = propertyApplicationName,
                OriginalValue = originalValue,
                CurrentValue = currentValue,
                BranchIdentifier = propertyChange.BranchIdentifier,
                QOH = propertyChange.QOH
            };
        }
    }
}
