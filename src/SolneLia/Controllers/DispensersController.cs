/*
 * Exposes users whose USER_TYPE is 2 as dispenser records through OData; the keyed Get filters the
 * same projected query, so both share the authentication check and projection.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class DispensersController : BaseODataController
    {
        public IQueryable<DispensersModel> GetDispensers()
        {
            //Get the security action code for the method type.
            AuthenticateUser("039", HttpMethodType.Get);

            // The result stays an IQueryable, so OData query options compose onto it before it
            // runs.
            return from u in db.USERS
                   where u.USER_TYPE == 2
                   select new DispensersModel
                   {
                       // A null INACTIVE becomes false.
                       ID = u.ID,
                       IDENTIFIER = u.IDENTIFIER,
                       BRANCH_IDENTIFIER = u.BRANCH_IDENTIFIER,
                       GIVEN_NAME = u.GIVEN_NAME,
                       SURNAME = u.SURNAME,
                       INACTIVE = u.INACTIVE ?? false
                   };
        }

        // GET: odata/Dispensers(5)
        public SingleResult<DispensersModel> Get([FromODataUri] long key)
        {
            // A key belonging to a user of another type yields an empty result.
            return SingleResult.Create(GetDispensers().Where(e => e.ID.Equals(key)));
        }
    }
}
