using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Provides GET services for CONTACTLENSBRAND (contact-lens brands) entity collection.
    /// </summary>
    public class ContactLensBrandsController : BaseODataController
    {
        /// <summary>
        /// Retrieves records of CONTACTLENSBRAND (contact-lens brands) from your LanlazoTouch account.
        /// </summary>
        public IQueryable<ContactLensBrandsModel> GetContactLensBrands()
        {
            // Check permissions for Area 018-Inventory/Contact Lens Brands.
            AuthenticateUser("018", HttpMethodType.Get);

            return GetContactLensBrandsData();
        }

        /// <summary>
        /// The inner join drops brands whose SUPPLIER_IDENTIFIER matches no supplier. A brand
        /// appears once for each supplier sharing that identifier. Brands with a null or empty
        /// IDENTIFIER are excluded. No permission check here, so callers must run their own.
        /// </summary>
        internal IQueryable<ContactLensBrandsModel> GetContactLensBrandsData() => db.CONTACTLENSBRANDS.Join(db.SUPPLIERs, clb => clb.SUPPLIER_IDENTIFIER, s => s.IDENTIFIER, (clb, s) => new { clb, s })
                    .Where(h => !string.IsNullOrEmpty(h.clb.IDENTIFIER)).OrderBy(h => h.clb.ID).Select(h => new ContactLensBrandsModel
                    {
                        ID = h.clb.ID,
                        DATE_ADDED = h.clb.DATE_ADDED,
                        DATE_EDITED = h.clb.DATE_EDITED,
                        IDENTIFIER = h.clb.IDENTIFIER,
                        SUPPLIER_ID = h.s.ID,
                        USER_ADDED = h.clb.USER_ADDED,
                        USER_EDITED = h.clb.USER_EDITED
                    });

        /// <summary>
        /// Retrieves one particular record of CONTACTLENSBRAND (contact lens brands) from your LanlazoTouch account.
        /// </summary>
        public SingleResult<ContactLensBrandsModel> Get([FromODataUri] long key) => SingleResult.Create(GetContactLensBrands().Where(i => i.ID.Equals(key)));

        /// <summary>
        /// Retrieves the supplier for a particular CONTACTLENSBRAND record from your LanlazoTouch account.
        /// </summary>
        public SingleResult<SuppliersModel> GetSupplier([FromODataUri] long key)
        {
            // Check permissions for Area 033-Purchase Orders/Suppliers.
            AuthenticateUser("033", HttpMethodType.Get);

            // When no brand has this key, supplierId falls back to 0, and the supplier query then
            // searches for ID 0.
            long supplierId = GetContactLensBrandsData().Where(sr => sr.ID.Equals(key)).Select(sr => sr.SUPPLIER_ID).FirstOrDefault() ?? default;

            // The nested controller gets this request's context, so it runs for the same caller.
            using (var sc = new SuppliersController { RequestContext = RequestContext })
            {
                return SingleResult.Create(sc.GetSuppliersData().Where(s => s.ID.Equals(supplierId)));
            }
        }
    }
}
