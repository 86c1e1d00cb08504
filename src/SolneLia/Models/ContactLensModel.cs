/*
 * Defines lens shapes without audit columns. ContactLensModel has one branch entry and a list of
 * measures. ContactLensBranchesModel and ContactLensBranch hold per-branch values, and a measure
 * base class has two subclasses. The two branch shapes differ in how an unset value appears: 0 or
 * false in ContactLensBranchesModel, null in ContactLensBranch.
 */
using System.Collections.Generic;

namespace SolneLia.Models
{
    public class ContactLensModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        /// <summary>
        /// HF_BILL_QTY, IS_GST, WATERCONTENT and the other value-type fields here are non-nullable.
        /// A new instance holds 0 or false, and a null from the CONTACTLENS entity cannot be stored
        /// without choosing a default.
        /// </summary>
        public int HF_BILL_QTY { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// This class has a single ACCOUNT_DESCRIPTION, whereas CONTACTLENS has
        /// ACCOUNT_DESCRIPTION1 and ACCOUNT_DESCRIPTION2.
        /// </summary>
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

        /// <summary>
        /// Unlike the other numbers here, this one stays nullable, so "no discount set" remains
        /// distinct from a zero discount.
        /// </summary>
        public double? NPO_MEMBER_DISCOUNT { get; set; }

        /// <summary>
        /// This is one branch entry with nullable values, not a collection. MEASURES is not
        /// initialised, so it is null until assigned.
        /// </summary>
        public virtual ContactLensBranch BRANCH_INFO { get; set; }
        public List<ContactLensMeasure> MEASURES { get; set; }
    }

    public class ContactLensBranchesModel
    {
        public long ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal COSTINC { get; set; }
        public decimal COSTEX { get; set; }
        public decimal SELLINC { get; set; }
        public decimal MEMBER_SELLINC { get; set; }
        public decimal LISTPRICEEX { get; set; }
        public decimal RRPINC { get; set; }
        /// <summary>
        /// This property is named DEFAULT_SELLQTY, while the entity column is DEFAULTSELLQTY.
        /// </summary>
        public long DEFAULT_SELLQTY { get; set; }
        public long QOH { get; set; }
        public long REORDER_LEVEL { get; set; }
        public long REORDER_QUANTITY { get; set; }
        public bool INVENTORY { get; set; }
        public bool INACTIVE { get; set; }
        public bool FAVOURITE { get; set; }
    }

    public class ContactLensBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal? COSTINC { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? SELLINC { get; set; }
        public decimal? MEMBER_SELLINC { get; set; }
        public decimal? LISTPRICEEX { get; set; }
        public decimal? RRPINC { get; set; }
        public long? DEFAULT_SELLQTY { get; set; }
        public long? QOH { get; set; }
        public long? REORDER_LEVEL { get; set; }
        public long? REORDER_QUANTITY { get; set; }
        public bool? INVENTORY { get; set; }
        public bool? INACTIVE { get; set; }
        public bool? FAVOURITE { get; set; }
    }

    public class ContactLensMeasuresModel: ContactLensMeasureBase
    {

    }

    /// <summary>
    /// Adds an OPERATION string to the shared base fields; ContactLensMeasuresModel adds nothing to
    /// them.
    /// </summary>
    public class ContactLensMeasure: ContactLensMeasureBase
    {
        public string OPERATION { get; set; }
    }

    public class ContactLensMeasureBase
    {
        public long ID { get; set; }
        public double? BASECURVE { get; set; }
        public double? DIAMETER { get; set; }
        public string HML { get; set; }
    }
}
