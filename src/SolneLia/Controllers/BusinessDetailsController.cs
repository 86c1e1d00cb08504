/*
 * Exposes the business settings as read-only OData: GetBusinessDetails authenticates and projects
 * each SYSTEMSETTINGS row into a BusinessDetailsModel, and Get narrows that same query to one ID.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class BusinessDetailsController : BaseODataController
    {
        public IQueryable<BusinessDetailsModel> GetBusinessDetails()
        {
            AuthenticateUser("050", HttpMethodType.GET);

            var q = from s in db.SYSTEMSETTINGS
                    select new BusinessDetailsModel()
                    {
                        ID = s.ID,
                        BUSINESS_NAME = s.BUSINESS_NAME,
                        ADDRESS = s.ADDRESS,
                        SUBURB = s.SUBURB,
                        STATE = s.STATE,
                        POSTCODE = s.POSTCODE,
                        PHONE = s.PHONE,
                        FAX = s.FAX,
                        EMAIL = s.EMAIL,
                        WEBSITE = s.WEBSITE,
                        SOFTWARE_TYPE_ID = (short)(s.SOFTWARETYPE ?? 0L)
                    };

            return q;
        }

        // GET: odata/BusinessDetails(5) Or MultipleKeys in the form BusinessDetails(1,'1')
        public SingleResult<BusinessDetailsModel> Get([FromODataUri] long key)
        {
            // Reusing GetBusinessDetails keeps its authentication check, and SingleResult wraps
            // the filtered query, which yields one matching row or none.
            return SingleResult.Create(GetBusinessDetails().Where(i => i.ID.Equals(key)));
        }
    }
}
