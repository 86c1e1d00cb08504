/*
 * Exposes the interests list as a queryable OData collection and a single-item lookup, both
 * authenticated for module "006" with read rights.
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
    public class InterestsController : BaseODataController
    {
        #region Collection
        public IQueryable<InterestsModel> GetInterests()
        {
            AuthenticateUser("006", HttpMethodType.Read);

            return (from i in db.INTERESTS select new InterestsModel
            {
                ID = i.ID,

                NAME = i.NAME
                
            });
        }
        #endregion

        #region Return single
        public SingleResult<InterestsModel> Get([FromODataUri] long key)
        {
            // Reuses GetInterests, so the same authentication runs and the ID filter is added to
            // the database query.
            return SingleResult.Create(GetInterests().Where(i => i.ID.Equals(key)));
        }
        #endregion
    }
}
