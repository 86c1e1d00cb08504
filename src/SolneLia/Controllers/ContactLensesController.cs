/*
 * Exposes the contact lens catalogue as an OData resource, returning a deferred LINQ query instead
 * of loaded data. The collection method checks the caller, then builds a projection from the
 * CONTACTLENSES table into ContactLensesModel. The projection skips rows without a barcode, turns
 * nullable columns into plain defaults, and nests each lens's branch rows and measure rows. The
 * single-item method reuses that same query and only adds a filter on the key.
 */
using SolneLia.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Microsoft.OData.Edm;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNet.OData.Query;

namespace SolneLia.Controllers
{
    public class ContactLensesController : BaseODataController
    {
        /// <summary>
        /// Every call runs AuthenticateUser before any query is built, and Get by key inherits this
        /// check by calling this method.
        /// </summary>
        public System.Linq.IQueryable<SolneLia.Models.ContactLensesModel> GetContactLenses()
        {
            AuthenticateUser("017", Common.Utils.Http.HttpMethodType.GET);
            // This sets a flag on the db context shared through the base controller, so it also
            // holds for any later use of that context by this controller instance.
            db.Configuration.LazyLoadingEnabled = true;

            // The query is only composed here. Lenses whose BARCODE is null or empty are left out
            // everywhere, including in Get by key.
            var result = from contactLens in db.CONTACTLENSES
                         where !string.IsNullOrEmpty(contactLens.BARCODE)
                         select new ContactLensesModel
                         {
                             // Nullable columns are mapped to non-nullable model fields with ??. A
                             // null DISPOSABLE becomes false and a null HF_BILL_QTY becomes 0, so
                             // clients cannot tell a missing value from false or zero.
                             // ACCOUNT_DESCRIPTION is read from the ACCOUNT_DESCRIPTION1 column.
                             ID = contactLens.ID,
                             DATE_ADDED = contactLens.DATE_ADDED,
                             DATE_EDITED = contactLens.DATE_EDITED,
                             DESCRIPTION = contactLens.DESCRIPTION,
                             ACCOUNT_DESCRIPTION = contactLens.ACCOUNT_DESCRIPTION1,
                             AXIS = contactLens.AXIS,
                             BARCODE = contactLens.BARCODE,
                             BRAND_IDENTIFIER = contactLens.BRAND_IDENTIFIER,
                             CATEGORY_IDENTIFIER = contactLens.CATEGORY_IDENTIFIER,
                             CIBA_CODE = contactLens.CIBA_CODE,
                             DISPOSABLE = contactLens.DISPOSABLE ?? false,
                             EXTENDEDWEAR = contactLens.EXTENDEDWEAR ?? false,
                             EYETALK_BOOKCODE = contactLens.EYETALK_BOOKCODE,
                             EYETALK_PERMID = contactLens.EYETALK_PERMID,
                             FEATURES = contactLens.FEATURES,
                             FREQUENCY = contactLens.FREQUENCY,
                             HF_BILL_QTY = contactLens.HF_BILL_QTY ?? 0,
                             JJ_PRODUCTCODE = contactLens.JJ_PRODUCTCODE,
                             INSTITUTION_IDENTIFIER = contactLens.INSTITUTION_IDENTIFIER,
                             IS_GST = contactLens.IS_GST ?? false,
                             MULTI_HEALTH_FUND = contactLens.MULTI_HEALTH_FUND,
                             NODAYSATLAB = contactLens.NODAYSATLAB ?? 0,
                             NOTES = contactLens.NOTES,
                             NPO_MEMBER_DISCOUNT = contactLens.NPO_MEMBER_DISCOUNT,
                             NUMBEROFDAYSUSAGE = contactLens.NUMBEROFDAYSUSAGE ?? 0,
                             OXYGEN = contactLens.OXYGEN,
                             POWER = contactLens.POWER,
                             SINGLE_HEALTH_FUND = contactLens.SINGLE_HEALTH_FUND,
                             SUPPLIER_IDENTIFIER = contactLens.SUPPLIER_IDENTIFIER,
                             SUPPLIER_STOCK_CODE = contactLens.SUPPLIER_STOCK_CODE,
                             TINT = contactLens.TINT,
                             USER_ADDED = contactLens.USER_ADDED,
                             USER_EDITED = contactLens.USER_EDITED,
                             WATERCONTENT = contactLens.WATERCONTENT ?? 0,
                             WEB_ADDRESS = contactLens.WEB_ADDRESS,
                             BRANCH_INFOS = (from clb in contactLens.CONTACTLENSES_BRANCH
                                            select new ContactLensBranchesModel
                                            {
                                                // Each branch row of the lens becomes one nested
                                                // entry. Null costs, prices and quantities become 0,
                                                // and null flags become false. The DEFAULTSELLQTY
                                                // column is exposed as DEFAULT_SELLQTY.
                                                ID = clb.ID,
                                                BRANCH_IDENTIFIER = clb.BRANCH_IDENTIFIER,
                                                COSTEX = clb.COSTEX ?? 0,
                                                COSTINC = clb.COSTINC ?? 0,
                                                DEFAULT_SELLQTY = clb.DEFAULTSELLQTY ?? 0,
                                                FAVOURITE = clb.FAVOURITE ?? false,
                                                INACTIVE = clb.INACTIVE ?? false,
                                                INVENTORY = clb.INVENTORY ?? false,
                                                LISTPRICEEX = clb.LISTPRICEEX ?? 0,
                                                MEMBER_SELLINC = clb.MEMBER_SELLINC ?? 0,
                                                QOH = clb.QOH ?? 0,
                                                REORDER_LEVEL = clb.REORDER_LEVEL ?? 0,
                                                REORDER_QUANTITY = clb.REORDER_QUANTITY ?? 0,
                                                RRPINC = clb.RRPINC ?? 0,
                                                SELLINC = clb.SELLINC ?? 0
                                            }).AsQueryable(),
                             MEASURES = (from clm in contactLens.CONTACTLENSESMEASUREs
                                     select new ContactLensMeasuresModel
                                     {
                                        // A null BASECURVE or DIAMETER becomes 0, and a null HML
                                        // becomes an empty string.
                                        ID = clm.ID,
                                        BASECURVE = clm.BASECURVE ?? 0,
                                        DIAMETER = clm.DIAMETER ?? 0,
                                        HML = clm.HML ?? ""
                                     }).AsQueryable()
                         };
            // The query is returned without being run. It executes only when enumerated, so
            // filters added later, such as the key filter in Get, become part of the same database
            // query.
            return result;
        }

        /// <summary>
        /// The key is bound from the OData URL. For key 42, the composed query keeps only lenses
        /// with ID 42 that also have a barcode, giving zero or one element wrapped in SingleResult.
        /// </summary>
        public SingleResult<ContactLensesModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetContactLenses().Where(cl => cl.ID.Equals(key)));
        }
    }
}
