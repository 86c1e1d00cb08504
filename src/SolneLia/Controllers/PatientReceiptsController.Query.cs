/*
 * Serves patient receipts. GetPatientReceipts checks access under code "046" for a read. It then
 * projects each RECEIPTS row with no institution, in ID order, into a model with its payment lines
 * and its invoice allocations nested beneath it.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System.Linq;

namespace SolneLia.Controllers
{
    public partial class PatientReceiptsController
    {
        /// <summary>
        /// Get the patient receipts (not the institution receipts, see InstitutionReceiptsController)
        /// with their payment items and the invoices they pay
        /// </summary>
        public IQueryable<PatientReceiptsModel> GetPatientReceipts()
        {
            // The check is made at call time, before the query is built; its return value is not
            // used.
            AuthenticateUser("046", HttpMethodType.Get);

            // Both tests are needed. A null column does not satisfy an equality test against "" in
            // SQL, so without the null check, receipts with no institution recorded at all would
            // drop out.
            return from r in db.RECEIPTS
                   where r.INSTITUTION_IDENTIFIER == null || r.INSTITUTION_IDENTIFIER == ""
                   orderby r.ID
                   select new PatientReceiptsModel
                   {
                       // OPTOMETRIST_ID resolves USER_IDENTIFIER to the lowest matching USERS.ID,
                       // or reports 0 when none matches. RECEIPT_ITEMS and INVOICE_RECEIPTS are
                       // matched by RECEIPT_ID and ordered by their own IDs. So a receipt paying
                       // two invoices lists both allocations, each with its own due and paid
                       // amounts for consultation and stock.
                       ID = r.ID,
                       DATE_ADDED = r.DATE_ADDED,
                       USER_ADDED = r.USER_ADDED,
                       DATE_EDITED = r.DATE_EDITED,
                       USER_EDITED = r.USER_EDITED,
                       PAID = r.PAID,
                       TYPE_ID = r.TYPE,
                       DUE = r.DUE,
                       PATIENT_ID = r.PATIENT_ID,
                       RECEIPT_DATE = r.RECEIPT_DATE,
                       REFERENCE = r.REFERENCE,
                       // RECEIPTS.USER_IDENTIFIER is the optometrist's USERS.IDENTIFIER
                       OPTOMETRIST_ID = db.USERS
                           .Where(u => u.IDENTIFIER != null && u.IDENTIFIER == r.USER_IDENTIFIER)
                           .Min(u => (long?)u.ID) ?? 0,
                       BRANCH_IDENTIFIER = r.BRANCH_IDENTIFIER,
                       RECEIPT_ITEMS = db.RECEIPTS_ITEMS
                           .Where(ri => ri.RECEIPT_ID == r.ID)
                           .OrderBy(ri => ri.ID)
                           .Select(ri => new PatientReceiptItemsModel
                           {
                               ID = ri.ID,
                               PAYMENT_TYPE_CODE = ri.PAYMENT_TYPE,
                               AMOUNT = ri.AMOUNT,
                               CASHOUT = ri.CASHOUT,
                               VOUCHER_TYPE_ID = ri.VOUCHER_TYPE_ID
                           }),
                       INVOICE_RECEIPTS = db.INVOICE_RECEIPTS
                           .Where(ir => ir.RECEIPT_ID == r.ID)
                           .OrderBy(ir => ir.ID)
                           .Select(ir => new InvoiceReceiptsModel
                           {
                               ID = ir.ID,
                               INVOICE_DATE = ir.INVOICE_DATE,
                               INVOICE_ID = ir.INVOICE_ID,
                               CONS_DUE = ir.CONS_DUE,
                               STOCK_DUE = ir.STOCK_DUE,
                               CONS_PAID = ir.CONS_PAID,
                               STOCK_PAID = ir.STOCK_PAID
                           })
                   };
        }
    }
}
