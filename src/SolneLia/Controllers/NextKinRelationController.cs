/*
 * Exposes the occupations list as a queryable OData collection and a single-item lookup, both
 * authenticated for module "009" with read rights.
 */
#region

using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

#endregion

namespace SolneLia.Controllers
{
    public class OccupationsController : BaseODataController
    {
        #region Collection
        public IQueryable<OccupationsModel> GetOccupations()
        {
            AuthenticateUser("009", HttpMethodType.Read);

            return (from s in db.OCCUPATIONS select new OccupationsModel
            {
                ID = s.ID,

                NAME = s.NAME
            });
        }
        #endregion

        #region Return single
        public SingleResult<OccupationsModel> Get([FromODataUri] long key)
        {
            // Reuses GetOccupations, so authentication runs and the ID filter is added to the
            // query sent to the database.
            return SingleResult.Create(GetOccupations().Where(o => o.ID.Equals(key)));
        }
        #endregion
    }
}
