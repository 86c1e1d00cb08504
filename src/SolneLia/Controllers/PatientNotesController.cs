/*
 * Lists patient notes read-only: GetPatientNotes authenticates and projects each PATIENT_NOTE row
 * into a PatientNotesModel, and Get filters that query by patient.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;

namespace SolneLia.Controllers
{
    public class PatientNotesController : BaseODataController
    {
        public IQueryable<PatientNotesModel> GetPatientNotes()
        {
            AuthenticateUser("053", HttpMethodType.GET);

            // The query is deferred and runs only when the result is enumerated.
            var q = from p in db.PATIENT_NOTE
                    select new PatientNotesModel()
                    {
                        ID = p.ID,
                        DATE_ADDED = p.DATE_ADDED,
                        DATE_EDITED = p.DATE_EDITED,
                        NOTE = p.NOTE,
                        NOTE_DATE = p.NOTE_DATE,
                        BRANCH_IDENTIFIER = p.BRANCH_IDENTIFIER,
                        PATIENT_ID = p.PATIENTID,
                        DESCRIPTION = p.DESCRIPTION,
                        USER_ADDED = p.USER_ADDED,
                        USER_EDITED = p.USER_EDITED,
                    };

            return q;
        }

        // GET: odata/PatientNotes/5
        public IQueryable<PatientNotesModel> Get([FromODataUri] long key)
        {
            // The key here is a patient ID, not a note ID, so Get returns every note for that
            // patient. A null PATIENT_ID counts as 0, so key 0 also matches notes that have no
            // patient.
            return GetPatientNotes().Where(pi => (pi.PATIENT_ID ?? 0L).Equals(key));
        }
    }
}
