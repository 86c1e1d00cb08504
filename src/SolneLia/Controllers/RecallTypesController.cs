using System.Data.Entity.Migrations;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using System.Web.Http.Results;
using SolneLia.Models;
using Common.Utils.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// A controller for returning recall types.
    /// </summary>
    public class RecallTypesController : BaseODataController
    {
        /// <summary>
        /// Gets all of the recall types from the lanlazo database.
        /// </summary>
        /// <returns>A <see cref="RecallTypesModel"/> query.</returns>
        public IQueryable<RecallTypesModel> GetRecallTypes()
        {
            // throws a System.Web.Http.HttpResponseException with a Forbidden response if the user credentials are invalid:
            AuthenticateUser("038", HttpMethodType.Get);

            // A null NO_MONTHS is returned as 0, so clients cannot tell a missing month count from
            // zero months.
            return db.RECALLS.Select(r => new RecallTypesModel()
            {
                ID = r.ID,
                IDENTIFIER = r.IDENTIFIER,
                DESCRIPTION = r.DESCRIPTION,
                NO_MONTHS = r.NO_MONTHS ?? 0
            });
        }

        /// <summary>
        /// Gets the specified recall type from the lanlazo database.
        /// </summary>
        /// <param name="key">The primary key of the recall type to return.</param>
        /// <returns>A single <see cref="RecallTypesModel"/> result.</returns>
        public SingleResult<RecallTypesModel> Get([FromODataUri] long key)
        {
            // Built on GetRecallTypes, so the "038" check and the null-to-zero mapping also apply
            // here.
            return SingleResult.Create(GetRecallTypes().Where(e => e.ID.Equals(key)));
        }
    }
}
