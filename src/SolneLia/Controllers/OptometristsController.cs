/*
 * Read-only OData endpoints for optometrists: the full list, a single optometrist by key, and the
 * examinations recorded against one, each gated by AuthenticateUser with a permission code for
 * GET.
 */
using SolneLia.Models;
using System;
using System.Linq;
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using System.Web.Http;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    public partial class OptometristsController : BaseODataController
    {
        public IQueryable<OptometristsModel> GetOptometrists()
        {
            AuthenticateUser("011", HttpMethodType.Get);
            return GetOptometristsData();
        }

        public SingleResult<OptometristsModel> Get([FromODataUri] long key)
        {
            // Goes through GetOptometrists, so the same permission check applies before the key
            // filter.
            var results = GetOptometrists().Where(u => u.ID.Equals(key));
            return SingleResult.Create(results);
        }

        public IQueryable<ExaminationsModel> GetExaminations([FromODataUri] long key)
        {
            AuthenticateUser("002", HttpMethodType.Get);
            using (var examinationController = new ExaminationsController { RequestContext = RequestContext })
            {
                // A null OPTOMETRIST_ID is treated as 0, so examinations with no optometrist match
                // only key 0.
                var results = examinationController.GetExaminationsData().Where(e => (e.OPTOMETRIST_ID ?? 0).Equals(key));
                return results;
            }
        }
    }
}
