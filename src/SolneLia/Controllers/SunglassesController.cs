/*
 * Serves sunglasses records as OData-queryable models. GetSunglasses calls AuthenticateUser with
 * "032" and GET, then builds an unexecuted query over db.SUNGLASSes that keeps rows with a
 * non-empty BARCODE and maps each into a SunglassesModel with its branch rows. Get(key) narrows
 * that same query by ID, so single-item lookups share the access call, barcode filter and mapping.
 * Because an IQueryable is returned, further query options compose onto it and the database work
 * happens only when it is enumerated.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Results;
using Microsoft.AspNet.OData;

namespace SolneLia.Controllers
{
    /// <summary>
    /// db and AuthenticateUser are not declared here, so they are inherited from
    /// BaseODataController.
    /// </summary>
    public class SunglassesController : BaseODataController
    {

        public IQueryable<SunglassesModel> GetSunglasses()
        {
            // Runs before the query is built, so its effect comes first on both the list and the
            // single-item path.
            AuthenticateUser("032", HttpMethodType.GET);

            // This flag is set on the context that is used to build the returned query.
            db.Configuration.LazyLoadingEnabled = true;
            // Null numeric and boolean columns become 0 or false. For example, a row with DEPTH
            // null gets DEPTH 0 and IS_GST null gets false. UVRATING is cast to int? and so can
            // stay null. BRANCH_INFOS is a nested projection of SUNGLASS_BRANCH wrapped with
            // AsQueryable.
            return db.SUNGLASSes
                .Where(sunglasses => !String.IsNullOrEmpty(sunglasses.BARCODE))
                .Select(sunglasses => new SunglassesModel()
                {
                    ID = sunglasses.ID,
                    DATE_ADDED = sunglasses.DATE_ADDED,
                    DATE_EDITED = sunglasses.DATE_EDITED,
                    ACCOUNT_DESCRIPTION = sunglasses.ACCOUNT_DESCRIPTION,
                    BARCODE = sunglasses.BARCODE,
                    BRAND_IDENTIFIER = sunglasses.BRAND_IDENTIFIER,
                    CATEGORY_IDENTIFIER = sunglasses.CATEGORY_IDENTIFIER,
                    COLOUR_CODE = sunglasses.COLOUR_CODE,
                    COLOUR_DESCRIPTION = sunglasses.COLOUR_DESCRIPTION,
                    CONSTRUCTION_IDENTIFIER = sunglasses.CONSTRUCTION_IDENTIFIER,
                    DEPTH = sunglasses.DEPTH ?? 0,
                    DESCRIPTION = sunglasses.DESCRIPTION,
                    DIAG = sunglasses.DIAG ?? 0,
                    GENDER_CODE = sunglasses.GENDER_CODE,
                    HEALTH_FUND = sunglasses.HEALTH_FUND,
                    INSTITUTION_IDENTIFIER = sunglasses.INSTITUTION_IDENTIFIER,
                    IS_GST = sunglasses.IS_GST ?? false,
                    MATERIAL_IDENTIFIER = sunglasses.MATERIAL_IDENTIFIER,
                    MODEL = sunglasses.MODEL,
                    NOTES = sunglasses.NOTES,
                    NPO_MEMBER_DISCOUNT = sunglasses.NPO_MEMBER_DISCOUNT,
                    SERIALNUMBER = sunglasses.SERIALNUMBER,
                    SIZE = sunglasses.SIZE ?? 0,
                    STATUS = sunglasses.STATUS,
                    SUPPLIER_IDENTIFIER = sunglasses.SUPPLIER_IDENTIFIER,
                    SUPPLIER_STOCK_CODE = sunglasses.SUPPLIER_STOCK_CODE,
                    TEMPLE = sunglasses.TEMPLE ?? 0,
                    USER_ADDED = sunglasses.USER_ADDED,
                    USER_EDITED = sunglasses.USER_EDITED,
                    WEB_ADDRESS = sunglasses.WEB_ADDRESS,
                    RX = sunglasses.RX ?? false,
                    UVRATING = (int?)sunglasses.UVRATING,
                    BRANCH_INFOS = sunglasses.SUNGLASS_BRANCH.Select(sb => new SunglassesBranchesModel()
                    {
                        ID = sb.ID,
                        BRANCH_IDENTIFIER = sb.BRANCH_IDENTIFIER,
                        CONSIGNMENT = sb.CONSIGNMENT ?? false,
                        COSTEX = sb.COSTEX ?? 0,
                        COSTINC = sb.COSTINC ?? 0,
                        DISPLAY = sb.DISPLAY ?? false,
                        FAVOURITE = sb.FAVOURITE ?? false,
                        INVENTORY = sb.INVENTORY ?? false,
                        LISTPRICEEX = sb.LISTPRICEEX ?? 0,
                        MEMBER_SELLINC = sb.MEMBER_SELLINC ?? 0,
                        QOH = sb.QOH ?? 0,
                        REORDER_LEVEL = sb.REORDER_LEVEL ?? 0,
                        REORDER_QUANTITY = sb.REORDER_QUANTITY ?? 0,
                        RRPINC = sb.RRPINC ?? 0,
                        SELLINC = sb.SELLINC ?? 0,
                        ON_LOAN = sb.ON_LOAN
                    })
                    .AsQueryable()
                });
        }

        public SingleResult<SunglassesModel> Get([FromODataUri] long key)
        {
            // With key 42, only rows whose ID equals 42 that also passed the non-empty barcode
            // filter can match. SingleResult wraps the query without running it.
            return SingleResult.Create(GetSunglasses().Where(s => s.ID.Equals(key)));
        }
    }
}
