/*
 * Describes one record that owns two child collections: SPECLENSADDONS holds add-on rows with an
 * AMOUNT each, and SPECLENSES_BRANCH holds per-branch prices and stock. The constructor gives both
 * collections an empty HashSet, so a new object can take children at once. The remaining
 * properties are nullable codes, flags, descriptions and optical limits stored as they are, with
 * no property computed from another. Children link back both by SPECLENSESID and by a SPECLENS
 * object, and nothing here keeps those two consistent.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public class SPECLENS
    {
        public SPECLENS()
        {
            // Both sets use default equality, and neither child type overrides Equals, so one
            // object added twice is stored once while two objects with equal ID are both kept.
            this.SPECLENSADDONS = new HashSet<SPECLENSADDON>();
            this.SPECLENSES_BRANCH = new HashSet<SPECLENSES_BRANCH>();
        }
    
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        /// <summary>
        /// Health fund codes come as a SINGLE_HEALTH_FUND and MULTI_HEALTH_FUND pair, parallel to
        /// the same pair on SPECLENSADDON and to SINGLE and MULTI on SPECLENS_ADDON_LOOKUP; nothing
        /// in this class picks between them.
        /// </summary>
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION1 { get; set; }
        public string ACCOUNT_DESCRIPTION2 { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public string STOCKGRIND { get; set; }
        public string MATERIAL { get; set; }
        /// <summary>
        /// Optical values are nullable doubles, so a comparison against them needs a null check
        /// first. A double can also hold NaN, which makes every ordered comparison false.
        /// </summary>
        public Nullable<double> REFACTIVE_INDEX { get; set; }
        public Nullable<double> DIAMETER { get; set; }
        public Nullable<double> BASE_CURVE { get; set; }
        public Nullable<double> SEG_SIZE { get; set; }
        public Nullable<bool> POLARISED { get; set; }
        public Nullable<bool> TRANSITIONS { get; set; }
        /// <summary>
        /// HIGHEST_SPH and LOWEST_SPH are independent, and nothing ensures LOWEST_SPH is not above
        /// HIGHEST_SPH, so a range test built on them should allow for reversed values.
        /// </summary>
        public Nullable<double> HIGHEST_SPH { get; set; }
        public Nullable<double> LOWEST_SPH { get; set; }
        public Nullable<double> MAX_CYL { get; set; }
        public Nullable<double> NODAYSATLAB { get; set; }
        public string LENSTYPE { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
        public string WINLINX_CODE { get; set; }
        public string WINLINX_ADD_CODE { get; set; }
        public string EYETALK_PERMID { get; set; }
        public string EYETALK_BOOKCODE { get; set; }
        public string OPTILINKCODE { get; set; }
        public string OPTILINKGROUP { get; set; }
        public string WINFITCODE { get; set; }
        public string RXOFFICECODE { get; set; }
        public string HOYACODE { get; set; }
        public string HOYATINT { get; set; }
        public string HOYACOAT { get; set; }
        public string SHAMIRCODE { get; set; }
        public string RXCONNECTCODE { get; set; }
        public Nullable<bool> CATALOG { get; set; }
        public Nullable<bool> MULTICOAT { get; set; }
        public Nullable<bool> HARDCOAT { get; set; }
        public Nullable<bool> HIGHINDEX { get; set; }
        public Nullable<bool> PHOTOCHROMATICGLASS { get; set; }
        public Nullable<bool> PHOTOCHROMATICRESIN { get; set; }
        public Nullable<bool> HOYA { get; set; }
        public Nullable<bool> ESSILOR { get; set; }
        public Nullable<bool> ZEISS { get; set; }
        public Nullable<bool> SHAMIR { get; set; }
        public Nullable<bool> SUNRX { get; set; }
        public Nullable<bool> GENHOYA { get; set; }
        public string DESCRVSP { get; set; }
        public string DESCRESSILOR { get; set; }
        public string DESCRHOYA { get; set; }
        public string DESCRZEISS { get; set; }
        public Nullable<bool> CUSTOMISED { get; set; }
        public Nullable<bool> NEEDHEIGHTS { get; set; }
        /// <summary>
        /// CORRIDORLENGTH and FOCALRANGE are strings while MINHEIGHT is a double, so only MINHEIGHT
        /// can be compared numerically without parsing.
        /// </summary>
        public string CORRIDORLENGTH { get; set; }
        public string FOCALRANGE { get; set; }
        public Nullable<double> MINHEIGHT { get; set; }
        /// <summary>
        /// BASECURVE_MULTI is a string kept beside the numeric BASE_CURVE, and the class does not
        /// relate the two.
        /// </summary>
        public string BASECURVE_MULTI { get; set; }
        public string SWISSCOAT_LENSCODE { get; set; }
        public string SWISSCOAT_TINTCODE { get; set; }
        public string SWISSCOAT_COAT1CODE { get; set; }
        public string SWISSCOAT_COAT2CODE { get; set; }
        public string NOTES { get; set; }
        public string GM_PRODUCT_ID { get; set; }
        /// <summary>
        /// GENOP_PERC_DISCOUNT, like NPO_MEMBER_DISCOUNT, is a double, while branch prices are
        /// decimal; C# has no implicit conversion between double and decimal, so combining them
        /// needs an explicit cast.
        /// </summary>
        public Nullable<double> GENOP_PERC_DISCOUNT { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public Nullable<long> BELROZA_FASHION_TYPE { get; set; }
        public Nullable<bool> BELROZA_CENTRAL_FIT { get; set; }
        public Nullable<int> BELROZA_ORDER_PACK { get; set; }
        public Nullable<System.DateTime> BELROZA_ALLOCATION_DATE { get; set; }
        public Nullable<bool> BELROZA_PLANOGRAM { get; set; }
        public string BELROZA_XCODE { get; set; }
        public Nullable<long> BELROZA_SEASON_CODE { get; set; }
        public Nullable<int> BELROZA_ORDER_MULTIPLE { get; set; }
        /// <summary>
        /// The three AVAILABLE_IN flags are independent nullable bools, and null is distinct from
        /// false.
        /// </summary>
        public Nullable<bool> AVAILABLE_IN_GREY { get; set; }
        public Nullable<bool> AVAILABLE_IN_BROWN { get; set; }
        public Nullable<bool> AVAILABLE_IN_G15 { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public string CR_SURFACING_TINTCODE { get; set; }
        public string CR_SURFACING_COAT1CODE { get; set; }
        public string CR_SURFACING_COAT2CODE { get; set; }
        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }
    
        /// <summary>
        /// Both collection setters are public, so callers can replace or null the sets made in the
        /// constructor.
        /// </summary>
        public virtual ICollection<SPECLENSADDON> SPECLENSADDONS { get; set; }
        public virtual ICollection<SPECLENSES_BRANCH> SPECLENSES_BRANCH { get; set; }
    }
}
