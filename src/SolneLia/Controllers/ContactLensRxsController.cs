/*
 * Serves contact lens prescriptions as a read-only OData collection and as a single record looked
 * up by ID. GetContactLensRxs builds one deferred LINQ query that joins each prescription to its
 * user and flattens the row into ContactLensRxsModel. Get reuses that query, so both endpoints
 * share the same authentication call, join and mapping.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class ContactLensRxsController : BaseODataController
    {
        /// <summary>
        /// Get a collection of all ContactLensRxs in the database.
        /// <para>Only GET method is supported.</para>
        /// </summary>
        public IQueryable<ContactLensRxsModel> GetContactLensRxs()
        {
            // The check runs before the query is built, and the query itself is not executed until
            // the caller enumerates it.
            AuthenticateUser("041", HttpMethodType.GET);

            // This is an inner join, so a prescription whose USER_IDENTIFIER matches no
            // USERS.IDENTIFIER is left out of the results entirely, and OPTOMETRIST_ID receives
            // the user's numeric ID rather than the identifier stored on the prescription.
            return
                from contactLensRx in db.CONTACT_RX
                join u in db.USERS on contactLensRx.USER_IDENTIFIER equals u.IDENTIFIER
                select new ContactLensRxsModel()
                {
                    // Nullable eye-only flags become false and a null PATIENTID becomes 0, so the
                    // model never carries nulls for these three fields; the stored LENSCODE
                    // columns are exposed under the BARCODE names.
                    ID = contactLensRx.ID,
                    BRANCH_IDENTIFIER = contactLensRx.BRANCH_IDENTIFIER,
                    COMMENT = contactLensRx.COMMENT,
                    DATE_ADDED = contactLensRx.DATE_ADDED,
                    DATE_EDITED = contactLensRx.DATE_EDITED,
                    EXPIRY_DATE = contactLensRx.EXPIRY_DATE,
                    LEFT_ADD = contactLensRx.LEFT_ADD,
                    LEFT_AXIS = contactLensRx.LEFT_AXIS,
                    LEFT_BASE_CURVE_1 = contactLensRx.LEFT_BASE_CURVE_1,
                    LEFT_BASE_CURVE_2 = contactLensRx.LEFT_BASE_CURVE_2,
                    LEFT_BASE_CURVE_3 = contactLensRx.LEFT_BASE_CURVE_3,
                    LEFT_CYL = contactLensRx.LEFT_CYL,
                    LEFT_DIAMETER_1 = contactLensRx.LEFT_DIAMETER_1,
                    LEFT_DIAMETER_2 = contactLensRx.LEFT_DIAMETER_2,
                    LEFT_DIAMETER_3 = contactLensRx.LEFT_DIAMETER_3,
                    LEFT_DNHML = contactLensRx.LEFT_DNHML,
                    LEFT_EYE_ONLY = contactLensRx.LEFT_EYE_ONLY ?? false,
                    LEFT_LENS_BARCODE = contactLensRx.LEFT_LENSCODE,
                    LEFT_LENS_DESCRIPTION = contactLensRx.LEFT_LENS_DESCRIPTION,
                    LEFT_MONO_DN = contactLensRx.LEFT_MONO_DN,
                    LEFT_OPTIC_SIZE = contactLensRx.LEFT_OPTIC_SIZE,
                    LEFT_SPHERE = contactLensRx.LEFT_SPHERE,
                    LEFT_SPHERE2 = contactLensRx.LEFT_SPHERE2,
                    OPTOMETRIST_ID = u.ID,
                    PATIENT_ID = contactLensRx.PATIENTID ?? 0,
                    PRACTICE_COMMENT = contactLensRx.PRACTICE_COMMENT,
                    RIGHT_ADD = contactLensRx.RIGHT_ADD,
                    RIGHT_AXIS = contactLensRx.RIGHT_AXIS,
                    RIGHT_BASE_CURVE_1 = contactLensRx.RIGHT_BASE_CURVE_1,
                    RIGHT_BASE_CURVE_2 = contactLensRx.RIGHT_BASE_CURVE_2,
                    RIGHT_BASE_CURVE_3 = contactLensRx.RIGHT_BASE_CURVE_3,
                    RIGHT_CYL = contactLensRx.RIGHT_CYL,
                    RIGHT_DIAMETER_1 = contactLensRx.RIGHT_DIAMETER_1,
                    RIGHT_DIAMETER_2 = contactLensRx.RIGHT_DIAMETER_2,
                    RIGHT_DIAMETER_3 = contactLensRx.RIGHT_DIAMETER_3,
                    RIGHT_DNHML = contactLensRx.RIGHT_DNHML,
                    RIGHT_EYE_ONLY = contactLensRx.RIGHT_EYE_ONLY ?? false,
                    RIGHT_LENS_BARCODE = contactLensRx.RIGHT_LENSCODE,
                    RIGHT_LENS_DESCRIPTION = contactLensRx.RIGHT_LENS_DESCRIPTION,
                    RIGHT_MONO_DN = contactLensRx.RIGHT_MONO_DN,
                    RIGHT_OPTIC_SIZE = contactLensRx.RIGHT_OPTIC_SIZE,
                    RIGHT_SPHERE = contactLensRx.RIGHT_SPHERE,
                    RIGHT_SPHERE2 = contactLensRx.RIGHT_SPHERE2,
                    RXDATE = contactLensRx.RXDATE,
                    USER_ADDED = contactLensRx.USER_ADDED,
                    USER_EDITED = contactLensRx.USER_EDITED
                };
        }

        /// <summary>
        /// Get a single ContactLensRx by ID.
        /// <para>Only GET method is supported.</para>
        /// </summary>
        public SingleResult<ContactLensRxsModel> Get([FromODataUri] long key)
        {
            // Filtering the shared query keeps the same join and authentication for single reads,
            // and SingleResult wraps the possibly empty query without reading any row here.
            return SingleResult.Create(GetContactLensRxs().Where(e => e.ID.Equals(key)));
        }
    }
}
