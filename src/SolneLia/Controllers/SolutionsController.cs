/*
 * Serves solutions as OData data: a list query and a lookup by key. GetSolutions checks the user
 * first, keeps only rows that have a barcode, and maps each into a SolutionsModel with its branch
 * records attached. Get builds on that same query, so the check and the barcode filter apply to
 * both. Because an IQueryable is returned, OData query options compose onto it before it runs.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class SolutionsController : BaseODataController
    {

        public IQueryable<SolutionsModel> GetSolutions()
        {

            // Runs before the query is built, so an unauthorised call never reaches the database.
            AuthenticateUser("026", HttpMethodType.Get);

            db.Configuration.LazyLoadingEnabled = true;

            // A solution with a null or empty barcode is hidden everywhere, including from Get by
            // key.
            var solutions = db.SOLUTIONS.Where(solution => !String.IsNullOrEmpty(solution.BARCODE));

            // Nullable flags become false and nullable amounts become 0, so a null QOH reads as 0.
            // A branch with a null SOLUTIONSID compares as 0 and is dropped unless the solution's
            // ID is 0.
            return solutions.Select(s => new SolutionsModel
            {
                ID = s.ID,
                DATE_ADDED = s.DATE_ADDED,
                DATE_EDITED = s.DATE_EDITED,
                BARCODE = s.BARCODE,
                CATEGORY_IDENTIFIER = s.CATEGORY_IDENTIFIER,
                DESCRIPTION = s.DESCRIPTION,
                EYETALK_BOOKCODE = s.EYETALK_BOOKCODE,
                EYETALK_PERMID = s.EYETALK_PERMID,
                HEALTH_FUND = s.HEALTH_FUND,
                INSTITUTION_IDENTIFIER = s.INSTITUTION_IDENTIFIER,
                IS_GST = s.IS_GST ?? false,
                NOTES = s.NOTES,
                NPO_MEMBER_DISCOUNT = s.NPO_MEMBER_DISCOUNT,
                SUPPLIER_IDENTIFIER = s.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = s.SUPPLIER_STOCK_CODE,
                USER_ADDED = s.USER_ADDED,
                USER_EDITED = s.USER_EDITED,
                WEB_ADDRESS = s.WEB_ADDRESS,
                BRANCH_INFOS = s.SOLUTIONS_BRANCH.Where(sb => (sb.SOLUTIONSID ?? 0).Equals(s.ID)).Select(sb => new SolutionBranchesModel
                {
                    ID = sb.ID,
                    BRANCH_IDENTIFIER = sb.BRANCH_IDENTIFIER,
                    CONSIGNMENT = sb.CONSIGNMENT ?? false,
                    COSTEX = sb.COSTEX ?? 0,
                    COSTINC = sb.COSTINC ?? 0,
                    FAVOURITE = sb.FAVOURITE ?? false,
                    INACTIVE = sb.INACTIVE ?? false,
                    INVENTORY = sb.INVENTORY ?? false,
                    LISTPRICEEX = sb.LISTPRICEEX ?? 0,
                    MEMBER_SELLINC = sb.MEMBER_SELLINC ?? 0,
                    QOH = sb.QOH ?? 0,
                    REORDER_LEVEL = sb.REORDER_LEVEL ?? 0,
                    REORDER_QUANTITY = sb.REORDER_QUANTITY ?? 0,
                    RRPINC = sb.RRPINC ?? 0,
                    SELLINC = sb.SELLINC ?? 0
                }).AsQueryable()
            });
        }

        public SingleResult<SolutionsModel> Get([FromODataUri] long key)
        {
            // Narrows the shared query to one ID, so a hidden or missing solution gives an empty
            // result.
            return SingleResult.Create(GetSolutions().Where(s => s.ID.Equals(key)));
        }
    }
}
