/*
 * Handles OData create, replace and partial update of examination records. All three verbs go
 * through ProcessRequest, which authenticates first. For a create it validates a full model, then
 * inserts the examination and a linked EXAMINATION_CLENS row in one transaction. For a replace or
 * update it loads the stored row, rejects it if locked or finalised, rebuilds a model with
 * Transform, applies the request Delta to that model and copies the result back with Transfer. The
 * inherited error field holds the code and message that the BadRequest exceptions report, and
 * ResourceExists and GetRecordId answer base-class hooks from the EXAMINATIONs set.
 */
#region Using Directives

using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Common.ErrorHandling;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Newtonsoft.Json;
using SolneLia.Models;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using Microsoft.OData.Edm;
using SolneLia.Utils;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core;

#endregion

namespace SolneLia.Controllers
{
    /// <summary>
    /// Defines only POST, PUT and PATCH/MERGE actions, and all three share one pipeline, so
    /// authentication, locking and audit stamping stay identical across them.
    /// </summary>
    public class ExaminationController : BaseODataController
    {
        #region Methods

        // POST odata/Examination
        public async Task<IHttpActionResult> Post(ExaminationModel model)
        {
            // A create has no existing key or delta, so key is 0 and only the posted model is
            // supplied.
            return await ProcessRequest(0,
                            null,
                            model,
                            HttpMethodType.Post)
                            .ConfigureAwait(false);
        }

        // PUT odata/Examination(5)
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<ExaminationModel> delta)
        {
            // A replace gets no model from the body; ProcessRequest rebuilds one from the stored
            // row and applies the delta to it.
            return await ProcessRequest(key, 
                            delta, 
                            null, 
                            HttpMethodType.Put)
                            .ConfigureAwait(false);
        }

        // PATCH/MERGE odata/Examination(5)
        [System.Web.Http.AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<ExaminationModel> delta)
        {
            // Follows the same path as Put, except that only the properties present in the request
            // are applied to the rebuilt model.
            return await ProcessRequest(key, 
                            delta, 
                            null, 
                            HttpMethodType.Patch)
                            .ConfigureAwait(false);
        }

