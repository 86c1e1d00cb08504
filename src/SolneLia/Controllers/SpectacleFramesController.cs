/*
 * Serves spectacle frames through OData as a projected, deferred database query.
 * GetSpectacleFrames first runs the user check, then builds a query that keeps only frames with a
 * barcode and maps each row, with its branch rows, into models with default values in place of
 * nulls. Get reuses that query and narrows it to one ID, so both entry points share the same
 * check, barcode filter and null defaults.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using SolneLia.Models;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// The db context and AuthenticateUser used below are not declared here, so they come from
    /// BaseODataController.
    /// </summary>
    public class SpectacleFramesController : BaseODataController
    {
        /// <summary>
        /// Get all SpectacleFrames with a barcode from repository
        /// </summary>
        public IQueryable<SpectacleFramesModel> GetSpectacleFrames()
        {
            // The check runs before any query is built, and Get calls this method, so single-item
            // requests pass through the same check.
            AuthenticateUser("027", HttpMethodType.Get);

            // This sets the flag on the shared context. The query itself runs only when it is
            // enumerated after this method returns.
            db.Configuration.LazyLoadingEnabled = true;
            // The barcode test drops rows whose BARCODE is null or "". Nullable numbers become 0
            // and nullable flags become false, so a frame stored with DEPTH null and IS_GST null
            // comes back with DEPTH 0 and IS_GST false. Each frame's SPECFRAME_BRANCH rows become
            // BRANCH_INFOS and get the same defaults.
            var SPECFRAMEs = db.SPECFRAMEs.Where(spectacleFrame => !string.IsNullOrEmpty(spectacleFrame.BARCODE)).Select(spectacleFrame => new SpectacleFramesModel
            {
                ID = spectacleFrame.ID,
                DATE_ADDED = spectacleFrame.DATE_ADDED,
                DATE_EDITED = spectacleFrame.DATE_EDITED,
                ACCOUNT_DESCRIPTION = spectacleFrame.ACCOUNT_DESCRIPTION,
                BARCODE = spectacleFrame.BARCODE,
                BRAND_IDENTIFIER = spectacleFrame.BRAND_IDENTIFIER,
                CATEGORY_IDENTIFIER = spectacleFrame.CATEGORY_IDENTIFIER,
                COLOUR_CODE = spectacleFrame.COLOUR_CODE,
                COLOUR_DESCRIPTION = spectacleFrame.COLOUR_DESCRIPTION,
                CONSTRUCTION_IDENTIFIER = spectacleFrame.CONSTRUCTION_IDENTIFIER,
                DEPTH = spectacleFrame.DEPTH ?? 0,
                DESCRIPTION = spectacleFrame.DESCRIPTION,
                DIAG = spectacleFrame.DIAG ?? 0,
                GENDER_CODE = spectacleFrame.GENDER_CODE,
                HEALTH_FUND = spectacleFrame.HEALTH_FUND,
                INSTITUTION_IDENTIFIER = spectacleFrame.INSTITUTION_IDENTIFIER,
                IS_GST = spectacleFrame.IS_GST ?? false,
                MATERIAL_IDENTIFIER = spectacleFrame.MATERIAL_IDENTIFIER,
                MODEL = spectacleFrame.MODEL,
                NOTES = spectacleFrame.NOTES,
                NPO_MEMBER_DISCOUNT = spectacleFrame.NPO_MEMBER_DISCOUNT,
                SERIALNUMBER = spectacleFrame.SERIALNUMBER,
                SIZE = spectacleFrame.SIZE ?? 0,
                STATUS = spectacleFrame.STATUS,
                SUPPLIER_IDENTIFIER = spectacleFrame.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = spectacleFrame.SUPPLIER_STOCK_CODE,
                TEMPLE = spectacleFrame.TEMPLE ?? 0,
                USER_ADDED = spectacleFrame.USER_ADDED,
                USER_EDITED = spectacleFrame.USER_EDITED,
                WEB_ADDRESS = spectacleFrame.WEB_ADDRESS,
                BRANCH_INFOS =  spectacleFrame.SPECFRAME_BRANCH.Select(sfb => new SpectacleFrameBranchesModel
                {
                    ID = sfb.ID,
                    BRANCH_IDENTIFIER = sfb.BRANCH_IDENTIFIER,
                    CONSIGNMENT = sfb.CONSIGNMENT ?? false,
                    COSTEX = sfb.COSTEX ?? 0,
                    COSTINC = sfb.COSTINC ?? 0,
                    DISPLAY = sfb.DISPLAY ?? false,
                    FAVOURITE = sfb.FAVOURITE ?? false,
                    INVENTORY = sfb.INVENTORY ?? false,
                    LISTPRICEEX = sfb.LISTPRICEEX ?? 0,
                    MEMBER_SELLINC = sfb.MEMBER_SELLINC ?? 0,
                    QOH = sfb.QOH ?? 0,
                    REORDER_LEVEL = sfb.REORDER_LEVEL ?? 0,
                    REORDER_QUANTITY = sfb.REORDER_QUANTITY ?? 0,
                    RRPINC = sfb.RRPINC ?? 0,
                    SELLINC = sfb.SELLINC ?? 0
                }).AsQueryable()
            });

            // The query is returned unexecuted, so callers such as Get can add conditions that
            // become part of the same query.
            return SPECFRAMEs;
        }

        #region "GET"
        /// <summary>
        /// Get one SpectacleFrames from repository
        /// </summary>
        /// <param name="key">The requested SpectacleFrames identifier</param>
        public SingleResult<SpectacleFramesModel> Get([FromODataUri] Int64 key)
        {
            // The ID filter is applied on top of the barcode filter, so a frame with an empty
            // barcode is not found even when its ID matches. SingleResult wraps a result of zero
            // or one row.
            var outcome = SingleResult.Create(GetSpectacleFrames().Where(sf => sf.ID.Equals(key)));
            return outcome;
        }
        #endregion
    }
}
