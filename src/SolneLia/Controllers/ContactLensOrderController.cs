/*
 * Accepts OData requests that create and update contact lens orders, checking each request against
 * patient, branch, supplier, lens, tint, dispenser and reference-code records before writing it.
 * POST validates the whole model, copies nearly every field into a new entity with fixed defaults,
 * and saves. PATCH loads the stored order, copies its editable values into a model, applies the
 * client's changes on top, validates only those fields and copies them back. Validation stores the
 * matched lens records in private properties that the POST branch of Transfer reads later, so
 * validation has to run before Transfer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    public class ContactLensOrderController : BaseODataController
    {
        #region POST

        /// <summary>
        /// Creates an order after authentication and full validation; a failed check throws a
        /// BadRequest carrying the code and message that the failed check left in error.
        /// </summary>
        public async Task<IHttpActionResult> Post(ContactLensOrderModel model)
        {
            AuthenticateUser("040", HttpMethodType.POST);

            // Passing null for the changed-property list makes validation treat every field as
            // supplied, as a create requires.
            if (!ModelIsValid(model, null))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            var contactOrder = new CONTACT_LENS_ORDERS();

            // The POST branch of Transfer reads LeftLens and RightLens, which ModelIsValid has
            // just filled.
            Transfer(model, contactOrder, HttpMethodType.POST);

            db.CONTACT_LENS_ORDERS.Add(contactOrder);

            // The key is 0 because the database has not yet given the new row an ID.
            return await SaveChangesAsync(0, contactOrder, HttpMethodType.POST).ConfigureAwait(false);
        }

    #endregion

    #region PATCH

        /// <summary>
        /// Updates only the editable fields of an existing order: API status, ordered and received
        /// dates, cancellation and practice comments.
        /// </summary>
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<ContactLensOrderModel> delta)
        {
            AuthenticateUser("040", HttpMethodType.PATCH);

            if (RequestIsInvalid(delta))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            // A missing key returns 404 before the lock check, so locks are only checked for rows
            // that exist.
            var contactOrder = await db.CONTACT_LENS_ORDERS.FindAsync(key).ConfigureAwait(false);

            if (contactOrder == null)
            {
                return NotFound();
            }

            await CheckRecordIsLockedAsync("CONTACT_LENS_ORDERS", key).ConfigureAwait(false);

            // Seeding the model from the stored row matters because Transfer copies every one of
            // these fields back; without it, any field the client left out would overwrite the
            // stored value with null.
            var model = new ContactLensOrderModel
            {
                ORDERED_DATE = contactOrder.ORDERED_DATE,
                RECEIVED_DATE = contactOrder.RECEIVED_DATE,
                API_STATUS = contactOrder.API_STATUS,
                CANCELLED = contactOrder.CANCELLED,
                CANCELLED_REASON_ID = (from cr in db.CANCELLED_REASONS where cr.REASON == contactOrder.CANCELLED_REASON select cr).FirstOrDefault()?.ID,
                PRACTICE_COMMENTS = contactOrder.PRACTICE_COMMENTS
            };

            // Delta.Patch overwrites only the properties the client sent, so the rest keep the
            // stored values seeded above.
            delta.Patch(model);

            if (!ModelPatchIsValid(model))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            Transfer(model, contactOrder, HttpMethodType.PATCH);

            return await SaveChangesAsync(key, contactOrder, HttpMethodType.PATCH).ConfigureAwait(false);
        }

    #endregion

    #region Variables

        /// <summary>
        /// Filled by ModelIsValid when a barcode matches a lens record; Transfer uses them to
        /// replace the lens descriptions on a new order.
        /// </summary>
        private CONTACTLENS LeftLens { get; set; }
        private CONTACTLENS RightLens { get; set; }
        /// <summary>
        /// Set by ModelIsValid to the active dispenser or optometrist matching
        /// DISPENSER_IDENTIFIER.
        /// </summary>
        private USER Dispenser { get; set; }

    #endregion

    #region Validation

        /// <summary>
        /// Runs the checks in order and returns false at the first failure, leaving its code and
        /// message in error for the caller to throw. changedPropertyNames goes to the shared
        /// helpers and is null for a create.
        /// </summary>
        private bool ModelIsValid(ContactLensOrderModel model, IEnumerable<string> changedPropertyNames)
        {
            if (RequestIsInvalid(model)) { return false; }
            if (ValueIsMissing("PATIENT_ID", model.PATIENT_ID, changedPropertyNames)) { return false; }
            if (ValueIsNotFound("PATIENT_ID", db.PATIENTs.Any(p => p.ID.Equals(model.PATIENT_ID)), changedPropertyNames)) { return false; }
            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER, changedPropertyNames)) { return false; }
            if (ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)), changedPropertyNames)) { return false; }
            if (ValueIsMissing("DELIVERY_BRANCH", model.DELIVERY_BRANCH, changedPropertyNames)) { return false; }
            if (ValueIsNotFound("DELIVERY_BRANCH", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.DELIVERY_BRANCH)), changedPropertyNames)) { return false; }
            if (model.RXDATE != null)
            {
                // The window is inclusive of both ends: a prescription dated one year ago passes,
                // while one dated three years ago or tomorrow fails with code 826.
                if (model.RXDATE.Value > DateTime.Now || model.RXDATE.Value < DateTime.Now.AddYears(-2))
                {
                    error = new ErrorMessageLocal{ Code = "826", Message = "RXDATE must be a past date no older than 2 years." };
                    return false;
                }
            }
            // Every order needs at least one lens; a request with neither barcode fails with code
            // 828.
            if (string.IsNullOrEmpty(model.LEFT_LENS_BARCODE) && string.IsNullOrEmpty(model.RIGHT_LENS_BARCODE))
            {
                error = new ErrorMessageLocal { Code = "828", Message = "At least one of LEFT_LENS_BARCODE or RIGHT_LENS_BARCODE needs to be supplied!" };
                return false;
            }

            // Reference-code lookups go through a second controller that shares this request's
            // context; the using block disposes it once the checks finish.
            using (var codeController = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                if (!string.IsNullOrEmpty(model.WHEN_READY) && ValueIsNotAllowed("WHEN_READY", codeController.GetWhenReadyNotificationTypes(model.WHEN_READY).Any(), changedPropertyNames)) { return false; }
                if (!string.IsNullOrEmpty(model.WARRANTY) && ValueIsNotAllowed("WARRANTY", codeController.GetWarrantyTypes(model.WARRANTY).Any(), changedPropertyNames)) { return false; }
                // The earlier check already guarantees at least one barcode, so from here a
                // supplier is always required.
                if (!string.IsNullOrEmpty(model.LEFT_LENS_BARCODE) || !string.IsNullOrEmpty(model.RIGHT_LENS_BARCODE))
                {
                    if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER)) { return false; }
                }
                if (!string.IsNullOrEmpty(model.SUPPLIER_IDENTIFIER))
                {
                    if (ValueIsNotFound("SUPPLIER_IDENTIFIER", db.SUPPLIERs.Any(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)), changedPropertyNames)) { return false; }
                }
                if (!string.IsNullOrEmpty(model.LEFT_LENS_BARCODE))
                {
                    // Takes the first lens whose barcode matches exactly. The lookup stays in
                    // LeftLens even if a later check fails.
                    LeftLens = db.CONTACTLENSES.FirstOrDefault(b => b.BARCODE.Equals(model.LEFT_LENS_BARCODE));
                    if (ValueIsNotFound("LEFT_LENS_BARCODE", LeftLens != null, changedPropertyNames)) { return false; }
                }
                if (!string.IsNullOrEmpty(model.RIGHT_LENS_BARCODE))
                {
                    RightLens = db.CONTACTLENSES.FirstOrDefault(b => b.BARCODE.Equals(model.RIGHT_LENS_BARCODE));
                    if (ValueIsNotFound("RIGHT_LENS_BARCODE", RightLens != null, changedPropertyNames)) { return false; }
                }
                if (!string.IsNullOrEmpty(model.DISPENSER_IDENTIFIER))
                {
                    // Only users of type 1 or 2 qualify, and an INACTIVE value of null counts as
                    // active. A wrong type, an inactive user or an unknown identifier all fail the
                    // same way, with code 827.
                    Dispenser = db.USERS.FirstOrDefault(u => u.IDENTIFIER.Equals(model.DISPENSER_IDENTIFIER) && (u.USER_TYPE == 2 || u.USER_TYPE == 1) && u.INACTIVE != true);
                    if (Dispenser == null) { error = new ErrorMessageLocal { Code = "827", Message = "DISPENSER_IDENTIFIER is not an active Dispenser or Optometrist!" }; return false; }
                }
                if (!string.IsNullOrEmpty(model.LEFT_TINT_IDENTIFIER))
                {
                    // Tint identifiers are matched against the tint table's BARCODE column.
                    if (ValueIsNotFound("LEFT_TINT_IDENTIFIER", db.CONTACTLENS_TINT.Any(b => b.BARCODE.Equals(model.LEFT_TINT_IDENTIFIER)), changedPropertyNames)) { return false; }
                }
                if (!string.IsNullOrEmpty(model.RIGHT_TINT_IDENTIFIER))
                {
                    if (ValueIsNotFound("RIGHT_TINT_IDENTIFIER", db.CONTACTLENS_TINT.Any(b => b.BARCODE.Equals(model.RIGHT_TINT_IDENTIFIER)), changedPropertyNames)) { return false; }
                }
                // The DN/HML and mono codes are checked against reference lists; any of these four
                // fields left empty is skipped.
                if (!string.IsNullOrEmpty(model.LEFT_DNHML) && ValueIsNotAllowed("LEFT_DNHML", codeController.GetContactLensOrderTypes(model.LEFT_DNHML).Any())) { return false; }
                if (!string.IsNullOrEmpty(model.RIGHT_DNHML) && ValueIsNotAllowed("RIGHT_DNHML", codeController.GetContactLensOrderTypes(model.RIGHT_DNHML).Any())) { return false; }
                if (!string.IsNullOrEmpty(model.LEFT_MONO_DN) && ValueIsNotAllowed("LEFT_MONO_DN", codeController.GetContactLensMono(model.LEFT_MONO_DN).Any())) { return false; }
                if (!string.IsNullOrEmpty(model.RIGHT_MONO_DN) && ValueIsNotAllowed("RIGHT_MONO_DN", codeController.GetContactLensMono(model.RIGHT_MONO_DN).Any())) { return false; }
            }
            return true;
        }
        /// <summary>
        /// PATCH checks: setting CANCELLED to true requires a reason ID, and any reason ID given
        /// must exist, even when the order is not being cancelled.
        /// </summary>
        private bool ModelPatchIsValid(ContactLensOrderModel model)
        {
            if (RequestIsInvalid(model)) { return false; }
            if (model.CANCELLED == true && ValueIsMissing("CANCELLED_REASON_ID", model.CANCELLED_REASON_ID)) { return false; }
            if (model.CANCELLED_REASON_ID.HasValue)
            {
                if (ValueIsNotFound("CANCELLED_REASON_ID", db.CANCELLED_REASONS.Any(p => p.ID.Equals(model.CANCELLED_REASON_ID.Value)))) { return false; }
            }
            return true;
        }
    #endregion

    #region Transfers

        /// <summary>
        /// Copies model values onto the entity. API status, ordered date and practice comments are
        /// copied for both methods; the other fields depend on whether the call is a create or an
        /// edit.
        /// </summary>
        private void Transfer(ContactLensOrderModel contactOrderModel, CONTACT_LENS_ORDERS contactOrder, HttpMethodType method)
        {
            contactOrder.API_STATUS = contactOrderModel.API_STATUS;
            contactOrder.ORDERED_DATE = contactOrderModel.ORDERED_DATE;
            contactOrder.PRACTICE_COMMENTS = contactOrderModel.PRACTICE_COMMENTS;

            if (method.Equals(HttpMethodType.POST))
            {
                // A new order records who added it and when, and starts with no edit audit.
                contactOrder.DATE_ADDED = GetLanlazoAddEditDate();
                contactOrder.USER_ADDED = Username;
                contactOrder.USER_EDITED = null;
                contactOrder.DATE_EDITED = null;
                contactOrder.BRANCH_IDENTIFIER = contactOrderModel.BRANCH_IDENTIFIER;
                // Costs, the email, SMS and staff-job flags, TRIAL and RX_REFERENCE start at fixed
                // values whatever the client sends; CANCELLED starts false too.
                contactOrder.CANCELLED = false;
                contactOrder.COMMENT = contactOrderModel.COMMENT;
                contactOrder.DELIVERY_BRANCH = contactOrderModel.DELIVERY_BRANCH;
                contactOrder.DISPENSER_IDENTIFIER = contactOrderModel.DISPENSER_IDENTIFIER;
                contactOrder.EMAIL_SENT_COLLECTION = false;
                contactOrder.EMAIL_SENT_FOLLOWUP = false;
                contactOrder.EMAIL_SENT_RESUPPLY = false;
                contactOrder.EQ_STAFF_JOB = false;
                contactOrder.JOB_COST = 0;
                contactOrder.LEFT_ADD = contactOrderModel.LEFT_ADD;
                contactOrder.LEFT_AXIS = contactOrderModel.LEFT_AXIS;
                contactOrder.LEFT_BASE_CURVE_1 = contactOrderModel.LEFT_BASE_CURVE_1;
                contactOrder.LEFT_BASE_CURVE_2 = contactOrderModel.LEFT_BASE_CURVE_2;
                contactOrder.LEFT_BASE_CURVE_3 = contactOrderModel.LEFT_BASE_CURVE_3;
                contactOrder.LEFT_BOTTOM = contactOrderModel.LEFT_BOTTOM;
                contactOrder.LEFT_CYL = contactOrderModel.LEFT_CYL;
                contactOrder.LEFT_DIAMETER_1 = contactOrderModel.LEFT_DIAMETER_1;
                contactOrder.LEFT_DIAMETER_2 = contactOrderModel.LEFT_DIAMETER_2;
                contactOrder.LEFT_DIAMETER_3 = contactOrderModel.LEFT_DIAMETER_3;
                contactOrder.LEFT_DNHML = contactOrderModel.LEFT_DNHML;
                contactOrder.LEFT_LENS_BARCODE = contactOrderModel.LEFT_LENS_BARCODE;
                contactOrder.LEFT_LENS_DESCRIPTION = contactOrderModel.LEFT_LENS_DESCRIPTION;
                contactOrder.LEFT_MONO_DN = contactOrderModel.LEFT_MONO_DN;
                contactOrder.LEFT_OPTIC_SIZE = contactOrderModel.LEFT_OPTIC_SIZE;
                contactOrder.LEFT_QTY = contactOrderModel.LEFT_QTY;
                contactOrder.LEFT_SPHERE = contactOrderModel.LEFT_SPHERE;
                contactOrder.LEFT_SPHERE2 = contactOrderModel.LEFT_SPHERE2;
                contactOrder.LEFT_TINT_IDENTIFIER = contactOrderModel.LEFT_TINT_IDENTIFIER;
                contactOrder.LEFT_TOP = contactOrderModel.LEFT_TOP;
                contactOrder.LEFT_QTY = contactOrderModel.LEFT_QTY;
                contactOrder.LENSCOMMENT = contactOrderModel.LENSCOMMENT;
                contactOrder.LLEN_COST = 0;
                contactOrder.ORDER_COMMENTS = contactOrderModel.ORDER_COMMENTS;
                // A missing order date falls back to today, and missing print and trial-only flags
                // fall back to false.
                contactOrder.ORDER_DATE = contactOrderModel.ORDER_DATE ?? DateTime.Today;
                contactOrder.PATIENTID = contactOrderModel.PATIENT_ID;
                contactOrder.PRINT_ON_CARD = contactOrderModel.PRINT_ON_CARD ?? false;
                contactOrder.PRINT_ON_ORDER = contactOrderModel.PRINT_ON_ORDER ?? false;
                contactOrder.REFERENCE = contactOrderModel.REFERENCE;
                contactOrder.REQUIRED_DATE = contactOrderModel.REQUIRED_DATE;
                contactOrder.RIGHT_ADD = contactOrderModel.RIGHT_ADD;
                contactOrder.RIGHT_AXIS = contactOrderModel.RIGHT_AXIS;
                contactOrder.RIGHT_BASE_CURVE_1 = contactOrderModel.RIGHT_BASE_CURVE_1;
                contactOrder.RIGHT_BASE_CURVE_2 = contactOrderModel.RIGHT_BASE_CURVE_2;
                contactOrder.RIGHT_BASE_CURVE_3 = contactOrderModel.RIGHT_BASE_CURVE_3;
                contactOrder.RIGHT_BOTTOM = contactOrderModel.RIGHT_BOTTOM;
                contactOrder.RIGHT_CYL = contactOrderModel.RIGHT_CYL;
                contactOrder.RIGHT_DIAMETER_1 = contactOrderModel.RIGHT_DIAMETER_1;
                contactOrder.RIGHT_DIAMETER_2 = contactOrderModel.RIGHT_DIAMETER_2;
                contactOrder.RIGHT_DIAMETER_3 = contactOrderModel.RIGHT_DIAMETER_3;
                contactOrder.RIGHT_DNHML = contactOrderModel.RIGHT_DNHML;
                contactOrder.RIGHT_LENS_BARCODE = contactOrderModel.RIGHT_LENS_BARCODE;
                contactOrder.RIGHT_LENS_DESCRIPTION = contactOrderModel.RIGHT_LENS_DESCRIPTION;
                contactOrder.RIGHT_MONO_DN = contactOrderModel.RIGHT_MONO_DN;
                contactOrder.RIGHT_OPTIC_SIZE = contactOrderModel.RIGHT_OPTIC_SIZE;
                contactOrder.RIGHT_QTY = contactOrderModel.RIGHT_QTY;
                contactOrder.RIGHT_SPHERE = contactOrderModel.RIGHT_SPHERE;
                contactOrder.RIGHT_SPHERE2 = contactOrderModel.RIGHT_SPHERE2;
                contactOrder.RIGHT_TINT_IDENTIFIER = contactOrderModel.RIGHT_TINT_IDENTIFIER;
                contactOrder.RIGHT_TOP = contactOrderModel.RIGHT_TOP;
                contactOrder.RIGHT_QTY = contactOrderModel.RIGHT_QTY;
                contactOrder.RLEN_COST = 0;
                contactOrder.SMS_SENT_COLLECTION = false;
                contactOrder.SMS_SENT_FOLLOWUP = false;
                contactOrder.SMS_SENT_RESUPPLY = false;
                contactOrder.SUPPLIER_IDENTIFIER = contactOrderModel.SUPPLIER_IDENTIFIER;
                contactOrder.TINT_COST = 0;
                contactOrder.TRIAL = false;
                contactOrder.TRIAL_ONLY = contactOrderModel.TRIAL_ONLY ?? false;
                contactOrder.WARRANTY = contactOrderModel.WARRANTY;
                contactOrder.WARRANTY_EXPIRY = contactOrderModel.WARRANTY_EXPIRY;
                contactOrder.WHEN_READY = contactOrderModel.WHEN_READY;
                contactOrder.WHEN_READY_TEXT = contactOrderModel.WHEN_READY_TEXT;
                contactOrder.RX_REFERENCE = 0;
                contactOrder.RXDATE = contactOrderModel.RXDATE;
                // The expiry is two years after the prescription date, so an RXDATE of 1 March
                // gives 1 March two years later; with no RXDATE the expiry stays null.
                contactOrder.EXPIRY_DATE = contactOrder.RXDATE?.AddYears(2);
                // When a barcode matched a lens record, that record's description replaces
                // whatever description the client sent.
                if (LeftLens != null)
                {
                    contactOrder.LEFT_LENS_DESCRIPTION = LeftLens.DESCRIPTION;
                }
                if (RightLens != null)
                {
                    contactOrder.RIGHT_LENS_DESCRIPTION = RightLens.DESCRIPTION;
                }
            }
            else
            {
                contactOrder.DATE_EDITED = GetLanlazoAddEditDate();
                contactOrder.USER_EDITED = Username;
                // A CANCELLED left null after patching is saved as false.
                contactOrder.CANCELLED = contactOrderModel.CANCELLED ?? false;
                // The reason ID becomes the reason text stored on the row. Clearing CANCELLED also
                // clears the reason, and an ID with no matching row leaves it null.
                contactOrder.CANCELLED_REASON = contactOrder.CANCELLED == true ? (from cr in db.CANCELLED_REASONS where cr.ID == contactOrderModel.CANCELLED_REASON_ID select cr.REASON).FirstOrDefault() : null;
                contactOrder.RECEIVED_DATE = contactOrderModel.RECEIVED_DATE;
            }
        }

    #endregion

    #region Abstracts

        /// <summary>
        /// Gives the base controller a way to test whether an order with this key exists.
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            return db.CONTACT_LENS_ORDERS.Any(e => e.ID.Equals(key));
        }

        /// <summary>
        /// Gives the base controller the ID of a saved record; the cast throws if the record is not
        /// a contact lens order.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            return ((CONTACT_LENS_ORDERS)record).ID;
        }

    #endregion
    }
}
