/*
 * Serves stock items read-only over OData. The collection query checks read access for area "022",
 * keeps only items whose barcode is neither null nor empty, and projects each one into an API
 * model with its per-branch rows nested inside. Null flags become false and null amounts become
 * zero. The single-item lookup filters that same query by ID, so it goes through the same access
 * check and barcode filter.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.IO;
using System.Net.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using SolneLia.Models;
using System.Net.Http.Headers;
using Common.Utils.Http;

namespace SolneLia.Controllers
{
    public class OtherItemsController : BaseODataController
    {

        public IQueryable<OtherItemsModel> GetOtherItems()
        {
            AuthenticateUser("022", HttpMethodType.READ);

            // This assignment changes the shared context, so the setting also applies to any later
            // query made through db on this context.
            db.Configuration.LazyLoadingEnabled = true;
            // The result is returned unexecuted. Operators a caller adds later become part of the
            // same query, and the whole projection, including the nested branch rows, runs when it
            // is enumerated.
            return db.ITEMS.Where(item => !string.IsNullOrEmpty(item.BARCODE)).Select(item =>
             new OtherItemsModel

             {
                 ID                         =      item.ID,
                 DATE_ADDED                 =      item.DATE_ADDED,
                 DATE_EDITED                =      item.DATE_EDITED,
                 DESCRIPTION                =      item.DESCRIPTION,
                 BARCODE                    =      item.BARCODE,
                 CATEGORY_IDENTIFIER        =      item.CATEGORY_IDENTIFIER,
                 EYETALK_BOOKCODE           =      item.EYETALK_BOOKCODE,
                 EYETALK_PERMID             =      item.EYETALK_PERMID,
                 INSTITUTION_IDENTIFIER     =      item.INSTITUTION_IDENTIFIER,
                 IS_GIFT_VOUCHER            =      item.IS_GIFT_VOUCHER ?? false,
                 IS_GST                     =      item.IS_GST ?? false,
                 IS_VTE                     =      item.IS_VTE ?? false,
                 HEALTH_FUND                =      item.HEALTH_FUND,
                 NOTES                      =      item.NOTES,
                 NPO_MEMBER_DISCOUNT        =      item.NPO_MEMBER_DISCOUNT,
                 SUPPLIER_IDENTIFIER        =      item.SUPPLIER_IDENTIFIER,
                 SUPPLIER_STOCK_CODE        =      item.SUPPLIER_STOCK_CODE,
                 WEB_ADDRESS                =      item.WEB_ADDRESS,
                 USER_ADDED                 =      item.USER_ADDED,
                 USER_EDITED                =      item.USER_EDITED,
                 BRANCH_INFOS               =      item.ITEMS_BRANCH.Select(ib =>
                 
                        new OtherItemBranchesModel
                        { 
                            ID                  =  ib.ID,
                            BRANCH_IDENTIFIER   =  ib.BRANCH_IDENTIFIER,
                            COSTEX              =  ib.COSTEX ?? 0,
                            COSTINC             =  ib.COSTINC ?? 0,
                            CONSIGNMENT         =  ib.CONSIGNMENT ?? false,
                            FAVOURITE           =  ib.FAVOURITE ?? false,
                            INACTIVE            =  ib.INACTIVE ?? false,
                            INVENTORY           =  ib.INVENTORY ?? false,
                            LISTPRICEEX         =  ib.LISTPRICEEX ?? 0,  
                            MEMBER_SELLINC      =  ib.MEMBER_SELLINC ?? 0,
                            QOH                 =  ib.QOH ?? 0,
                            REORDER_LEVEL       =  ib.REORDER_LEVEL ?? 0,
                            REORDER_QUANTITY    =  ib.REORDER_QUANTITY ?? 0,
                            RRPINC              =  ib.RRPINC ?? 0,
                            SELLINC             =  ib.SELLINC ?? 0

                        }).AsQueryable()

             });
        }


        /// <summary>
        /// If no item has this ID, or the item with this ID has no barcode, the SingleResult wraps
        /// an empty sequence. Its null-to-default mapping matches the collection, so a branch with
        /// a null QOH reports 0 in both.
        /// </summary>
        public SingleResult<OtherItemsModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetOtherItems().Where(cl => cl.ID.Equals(key)));
        }


    }
}
