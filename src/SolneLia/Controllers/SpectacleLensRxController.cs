/*
 * Creates spectacle lens prescriptions through POST and changes only their pupillary distance
 * fields through PATCH. POST first runs ModelIsValid, which checks each field in a fixed order and
 * stops at the first failure. As it checks, it stores the matched optometrist and lenses in
 * properties. Transfer then copies the model onto the entity, reading those stored values, so
 * validation must run before a POST transfer. PATCH seeds a model from the stored row, applies the
 * delta to it and copies back only the four PD fields, respecting the record's eye-only flags.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class SpectacleLensRxController : BaseODataController
    {
        /// <summary>
        /// Set by ModelIsValid only when a barcode is supplied and matched; stays null otherwise,
        /// so Transfer writes a null lens description for that eye.
        /// </summary>
        private SPECLENS LeftLens { get; set; }
        private SPECLENS RightLens { get; set; }
        /// <summary>
        /// Holds the optometrist found during validation; Transfer's POST branch dereferences it,
        /// so it must be set before that branch runs.
        /// </summary>
        private USER Optometrist { get; set; }

        /// <summary>
        /// POST a SpectacleLensRx model and create a new Spectacle Lens Rx record against the USER (Optometrist) and PATIENT provided. A HTTP 201 Created status will be returned if the resource was created and the SpectacleLensRx model will be returned (including the new SpectacleLensRx ID).
        /// <para>A HTTP 400 BadRequest response will be returned if model validation fails - the ODataError response message will include an error message indicating that a validation error has occurred and all applicable model errors will be provided in separate ODataErrorDetail entries.</para>
        /// <para>RIGHT_PD, RIGHT_NEARPD, LEFT_PD and LEFT_NEARPD are optional in the request body.</para>
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> Post(SpectacleLensRxModel model)
        {
            AuthenticateUser("042", HttpMethodType.POST);

            // On failure the exception uses the code and message held in error; ModelIsValid sets
            // that value directly for the date order and eye-only checks.
            if (!ModelIsValid(model))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            var spectacleLensRx = new SPECTACLE_RX();
            // The POST branch stamps the add date and user and clears the edit fields, so a new
            // record starts with no edit history.
            Transfer(model, spectacleLensRx, HttpMethodType.POST);

            db.SPECTACLE_RX.Add(spectacleLensRx);
            // Key 0 is passed because the database has not yet assigned the record's ID.
            return await SaveChangesAsync(0, spectacleLensRx, HttpMethodType.POST).ConfigureAwait(false);
        }

        /// <summary>
        /// PATCH the SpectacleLensRx model with the supplied ID and update the record's RIGHT_PD, RIGHT_NEARPD, LEFT_PD and LEFT_NEARPD properties (only).
        /// <para>The lanlazo_touch database allows NULL values in properties which are otherwise non-nullable. In these circumstances, HTTP PATCH should be used in place of HTTP PUT.</para>
        /// <para>PUT and MERGE HTTP verbs are not supported.</para>
        /// </summary>
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SpectacleLensRxModel> delta)
        {
            AuthenticateUser("042", HttpMethodType.PATCH);

            if (RequestIsInvalid(delta))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            // The lock check runs before the row is loaded, so a locked record is rejected even if
            // the request would otherwise return NotFound.
            await CheckRecordIsLockedAsync(nameof(SPECTACLE_RX), key).ConfigureAwait(false);

            var spectacleRx = await db.SPECTACLE_RX.FindAsync(key).ConfigureAwait(false);
            if (spectacleRx == null)
            {
                return NotFound();
            }

            // Only the four PD fields are seeded from the stored row, and Transfer copies back
            // only these. A delta carrying LEFT_PD = 32 and COMMENT = "x" therefore changes
            // LEFT_PD and silently drops COMMENT.
            var patchedModel = new SpectacleLensRxModel()
            {
                RIGHT_PD = spectacleRx.RIGHT_PD,
                LEFT_PD = spectacleRx.LEFT_PD,
                RIGHT_NEARPD = spectacleRx.RIGHT_NEARPD,
                LEFT_NEARPD = spectacleRx.LEFT_NEARPD
            };

            delta.Patch(patchedModel);
            Transfer(patchedModel, spectacleRx, HttpMethodType.PATCH);

            return await SaveChangesAsync(key, spectacleRx, HttpMethodType.PUT).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks run in sequence and the first failure returns false, so later lookups, including
        /// the lens lookups that fill LeftLens and RightLens, do not run after an earlier failure.
        /// </summary>
        private bool ModelIsValid(SpectacleLensRxModel model)
        {
            if (RequestIsInvalid(model))
            {
                return false;
            }

            if (ValueIsMissing(attributeName: nameof(model.PATIENT_ID), attributeValue: model.PATIENT_ID))
            {
                return false;
            }

            if (ValueIsNotFound(attributeName: nameof(model.PATIENT_ID), attributeValueExists: db.PATIENTs.Any(p => p.ID.Equals(model.PATIENT_ID))))
            {
                return false;
            }

            if (ValueIsMissing(nameof(model.OPTOMETRIST_ID), attributeValue: model.OPTOMETRIST_ID))
            {
                return false;
            }
            // Only users whose USER_TYPE is 1 qualify, so an existing user of any other type is
            // reported as not found for OPTOMETRIST_ID.
            Optometrist = db.USERS.FirstOrDefault(u => u.ID.Equals(model.OPTOMETRIST_ID) && u.USER_TYPE == 1L);   // get reference to the USER if found
            if (ValueIsNotFound(nameof(model.OPTOMETRIST_ID), attributeValueExists: Optometrist != null))
            {
                return false;
            }

            if (ValueIsMissing(nameof(model.BRANCH_IDENTIFIER), model.BRANCH_IDENTIFIER))
            {
                return false;
            }

            if (ValueIsNotFound(nameof(model.BRANCH_IDENTIFIER), attributeValueExists: db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
            {
                return false;
            }

            // The dates are turned into strings so the same missing-value check applies to them;
            // an absent date passes null.
            if (ValueIsMissing(nameof(model.RXDATE), attributeValue: model.RXDATE.HasValue ? model.RXDATE.Value.ToString() : null))
            {
                return false;
            }

            if (ValueIsMissing(nameof(model.EXPIRY_DATE), attributeValue: model.EXPIRY_DATE.HasValue ? model.EXPIRY_DATE.Value.ToString() : null))
            {
                return false;
            }

            // Both dates are known to have values at this point, so .Value cannot throw; equal
            // dates are accepted.
            if (model.EXPIRY_DATE.Value < model.RXDATE.Value)
            {
                error = new ErrorMessageLocal { Code = "835", Message = @"EXPIRY_DATE cannot be older than RXDATE!" };
                return false;
            }

            // Barcodes are optional: an empty or null barcode skips the lookup, while a barcode
            // that is given but not found fails validation.
            if (!string.IsNullOrEmpty(model.LEFT_LENS_BARCODE))
            {
                LeftLens = db.SPECLENSES.FirstOrDefault(b => b.BARCODE.Equals(model.LEFT_LENS_BARCODE));
                if (ValueIsNotFound(attributeName: nameof(model.LEFT_LENS_BARCODE), attributeValueExists: LeftLens != null))
                {
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(model.RIGHT_LENS_BARCODE))
            {
                RightLens = db.SPECLENSES.FirstOrDefault(b => b.BARCODE.Equals(model.RIGHT_LENS_BARCODE));
                if (ValueIsNotFound(attributeName: nameof(model.RIGHT_LENS_BARCODE), attributeValueExists: RightLens != null))
                {
                    return false;
                }
            }

            // At most one eye-only flag may be set; both false means a prescription for both eyes.
            if (model.LEFT_EYE_ONLY && model.RIGHT_EYE_ONLY)
            {
                error = new ErrorMessageLocal { Code = "836", Message = @"RIGHT_EYE_ONLY and LEFT_EYE_ONLY cannot both be TRUE!" };
                return false;
            }

            // The reference code controller shares this request's context and is disposed when the
            // block ends; each prism type is checked only when it is supplied.
            using (var staticReferenceCodeController = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                if (!String.IsNullOrEmpty(model.LEFT_HPRISM_TYPE))
                {
                    if (ValueIsNotAllowed(nameof(model.LEFT_HPRISM_TYPE), staticReferenceCodeController.GetHPrismTypes(model.LEFT_HPRISM_TYPE).Any()))
                    {
                        return false;
                    }
                }

                if (!String.IsNullOrEmpty(model.LEFT_VPRISM_TYPE))
                {
                    if (ValueIsNotAllowed(nameof(model.LEFT_VPRISM_TYPE), staticReferenceCodeController.GetVPrismTypes(model.LEFT_VPRISM_TYPE).Any()))
                    {
                        return false;
                    }
                }

                if (!String.IsNullOrEmpty(model.RIGHT_HPRISM_TYPE))
                {
                    if (ValueIsNotAllowed(nameof(model.RIGHT_HPRISM_TYPE), staticReferenceCodeController.GetHPrismTypes(model.RIGHT_HPRISM_TYPE).Any()))
                    {
                        return false;
                    }
                }

                if (!String.IsNullOrEmpty(model.RIGHT_VPRISM_TYPE))
                {
                    if (ValueIsNotAllowed(nameof(model.RIGHT_VPRISM_TYPE), staticReferenceCodeController.GetVPrismTypes(model.RIGHT_VPRISM_TYPE).Any()))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies model values onto the entity. POST fills every field, while PATCH touches only
        /// the edit stamp and the PD fields, so the PATCH branch can safely receive a model where
        /// every other field is empty.
        /// </summary>
        private void Transfer(SpectacleLensRxModel spectacleLensRxModel, SPECTACLE_RX spectacleRx, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.POST))
            {
                spectacleRx.DATE_ADDED = GetLanlazoAddEditDate();
                spectacleRx.USER_ADDED = Username;
                spectacleRx.USER_EDITED = null;
                spectacleRx.DATE_EDITED = default(DateTime?);
                spectacleRx.BRANCH_IDENTIFIER = spectacleLensRxModel.BRANCH_IDENTIFIER;
                spectacleRx.COMMENT = spectacleLensRxModel.COMMENT;
                spectacleRx.EXPIRY_DATE = spectacleLensRxModel.EXPIRY_DATE;

                // With RIGHT_EYE_ONLY set, none of the left-eye clinical fields are copied and
                // they stay at the new entity's defaults; the right side below mirrors this for
                // LEFT_EYE_ONLY.
                if (!spectacleLensRxModel.RIGHT_EYE_ONLY)
                {
                    spectacleRx.LEFT_ADD = spectacleLensRxModel.LEFT_ADD;
                    spectacleRx.LEFT_AXIS = spectacleLensRxModel.LEFT_AXIS;
                    spectacleRx.LEFT_CYLINDER = spectacleLensRxModel.LEFT_CYLINDER;
                    spectacleRx.LEFT_HPRISM = spectacleLensRxModel.LEFT_HPRISM;
                    spectacleRx.LEFT_HPRISM_TYPE = spectacleLensRxModel.LEFT_HPRISM_TYPE;
                    spectacleRx.LEFT_INTADD = spectacleLensRxModel.LEFT_INTADD;
                    spectacleRx.LEFT_LENSCODE = spectacleLensRxModel.LEFT_LENS_BARCODE;
                    spectacleRx.LEFT_LENS_DESCRIPTION = LeftLens?.DESCRIPTION;
                    spectacleRx.LEFT_NEARPD = spectacleLensRxModel.LEFT_NEARPD;
                    spectacleRx.LEFT_PD = spectacleLensRxModel.LEFT_PD;
                    spectacleRx.LEFT_SPHERE = spectacleLensRxModel.LEFT_SPHERE;
                    spectacleRx.LEFT_VPRISM = spectacleLensRxModel.LEFT_VPRISM;
                    spectacleRx.LEFT_VPRISM_TYPE = spectacleLensRxModel.LEFT_VPRISM_TYPE;
                }

                // LEFT_EYE and RIGHT_EYE are always written as false on creation, whatever the
                // request contains.
                spectacleRx.LEFT_EYE = false;
                spectacleRx.LEFT_EYE_ONLY = spectacleLensRxModel.LEFT_EYE_ONLY;
                spectacleRx.PATIENTID = spectacleLensRxModel.PATIENT_ID;
                spectacleRx.PRACTICE_COMMENT = spectacleLensRxModel.PRACTICE_COMMENT;

                if (!spectacleLensRxModel.LEFT_EYE_ONLY)
                {
                    spectacleRx.RIGHT_ADD = spectacleLensRxModel.RIGHT_ADD;
                    spectacleRx.RIGHT_AXIS = spectacleLensRxModel.RIGHT_AXIS;
                    spectacleRx.RIGHT_CYLINDER = spectacleLensRxModel.RIGHT_CYLINDER;
                    spectacleRx.RIGHT_HPRISM = spectacleLensRxModel.RIGHT_HPRISM;
                    spectacleRx.RIGHT_HPRISM_TYPE = spectacleLensRxModel.RIGHT_HPRISM_TYPE;
                    spectacleRx.RIGHT_INTADD = spectacleLensRxModel.RIGHT_INTADD;
                    spectacleRx.RIGHT_LENSCODE = spectacleLensRxModel.RIGHT_LENS_BARCODE;
                    spectacleRx.RIGHT_LENS_DESCRIPTION = RightLens?.DESCRIPTION;
                    spectacleRx.RIGHT_NEARPD = spectacleLensRxModel.RIGHT_NEARPD;
                    spectacleRx.RIGHT_PD = spectacleLensRxModel.RIGHT_PD;
                    spectacleRx.RIGHT_SPHERE = spectacleLensRxModel.RIGHT_SPHERE;
                    spectacleRx.RIGHT_VPRISM = spectacleLensRxModel.RIGHT_VPRISM;
                    spectacleRx.RIGHT_VPRISM_TYPE = spectacleLensRxModel.RIGHT_VPRISM_TYPE;
                }

                spectacleRx.RIGHT_EYE = false;
                spectacleRx.RIGHT_EYE_ONLY = spectacleLensRxModel.RIGHT_EYE_ONLY;
                spectacleRx.RXDATE = spectacleLensRxModel.RXDATE;
                // Stores the optometrist's IDENTIFIER, not the numeric OPTOMETRIST_ID sent in the
                // request.
                spectacleRx.USER_IDENTIFIER = Optometrist.IDENTIFIER;
            }
            else
            {
                spectacleRx.DATE_EDITED = GetLanlazoAddEditDate();
                spectacleRx.USER_EDITED = Username;

                // The PATCH branch uses the stored eye-only flags and treats null as false, so a
                // PD change for the excluded eye is ignored without any error.
                if (!spectacleRx.RIGHT_EYE_ONLY.GetValueOrDefault())
                {
                    spectacleRx.LEFT_NEARPD = spectacleLensRxModel.LEFT_NEARPD;
                    spectacleRx.LEFT_PD = spectacleLensRxModel.LEFT_PD;
                }

                if (!spectacleRx.LEFT_EYE_ONLY.GetValueOrDefault())
                {
                    spectacleRx.RIGHT_NEARPD = spectacleLensRxModel.RIGHT_NEARPD;
                    spectacleRx.RIGHT_PD = spectacleLensRxModel.RIGHT_PD;
                }
            }
        }

        internal override bool ResourceExists(long key)
        {
            return (db.SPECTACLE_RX.Any(e => e.ID.Equals(key)));
        }

        /// <summary>
        /// The cast throws InvalidCastException if the record passed in is not a SPECTACLE_RX.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            return ((SPECTACLE_RX)record).ID;
        }
    }
}
