/*
 * Serves spectacle lens records as queryable OData results, shaped into SpectacleLensesModel
 * objects. GetSpectacleLenses authenticates the caller and then builds a deferred query over
 * db.SPECLENSES that drops rows without a barcode and flattens each lens with its branch rows and
 * matched add-ons. Get reuses that same query and narrows it to one ID. Single-record lookups
 * therefore pass through the same authentication, barcode filter and projection as the collection.
 */
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class SpectacleLensesController : BaseODataController
    {
        public IQueryable<SpectacleLensesModel> GetSpectacleLenses()
        {
            // Runs before any query is built, so Get, which calls this method, is checked the same
            // way.
            AuthenticateUser("028", Common.Utils.Http.HttpMethodType.GET);

            // This sets a property on the shared db context, so it stays in effect for later work
            // on that context and not just this query.
            db.Configuration.LazyLoadingEnabled = true;
            // A lens whose BARCODE is null or empty is excluded, but a whitespace-only barcode
            // still passes. Nullable columns collapse to 0 or false through ??, so callers cannot
            // tell a stored null from a real zero or false.
            IQueryable<SpectacleLensesModel> lenses = db.SPECLENSES
                .Where(spectacleLenses => !string.IsNullOrEmpty(spectacleLenses.BARCODE)).Select(spectacleLenses => new SpectacleLensesModel
                {
                    ID = spectacleLenses.ID,
                    DATE_ADDED = spectacleLenses.DATE_ADDED,
                    DATE_EDITED = spectacleLenses.DATE_EDITED,
                    DESCRIPTION = spectacleLenses.DESCRIPTION,
                    ACCOUNT_DESCRIPTION = spectacleLenses.ACCOUNT_DESCRIPTION1,
                    BARCODE = spectacleLenses.BARCODE,
                    BASE_CURVE = spectacleLenses.BASE_CURVE ?? 0,
                    BRANCH_INFOS = spectacleLenses.SPECLENSES_BRANCH.Select(slb => new SpectacleLensBranchesModel
                    {
                        ID = slb.ID,
                        BRANCH_IDENTIFIER = slb.BRANCH_IDENTIFIER,
                        COSTEX = slb.COSTEX ?? 0,
                        COSTINC = slb.COSTINC ?? 0,
                        DEFAULT_SELLQTY = slb.DEFAULTSELLQTY ?? 0,
                        FAVOURITE = slb.FAVOURITE ?? false,
                        INACTIVE = slb.INACTIVE ?? false,
                        INVENTORY = slb.INVENTORY ?? false,
                        LISTPRICEEX = slb.LISTPRICEEX ?? 0,
                        MEMBER_SELLINC = slb.MEMBER_SELLINC ?? 0,
                        QOH = slb.QOH ?? 0,
                        REORDER_LEVEL = slb.REORDER_LEVEL ?? 0,
                        REORDER_QUANTITY = slb.REORDER_QUANTITY ?? 0,
                        RRPINC = slb.RRPINC ?? 0,
                        SELLINC = slb.SELLINC ?? 0,
                    }).AsQueryable(),
                    ADDONS = spectacleLenses.SPECLENSADDONS.Join(db.SPECLENS_ADDON_LOOKUP,
                    sla => new { SINGLE = sla.SINGLE_HEALTH_FUND, MULTI = sla.MULTI_HEALTH_FUND },
                    slal => new { slal.SINGLE, slal.MULTI },
                   (sla, slal) => new { sla, slal }).OrderBy(pair => pair.sla.ID).Select(o => new SpectacleLensAddonInputsModel
                   {
                       ID = o.sla.ID,
                       AMOUNT = o.sla.AMOUNT,
                       SPECLENS_ADDON_DESCRIPTION_ID = o.slal.ID,
                   }).AsQueryable(),
                    CATEGORY_IDENTIFIER = spectacleLenses.CATEGORY_IDENTIFIER,
                    CR_SURFACING_COAT1CODE = spectacleLenses.CR_SURFACING_COAT1CODE,
                    CR_SURFACING_COAT2CODE = spectacleLenses.CR_SURFACING_COAT2CODE,
                    CR_SURFACING_PRODUCTCODE = spectacleLenses.CR_SURFACING_PRODUCTCODE,
                    CR_SURFACING_TINTCODE = spectacleLenses.CR_SURFACING_TINTCODE,
                    DIAMETER = spectacleLenses.DIAMETER ?? 0,
                    HIGHEST_SPH = spectacleLenses.HIGHEST_SPH ?? 0,
                    HOYACOAT = spectacleLenses.HOYACOAT,
                    HOYACODE = spectacleLenses.HOYACODE,
                    HOYATINT = spectacleLenses.HOYATINT,
                    INSTITUTION_IDENTIFIER = spectacleLenses.INSTITUTION_IDENTIFIER,
                    IS_GST = spectacleLenses.IS_GST ?? false,
                    LENSTYPE = spectacleLenses.LENSTYPE,
                    LOWEST_SPH = spectacleLenses.LOWEST_SPH ?? 0,
                    MATERIAL = spectacleLenses.MATERIAL,
                    MAX_CYL = spectacleLenses.MAX_CYL ?? 0,
                    MULTI_HEALTH_FUND = spectacleLenses.MULTI_HEALTH_FUND,
                    NODAYSATLAB = spectacleLenses.NODAYSATLAB ?? 0,
                    NOTES = spectacleLenses.NOTES,
                    NPO_MEMBER_DISCOUNT = spectacleLenses.NPO_MEMBER_DISCOUNT,
                    OPTILINKCODE = spectacleLenses.OPTILINKCODE,
                    OPTILINKGROUP = spectacleLenses.OPTILINKGROUP,
                    POLARISED = spectacleLenses.POLARISED ?? false,
                    REFACTIVE_INDEX = spectacleLenses.REFACTIVE_INDEX ?? 0,
                    RXOFFICECODE = spectacleLenses.RXOFFICECODE,
                    SEG_SIZE = spectacleLenses.SEG_SIZE ?? 0,
                    SHAMIRCODE = spectacleLenses.SHAMIRCODE,
                    SINGLE_HEALTH_FUND = spectacleLenses.SINGLE_HEALTH_FUND,
                    STOCKGRIND = spectacleLenses.STOCKGRIND,
                    SUPPLIER_IDENTIFIER = spectacleLenses.SUPPLIER_IDENTIFIER,
                    SUPPLIER_STOCK_CODE = spectacleLenses.SUPPLIER_STOCK_CODE,
                    SWISSCOAT_COAT1CODE = spectacleLenses.SWISSCOAT_COAT1CODE,
                    SWISSCOAT_COAT2CODE = spectacleLenses.SWISSCOAT_COAT2CODE,
                    SWISSCOAT_LENSCODE = spectacleLenses.SWISSCOAT_LENSCODE,
                    SWISSCOAT_TINTCODE = spectacleLenses.SWISSCOAT_TINTCODE,
                    TRANSITIONS = spectacleLenses.TRANSITIONS ?? false,
                    USER_ADDED = spectacleLenses.USER_ADDED,
                    USER_EDITED = spectacleLenses.USER_EDITED,
                    VISUSTORE_COMMERCIAL_CODE = spectacleLenses.VISUSTORE_COMMERCIAL_CODE,
                    WEB_ADDRESS = spectacleLenses.WEB_ADDRESS,
                    WINLINX_ADD_CODE = spectacleLenses.WINLINX_ADD_CODE,
                    WINLINX_CODE = spectacleLenses.WINLINX_CODE,
                    WINFITCODE = spectacleLenses.WINFITCODE,
                });
            // The query is returned unexecuted, so any further filtering, such as the ID match in
            // Get, is composed onto it. The database is only queried when the result is
            // enumerated.
            return lenses;
        }

        /// <summary>
        /// Looks up one lens by ID through the collection query, so a lens with an empty barcode
        /// cannot be fetched here even if its ID exists.
        /// </summary>
        public SingleResult<SpectacleLensesModel> Get([FromODataUri] long key)
        {
            // The ID filter is added on top of the projected query. Because of the barcode filter,
            // an existing lens without a barcode yields an empty result rather than that lens.
            IQueryable<SpectacleLensesModel> result = GetSpectacleLenses().Where(cl => cl.ID.Equals(key));
            // SingleResult wraps the filtered query without running it. An ID that matches nothing
            // leaves it with zero items.
            return SingleResult.Create(result);
        }
    }
}
