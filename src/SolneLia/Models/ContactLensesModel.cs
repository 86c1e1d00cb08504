/*
 * Describes a lens like ContactLensModel but adds audit fields, and holds branch rows and measures
 * as IQueryable instead of a single object and a list. Scalar fields are non-nullable except
 * NPO_MEMBER_DISCOUNT, so unset numbers read as 0 and flags as false.
 */
using System;
using System.Linq;

namespace SolneLia.Models
{
    public class ContactLensesModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public int HF_BILL_QTY { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public bool IS_GST { get; set; }
        public string FEATURES { get; set; }
        public string AXIS { get; set; }
        public string POWER { get; set; }
        public string TINT { get; set; }
        public double WATERCONTENT { get; set; }
        public string OXYGEN { get; set; }
        public bool DISPOSABLE { get; set; }
        public bool EXTENDEDWEAR { get; set; }
        public double NUMBEROFDAYSUSAGE { get; set; }
        public string FREQUENCY { get; set; }
        public double NODAYSATLAB { get; set; }
        public string BRAND_IDENTIFIER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string EYETALK_PERMID { get; set; }
        public string EYETALK_BOOKCODE { get; set; }
        public string CIBA_CODE { get; set; }
        public string JJ_PRODUCTCODE { get; set; }
        public string NOTES { get; set; }

        public double? NPO_MEMBER_DISCOUNT { get; set; }

        /// <summary>
        /// An IQueryable is a deferred query: its source is read when the query is enumerated and
        /// again on each later enumeration, so that source must still be usable then. Call ToList()
        /// to keep a fixed copy.
        /// </summary>
        public IQueryable<ContactLensBranchesModel> BRANCH_INFOS { get; set; }
        public IQueryable<ContactLensMeasuresModel> MEASURES { get; set; }
    }
}
