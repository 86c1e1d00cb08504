/*
 * Returns the branch with the given key as an OData single result by filtering the shared branch
 * query on ID.
 */
#region

using SolneLia.Models;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;

#endregion

namespace SolneLia.Controllers
{
    public partial class BranchesController : BaseODataController
    {
        #region Return single
        public SingleResult<BranchesModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetBranches().Where(e => e.ID.Equals(key)));
        }
        #endregion
    }
}