        /// <summary>
        /// Post returns from inside its own case once its transaction ends; Put and Patch break out
        /// of the switch and are persisted by the inherited SaveChangesAsync with the tracked
        /// entity.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, 
                            Delta<ExaminationModel> delta, 
                            ExaminationModel model,
                            HttpMethodType method)
        {
            // Authentication runs first, so an unauthorised caller never reaches validation or the
            // database.
            AuthenticateUser("002", method);
            
            // Filled by Transfer for Post; replaced by the loaded entity for Put and Patch.
            var examination = new EXAMINATION();

            switch (method)
            {
                case HttpMethodType.Post:
                    // Both checks throw with whatever code and message the error field holds at
                    // that point.
                    if (RequestIsInvalid(model))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }
                    // A null list of changed names is passed because a new record must supply
                    // every required field.
                    if (!ModelIsValid(model, null))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // Both inserts share one transaction, so an examination is never left saved
                    // without its EXAMINATION_CLENS row.
                    using (var dbTransaction = db.Database.BeginTransaction())
                    {
                        try
                        {
                            Transfer(model, examination, method);
                            db.EXAMINATIONs.Add(examination);
                            // This first save must come before the second insert because it
                            // assigns the generated examination.ID, which the linked row stores as
                            // EXAM_ID.
                            await db.SaveChangesAsync().ConfigureAwait(false);

                            var examinationClens = new EXAMINATION_CLENS
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                EXAM_ID = examination.ID
                            };
                            db.EXAMINATION_CLENS.Add(examinationClens);
                            await db.SaveChangesAsync().ConfigureAwait(false);

                            // The commit comes only after both saves succeed; any exception below
                            // rolls back both inserts.
                            dbTransaction.Commit();
                        }
                        catch (DbUpdateConcurrencyException e)
                        {
                            if (!ResourceExists(key))
                            {
                                return NotFound();
                            }

                            error = ErrorGeneratorLocal.AppendDbSaveException(e);
                            dbTransaction.Rollback();
                        }
                        catch (DbEntityValidationException e)
                        {
                            error = ErrorGeneratorLocal.AppendDbValidationException(e);
                            dbTransaction.Rollback();
                        }
                        catch (Exception e)
                        {
                            error = ErrorGeneratorLocal.AppendDbSaveException(e);
                            dbTransaction.Rollback();
                        }
                    }

                    // Reached on success and after a rolled-back failure alike; examination.ID is
                    // whatever the entity holds at that moment.
                    return GetActionResult(examination.ID, method);

                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    // Only the delta itself is checked here; the field-level ModelIsValid rules
                    // are not applied to updates.
                    if (RequestIsInvalid(delta))
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    // FindAsync looks up by primary key, and a missing record yields 404 before
                    // any lock or finalisation check.
                    examination = await db.EXAMINATIONs.FindAsync(key).ConfigureAwait(false);
                    if (examination == null)
                    {
                        return NotFound();
                    }
                                
                    await CheckRecordIsLockedAsync("EXAMINATION", key).ConfigureAwait(false);

                    // A null FINALISED counts as not finalised. Finalised examinations are
                    // rejected with code 880 before any field is changed.
                    if (examination.FINALISED.GetValueOrDefault())
                    {
                        throw ODataErrorException(HttpStatusCode.BadRequest, "880", "Examination is Finalised");
                    }
                        
                    // The delta is applied to a model built from the stored row rather than to the
                    // entity, so Transfer then decides which fields reach the database.
                    model = Transform(examination);

                    // Delta.Put overwrites every property, resetting those absent from the request
                    // to their defaults, whereas Delta.Patch copies only the properties the
                    // request set.
                    if (method.Equals(HttpMethodType.Put))
                    {
                        delta.Put(model);
                    }
                    else
                    {
                        delta.Patch(model);
                    }
                                
                    // On this path Transfer writes only the edit stamps and the DETAILS notes, so
                    // branch, patient, date, time and optometrist values in the delta never change
                    // the stored row.
                    Transfer(model, examination, method);
                    break;
            }

            return await SaveChangesAsync(key, examination, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, leaving later fields
        /// unchecked; changedPropertyNames is forwarded to each helper.
        /// </summary>
        private bool ModelIsValid(ExaminationModel model, IEnumerable<string> changedPropertyNames)
        {
            if (ValueIsMissing("OPTOMETRIST_ID", model.OPTOMETRIST_ID, changedPropertyNames))
            {
                return false;
            }

            // The optometrist must be an existing user whose USER_TYPE is 1; a user of any other
            // type fails this check.
            if (ValueIsNotFound("OPTOMETRIST_ID",
                            db.USERS.Any(u => u.ID.Equals(model.OPTOMETRIST_ID) && u.USER_TYPE.Equals(1L)),
                            changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsNotFound("BRANCH_IDENTIFIER",
                            db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)),
                            changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing("PATIENT_ID", model.PATIENT_ID, changedPropertyNames))
            {
                return false;
            }

            if (ValueIsNotFound("PATIENT_ID",
                            db.PATIENTs.Any(p => p.ID.Equals(model.PATIENT_ID)),
                            changedPropertyNames))
            {
                return false;
            }

            // EXAM_DATE is turned into a string so that the missing-value check sees null when the
            // date is absent.
            if (ValueIsMissing("EXAM_DATE", model.EXAM_DATE?.ToString(), changedPropertyNames))
            {
                return false;
            }

            if (ValueIsMissing("EXAM_TIME", model.EXAM_TIME, changedPropertyNames))
            {
                return false;
            }

            // Only the format is checked and the parsed value is discarded. The time must be a
            // 12-hour hour, minutes and an AM/PM designator under en-AU, so a 24-hour value such
            // as "14:30" is rejected.
            if (DateTime.TryParseExact(model.EXAM_TIME, "hh:mm tt", new CultureInfo("en-AU"), DateTimeStyles.None, out var _) == false)
            {
                // Sets error here so that the thrown BadRequest reports EXAM_TIME as not allowed.
                error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("EXAM_TIME"));
                return false;
            }

            return true;
        }

        private ExaminationModel Transform(EXAMINATION examination)
        {
            // Rebuilds a request-shaped model from the entity. EXAM_DATE keeps only the date part
            // and needs a stored value, since .Value on a null nullable throws. OPTOMETRIST_ID is
            // looked up from USER_IDENTIFIER and falls back to 0 when no user matches, and a null
            // PATIENT_ID becomes -1.
            return new ExaminationModel
            {
                BRANCH_IDENTIFIER = examination.BRANCH_IDENTIFIER,
                DETAILS = new ExaminationDetails()
                {
                    ADVICE_MANAGEMENT_NOTE = examination.ADVICE_MANAGEMENT_NOTE,
                    COMPLAINT_NOTE = examination.COMPLAINT_NOTE,
                    COMPLETED = examination.COMPLETED,
                    GENERAL_HEALTH_NOTE = examination.GENERAL_HEALTH_NOTE,
                    PAST_OCULAR_HISTORY_NOTE = examination.PAST_OCULAR_HISTORY_NOTE,
                    FAMILY_OCULAR_HISTORY_NOTE = examination.FAMILY_OCULAR_HISTORY_NOTE
                },
                EXAM_DATE = new Date(examination.EXAM_DATE.Value.Year, examination.EXAM_DATE.Value.Month, examination.EXAM_DATE.Value.Day),
                EXAM_TIME = examination.EXAM_TIME,
                OPTOMETRIST_ID = (int) (db.USERS.FirstOrDefault(u => u.IDENTIFIER.Equals(examination.USER_IDENTIFIER))?.ID ?? 0),
                PATIENT_ID = examination.PATIENT_ID ?? -1
            };
        }

        private void Transfer(ExaminationModel model, 
                            EXAMINATION examination, 
                            HttpMethodType method)
        {
            // On create, every audit, flag and description field gets a starting value; an edit
            // only refreshes the edit date and user.
            if (method.Equals(HttpMethodType.Post))
            {
                examination.DATE_ADDED = GetLanlazoAddEditDate();
                examination.DATE_EDITED = null;
                examination.USER_ADDED = Username;
                examination.USER_EDITED = null;
                examination.EXAM_DESCRIPTION = "Comprehensive Examination";
                examination.EXAM_DESCRIPTION_ID = 1;
                examination.FINALISED = false;
                examination.RECALL_DONE = false;
                examination.REFERRAL_DONE = false;
                // Copies only year, month and day, so the stored date has a midnight time of day.
                examination.EXAM_DATE = new DateTime(model.EXAM_DATE.Value.Year, model.EXAM_DATE.Value.Month, model.EXAM_DATE.Value.Day);
                examination.EXAM_TIME = model.EXAM_TIME;
                examination.PATIENT_ID = model.PATIENT_ID;
                examination.BRANCH_IDENTIFIER = model.BRANCH_IDENTIFIER;
                // The model carries the optometrist's numeric ID, but the entity stores the user's
                // IDENTIFIER; ModelIsValid has already confirmed that such a user exists before
                // Post reaches this line.
                examination.USER_IDENTIFIER = db.USERS.FirstOrDefault(u => u.ID.Equals(model.OPTOMETRIST_ID)).IDENTIFIER;
                examination.DRIVES_WITH_RX = false;
                examination.DRIVES_WITHOUT_RX = false;
                examination.DOES_NOT_DRIVE = false;
                examination.PERRLA = false;
                examination.NO_RAPD = false;
                examination.RETINAL_IMAGE_TAKEN = false;
                examination.DILATED_FUNDUS_INFORMED_CONSENT = false;
                examination.FUSIONAL_RESERVES_AIDED = false;
                examination.FUSIONAL_RESERVES_UNAIDED = false;
                examination.ExamWRITER = false;
            }
            else
            {
                examination.DATE_EDITED = GetLanlazoAddEditDate();
                examination.USER_EDITED = Username;
            }

            // Without DETAILS there are no notes to copy, so only the stamps above are applied.
            if (model.DETAILS == null) 
                return;

            // Patch treats a null note or a null COMPLETED as leaving the stored value unchanged.
            if (method.Equals(HttpMethodType.Patch))
            {
                if (model.DETAILS.ADVICE_MANAGEMENT_NOTE != null)
                {
                    examination.ADVICE_MANAGEMENT_NOTE = model.DETAILS.ADVICE_MANAGEMENT_NOTE;
                }

                if (model.DETAILS.COMPLAINT_NOTE != null)
                {
                    examination.COMPLAINT_NOTE = model.DETAILS.COMPLAINT_NOTE;
                }

                if (model.DETAILS.COMPLETED.HasValue)
                {
                    examination.COMPLETED = model.DETAILS.COMPLETED;
                }

                if (model.DETAILS.GENERAL_HEALTH_NOTE != null)
                {
                    examination.GENERAL_HEALTH_NOTE = model.DETAILS.GENERAL_HEALTH_NOTE;
                }
                if (model.DETAILS.PAST_OCULAR_HISTORY_NOTE != null)
                {
                    examination.PAST_OCULAR_HISTORY_NOTE = model.DETAILS.PAST_OCULAR_HISTORY_NOTE;
                }
                if (model.DETAILS.FAMILY_OCULAR_HISTORY_NOTE != null)
                {
                    examination.FAMILY_OCULAR_HISTORY_NOTE = model.DETAILS.FAMILY_OCULAR_HISTORY_NOTE;
                }
            }
            else
            {
                // Post and Put assign every note directly, so a null in the model clears the
                // stored value.
                examination.ADVICE_MANAGEMENT_NOTE = model.DETAILS.ADVICE_MANAGEMENT_NOTE;
                examination.COMPLAINT_NOTE = model.DETAILS.COMPLAINT_NOTE;
                examination.COMPLETED = model.DETAILS.COMPLETED;
                examination.GENERAL_HEALTH_NOTE = model.DETAILS.GENERAL_HEALTH_NOTE;
                examination.PAST_OCULAR_HISTORY_NOTE = model.DETAILS.PAST_OCULAR_HISTORY_NOTE;
                examination.FAMILY_OCULAR_HISTORY_NOTE = model.DETAILS.FAMILY_OCULAR_HISTORY_NOTE;
            }
        }

        internal override bool ResourceExists(long key)
        {
            // Existence is tested by ID alone, with no lock or finalisation filter.
            return db.EXAMINATIONs.Any(e => e.ID == key);
        }

        internal override long GetRecordId(object record)
        {
            // The cast requires record to be an EXAMINATION; any other type throws
            // InvalidCastException.
            return ((EXAMINATION) record).ID;
        }

        #endregion
    }
}
