/*
 * Exposes frame materials as a read-only OData set, projected to ID, IDENTIFIER and NAME. The
 * lookup by key builds on the same query and its user check.
 */
using System.Web.Http;
using System.Linq;
using Microsoft.AspNet.OData;

namespace SolneLia.Controllers
{
    using Models;
    using Common.Utils.Http;

    public class FrameMaterialsController : BaseODataController
    {
        public IQueryable<FrameMaterialsModel> GetFrameMaterials()
        {
            AuthenticateUser("004", HttpMethodType.Get);

            return db.FRAMEMATERIALS
                .Select(fm => new FrameMaterialsModel
                {
                    ID = fm.ID,
                    IDENTIFIER = fm.IDENTIFIER,
                    NAME = fm.NAME
                });
        }
        
        /// <summary>
        /// The key filter is applied to the projection, so the lookup stays one query; an unknown
        /// key leaves the SingleResult empty.
        /// </summary>
        public SingleResult<FrameMaterialsModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetFrameMaterials()
                .Where(i => i.ID.Equals(key)));
        }
    }
}
