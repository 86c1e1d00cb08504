/*
 * Exposes regions read-only over OData: GetRegions authenticates and projects each REGIONS row to
 * its ID, identifier and description, and Get narrows that query to one ID.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class RegionsController : BaseODataController
    {
        public IQueryable<RegionsModel> GetRegions()
        {
            AuthenticateUser("051", HttpMethodType.GET);

            var q = from r in db.REGIONS
                    select new RegionsModel()
                    {
                        ID = r.ID,
                        IDENTIFIER = r.IDENTIFIER,
                        DESCRIPTION = r.DESCRIPTION
                    };

            return q;
        }

        // GET: odata/Regions(5) Or MultipleKeys in the form Regions(1,'1')
        public SingleResult<RegionsModel> Get([FromODataUri] long key)
        {
            // Going through GetRegions keeps the authentication check, and SingleResult holds the
            // one matching region or none.
            return SingleResult.Create(GetRegions().Where(r => r.ID.Equals(key)));
        }
    }
}
