/*
 * Exposes patient interest records over OData, with one controller for reads and another for
 * creating records. Reads project PATIENT_INTERESTS rows into PatientInterestsModel, and the keyed
 * read narrows that same query by patient. A post runs ModelIsValid, then Transfer, adds the
 * entity and passes it to SaveChangesAsync. Both controllers call AuthenticateUser before reading
 * data, the keyed read doing so through GetPatientInterests.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class PatientInterestsController : BaseODataController
    {
        public IQueryable<PatientInterestsModel> GetPatientInterests()
        {
            AuthenticateUser("023", HttpMethodType.Get);
            // Returns an unexecuted query, so Get can add a filter that is composed into it.
            return db.PATIENT_INTERESTS
                .Select(p => new PatientInterestsModel
                {
                    ID = p.ID,
                    DATE_ADDED = p.DATE_ADDED,
                    DATE_EDITED = p.DATE_EDITED,
                    INTEREST_NAME = p.INTEREST_NAME,
                    PATIENT_ID = p.PATIENT_ID,
                    USER_ADDED = p.USER_ADDED,
                    USER_EDITED = p.USER_EDITED
                });
        }

        public IQueryable<PatientInterestsModel> Get([FromODataUri] long key)
        {
            // The key is matched against PATIENT_ID, not the record ID, so this returns every
            // interest of one patient. A null PATIENT_ID counts as 0, so key 0 returns rows with
            // no patient.
            return GetPatientInterests().Where(pi => (pi.PATIENT_ID ?? 0).Equals(key));
        }
    }

    public class PatientInterestController : BaseODataController
    {
        public async Task<IHttpActionResult> Post(PatientInterestModel model)
        {
            AuthenticateUser("023", HttpMethodType.Post);

            if (!ModelIsValid(model))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            var patientInterest = new PATIENT_INTERESTS();
            Transfer(model, patientInterest);
            db.PATIENT_INTERESTS.Add(patientInterest);
            return await SaveChangesAsync(0, patientInterest, HttpMethodType.Post).ConfigureAwait(false);
        }

        private bool ModelIsValid(PatientInterestModel model)
        {
            // Checks stop at the first failure, and PATIENT_ID must pass the missing check before
            // .Value is read in the lookups below.
            if (RequestIsInvalid(model))
                return false;

            if (ValueIsMissing("PATIENT_ID", model.PATIENT_ID?.ToString()))
                return false;
            if (ValueIsNotFound("PATIENT_ID", db.PATIENTs.Any(p => p.ID.Equals(model.PATIENT_ID.Value))))
                return false;

            if (ValueIsMissing("INTEREST_NAME", model.INTEREST_NAME))
                return false;
            if (ValueIsNotFound("INTEREST_NAME", db.INTERESTS.Any(p => p.NAME.Equals(model.INTEREST_NAME))))
                return false;

            // Rejects a second row with the same patient and interest name.
            if (ValueExists("Patient INTEREST_NAME", db.PATIENT_INTERESTS
                .Any(u => (u.PATIENT_ID ?? 0).Equals(model.PATIENT_ID.Value)
                       && u.INTEREST_NAME.Equals(model.INTEREST_NAME))))
                return false;

            return true;
        }

        private void Transfer(PatientInterestModel patientInterestModel, PATIENT_INTERESTS patientInterest)
        {
            // A new record gets the current user and add date, with its edit fields left null.
            patientInterest.DATE_ADDED = GetLanlazoAddEditDate();
            patientInterest.USER_ADDED = Username;
            patientInterest.USER_EDITED = null;
            patientInterest.DATE_EDITED = null;

            patientInterest.PATIENT_ID = patientInterestModel.PATIENT_ID;
            patientInterest.INTEREST_NAME = patientInterestModel.INTEREST_NAME;
        }

        /// <summary>
        /// Matches on record ID, unlike the keyed read, which matches on patient ID.
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            return db.PATIENT_INTERESTS.Any(e => e.ID == key);
        }

        internal override long GetRecordId(object record)
        {
            return ((PATIENT_INTERESTS) record).ID;
        }
    }
}
