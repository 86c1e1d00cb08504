/*
 * Exposes frame brands over OData as FrameBrandsModel rows and navigates from a brand to its
 * supplier. GetFrameBrandsData is the shared query without its own authentication, used by both
 * the authenticated list action and the supplier lookup.
 */
#region Using Directives

using System.Linq;
using System.Web.Http;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Web.Http.Results;

#endregion

namespace SolneLia.Controllers
{
    public class FrameBrandsController : BaseODataController
    {
        #region Methods

        public IQueryable<FrameBrandsModel> GetFrameBrands()
        {
            AuthenticateUser("020", HttpMethodType.Get);
            
            return GetFrameBrandsData();
        }

        internal IQueryable<FrameBrandsModel> GetFrameBrandsData()
        {
            // The inner join drops any brand with no supplier whose IDENTIFIER matches its
            // SUPPLIER_IDENTIFIER. It also replaces the brand's supplier identifier with the
            // supplier's numeric ID, and a null DOWNLOAD reads as false.
            return (from fb in db.FRAMEBRANDS
                join s in db.SUPPLIERs on fb.SUPPLIER_IDENTIFIER equals s.IDENTIFIER
                orderby fb.ID
                select new FrameBrandsModel
                {
                    ID = fb.ID,
                    DATE_ADDED = fb.DATE_ADDED,
                    DATE_EDITED = fb.DATE_EDITED,
                    DOWNLOAD = fb.DOWNLOAD ?? false,
                    IDENTIFIER = fb.IDENTIFIER,
                    SUPPLIER_ID = s.ID,
                    USER_ADDED = fb.USER_ADDED,
                    USER_EDITED = fb.USER_EDITED
                });
        }

        // GET odata/FRAMEBRANDS(5)
        public SingleResult<FrameBrandsModel> Get([FromODataUri] long key)
        {
            // Goes through GetFrameBrands, so the same authentication as the list applies before
            // filtering by ID.
            return SingleResult.Create(GetFrameBrands().Where(i => i.ID.Equals(key)));
        }

        // GET odata/FRAMEBRANDS(5)/SUPPLIER
        public SingleResult<SuppliersModel> GetSupplier([FromODataUri] long key)
        {
            AuthenticateUser("033", HttpMethodType.Get);
            
            // A brand that does not exist yields 0 as the supplier ID to filter on.
            var supplierId = GetFrameBrandsData().Where(fb => fb.ID.Equals(key)).Select(fb => fb.SUPPLIER_ID).FirstOrDefault() ?? 0;

            // The suppliers query comes from a SuppliersController that shares this request's
            // context.
            using (var c = new SuppliersController { RequestContext = RequestContext })
            {
                return SingleResult.Create(c.GetSuppliersData().Where(s => s.ID.Equals(supplierId)));
            }
        }
        #endregion
    }
}
