/*
 * Serves the branch list. GetBranches checks access under code "001" for a read. It then returns a
 * deferred query that projects each BRANCH row, in ID order, into a BranchesModel and turns two
 * identifier columns into row IDs.
 */
#region

using Common.Utils.Http;
using SolneLia.Models;
using System.Linq;

#endregion

namespace SolneLia.Controllers
{
    public partial class BranchesController
    {
        #region Return collection
        public IQueryable<BranchesModel> GetBranches()
        {
            // The check runs when GetBranches is called, not when the returned query is later
            // enumerated. Its return value is not used here.
            AuthenticateUser("001", HttpMethodType.Get);

            return from b in db.BRANCHes
                   orderby b.ID
                   select new BranchesModel
                   {
                       // The two lookups at the end cast to long? so that Min yields null, not an
                       // error, when no row matches. When several rows match, the lowest ID wins.
                       // The IDENTIFIER != null test keeps a null branch column from pairing with
                       // a user or region whose identifier is also null.
                       ID = b.ID,
                       DATE_ADDED = b.DATE_ADDED,
                       USER_ADDED = b.USER_ADDED,
                       DATE_EDITED = b.DATE_EDITED,
                       USER_EDITED = b.USER_EDITED,
                       IDENTIFIER = b.IDENTIFIER,
                       NAME = b.NAME,
                       ADDRESS = b.ADDRESS,
                       SUBURB = b.SUBURB,
                       STATE = b.STATE,
                       POSTCODE = b.POSTCODE,
                       PHONE = b.PHONE,
                       FAX = b.FAX,
                       EMAIL = b.EMAIL,
                       WEBSITE = b.WEBSITE,
                       ABN = b.ABN,
                       BUSINESS_PROVIDER_NUMBER = b.BUSINESS_PROVIDER_NUMBER,
                       DEFAULT_APP_DURATION = b.DEFAULT_APP_DURATION,
                       // BRANCH.DEFAULT_PATIENT_OPTOMETRIST holds the USERS.IDENTIFIER of the default optometrist
                       DEFAULT_OPTOMETRIST_ID = db.USERS
                           .Where(u => u.IDENTIFIER != null && u.IDENTIFIER == b.DEFAULT_PATIENT_OPTOMETRIST)
                           .Min(u => (long?)u.ID),
                       REGION_ID = db.REGIONS
                           .Where(r => r.IDENTIFIER != null && r.IDENTIFIER == b.REGION_IDENTIFIER)
                           .Min(r => (long?)r.ID)
                   };
        }
        #endregion
    }
}
