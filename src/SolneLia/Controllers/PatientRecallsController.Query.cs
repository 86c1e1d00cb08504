/*
 * Lists patient recalls that are due and not yet sent. GetPatientRecalls checks access under code
 * "035" for a read. It then joins PATIENT_RECALLS to RECALLS on the recall identifier and keeps
 * the unsent rows due by the given date, in ID order. Each result also carries, as SentRecalls,
 * every recall already sent to the same patient, so the patient's history arrives next to what is
 * due.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System;
using System.Linq;

namespace SolneLia.Controllers
{
    public partial class PatientRecallsController
    {
        /// <summary>
        /// Get the patient recalls that have not been sent yet and are due on or before the given date
        /// </summary>
        /// <route>/ODataRoutePrefix/PatientRecalls?dateDue=2020-12-31</route>
        /// <param name="dateDue">The cut-off: only recalls with a DATE_DUE on or before it are returned</param>
        /// <response code="200">OK - Request has succeeded.</response>
        public IQueryable<PatientRecallsModel> GetPatientRecalls(DateTime dateDue)
        {
            // This runs at call time. The dateDue filter itself applies only when the query is
            // enumerated.
            AuthenticateUser("035", HttpMethodType.Get);

            // The inner join drops any patient recall whose RECALLIDENT has no RECALLS row, and an
            // identifier present twice in RECALLS yields the patient recall twice. The cut-off is
            // inclusive: a recall due exactly at dateDue is returned and one due later is not. A
            // null DATE_DUE never qualifies.
            return from pr in db.PATIENT_RECALLS
                   join r in db.RECALLS on pr.RECALLIDENT equals r.IDENTIFIER
                   where !pr.DATE_SENT.HasValue && pr.DATE_DUE.HasValue && pr.DATE_DUE <= dateDue
                   orderby pr.ID ascending
                   select new PatientRecallsModel
                   {
                       // DESCRIPTION and EMAIL_SUBJECT come from the joined RECALLS row; the rest
                       // comes from the patient recall. SentRecalls uses the same join and
                       // requires a non-null PATIENTID, so a due recall with no patient gets an
                       // empty history.
                       ID = pr.ID,
                       DATE_ADDED = pr.DATE_ADDED,
                       USER_ADDED = pr.USER_ADDED,
                       DATE_EDITED = pr.DATE_EDITED,
                       USER_EDITED = pr.USER_EDITED,
                       DATE_DUE = pr.DATE_DUE,
                       PATIENT_ID = pr.PATIENTID,
                       RECALL_TYPE = pr.RECALL_TYPE,
                       SUB_RECALL_ID = pr.SUB_RECALL_ID,
                       RECALL_COMMENT = pr.RECALL_COMMENT,
                       IDENTIFIER = pr.RECALLIDENT,
                       DESCRIPTION = r.DESCRIPTION,
                       NO_MONTHS = (int?)pr.NOMONTHS,
                       EMAIL_SUBJECT = r.EMAIL_SUBJECT,
                       BRANCH_IDENTIFIER = pr.BRANCH_IDENTIFIER,
                       // The recalls already sent to the same patient, mapped as in Sent()
                       SentRecalls = from spr in db.PATIENT_RECALLS
                                     join sr in db.RECALLS on spr.RECALLIDENT equals sr.IDENTIFIER
                                     where spr.PATIENTID != null && spr.PATIENTID == pr.PATIENTID && spr.DATE_SENT.HasValue
                                     orderby spr.ID ascending
                                     select new SentRecallsModel
                                     {
                                         // Unlike the outer rows, these carry DATE_RUN, DATE_SENT
                                         // and SENT_VIA but no EMAIL_SUBJECT.
                                         ID = spr.ID,
                                         DATE_ADDED = spr.DATE_ADDED,
                                         DATE_EDITED = spr.DATE_EDITED,
                                         USER_ADDED = spr.USER_ADDED,
                                         USER_EDITED = spr.USER_EDITED,
                                         BRANCH_IDENTIFIER = spr.BRANCH_IDENTIFIER,
                                         DATE_RUN = spr.DATE_RUN,
                                         DATE_SENT = spr.DATE_SENT,
                                         DESCRIPTION = sr.DESCRIPTION,
                                         IDENTIFIER = spr.RECALLIDENT,
                                         NO_MONTHS = (int?)spr.NOMONTHS,
                                         PATIENT_ID = spr.PATIENTID,
                                         RECALL_COMMENT = spr.RECALL_COMMENT,
                                         RECALL_TYPE = spr.RECALL_TYPE,
                                         SENT_VIA = spr.SENT_VIA,
                                         SUB_RECALL_ID = spr.SUB_RECALL_ID
                                     }
                   };
        }
    }
}
