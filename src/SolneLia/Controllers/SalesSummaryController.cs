/*
 * Totals invoice items by stock type over an optional sale-date range. Invoices of TYPE 1, 2, 6 or
 * 9 are joined to their items, filtered on SALE_DATE inclusively, and grouped by STOCK_TYPE. Each
 * group yields total quantity and amounts with and without GST, returned as an unexecuted query.
 */
using Common.Data;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

// http://host/SalesSummary
// http://host/SalesSummary?dateFrom=2020-05-01&dateTo=2020-07-31

namespace SolneLia.Controllers
{
    public class SalesSummaryController : BaseODataController
    {
        [HttpGet]
        [CustomODataQueryOptions]
        [CustomSkip(validateValueIsNonZero: true)]
        [CustomTop]
        [CustomSelect]
        [CustomFilter]
        [CustomOrderBy]
        public IQueryable<SalesSummaryModel> GetSalesSummary(DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            AuthenticateUser("007", HttpMethodType.Get);

            // A missing bound becomes 1900-01-01 or 2900-01-01, which leaves that side of the
            // range effectively open.
            DateTime dateFromValue = dateFrom.GetValueOrDefault(DateTime.Parse("1900-01-01T00:00:00"));
            DateTime dateToValue = dateTo.GetValueOrDefault(DateTime.Parse("2900-01-01T00:00:00"));

            var salesSummary = from i in db.INVOICEs
                               join ii in db.INVOICE_ITEMS on i.ID equals ii.INVOICEID
                               where ((i.TYPE ?? 0).Equals(1) ||
                                      (i.TYPE ?? 0).Equals(2) ||
                                      (i.TYPE ?? 0).Equals(6) ||
                                      (i.TYPE ?? 0).Equals(9)) && i.SALE_DATE >= dateFromValue && i.SALE_DATE <= dateToValue
                               group ii by ii.STOCK_TYPE into amounts
                               select new SalesSummaryModel()
                               {
                                   // Null keys and sums fall back to 0. REBATE is added in both
                                   // totals, and GST_AMOUNT is removed only from the ex-GST one.
                                   // For example, EXTENDED 100, REBATE 10 and GST_AMOUNT 10 give
                                   // 110 inc and 100 ex.
                                   STOCK_TYPE = (int)(amounts.Key ?? 0),
                                   QTY = (int)(amounts.Sum(a => a.QTY) ?? 0),
                                   AMOUNT_INC_GST = amounts.Sum(a => a.EXTENDED + a.REBATE) ?? 0,
                                   AMOUNT_EX_GST = amounts.Sum((a => a.EXTENDED + a.REBATE - a.GST_AMOUNT)) ?? 0
                               };

            return salesSummary;
        }
    }
}
