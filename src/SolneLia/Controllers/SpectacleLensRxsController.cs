/*
 * Serves spectacle lens prescription records as a read-only OData resource. GetSpectacleLensRxs
 * runs a user check, then builds a deferred query that joins each prescription row to its user,
 * drops rows without a prescription date and projects the result into SpectacleLensRxsModel.
 * Get(key) reuses that same query and narrows it to one ID, so the single-record route gets the
 * same check, join, date filter and null defaults as the collection route.
 */
using System.Linq;
using System.Web.Http;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    /// <summary>
    /// The db context and AuthenticateUser are used here without being declared in this class, so
    /// they come from BaseODataController.
    /// </summary>
    public class SpectacleLensRxsController : BaseODataController
    {
        /// <summary>
        /// The query comes back unexecuted, so Get can add further conditions that run as part of
        /// one database query instead of filtering rows in memory.
        /// </summary>
        public IQueryable<SpectacleLensRxsModel> GetSpectacleLensRxs()
        {
            // The check comes before the query is built and runs on every call, including calls
            // made through Get. The code string and the GET method are passed unchanged.
            AuthenticateUser("042", HttpMethodType.Get);
            // Because this is an inner join, a prescription whose USER_IDENTIFIER matches no user
            // is left out, and it appears once for each matching user. Rows with a null RXDATE are
            // also excluded, so undated prescriptions never show up on either route.
            IQueryable<SpectacleLensRxsModel> spectacleLensRx = from spectacleLensRxsModel in db.SPECTACLE_RX
                                                                join u in db.USERS on spectacleLensRxsModel.USER_IDENTIFIER equals u.IDENTIFIER
                                                                where spectacleLensRxsModel.RXDATE != null
                                                                select new SpectacleLensRxsModel
                                                                {
                                                                    // Nullable columns get defaults here. A row with
                                                                    // PATIENTID null and RIGHT_EYE_ONLY null comes out
                                                                    // with PATIENT_ID 0 and RIGHT_EYE_ONLY false, so a
                                                                    // missing patient and patient 0 look the same. The
                                                                    // LENSCODE columns fill the *_LENS_BARCODE
                                                                    // properties, and OPTOMETRIST_ID takes the joined
                                                                    // user's ID rather than a column of the prescription
                                                                    // row.
                                                                    ID = spectacleLensRxsModel.ID,
                                                                    BRANCH_IDENTIFIER = spectacleLensRxsModel.BRANCH_IDENTIFIER,
                                                                    COMMENT = spectacleLensRxsModel.COMMENT,
                                                                    DATE_ADDED = spectacleLensRxsModel.DATE_ADDED,
                                                                    DATE_EDITED = spectacleLensRxsModel.DATE_EDITED,
                                                                    EXPIRY_DATE = spectacleLensRxsModel.EXPIRY_DATE,
                                                                    LEFT_ADD = spectacleLensRxsModel.LEFT_ADD,
                                                                    LEFT_AXIS = spectacleLensRxsModel.LEFT_AXIS,
                                                                    LEFT_CYLINDER = spectacleLensRxsModel.LEFT_CYLINDER,
                                                                    LEFT_EYE_ONLY = spectacleLensRxsModel.LEFT_EYE_ONLY ?? false,
                                                                    LEFT_LENS_BARCODE = spectacleLensRxsModel.LEFT_LENSCODE,
                                                                    LEFT_LENS_DESCRIPTION = spectacleLensRxsModel.LEFT_LENS_DESCRIPTION,
                                                                    LEFT_NEARPD = spectacleLensRxsModel.LEFT_NEARPD,
                                                                    LEFT_HPRISM = spectacleLensRxsModel.LEFT_HPRISM,
                                                                    LEFT_HPRISM_TYPE = spectacleLensRxsModel.LEFT_HPRISM_TYPE,
                                                                    LEFT_INTADD = spectacleLensRxsModel.LEFT_INTADD,
                                                                    LEFT_PD = spectacleLensRxsModel.LEFT_PD,
                                                                    LEFT_SPHERE = spectacleLensRxsModel.LEFT_SPHERE,
                                                                    LEFT_VPRISM = spectacleLensRxsModel.LEFT_VPRISM,
                                                                    LEFT_VPRISM_TYPE = spectacleLensRxsModel.LEFT_VPRISM_TYPE,
                                                                    OPTOMETRIST_ID = u.ID,
                                                                    PATIENT_ID = spectacleLensRxsModel.PATIENTID ?? 0,
                                                                    PRACTICE_COMMENT = spectacleLensRxsModel.PRACTICE_COMMENT,
                                                                    RIGHT_ADD = spectacleLensRxsModel.RIGHT_ADD,
                                                                    RIGHT_AXIS = spectacleLensRxsModel.RIGHT_AXIS,
                                                                    RIGHT_CYLINDER = spectacleLensRxsModel.RIGHT_CYLINDER,
                                                                    RIGHT_EYE_ONLY = spectacleLensRxsModel.RIGHT_EYE_ONLY ?? false,
                                                                    RIGHT_HPRISM = spectacleLensRxsModel.RIGHT_HPRISM,
                                                                    RIGHT_HPRISM_TYPE = spectacleLensRxsModel.RIGHT_HPRISM_TYPE,
                                                                    RIGHT_INTADD = spectacleLensRxsModel.RIGHT_INTADD,
                                                                    RIGHT_LENS_BARCODE = spectacleLensRxsModel.RIGHT_LENSCODE,
                                                                    RIGHT_LENS_DESCRIPTION = spectacleLensRxsModel.RIGHT_LENS_DESCRIPTION,
                                                                    RIGHT_NEARPD = spectacleLensRxsModel.RIGHT_NEARPD,
                                                                    RIGHT_PD = spectacleLensRxsModel.RIGHT_PD,
                                                                    RIGHT_SPHERE = spectacleLensRxsModel.RIGHT_SPHERE,
                                                                    RIGHT_VPRISM = spectacleLensRxsModel.RIGHT_VPRISM,
                                                                    RIGHT_VPRISM_TYPE = spectacleLensRxsModel.RIGHT_VPRISM_TYPE,
                                                                    RXDATE = spectacleLensRxsModel.RXDATE,
                                                                    USER_ADDED = spectacleLensRxsModel.USER_ADDED,
                                                                    USER_EDITED = spectacleLensRxsModel.USER_EDITED
                                                                };

            // Nothing has run against the database yet. The query runs only when the result is
            // enumerated.
            return spectacleLensRx;
        }

        /// <summary>
        /// The key comes from the OData URI segment, for example the 5 in SpectacleLensRxs(5). A
        /// SingleResult is returned rather than a bare model.
        /// </summary>
        public SingleResult<SpectacleLensRxsModel> Get([FromODataUri] long key)
        {
            // The ID condition is applied to the projected model, so it becomes part of the same
            // composed query and keeps the date filter and the join. SingleResult wraps whatever
            // rows match, which is none when the ID is absent or has no RXDATE.
            return SingleResult.Create(GetSpectacleLensRxs().Where(e => e.ID.Equals(key)));
        }
    }
}
