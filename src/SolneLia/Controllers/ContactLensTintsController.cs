/*
 * Exposes contact lens tint records as OData-queryable models. GetContactLensTints checks the
 * caller's access, then builds a deferred query over tints that have a barcode, projecting each
 * tint together with its per-branch pricing rows. Get reuses that same query and narrows it to one
 * ID, so the access check and the barcode filter apply to both.
 */
using SolneLia.Models;
using System;
using System.Linq;
using System.Web;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using System.Web.Http.Controllers;
using Common.Utils.Http;
using SolneLia.Utils;
using Microsoft.AspNet.OData.Query.Expressions;
using Microsoft.AspNet.OData;
using SolneLia;
using System.Configuration;
using System.Data.Entity;
using Newtonsoft.Json;
using Microsoft.OData.Edm;
using Microsoft.AspNet.OData.Routing;

namespace SolneLia.Controllers
{
    public class ContactLensTintsController : BaseODataController
    {
        public IQueryable<ContactLensTintsModel> GetContactLensTints()
        {
            // Runs when the method is called, before the query exists; the returned IQueryable
            // itself only executes later, when OData enumerates it.
            AuthenticateUser("019", HttpMethodType.GET);
            db.Configuration.LazyLoadingEnabled = true;

            // Tints with a null or empty BARCODE are dropped here, so Get also finds nothing for
            // their IDs.
            return from tints in db.CONTACTLENS_TINT
                   where !string.IsNullOrEmpty(tints.BARCODE)
                   select new ContactLensTintsModel
                   {
                       // Nullable columns become defaults in the model: a missing IS_GST reads as
                       // false, and a branch row with no SELLINC reports 0 rather than null.
                       ID = tints.ID,
                       DATE_ADDED = tints.DATE_ADDED,
                       DATE_EDITED = tints.DATE_EDITED,
                       ACCOUNT_DESCRIPTION = tints.ACCOUNT_DESCRIPTION,
                       DESCRIPTION = tints.DESCRIPTION,
                       BARCODE = tints.BARCODE,
                       CATEGORY_IDENTIFIER = tints.CATEGORY_IDENTIFIER,
                       CIBA_CODE = tints.CIBA_CODE,
                       IS_GST = tints.IS_GST ?? false,
                       MULTI_HEALTH_FUND = tints.MULTI_HEALTH_FUND,
                       NOTES = tints.NOTES,
                       NPO_MEMBER_DISCOUNT = tints.NPO_MEMBER_DISCOUNT,
                       SINGLE_HEALTH_FUND = tints.SINGLE_HEALTH_FUND,
                       SUPPLIER_IDENTIFIER = tints.SUPPLIER_IDENTIFIER,
                       SUPPLIER_STOCK_CODE = tints.SUPPLIER_STOCK_CODE,
                       USER_ADDED = tints.USER_ADDED,
                       USER_EDITED = tints.USER_EDITED,
                       BRANCH_INFOS = tints.CONTACTLENS_TINT_BRANCH.Select(
                           clb => new ContactLensTintBranchesModel
                           {
                               ID = clb.ID,
                               BRANCH_IDENTIFIER = clb.BRANCH_IDENTIFIER,
                               COSTEX = clb.COSTEX ?? 0,
                               COSTINC = clb.COSTINC ?? 0,
                               FAVOURITE = clb.FAVOURITE ?? false,
                               INACTIVE = clb.INACTIVE ?? false,
                               MEMBER_SELLINC = clb.MEMBER_SELLINC ?? 0,
                               SELLINC = clb.SELLINC ?? 0
                           }).AsQueryable(),
                   };
        }

        /// <summary>
        /// With no matching row, the SingleResult is empty, which Web API OData answers with 404
        /// Not Found.
        /// </summary>
        public SingleResult<ContactLensTintsModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetContactLensTints().Where(cl => cl.ID.Equals(key)));
        }
    }
}
