namespace SolneLia.Controllers
{
    using System.Linq;
    using System.Web.Http;
    using Microsoft.AspNet.OData;
    using Models;

    /// <inheritdoc />
    public class SourcesController : BaseODataController
    {
        /// <summary>
        /// Get all sources
        /// </summary>
        /// <returns>All sources in the database</returns>
        public IQueryable<SourcesModel> GetSources()
        {
            // Authenticate user and check permissions
            AuthenticateUser("013", Common.Utils.Http.HttpMethodType.Get);

            // Retrieve sources and build return object
            return db.SOURCES.Select(source => new SourcesModel
            {
                ID = source.ID,
                NAME = source.NAME,
            });
        }

        /// <summary>
        /// Find specified source in database
        /// </summary>
        /// <param name="key">Source ID</param>
        /// <returns>Source with the given ID</returns>
        public SingleResult<SourcesModel> Get([FromODataUri] long key)
        {
            // Builds on GetSources, so the same permission check and projection apply, and the ID
            // filter composes into the database query.
            return SingleResult.Create(GetSources().Where(s => s.ID.Equals(key)));
        }
    }
}
