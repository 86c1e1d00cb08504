/*
 * Exposes institutions read-only through OData, skipping rows whose IDENTIFIER is null or empty
 * and projecting ID, IDENTIFIER and NAME. The key lookup builds on that filtered query.
 */
using System.Web.Http;
using System.Linq;
using Microsoft.AspNet.OData;

namespace SolneLia.Controllers
{
    using Models;
    using Common.Utils.Http;

    public class InstitutionsController : BaseODataController
    {
        public IQueryable<InstitutionsModel> GetInstitutions()
        {
            AuthenticateUser("005", HttpMethodType.Get);

            return db.INSTITUTIONS
                .Where(i => !string.IsNullOrEmpty(i.IDENTIFIER))
                .Select(i => new InstitutionsModel
                {
                    ID = i.ID,
                    IDENTIFIER = i.IDENTIFIER,
                    NAME = i.NAME
                });
        }

        /// <summary>
        /// Because this reuses GetInstitutions, a key whose row has no IDENTIFIER gives an empty
        /// result, just as an unknown key does.
        /// </summary>
        public SingleResult<InstitutionsModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetInstitutions()
                .Where(i => i.ID.Equals(key)));
        }
    }
}
