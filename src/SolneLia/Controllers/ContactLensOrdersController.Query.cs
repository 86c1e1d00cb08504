/*
 * Serves contact lens orders for reading. GetContactLensOrders checks access under code "040" for
 * a read. It then returns a deferred query that maps each CONTACT_LENS_ORDERS row, in ID order, to
 * a ContactLensOrdersModel. Most columns copy across by name. A null PATIENTID becomes 0, and the
 * stored cancellation reason text becomes the ID of the matching CANCELLED_REASONS row.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System.Linq;

namespace SolneLia.Controllers
{
    public partial class ContactLensOrdersController
    {
        #region GET

        /// <summary>
        /// Returning IQueryable leaves execution to whoever enumerates the result. Any further
        /// operators the caller composes on it run inside the same database query, and the orderby
        /// on ID gives that query a stable base order.
        /// </summary>
        public IQueryable<ContactLensOrdersModel> GetContactLensOrders()
        {
            // This happens at call time, before the query exists, and its return value is not used
            // here.
            AuthenticateUser("040", HttpMethodType.Get);

            // Each order row yields exactly one model. No join can drop or repeat rows, because
            // the reason lookup is a correlated subquery, not a join.
            return from co in db.CONTACT_LENS_ORDERS
                   orderby co.ID
                   select new ContactLensOrdersModel
                   {
                       // An order with no patient reports PATIENT_ID 0. CANCELLED_REASON_ID takes
                       // the lowest CANCELLED_REASONS.ID whose REASON text equals the order's
                       // text. It is null when the order's text is null or matches no reason; for
                       // example, reasons 4 and 9 both reading the same text give 4.
                       // PATIENT_INVOICE_ID is copied as stored, with no lookup.
                       ID = co.ID,
                       DATE_ADDED = co.DATE_ADDED,
                       USER_ADDED = co.USER_ADDED,
                       DATE_EDITED = co.DATE_EDITED,
                       USER_EDITED = co.USER_EDITED,
                       PATIENT_ID = co.PATIENTID ?? 0,
                       ORDER_DATE = co.ORDER_DATE,
                       REQUIRED_DATE = co.REQUIRED_DATE,
                       ORDERED_DATE = co.ORDERED_DATE,
                       RECEIVED_DATE = co.RECEIVED_DATE,
                       COLLECTED_DATE = co.COLLECTED_DATE,
                       FOLLOWED_UP_DATE = co.FOLLOWED_UP_DATE,
                       RESUPPLY_DATE = co.RESUPPLY_DATE,
                       INVOICE_NUMBER = co.INVOICE_NUMBER,
                       REFERENCE = co.REFERENCE,
                       ORDER_COMMENTS = co.ORDER_COMMENTS,
                       PRACTICE_COMMENTS = co.PRACTICE_COMMENTS,
                       RXDATE = co.RXDATE,
                       EXPIRY_DATE = co.EXPIRY_DATE,
                       COMMENT = co.COMMENT,
                       RIGHT_BASE_CURVE_1 = co.RIGHT_BASE_CURVE_1,
                       RIGHT_BASE_CURVE_2 = co.RIGHT_BASE_CURVE_2,
                       RIGHT_BASE_CURVE_3 = co.RIGHT_BASE_CURVE_3,
                       RIGHT_DIAMETER_1 = co.RIGHT_DIAMETER_1,
                       RIGHT_DIAMETER_2 = co.RIGHT_DIAMETER_2,
                       RIGHT_DIAMETER_3 = co.RIGHT_DIAMETER_3,
                       RIGHT_OPTIC_SIZE = co.RIGHT_OPTIC_SIZE,
                       RIGHT_SPHERE = co.RIGHT_SPHERE,
                       RIGHT_SPHERE2 = co.RIGHT_SPHERE2,
                       RIGHT_CYL = co.RIGHT_CYL,
                       RIGHT_AXIS = co.RIGHT_AXIS,
                       RIGHT_ADD = co.RIGHT_ADD,
                       RIGHT_DNHML = co.RIGHT_DNHML,
                       RIGHT_MONO_DN = co.RIGHT_MONO_DN,
                       LEFT_BASE_CURVE_1 = co.LEFT_BASE_CURVE_1,
                       LEFT_BASE_CURVE_2 = co.LEFT_BASE_CURVE_2,
                       LEFT_BASE_CURVE_3 = co.LEFT_BASE_CURVE_3,
                       LEFT_DIAMETER_1 = co.LEFT_DIAMETER_1,
                       LEFT_DIAMETER_2 = co.LEFT_DIAMETER_2,
                       LEFT_DIAMETER_3 = co.LEFT_DIAMETER_3,
                       LEFT_OPTIC_SIZE = co.LEFT_OPTIC_SIZE,
                       LEFT_SPHERE = co.LEFT_SPHERE,
                       LEFT_SPHERE2 = co.LEFT_SPHERE2,
                       LEFT_CYL = co.LEFT_CYL,
                       LEFT_AXIS = co.LEFT_AXIS,
                       LEFT_ADD = co.LEFT_ADD,
                       LEFT_DNHML = co.LEFT_DNHML,
                       LEFT_MONO_DN = co.LEFT_MONO_DN,
                       WHEN_READY = co.WHEN_READY,
                       WHEN_READY_TEXT = co.WHEN_READY_TEXT,
                       WARRANTY = co.WARRANTY,
                       WARRANTY_EXPIRY = co.WARRANTY_EXPIRY,
                       CANCELLED = co.CANCELLED,
                       // CONTACT_LENS_ORDERS.CANCELLED_REASON holds the CANCELLED_REASONS.REASON text
                       // (ContactLensOrderController maps it the same way both ways)
                       CANCELLED_REASON_ID = db.CANCELLED_REASONS
                           .Where(cr => cr.REASON != null && cr.REASON == co.CANCELLED_REASON)
                           .Min(cr => (long?)cr.ID),
                       RIGHT_LENS_BARCODE = co.RIGHT_LENS_BARCODE,
                       RIGHT_LENS_DESCRIPTION = co.RIGHT_LENS_DESCRIPTION,
                       RIGHT_QTY = co.RIGHT_QTY,
                       RIGHT_TINT_IDENTIFIER = co.RIGHT_TINT_IDENTIFIER,
                       RIGHT_TOP = co.RIGHT_TOP,
                       RIGHT_BOTTOM = co.RIGHT_BOTTOM,
                       LEFT_LENS_BARCODE = co.LEFT_LENS_BARCODE,
                       LEFT_LENS_DESCRIPTION = co.LEFT_LENS_DESCRIPTION,
                       LEFT_QTY = co.LEFT_QTY,
                       LEFT_TINT_IDENTIFIER = co.LEFT_TINT_IDENTIFIER,
                       LEFT_TOP = co.LEFT_TOP,
                       LEFT_BOTTOM = co.LEFT_BOTTOM,
                       SUPPLIER_IDENTIFIER = co.SUPPLIER_IDENTIFIER,
                       LENSCOMMENT = co.LENSCOMMENT,
                       PRINT_ON_CARD = co.PRINT_ON_CARD,
                       PRINT_ON_ORDER = co.PRINT_ON_ORDER,
                       TRIAL_ONLY = co.TRIAL_ONLY,
                       BRANCH_IDENTIFIER = co.BRANCH_IDENTIFIER,
                       DISPENSER_IDENTIFIER = co.DISPENSER_IDENTIFIER,
                       DELIVERY_BRANCH = co.DELIVERY_BRANCH,
                       API_STATUS = co.API_STATUS,
                       // as SpectacleLensOrdersController maps SPECTACLE_ORDERS.PATIENT_INVOICE
                       PATIENT_INVOICE_ID = co.PATIENT_INVOICE
                   };
        }

        #endregion
    }
}
