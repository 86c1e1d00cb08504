/*
 * Handles an OData POST that marks a batch of patient recalls as sent. Each listed recall is
 * loaded, checked for a lock and validated, then stamped with the editing user, run date, sent
 * date and channel. Its patient's next pending "Subsequent" recall then gets a due date counted
 * from that run date. Per-record failures are collected, and the changes are saved only when no
 * record failed. Validation reports its failure through the inherited shared `error` field, which
 * Post then tags with the record ID.
 */
using SolneLia.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    public class PatientRecallsBatchController : BaseODataController
    {
        public async Task<IHttpActionResult> Post(PatientRecallsBatchModel batch)
        {
            AuthenticateUser("035", Common.Utils.Http.HttpMethodType.Post);
            if (RequestIsInvalid(batch))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            // A single entry here blocks the save for the whole batch.
            var errors = new List<ErrorMessageLocal>();
            foreach (var patientRecallModel in batch.PATIENT_RECALLS)
            {
                var patientRecall = await db.PATIENT_RECALLS.FindAsync(patientRecallModel.ID).ConfigureAwait(false);
                if (patientRecall == null)
                {
                    // The record is not found, so its ID is kept in the error list and the loop
                    // moves on to the next record.
                    error = ErrorGeneratorLocal.GetErrorFromBase(Common.ErrorHandling.ErrorGenerator.ValueIsNotFound("ID", patientRecallModel.ID));
                    error.ID = patientRecallModel.ID;
                    errors.Add(error);
                }
                else
                {
                    await CheckRecordIsLockedAsync("PATIENT_RECALLS", patientRecallModel.ID).ConfigureAwait(false);
                    // On failure, the validator leaves its reason in the shared error field, which
                    // the else branch tags with this ID.
                    if (ModelIsValidAsync(patientRecallModel, patientRecall))
                    {
                        patientRecall.DATE_EDITED = GetLanlazoAddEditDate();
                        patientRecall.USER_EDITED = Username;
                        // Validation has already rejected a missing DATE_RUN or DATE_SENT, so
                        // `.Value` has a value here; `.Date` drops the time part.
                        patientRecall.DATE_RUN = patientRecallModel.DATE_RUN.Value.Date;
                        patientRecall.DATE_SENT = patientRecallModel.DATE_SENT.Value.Date;
                        patientRecall.SENT_VIA = patientRecallModel.SENT_VIA;
                        // This must run after DATE_RUN is assigned, because the next recall's due
                        // date is counted from it.
                        UpdateNextRecall(patientRecall);
                    }
                    else
                    {
                        error.ID = patientRecallModel.ID;
                        errors.Add(error);
                    }
                }
            }
            return await SaveChangesAsync(errors).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks run in order, and the first failure stores a coded error and returns false.
        /// </summary>
        private bool ModelIsValidAsync(PatientRecallInfo model, PATIENT_RECALLS recall)
        {
            if (RequestIsInvalid(model))
                return false;

            if (recall.DATE_SENT != null)
            {
                error = new ErrorMessageLocal { ID = model.ID, Code = "830", Message = "Recall has already been sent!" };
                return false;
            }

            if (recall.DATE_DUE == null)
            {
                error = new ErrorMessageLocal { ID = model.ID, Code = "831", Message = "Recall must have a DATE_DUE!" };
                return false;
            }

            if (ValueIsMissing("DATE_RUN", model.DATE_RUN?.ToString())) return false;
            // A DATE_RUN equal to DATE_DUE passes; only an earlier one fails.
            if (model.DATE_RUN.Value < recall.DATE_DUE.Value)
            {
                error = new ErrorMessageLocal { ID = model.ID, Code = "832", Message = "DATE_RUN must be greater or equal to recall DATE_DUE!" };
                return false;
            }

            if (ValueIsMissing("DATE_SENT", model.DATE_SENT?.ToString())) return false;
            if (ValueIsMissing("SENT_VIA", model.SENT_VIA)) return false;

            using (var referenceCodeController = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                // SENT_VIA must match at least one contact method flagged IS_RECALLINT; no matches
                // counts as not allowed.
                if (ValueIsNotAllowed("SENT_VIA",
                        referenceCodeController.GetContactMethods(model.SENT_VIA).Any(s => s.IS_RECALLINT))) return false;
            }

            return true;
        }

        private void UpdateNextRecall(PATIENT_RECALLS recall)
        {
            // Takes the lowest-ID "Subsequent" recall of the same patient that has no due date
            // yet. With NOMONTHS of 6, DATE_DUE falls six months after DATE_RUN; a null NOMONTHS
            // gives zero, so DATE_DUE equals DATE_RUN.
            var nextRecall = db.PATIENT_RECALLS.Where(r => r.PATIENTID == recall.PATIENTID && r.RECALL_TYPE.Equals("Subsequent") && r.DATE_DUE == null).OrderBy(r => r.ID).FirstOrDefault();
            if (nextRecall != null)
                nextRecall.DATE_DUE = recall.DATE_RUN.Value.AddMonths((int)nextRecall.NOMONTHS.GetValueOrDefault());
        }

        private async Task<IHttpActionResult> SaveChangesAsync(List<ErrorMessageLocal> errors)
        {
            // Clears any leftover per-record error so that it alone does not trigger the throw
            // below.
            error = null;
            var result = new BatchResult();
            // With errors, nothing is saved and the reply carries SUCCESS false and the failure
            // count.
            if (!errors.Any())
            {
                try
                {
                    await db.SaveChangesAsync().ConfigureAwait(false);
                }
                catch (DbEntityValidationException ex) { error = ErrorGeneratorLocal.AppendDbValidationException(ex); }
                catch (Exception ex) { error = ErrorGeneratorLocal.AppendDbSaveException(ex); }
            }
            else
            {
                result.SUCCESS = false;
                result.FAILED = errors.Count;
            }

            // Only a save failure reaches this throw, since error was cleared above.
            if (error != null)
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            // ERRORS is the list serialized as a JSON string, an empty array when all records
            // succeeded.
            result.ERRORS = JsonConvert.SerializeObject(errors);
            return Content(HttpStatusCode.Accepted, result);
        }
    }
}
