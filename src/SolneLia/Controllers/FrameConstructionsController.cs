/*
 * Exposes frame constructions as a read-only OData set, projected to ID, IDENTIFIER and NAME. The
 * single-item lookup reuses the same query, so it also performs the same user check.
 */
using System.Web.Http;
using System.Linq;
using Microsoft.AspNet.OData;

namespace SolneLia.Controllers
{
    using Models;
    using Common.Utils.Http;

    public class FrameConstructionsController : BaseODataController
    {
        public IQueryable<FrameConstructionsModel> GetFrameConstructions()
        {
            AuthenticateUser("003", HttpMethodType.Get);

            return db.FRAMECONSTRUCTIONs
                .Select(fc => new FrameConstructionsModel
                {
                    ID = fc.ID,
                    IDENTIFIER = fc.IDENTIFIER,
                    NAME = fc.NAME
                });
        }

        /// <summary>
        /// The key filter is added to the projected query, so it is part of the database query; no
        /// match gives an empty SingleResult.
        /// </summary>
        public SingleResult<FrameConstructionsModel> Get([FromODataUri] long key)
        {
             return SingleResult.Create(GetFrameConstructions()
                .Where(i => i.ID.Equals(key)));
        }
    }
}
