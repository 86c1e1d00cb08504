/*
 * Serves spectacle lens add-ons over OData, mapping each add-on row with a non-empty barcode to a
 * model with its branch records nested inside. The collection method checks the caller first, then
 * returns a query that has not run yet, so OData filtering and paging are added to it before it
 * reaches the database. The single-item method reuses that query filtered by ID, so it keeps the
 * same check, barcode filter and null defaults.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class SpectacleLensAddonsController : BaseODataController
    {
        // GET: odata/SpectacleLensAddons
        public IQueryable<SpectacleLensAddonsModel> GetSpectacleLensAddons()
        {
            // The check runs before the query is built; since the returned query is deferred,
            // nothing is read from the database in this method.
            AuthenticateUser("029", HttpMethodType.Get);

            // Turn on lazy loading so we don't have to specify Entity Framework Includes.
            db.Configuration.LazyLoadingEnabled = true;

            // Get the add-ons and attach their branch details to the model.
            return (from addOns in db.SPECTACLELENS_ADDON
                    where !string.IsNullOrEmpty(addOns.BARCODE)
                select new SpectacleLensAddonsModel()
                {
                    // Nullable columns with a `??` fallback become non-null in the model: an
                    // add-on whose IS_GST is null is reported as false.
                    ID = addOns.ID,
                    DATE_ADDED = addOns.DATE_ADDED,
                    DATE_EDITED = addOns.DATE_EDITED,
                    DESCRIPTION = addOns.DESCRIPTION,
                    ACCOUNT_BENEFITS = addOns.ACCOUNT_BENEFITS,
                    ACCOUNT_DESCRIPTION = addOns.ACCOUNT_DESCRIPTION,
                    BARCODE = addOns.BARCODE,
                    CATEGORY_IDENTIFIER = addOns.CATEGORY_IDENTIFIER,
                    CR_SURFACING_PRODUCTCODE = addOns.CR_SURFACING_PRODUCTCODE,
                    INSTITUTION_IDENTIFIER = addOns.INSTITUTION_IDENTIFIER,
                    IS_GST = addOns.IS_GST ?? false,
                    MULTI_HEALTH_FUND = addOns.MULTI_HEALTH_FUND,
                    NOTES = addOns.NOTES,
                    NPO_MEMBER_DISCOUNT = addOns.NPO_MEMBER_DISCOUNT,
                    SINGLE_HEALTH_FUND = addOns.SINGLE_HEALTH_FUND,
                    SUPPLIER_IDENTIFIER = addOns.SUPPLIER_IDENTIFIER,
                    SUPPLIER_STOCK_CODE = addOns.SUPPLIER_STOCK_CODE,
                    USER_ADDED = addOns.USER_ADDED,
                    USER_EDITED = addOns.USER_EDITED,
                    VISUSTORE_COATING_TYPE = addOns.VISUSTORE_COATING_TYPE,
                    VISUSTORE_COMMERCIAL_CODE = addOns.VISUSTORE_COMMERCIAL_CODE,
                    WINLINX_CODE = addOns.WINLINX_CODE,
                    BRANCH_INFOS = (from slab in addOns.SPECTACLELENS_ADDON_BRANCH
                    select new SpectacleLensAddonBranchesModel()
                    {
                        // Missing branch flags become false and missing amounts become 0, so a
                        // branch with no prices reports SELLINC = 0 rather than null.
                        ID = slab.ID,
                        BRANCH_IDENTIFIER = slab.BRANCH_IDENTIFIER,
                        FAVOURITE = slab.FAVOURITE ?? false,
                        INACTIVE = slab.INACTIVE ?? false,
                        COSTEX = slab.COSTEX ?? 0,
                        COSTINC = slab.COSTINC ?? 0,
                        SELLINC = slab.SELLINC ?? 0,
                        MEMBER_SELLINC = slab.MEMBER_SELLINC ?? 0,
                    }).AsQueryable<SpectacleLensAddonBranchesModel>()
                });
        }

        /// <summary>
        /// SingleResult lets OData answer "not found" when nothing matches, which includes an
        /// existing ID whose barcode is empty.
        /// </summary>
        public SingleResult<SpectacleLensAddonsModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetSpectacleLensAddons().Where(cl => cl.ID.Equals(key)));
        }
    }
}
