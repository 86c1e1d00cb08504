using System;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using SolneLia.Models;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    /// <summary>
    /// A controller for handling CRUD operations on the CONTACT_RX entity.
    /// </summary>
    public class ContactLensRxController : BaseODataController
    {

        /// <summary>
        /// Adds a contactLensRx to the CONTACT_RX table of the lanlazo database. If the request is invalid, the contactLensRx will not be added.
        /// </summary>
        /// <param name="model">Post body of a contactLensRx to create.</param>
        /// <returns>Http response containing the result of the model state.</returns>
        public async Task<System.Web.Http.IHttpActionResult> Post(ContactLensRxModel model)
        {
            //throws a System.Web.Http.HttpResponseException with a Forbidden response if the user credentials are invalid:
            AuthenticateUser("041", HttpMethodType.Post);

            // Return error if request/model state is invalid:
            if (!ModelIsValid(model))
            {
                // error was set by whichever check in ModelIsValid failed first.
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            // Transfer reads Optometrist, which only a successful ModelIsValid sets, so validation
            // must run before this.
            CONTACT_RX addNewContactLensRx = new CONTACT_RX();
            Transfer(model, addNewContactLensRx);
            db.CONTACT_RX.Add(addNewContactLensRx);

            // Process and return db results:
            return await SaveChangesAsync(0L, addNewContactLensRx, HttpMethodType.Post).ConfigureAwait(false);

        }

        #region model validation

        /// <summary>
        /// Set as a side effect of ModelIsValid. The lens properties stay null when no barcode is
        /// given.
        /// </summary>
        private CONTACTLENS LeftLens { get; set; }
        private CONTACTLENS RightLens { get; set; }
        private USER Optometrist { get; set; }

        private bool ModelIsValid(ContactLensRxModel model)
        {

            #region non optometric errors

            // Check that the request is well formed: 
            if (RequestIsInvalid(model))
                return false;

            // Check that the patient is given and present in the database:
            if (ValueIsMissing("PATIENT_ID", model.PATIENT_ID))
                return false;

            // ValueIsNotFound takes an existence flag and returns true, setting error, when that
            // flag is false.
            if (ValueIsNotFound("PATIENT_ID",
                    db.PATIENTs.Any(p => p.ID.Equals(model.PATIENT_ID))))
                return false;

            // Check that the optometrist is given and present in the database:
            if (ValueIsMissing("OPTOMETRIST_ID", model.OPTOMETRIST_ID))
                return false;

            // Only users with USER_TYPE 1 count. An existing user of another type is reported as
            // not found.
            Optometrist = db.USERS.FirstOrDefault(u => u.ID.Equals(model.OPTOMETRIST_ID) && u.USER_TYPE == 1);
            if (ValueIsNotFound("OPTOMETRIST_ID", Optometrist != null))
                return false;

            // Check that the branch is given and present in the database:
            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER))
                return false;

            if (ValueIsNotFound("BRANCH_IDENTIFIER",
                    db.BRANCHes.Any(b => b.IDENTIFIER == model.BRANCH_IDENTIFIER)))
                return false;

            // Check that the dates are given:
            if (ValueIsMissing("RXDATE", model.RXDATE?.ToString()))
                return false;

            // Both dates are confirmed present before the comparison below. Equal dates pass.
            if (ValueIsMissing("EXPIRY_DATE", model.EXPIRY_DATE?.ToString()))
                return false;

            if (model.EXPIRY_DATE < model.RXDATE)
            {
                error = new ErrorMessageLocal() { Code = "835", Message = "EXPIRY_DATE cannot be older than RXDATE!" };
                return false;
            }

            // An empty or null barcode skips the lookup. A barcode that is given must match a
            // CONTACTLENSES row.
            if (!String.IsNullOrEmpty(model.LEFT_LENS_BARCODE))
            {
                LeftLens = db.CONTACTLENSES.FirstOrDefault(b => b.BARCODE.Equals(model.LEFT_LENS_BARCODE));
                if (ValueIsNotFound("LEFT_LENS_BARCODE", LeftLens != null))
                    return false;
            }

            if (!String.IsNullOrEmpty(model.RIGHT_LENS_BARCODE))
            {
                RightLens = db.CONTACTLENSES.FirstOrDefault(b => b.BARCODE.Equals(model.RIGHT_LENS_BARCODE));
                if (ValueIsNotFound("RIGHT_LENS_BARCODE", RightLens != null))
                    return false;
            }

            // At most one of the flags may be set. Both false means both eyes are prescribed.
            if (model.LEFT_EYE_ONLY && model.RIGHT_EYE_ONLY)
            {
                error = new ErrorMessageLocal() { Code = "836", Message = "RIGHT_EYE_ONLY and LEFT_EYE_ONLY cannot both be TRUE!" };
                return false;
            }

            #endregion

            #region optometric errors

            // The reference controller shares this request's context and is disposed after the
            // checks. Codes left empty are not checked.
            using(var sc = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                // check ordering type for the left lens is permitted:
                if (!String.IsNullOrEmpty(model.LEFT_DNHML) && ValueIsNotAllowed("LEFT_DNHML", sc.GetContactLensOrderTypes(model.LEFT_DNHML).Any()))
                    return false;

                // check ordering type for the right lens is permitted:
                if (!String.IsNullOrEmpty(model.RIGHT_DNHML) && ValueIsNotAllowed("RIGHT_DNHML", sc.GetContactLensOrderTypes(model.RIGHT_DNHML).Any()))
                    return false;

                // check that the mono d/n for the left lens is permitted:
                if (!String.IsNullOrEmpty(model.LEFT_MONO_DN) && ValueIsNotAllowed("LEFT_MONO_DN", sc.GetContactLensMono(model.LEFT_MONO_DN).Any()))
                    return false;

                // check that the mono d/n for the right lens is permitted:
                if (!String.IsNullOrEmpty(model.RIGHT_MONO_DN) && ValueIsNotAllowed("RIGHT_MONO_DN", sc.GetContactLensMono(model.RIGHT_MONO_DN).Any()))
                    return false;
            }

            #endregion

            // otherwise return true.
            return true;

        }
        #endregion

        #region data manipulation
        /// <summary>
        /// Populates lanlazo values of a CONTACT_RX instance from a contactLensRxModel.
        /// </summary>
        /// <param name="contactLensRxModel">The ContactLensRxModel instance to transfer data from.</param>
        /// <param name="contactRx">The CONTACT_RX instance to populate with data.</param>
        private void Transfer(ContactLensRxModel contactLensRxModel, CONTACT_RX contactRx)
        {
            // A new record carries only the added stamp. The edited fields stay null until an
            // update.
            contactRx.DATE_ADDED = GetLanlazoAddEditDate();
            contactRx.USER_ADDED = Username;
            contactRx.USER_EDITED = null;
            contactRx.DATE_EDITED = null;
            contactRx.BRANCH_IDENTIFIER = contactLensRxModel.BRANCH_IDENTIFIER;
            contactRx.COMMENT = contactLensRxModel.COMMENT;
            contactRx.EXPIRY_DATE = contactLensRxModel.EXPIRY_DATE;

            // stop populating optometric data if eye is disabled:
            if (!contactLensRxModel.RIGHT_EYE_ONLY)
            {
                // RIGHT_EYE_ONLY leaves every LEFT_ column unset. The model's barcode is stored as
                // LEFT_LENSCODE.
                contactRx.LEFT_ADD = contactLensRxModel.LEFT_ADD;
                contactRx.LEFT_AXIS = contactLensRxModel.LEFT_AXIS;
                contactRx.LEFT_BASE_CURVE_1 = contactLensRxModel.LEFT_BASE_CURVE_1;
                contactRx.LEFT_BASE_CURVE_2 = contactLensRxModel.LEFT_BASE_CURVE_2;
                contactRx.LEFT_BASE_CURVE_3 = contactLensRxModel.LEFT_BASE_CURVE_3;
                contactRx.LEFT_CYL = contactLensRxModel.LEFT_CYL;
                contactRx.LEFT_DIAMETER_1 = contactLensRxModel.LEFT_DIAMETER_1;
                contactRx.LEFT_DIAMETER_2 = contactLensRxModel.LEFT_DIAMETER_2;
                contactRx.LEFT_DIAMETER_3 = contactLensRxModel.LEFT_DIAMETER_3;
                contactRx.LEFT_DNHML = contactLensRxModel.LEFT_DNHML;
                contactRx.LEFT_LENSCODE = contactLensRxModel.LEFT_LENS_BARCODE;
                contactRx.LEFT_LENS_DESCRIPTION = contactLensRxModel.LEFT_LENS_DESCRIPTION;
                contactRx.LEFT_MONO_DN = contactLensRxModel.LEFT_MONO_DN;
                contactRx.LEFT_OPTIC_SIZE = contactLensRxModel.LEFT_OPTIC_SIZE;
                contactRx.LEFT_SPHERE = contactLensRxModel.LEFT_SPHERE;
                contactRx.LEFT_SPHERE2 = contactLensRxModel.LEFT_SPHERE2;
            }
            // LEFT_EYE, RIGHT_EYE and TRIAL_ONLY are always written false and the discount 0,
            // whatever the request holds.
            contactRx.LEFT_EYE = false;
            contactRx.LEFT_EYE_ONLY = contactLensRxModel.LEFT_EYE_ONLY;
            contactRx.NEXTCONTACTS_DISCOUNT_AMOUNT = 0;
            contactRx.NEXTCONTACTS_SUPPRESS_UPLOAD = false;
            contactRx.PATIENTID = contactLensRxModel.PATIENT_ID;
            contactRx.PRACTICE_COMMENT = contactLensRxModel.PRACTICE_COMMENT;

            // stop populating optometric data if eye is disabled:
            if(!contactLensRxModel.LEFT_EYE_ONLY)
            {
                contactRx.RIGHT_ADD = contactLensRxModel.RIGHT_ADD;
                contactRx.RIGHT_AXIS = contactLensRxModel.RIGHT_AXIS;
                contactRx.RIGHT_BASE_CURVE_1 = contactLensRxModel.RIGHT_BASE_CURVE_1;
                contactRx.RIGHT_BASE_CURVE_2 = contactLensRxModel.RIGHT_BASE_CURVE_2;
                contactRx.RIGHT_BASE_CURVE_3 = contactLensRxModel.RIGHT_BASE_CURVE_3;
                contactRx.RIGHT_CYL = contactLensRxModel.RIGHT_CYL;
                contactRx.RIGHT_DIAMETER_1 = contactLensRxModel.RIGHT_DIAMETER_1;
                contactRx.RIGHT_DIAMETER_2 = contactLensRxModel.RIGHT_DIAMETER_2;
                contactRx.RIGHT_DIAMETER_3 = contactLensRxModel.RIGHT_DIAMETER_3;
                contactRx.RIGHT_DNHML = contactLensRxModel.RIGHT_DNHML;
                contactRx.RIGHT_LENSCODE = contactLensRxModel.RIGHT_LENS_BARCODE;
                contactRx.RIGHT_LENS_DESCRIPTION = contactLensRxModel.RIGHT_LENS_DESCRIPTION;
                contactRx.RIGHT_MONO_DN = contactLensRxModel.RIGHT_MONO_DN;
                contactRx.RIGHT_OPTIC_SIZE = contactLensRxModel.RIGHT_OPTIC_SIZE;
                contactRx.RIGHT_SPHERE = contactLensRxModel.RIGHT_SPHERE;
                contactRx.RIGHT_SPHERE2 = contactLensRxModel.RIGHT_SPHERE2;
            }
            contactRx.RIGHT_EYE = false;
            contactRx.RIGHT_EYE_ONLY = contactLensRxModel.RIGHT_EYE_ONLY;
            contactRx.RXDATE = contactLensRxModel.RXDATE;
            contactRx.TRIAL_ONLY = false;
            // Throws if Optometrist is null, which happens when Transfer runs without a successful
            // ModelIsValid first.
            contactRx.USER_IDENTIFIER = Optometrist.IDENTIFIER;
        }
        #endregion

        #region misc. methods

        internal override bool ResourceExists(long key)
        {
            return db.CONTACT_RX.Any(e => e.ID.Equals(key));
        }

        internal override long GetRecordId(object record)
        {
            // Assumes the record is a CONTACT_RX; any other type throws InvalidCastException.
            return ((CONTACT_RX)record).ID;
        }

        #endregion misc. methods

    }
}
