/*
 * Defines a shape of SPECFRAME data that keeps the audit fields, leaves out TIMESTMP, and carries
 * a query of branch rows. SIZE, DEPTH, DIAG, TEMPLE and IS_GST are non-nullable here although
 * nullable on SPECFRAME, so copying from the entity needs a default for each null.
 */
namespace SolneLia.Models
{
    using System;
    using System.Linq;

    public class SpectacleFramesModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string MODEL { get; set; }
        public string COLOUR_CODE { get; set; }
        public string COLOUR_DESCRIPTION { get; set; }
        /// <summary>
        /// A null SIZE mapped with ?? 0 becomes 0.0, which a reader cannot tell apart from a
        /// measured zero.
        /// </summary>
        public double SIZE { get; set; }
        public string DESCRIPTION { get; set; }
        public double DEPTH { get; set; }
        public double DIAG { get; set; }
        public double TEMPLE { get; set; }
        public string NOTES { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public string GENDER_CODE { get; set; }
        public string STATUS { get; set; }

        /// <summary>
        /// Non-nullable, so a null IS_GST on the entity must be given a value, and with ?? false it
        /// reads as false.
        /// </summary>
        public bool IS_GST { get; set; }
        public string SERIALNUMBER { get; set; }
        public string BRAND_IDENTIFIER { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string MATERIAL_IDENTIFIER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string CONSTRUCTION_IDENTIFIER { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// Deferred like any IQueryable: the query runs on each enumeration, so callers should
        /// materialize it before its source goes out of use.
        /// </summary>
        public IQueryable<SpectacleFrameBranchesModel> BRANCH_INFOS { get; set; }

    }
}
