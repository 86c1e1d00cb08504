/*
 * Exposes spectacle lens orders as an OData feed, restricted by the calling user's access
 * conditions. The list method authenticates, derives a supplier filter from the access record, and
 * projects each stored order row into the API model, substituting defaults for nulls and
 * shortening some codes. The single-item lookup reuses that same query, so authentication and the
 * supplier restriction apply to both entry points. Nothing is executed here: both methods return
 * composable queries that run only when the caller enumerates them.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System;
using System.Linq;
using System.Web.Http;


namespace SolneLia.Controllers
{
    /// <summary>
    /// Reads orders through the db context and authentication helper inherited from
    /// BaseODataController.
    /// </summary>
    public class SpectacleLensOrdersController : BaseODataController
    {
        /// <summary>
        /// Builds, but does not run, the query behind the collection endpoint, so further filters
        /// can still be added before it reaches the database.
        /// </summary>
        public IQueryable<SpectacleLensOrdersModel> GetSpectacleLensOrders()
        {

            // Authentication comes first because the returned access record's CONDITIONS is what
            // scopes the query below.
            API_ACCESS_LIST api = AuthenticateUser("031", HttpMethodType.GET);
            // Blank conditions become "*", which the filter treats as every supplier; otherwise
            // every "SUPPLIER_IDENTIFIER=" occurrence is stripped, so "SUPPLIER_IDENTIFIER=ABC"
            // yields "ABC" and the text left over is compared as the identifier.
            string supplierId = string.IsNullOrWhiteSpace(api.CONDITIONS) ? "*" : api.CONDITIONS.Trim().Replace("SUPPLIER_IDENTIFIER=", "");

            // Orders without an ORDER_DATE are always excluded. In the projection, nullable
            // numbers default to 0, OWN_FRAME defaults to false, and null or empty code fields
            // become "Q". LITERALITY maps "none", "left" and "right" to "N", "L" and "R", keeps
            // any other non-null value, and becomes "Q" only when null, so an empty string passes
            // through unchanged. IS_SUNGLASS_FRAME is true only when FRAME_STOCK_TYPE equals 3.
            // ADDONS is a correlated subquery: add-on rows are inner-joined to the add-on
            // catalogue on BARCODE, so rows with no catalogue match are dropped, and a barcode
            // matching two catalogue rows produces two entries.
            IQueryable<SpectacleLensOrdersModel> result = db.SPECTACLE_ORDERS.Where(specOrder => (supplierId.Equals("*") || specOrder.SUPPLIER_IDENTIFIER.Equals(supplierId)) && specOrder.ORDER_DATE != null)
            .Select(specOrder => new SpectacleLensOrdersModel
            {
                ID = specOrder.ID,
                DATE_ADDED = specOrder.DATE_ADDED,
                DATE_EDITED = specOrder.DATE_EDITED,
                API_STATUS = specOrder.API_STATUS,
                BASE_CURVE = specOrder.BASE_CURVE,
                BOTTOM_PERCENT = (specOrder.BOTTOM_PERCENT ?? 0),
                BRANCH_IDENTIFIER = specOrder.BRANCH_IDENTIFIER,
                CANCELLED = specOrder.CANCELLED,
                CANCELLED_REASON_ID = specOrder.CANCELLED_REASON,
                COLLECTED_DATE = specOrder.COLLECTED_DATE,
                COMMENT = specOrder.COMMENT,
                CORRIDOR_LENGTH = specOrder.CORRIDOR_LENGTH,
                DBL = (specOrder.DBL ?? 0),
                DELIVERY_BRANCH = specOrder.DELIVERY_BRANCH,
                DISPENSER_IDENTIFIER = specOrder.DISPENSER_IDENTIFIER,
                DOMINANT_EYE = string.IsNullOrEmpty(specOrder.DOMINANT_EYE) ? "Q" : specOrder.DOMINANT_EYE,
                ETA_DATE = specOrder.ETA_DATE,
                EXPIRY_DATE = specOrder.EXPIRY_DATE,
                FOCAL_RANGE = specOrder.FOCAL_RANGE,
                FOLLOWED_UP_DATE = specOrder.FOLLOWED_UP_DATE,
                TINT_GRAD_UNIFORM = string.IsNullOrEmpty(specOrder.GRAD_UNIFORM) ? "Q" : specOrder.GRAD_UNIFORM,
                HEADEYE_COEFFICIENT = (specOrder.HEADEYE_COEFFCICIENT ?? 0),
                INVOICE_NUMBER = specOrder.INVOICE_NUMBER,
                TINT_LAB_INHOUSE = string.IsNullOrEmpty(specOrder.LAB_INHOUSE) ? "Q" : specOrder.LAB_INHOUSE,
                LEFT_ADD = specOrder.LEFT_ADD,
                LEFT_AXIS = specOrder.LEFT_AXIS,
                LEFT_BVD = (specOrder.LEFT_BVD ?? 0),
                LEFT_CYLINDER = specOrder.LEFT_CYLINDER,
                LEFT_DAB = string.IsNullOrEmpty(specOrder.LEFT_DAB) ? "Q" : specOrder.LEFT_DAB,
                LEFT_FITTING_HEIGHT = specOrder.LEFT_FITTING_HEIGHT,
                LEFT_FITORUNCUT = specOrder.LEFT_FITORUNCUT,
                LEFT_HPRISM = specOrder.LEFT_HPRISM,
                LEFT_HPRISM_TYPE = specOrder.LEFT_HPRISM_TYPE,
                LEFT_INTADD = specOrder.LEFT_INTADD,
                LEFT_LENS_BARCODE = specOrder.LEFT_LENS_BARCODE,
                LEFT_LENSTYPE = specOrder.LEFT_LENSTYPE,
                LEFT_NEARPD = specOrder.LEFT_NEARPD,
                LEFT_NVA = specOrder.LEFT_NVA,
                LEFT_OPTCENTRE = (specOrder.LEFT_OPTCENTRE ?? 0),
                LEFT_PANTO = (specOrder.LEFT_PANTO ?? 0),
                LEFT_PD = specOrder.LEFT_PD,
                LEFT_SEGHEIGHT = (specOrder.LEFT_SEGHEIGHT ?? 0),
                LEFT_SPHERE = specOrder.LEFT_SPHERE,
                LEFT_STOCKGRIND = specOrder.LEFT_STOCKGRIND,
                LEFT_VA = specOrder.LEFT_VA,
                LEFT_VPRISM = specOrder.LEFT_VPRISM,
                LEFT_VPRISM_TYPE = specOrder.LEFT_VPRISM_TYPE,
                LENSCOMMENT = specOrder.LENSCOMMENT,
                LITERALITY = specOrder.LITERALITY != null ? (specOrder.LITERALITY.Equals("none") ? "N" : (specOrder.LITERALITY.Equals("left") ? "L" : (specOrder.LITERALITY.Equals("right") ? "R" : specOrder.LITERALITY))) : "Q",
                NVB = specOrder.NVB,
                ON_HOLD = specOrder.ON_HOLD,
                ORDERED_DATE = specOrder.ORDERED_DATE,
                ORDER_COMMENTS = specOrder.ORDER_COMMENTS,
                ORDER_DATE = specOrder.ORDER_DATE,
                OWN_FRAME = specOrder.OWN_FRAME ?? false,
                PATIENT_ID = specOrder.PATIENTID ?? 0,
                PATIENT_INVOICE_ID = specOrder.PATIENT_INVOICE,
                PRACTICE_COMMENTS = specOrder.PRACTICE_COMMENTS,
                PRINT_ON_CARD = specOrder.PRINT_ON_CARD,
                PRINT_ON_ORDER = specOrder.PRINT_ON_ORDER,
                READING_DISTANCE = specOrder.READING_DISTANCE,
                RECEIVED_DATE = specOrder.RECEIVED_DATE,
                REFERENCE = specOrder.REFERENCE,
                REQUIRED_DATE = specOrder.REQUIRED_DATE,
                RIGHT_ADD = specOrder.RIGHT_ADD,
                RIGHT_AXIS = specOrder.RIGHT_AXIS,
                RIGHT_BVD = (specOrder.RIGHT_BVD ?? 0),
                RIGHT_CYLINDER = specOrder.RIGHT_CYLINDER,
                RIGHT_DAB = string.IsNullOrEmpty(specOrder.RIGHT_DAB) ? "Q" : specOrder.RIGHT_DAB,
                RIGHT_FITTING_HEIGHT = specOrder.RIGHT_FITTING_HEIGHT,
                RIGHT_FITORUNCUT = specOrder.RIGHT_FITORUNCUT,
                RIGHT_HPRISM = specOrder.RIGHT_HPRISM,
                RIGHT_HPRISM_TYPE = specOrder.RIGHT_HPRISM_TYPE,
                RIGHT_INTADD = specOrder.RIGHT_INTADD,
                RIGHT_LENS_BARCODE = specOrder.RIGHT_LENS_BARCODE,
                RIGHT_LENSTYPE = specOrder.RIGHT_LENSTYPE,
                RIGHT_NEARPD = specOrder.RIGHT_NEARPD,
                RIGHT_NVA = specOrder.RIGHT_NVA,
                RIGHT_OPTCENTRE = (specOrder.RIGHT_OPTCENTRE ?? 0),
                RIGHT_PANTO = (specOrder.RIGHT_PANTO ?? 0),
                RIGHT_PD = specOrder.RIGHT_PD,
                RIGHT_SEGHEIGHT = (specOrder.RIGHT_SEGHEIGHT ?? 0),
                RIGHT_SPHERE = specOrder.RIGHT_SPHERE,
                RIGHT_STOCKGRIND = specOrder.RIGHT_STOCKGRIND,
                RIGHT_VA = specOrder.RIGHT_VA,
                RIGHT_VPRISM = specOrder.RIGHT_VPRISM,
                RIGHT_VPRISM_TYPE = specOrder.RIGHT_VPRISM_TYPE,
                RXDATE = specOrder.RXDATE,
                SPECFRAME_BARCODE = specOrder.FRAME_BARCODE,
                IS_SUNGLASS_FRAME = (specOrder.FRAME_STOCK_TYPE == 3),
                STABILITY_COEFFICIENT = (specOrder.STABILITY_COEFFCICIENT ?? 0),
                SUPPLIER_IDENTIFIER = specOrder.SUPPLIER_IDENTIFIER,
                SPECLENS_TINT_BARCODE = specOrder.TINT,
                TOP_PERCENT = (specOrder.TOP_PERCENT ?? 0),
                USER_ADDED = specOrder.USER_ADDED,
                USER_EDITED = specOrder.USER_EDITED,
                WARRANTY = specOrder.WARRANTY,
                WHEN_READY = specOrder.WHEN_READY,
                WHEN_READY_TEXT = specOrder.WHEN_READY_TEXT,
                WRAP = (specOrder.WRAP ?? 0),
                FRAME_SUPPLIER_IDENTIFIER = specOrder.FRAME_SUPPLIER_IDENTIFIER,
                ADDONS = db.SPECTACLE_ORDERS_ADD_ONS.Join(db.SPECTACLELENS_ADDON, oao => oao.BARCODE, ao => ao.BARCODE, (oao, ao) => new { oao = oao, ao = ao })
                        .Where(joined => joined.oao.SPECTACLE_ORDER_ID == (long?)specOrder.ID)
                        .OrderBy(joined => joined.oao.ID)
                        .Select(joined => new SpectacleLensOrderAddonInputsModel
                        {
                            ID = joined.oao.ID,
                            SPECLENS_ADDON_ID = joined.ao.ID
                        })
            });
            // Still an unexecuted query at this point, so Get below can add its key filter to it.
            return result;
        }
        /// <summary>
        /// Fetches one order by key through the same authenticated, supplier-scoped query as the
        /// collection.
        /// </summary>
        public SingleResult<SpectacleLensOrdersModel> Get([FromODataUri] long key)
        {
            // Because the key filter is applied on top of the supplier filter, an order belonging
            // to another supplier produces an empty result, the same as a key that does not exist.
            var result = GetSpectacleLensOrders().Where(p => p.ID.Equals(key));
            // The filtered query is wrapped for the single-entity response and is still not
            // executed at this point.
            return SingleResult.Create(result);
        }

    }
}
