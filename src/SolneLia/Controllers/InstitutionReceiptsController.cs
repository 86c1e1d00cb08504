/*
 * Returns every receipt joined to its institution as a deferred query, with each receipt's rebate
 * payment lines nested inside. The caller passes AuthenticateUser before the query is built, and
 * the database runs it only when the result is enumerated.
 */
using System.Linq;
using System.Web.Http;
using SolneLia.Models;
using Newtonsoft.Json;
using System.Dynamic;
using Common.Utils.Http;
using System.Data.Entity;


namespace SolneLia.Controllers
{
    public class InstitutionReceiptsController : BaseODataController
    {
        public IQueryable<InstitutionReceiptsModel> GetInstitutionReceipts()
        {
            AuthenticateUser("045", HttpMethodType.GET);

            // This is an inner join, so a receipt whose institution identifier matches no
            // institution is left out.
            return from r in db.RECEIPTS
                   join i in db.INSTITUTIONS on r.INSTITUTION_IDENTIFIER equals i.IDENTIFIER
                   select new InstitutionReceiptsModel()
                   {
                       ID = r.ID,
                       DATE_ADDED = r.DATE_ADDED,
                       DATE_EDITED = r.DATE_EDITED,
                       BRANCH_IDENTIFIER = r.BRANCH_IDENTIFIER,
                       DATE_OF_PAYMENT = r.RECEIPT_DATE,
                       INSTITUTION_ID = i.ID,
                       PAID_AMOUNT = r.PAID ?? 0,
                       REBATE_PAYMENTS = (from irp in db.INVOICE_REBATE_PAYMENTS
                                      where irp.RECEIPT_ID == r.ID
                                      select new InvoiceRebatePaymentsModel()
                                      {
                                          ID = irp.ID,
                                          INVOICE_ID = irp.INVOICE_ID ?? 0,
                                          INVOICE_ITEM_ID = irp.INVOICE_ITEM_ID ?? 0,
                                          PAID_AMOUNT = irp.PAID_AMOUNT ?? 0,
                                          PATIENT_ID = irp.PATIENT_ID ?? 0

                                      }),
                       USER_ADDED = r.USER_ADDED,
                       USER_EDITED = r.USER_EDITED
                   };
        }
    }
}
