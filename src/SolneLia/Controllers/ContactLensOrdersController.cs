/*
 * Returns one contact lens order by ID, filtering the order query and letting OData answer 404
 * when none matches.
 */
using System.Linq;
using Microsoft.AspNet.OData;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    public partial class ContactLensOrdersController : BaseODataController
    {
    #region GET

        public System.Web.Http.SingleResult<ContactLensOrdersModel> Get([FromODataUri] long key)
        {
            return System.Web.Http.SingleResult.Create(GetContactLensOrders().Where(p => p.ID.Equals(key)));
        }

    #endregion
    }
}
