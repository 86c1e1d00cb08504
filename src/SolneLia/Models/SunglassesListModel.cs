/*
 * Defines flattened shapes of a sunglass product and its branch data for lists and single views.
 * SunglassesModel pairs product fields with a queryable sequence of SunglassesBranchesModel rows,
 * while SunglassModel pairs the same fields with a single SunglassesBranch. The branch shapes
 * differ in nullability: SunglassesBranchesModel uses plain decimals, longs and bools, and
 * SunglassesBranch uses nullable ones, so filling the former from nullable data means picking
 * defaults. Neither product shape carries TIMESTMP, BRIDGE, PICTURE or several other SUNGLASS
 * fields.
 */
namespace SolneLia.Models
{
    using System; 
    using System.Linq;
    using System.Web;
    using SolneLia.Models;
    
    /// <summary>
    /// Holds one product row for a list. It has the added and edited names and dates on top of the
    /// fields SunglassModel has.
    /// </summary>
    public class SunglassesModel
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string MODEL { get; set; }
        public string COLOUR_CODE { get; set; }
        public string COLOUR_DESCRIPTION { get; set; }
        /// <summary>
        /// SIZE, DEPTH, DIAG and TEMPLE are not nullable, so a product with no measurement shows 0
        /// unless whatever fills the model chooses another value.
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
        public bool IS_GST { get; set; }
        public string SERIALNUMBER { get; set; }
        public string BRAND_IDENTIFIER { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string MATERIAL_IDENTIFIER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string CONSTRUCTION_IDENTIFIER { get; set; }
        public bool RX { get; set; }
        public Nullable<int> UVRATING { get; set; }
        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// An IQueryable is evaluated when it is enumerated, not when it is assigned. Each
        /// enumeration can run the underlying source again, and if that source depends on a data
        /// context that has since been disposed, enumeration fails at that point.
        /// </summary>
        public System.Linq.IQueryable<SunglassesBranchesModel> BRANCH_INFOS { get; set; }
    }
    
    /// <summary>
    /// Holds one product for a single-item view, with one branch's data in BRANCH_INFO, which is
    /// null until set.
    /// </summary>
    public class SunglassModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string MODEL { get; set; }
        public string COLOUR_CODE { get; set; }
        public string COLOUR_DESCRIPTION { get; set; }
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
        public bool IS_GST { get; set; }
        public string SERIALNUMBER { get; set; }
        public string BRAND_IDENTIFIER { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string MATERIAL_IDENTIFIER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string CONSTRUCTION_IDENTIFIER { get; set; }
        public bool RX { get; set; }
        public Nullable<int> UVRATING { get; set; }
        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }
        public SunglassesBranch BRANCH_INFO { get; set; }
    }
    
    /// <summary>
    /// Holds one branch row for a product list, with non-nullable prices, quantities and flags.
    /// Unlike SunglassesBranch, it includes ID.
    /// </summary>
    public class SunglassesBranchesModel
    {
        public long ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal COSTINC { get; set; }
        public decimal COSTEX { get; set; }
        public decimal SELLINC { get; set; }
        public decimal MEMBER_SELLINC { get; set; }
        public decimal LISTPRICEEX { get; set; }
        public decimal RRPINC { get; set; }
        public long QOH { get; set; }
        public long REORDER_LEVEL { get; set; }
        public long REORDER_QUANTITY { get; set; }
        public bool CONSIGNMENT { get; set; }
        public bool DISPLAY { get; set; }
        public bool INVENTORY { get; set; }
        public bool FAVOURITE { get; set; }
        /// <summary>
        /// ON_LOAN is the only nullable field here, so it alone can tell "not set" apart from 0.
        /// </summary>
        public Nullable<long> ON_LOAN { get; set; }
    }
    
    /// <summary>
    /// Holds one branch's values with every field nullable and no ID. An unset price reads as null
    /// rather than 0, and the row cannot be matched back to a branch record by an ID.
    /// </summary>
    public class SunglassesBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public Nullable<decimal> COSTINC { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        public Nullable<decimal> SELLINC { get; set; }
        public Nullable<decimal> MEMBER_SELLINC { get; set; }
        public Nullable<decimal> LISTPRICEEX { get; set; }
        public Nullable<decimal> RRPINC { get; set; }
        public Nullable<long> QOH { get; set; }
        public Nullable<long> REORDER_LEVEL { get; set; }
        public Nullable<long> REORDER_QUANTITY { get; set; }
        public Nullable<bool> CONSIGNMENT { get; set; }
        public Nullable<bool> DISPLAY { get; set; }
        public Nullable<bool> INVENTORY { get; set; }
        public Nullable<bool> FAVOURITE { get; set; }
        public Nullable<long> ON_LOAN { get; set; }
    }
}
