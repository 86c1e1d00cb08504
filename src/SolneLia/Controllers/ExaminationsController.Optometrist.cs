/*
 * Returns the optometrist of one examination. It reads that examination's USER_IDENTIFIER and
 * filters the optometrist query of an OptometristsController, created with this request's context,
 * by that identifier.
 */
#region Using Directives

using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Newtonsoft.Json;
using SolneLia.Models;
using System.Web.Http.Results;

#endregion

namespace SolneLia.Controllers
{
    public partial class ExaminationsController
    {
        #region Methods

        public SingleResult<OptometristsModel> GetOptometrist([FromODataUri] long key)
        {
            AuthenticateUser("011", HttpMethodType.Get);

            // FirstOrDefault yields null when no examination has this key.
            var optometristIdentifier = (from e in db.EXAMINATIONs
                                            where e.ID.Equals(key)
                                            select e.USER_IDENTIFIER).FirstOrDefault();

            using (var c = new OptometristsController { RequestContext = RequestContext })
            {
                return SingleResult.Create(c.GetOptometristsData().Where(u => u.IDENTIFIER.Equals(optometristIdentifier)));
            }
        }
        #endregion
    }
}
