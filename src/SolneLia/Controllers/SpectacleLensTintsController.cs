/*
 * Serves spectacle lens tint records over OData. The collection action authenticates the caller,
 * projects each tint row and its branch rows into view models, and returns a query that has not
 * yet run, which EnableQuery then filters, sorts and pages from the request. The single-item
 * action reuses that query and narrows it by key, so both actions share the same authentication,
 * barcode filter and defaults.
 */
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using SolneLia.Models;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class SpectacleLensTintsController : BaseODataController
    {
        [EnableQuery]
        public IQueryable<SpectacleLensTintsModel> GetSpectacleLensTints() {
            AuthenticateUser("030", HttpMethodType.Get);

            db.Configuration.LazyLoadingEnabled = true;

            // Nothing runs here; Entity Framework turns the projection into SQL when the query is
            // enumerated. Null columns become defaults: IS_GST becomes false, TYPE becomes "Q",
            // branch prices become 0 and branch flags become false. For example, a row with
            // barcode "" is dropped, while a row with a null TYPE and no branch rows comes back
            // with TYPE "Q" and an empty BRANCH_INFOS.
            var resultSet = db.SPECTACLELENS_TINT
                // Skip null or empty barcodes.
                .Where(tints => !string.IsNullOrEmpty(tints.BARCODE))
                .Select(tints => new SpectacleLensTintsModel()
                {
                    ID = tints.ID,
                    DATE_ADDED = tints.DATE_ADDED,
                    DATE_EDITED = tints.DATE_EDITED,
                    DESCRIPTION = tints.DESCRIPTION,
                    ACCOUNT_DESCRIPTION = tints.ACCOUNT_DESCRIPTION,
                    BARCODE = tints.BARCODE,
                    CATEGORY_IDENTIFIER = tints.CATEGORY_IDENTIFIER,
                    CR_SURFACING_PRODUCTCODE = tints.CR_SURFACING_PRODUCTCODE,
                    INSTITUTION_IDENTIFIER = tints.INSTITUTION_IDENTIFIER,
                    IS_GST = tints.IS_GST ?? false,
                    MULTI_HEALTH_FUND = tints.MULTI_HEALTH_FUND,
                    NOTES = tints.NOTES,
                    NPO_MEMBER_DISCOUNT = tints.NPO_MEMBER_DISCOUNT,
                    SINGLE_HEALTH_FUND = tints.SINGLE_HEALTH_FUND,
                    SUPPLIER_IDENTIFIER = tints.SUPPLIER_IDENTIFIER,
                    SUPPLIER_STOCK_CODE = tints.SUPPLIER_STOCK_CODE,
                    TYPE = tints.TYPE ?? "Q",
                    VISUSTORE_COMMERCIAL_CODE = tints.VISUSTORE_COMMERCIAL_CODE,
                    WINLINX_CODE = tints.WINLINX_CODE,
                    USER_ADDED = tints.USER_ADDED,
                    USER_EDITED = tints.USER_EDITED,
                    BRANCH_INFOS = tints.SPECTACLELENS_TINT_BRANCH
                        .Select(sltb => new SpectacleLensTintBranchesModel
                        {
                            ID = sltb.ID,
                            BRANCH_IDENTIFIER = sltb.BRANCH_IDENTIFIER,
                            COSTEX = sltb.COSTEX ?? 0,
                            COSTINC = sltb.COSTINC ?? 0,
                            FAVOURITE = sltb.FAVOURITE ?? false,
                            INACTIVE = sltb.INACTIVE ?? false,
                            MEMBER_SELLINC = sltb.MEMBER_SELLINC ?? 0,
                            SELLINC = sltb.SELLINC ?? 0
                        }).AsQueryable()
                });

            return resultSet;
        }

        [EnableQuery]
        public SingleResult<SpectacleLensTintsModel> Get([FromODataUri] long key)
        {
            // If no tint has this key, or that tint's barcode is null or empty, the query is
            // empty, and OData answers with not found.
            return SingleResult.Create(GetSpectacleLensTints().Where(cl => cl.ID.Equals(key)));
        }
    }
}
