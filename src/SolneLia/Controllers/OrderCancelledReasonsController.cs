using System;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using System.Web.Http.Results;
using Common.Utils.Http;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    /// <summary>
    /// A controller returning a collection of reasons why a contact lens order was cancelled.
    /// </summary>
    public class OrderCancelledReasonsController : BaseODataController
    {
        /// <summary>
        /// Gets all of the possible reasons a contact lens order was cancelled from the lanlazo database.
        /// </summary>
        /// <returns>An <see cref="OrderCancelledReasonsModel"/> query.</returns>
        public IQueryable<OrderCancelledReasonsModel> GetOrderCancelledReasons()
        {
            // throws a System.Web.Http.HttpResponseException with a Forbidden response if the user credentials are invalid:
            AuthenticateUser("037", HttpMethodType.Get);

            // Only the projection is built here; the query runs when OData enumerates it, so
            // $filter, $orderby and paging are composed onto it and sent to the database. The
            // authentication above still runs first, on the call itself.
            return db.CANCELLED_REASONS.Select(r => new OrderCancelledReasonsModel()
            {
                ID = r.ID,
                REASON = r.REASON
            });
        }

        /// <summary>
        /// Gets the specified reason a contact lens order was cancelled from the lanlazo database.
        /// </summary>
        /// <param name="key">The primary key of the reason a contact lens order was cancelled to return.</param>
        /// <returns>A single <see cref="OrderCancelledReasonsModel"/> result.</returns>
        public SingleResult<OrderCancelledReasonsModel> Get([FromODataUri] long key)
        {
            // Reusing the collection query applies the same "037" check to single lookups. An
            // unknown key yields an empty query, not an exception.
            return SingleResult.Create(GetOrderCancelledReasons().Where(e => e.ID.Equals(key)));
        }
    }
}
