/*
 * Totals receipt items by payment type over an optional date range. Receipts are joined to their
 * items, filtered on RECEIPT_DATE inclusively at both ends, and grouped by PAYMENT_TYPE. Each
 * group yields an item count and amounts with and without GST, returned as an unexecuted query.
 */
using Common.Data;
using Common.Utils.Http;
using SolneLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

// http://host/ReceiptSummary
// http://host/ReceiptSummary?dateFrom=2020-05-01&dateTo=2020-07-31

namespace SolneLia.Controllers
{
    public class ReceiptSummaryController : BaseODataController
    {
        [HttpGet]
        [CustomODataQueryOptions]
        [CustomSkip(validateValueIsNonZero: true)]
        [CustomTop]
        [CustomSelect]
        [CustomFilter]
        [CustomOrderBy]
        public IQueryable<ReceiptSummaryModel> GetReceiptSummary(DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            AuthenticateUser("012", HttpMethodType.Get);

            // A missing bound becomes DateTime.MinValue or MaxValue, so omitting either parameter
            // leaves that side of the range open.
            DateTime dateFromValue = dateFrom.GetValueOrDefault(DateTime.MinValue);
            DateTime dateToValue = dateTo.GetValueOrDefault(DateTime.MaxValue);

            var receiptSummary = from r in db.RECEIPTS
                                 join ri in db.RECEIPTS_ITEMS on r.ID equals ri.RECEIPT_ID
                                 where r.RECEIPT_DATE >= dateFromValue && r.RECEIPT_DATE <= dateToValue
                                 group ri by ri.PAYMENT_TYPE into amounts
                                 select new ReceiptSummaryModel()
                                 {
                                     // A null payment type becomes an empty string, and null sums
                                     // fall back to 0. COUNT counts items, not receipts: one
                                     // receipt with two cash items gives COUNT 2.
                                     PAYMENT_TYPE = amounts.Key ?? string.Empty,
                                     COUNT = amounts.Count(),
                                     AMOUNT_INC_GST = amounts.Sum(a => a.AMOUNT) ?? 0,
                                     AMOUNT_EX_GST = amounts.Sum(a => a.AMOUNT - a.GST) ?? 0
                                 };

            return receiptSummary;
        }
    }
}
