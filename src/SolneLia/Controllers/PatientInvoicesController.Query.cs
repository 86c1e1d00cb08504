/*
 * Serves patient invoices with their line items. GetPatientInvoices checks access under code "036"
 * for a read. It builds a union of every stock table's barcode and supplier, each tagged with a
 * stock type number. It then projects each INVOICE row in ID order, resolving discount reason,
 * optometrist, spectacle order and each item's supplier through lookups in other tables.
 * Everything is composed into one deferred query, and nothing runs until the result is enumerated.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System.Linq;

namespace SolneLia.Controllers
{
    public partial class PatientInvoicesController
    {
        /// <summary>
        /// Get the patient invoices with their items
        /// </summary>
        /// <route>/ODataRoutePrefix/PatientInvoices</route>
        /// <response code="200">OK - Request has succeeded.</response>
        public IQueryable<PatientInvoicesModel> GetPatientInvoices()
        {
            // The check is made at call time, before stockSuppliers or the invoice query is built.
            AuthenticateUser("036", HttpMethodType.Get);

            // Barcode and supplier of every stock item, by stock type (Common.ReferenceData.StockType),
            // to resolve the SUPPLIER_ID of an invoice item from its STOCK_TYPE and ITEM_BARCODE.
            var stockSuppliers =
                db.SPECFRAMEs.Select(s => new { STOCK_TYPE = (long?)2, s.BARCODE, s.SUPPLIER_IDENTIFIER })
                .Concat(db.SUNGLASSes.Select(s => new { STOCK_TYPE = (long?)3, s.BARCODE, s.SUPPLIER_IDENTIFIER }))
                .Concat(db.SPECLENSES.Select(s => new { STOCK_TYPE = (long?)4, s.BARCODE, s.SUPPLIER_IDENTIFIER }))
                .Concat(db.CONTACTLENSES.Select(s => new { STOCK_TYPE = (long?)5, s.BARCODE, s.SUPPLIER_IDENTIFIER }))
                .Concat(db.SOLUTIONS.Select(s => new { STOCK_TYPE = (long?)6, s.BARCODE, s.SUPPLIER_IDENTIFIER }))
                .Concat(db.ITEMS.Select(s => new { STOCK_TYPE = (long?)7, s.BARCODE, s.SUPPLIER_IDENTIFIER }))
                .Concat(db.SPECTACLELENS_ADDON.Select(s => new { STOCK_TYPE = (long?)8, s.BARCODE, s.SUPPLIER_IDENTIFIER }))
                .Concat(db.SPECTACLELENS_TINT.Select(s => new { STOCK_TYPE = (long?)9, s.BARCODE, s.SUPPLIER_IDENTIFIER }))
                .Concat(db.CONTACTLENS_TINT.Select(s => new { STOCK_TYPE = (long?)10, s.BARCODE, s.SUPPLIER_IDENTIFIER }));

            // stockSuppliers is still an unexecuted query, so using it inside the item projection
            // puts the nine-way union into the same SQL instead of loading the stock tables into
            // memory. An item's SUPPLIER_ID is the lowest SUPPLIERs.ID reached from a stock row
            // with the item's STOCK_TYPE and the same non-null barcode. For example, an item with
            // STOCK_TYPE 4 is looked up only among SPECLENSES. A type outside 2 to 10, a null
            // barcode, or a supplier identifier with no SUPPLIERs row gives null.
            return from i in db.INVOICEs
                   orderby i.ID
                   select new PatientInvoicesModel
                   {
                       // Null money columns, TYPE and EXPORTED report 0 or false. DISCOUNT_REASON
                       // uses Max only to reduce the lookup to a single value, which is null when
                       // no DISCOUNT_REASONS row has that ID. OPTOMETRIST_ID takes the lowest
                       // matching USERS.ID, or 0 when none matches. SPECTACLE_ORDER_ID stays null
                       // when no order is linked; with two orders such as 12 and 30 pointing at
                       // the invoice, it gives 12.
                       ID = i.ID,
                       DATE_ADDED = i.DATE_ADDED,
                       USER_ADDED = i.USER_ADDED,
                       DATE_EDITED = i.DATE_EDITED,
                       USER_EDITED = i.USER_EDITED,
                       TYPE = (int)(i.TYPE ?? 0),
                       SALE_DATE = i.SALE_DATE,
                       NET_TOTAL = i.NET_TOTAL ?? 0,
                       SALES_TAX = i.SALES_TAX ?? 0,
                       DISCOUNT = i.DISCOUNT ?? 0,
                       DISCOUNT_ID = i.DISCOUNTID,
                       DISCOUNT_REASON = db.DISCOUNT_REASONS
                           .Where(dr => dr.ID == i.DISCOUNTID)
                           .Max(dr => dr.REASON),
                       SUB_TOTAL = i.SUB_TOTAL ?? 0,
                       TOTAL = i.TOTAL ?? 0,
                       CONS_CHARGED = i.CONS_CHARGED ?? 0,
                       CONS_PAID = i.CONS_PAID ?? 0,
                       STOCK_CHARGED = i.STOCK_CHARGED ?? 0,
                       STOCK_PAID = i.STOCK_PAID ?? 0,
                       COMMENT = i.COMMENT,
                       ORDER_ID = i.ORDERID,
                       ORDER_TYPE = i.ORDER_TYPE,
                       GST_RATE = i.GST_RATE,
                       PATIENT_ID = i.PATIENTID ?? 0,
                       BRANCH_IDENTIFIER = i.BRANCH_IDENTIFIER,
                       // INVOICE.USER_IDENTIFIER is the optometrist's USERS.IDENTIFIER
                       OPTOMETRIST_ID = db.USERS
                           .Where(u => u.IDENTIFIER != null && u.IDENTIFIER == i.USER_IDENTIFIER)
                           .Min(u => (long?)u.ID) ?? 0,
                       EXPORTED = i.EXPORTED ?? false,
                       ORIG_EXAM_DATE = i.ORIG_EXAM_DATE,
                       LINKED_ID = i.LINKED_ID,
                       LINKED_TYPE = i.LINKED_TYPE,
                       // SpectacleLensOrders maps SPECTACLE_ORDERS.PATIENT_INVOICE as its PATIENT_INVOICE_ID
                       SPECTACLE_ORDER_ID = db.SPECTACLE_ORDERS
                           .Where(so => so.PATIENT_INVOICE == i.ID)
                           .Min(so => (long?)so.ID),
                       ITEMS = db.INVOICE_ITEMS
                           .Where(ii => ii.INVOICEID == i.ID)
                           .OrderBy(ii => ii.ID)
                           .Select(ii => new PatientInvoiceItemsModel
                           {
                               ID = ii.ID,
                               STOCK_TYPE_ID = (int?)ii.STOCK_TYPE,
                               SUPPLIER_ID = (from ss in stockSuppliers
                                              join s in db.SUPPLIERs on ss.SUPPLIER_IDENTIFIER equals s.IDENTIFIER
                                              where ss.BARCODE != null && ss.STOCK_TYPE == ii.STOCK_TYPE && ss.BARCODE == ii.ITEM_BARCODE
                                              select (long?)s.ID).Min(),
                               QTY = (int?)ii.QTY,
                               COSTEX = ii.COSTEX,
                               COSTINC = ii.COSTINC,
                               UNIT_PRICE = ii.UNITPRICE,
                               DISCOUNT_PERCENT = ii.DISCOUNT_PERCENT,
                               DISCOUNT_AMOUNT = ii.DISCOUNT_AMOUNT,
                               TOTAL = ii.EXTENDED,
                               IS_GST = ii.IS_GST ?? false,
                               GST_AMOUNT = ii.GST_AMOUNT,
                               CHARGE_TO = ii.CHARGETO,
                               REBATE = ii.REBATE
                           })
                   };
        }
    }
}
