/*
 * Describes one record with audit fields, descriptive codes, measurements stored as nullable
 * doubles, flags, and a collection of per-branch SPECFRAME_BRANCH rows. The constructor seeds that
 * collection with an empty HashSet, so a new object can take branch rows at once. Branch rows
 * point back both by SPECFRAMEID and by a SPECFRAME object. Nothing in either class keeps the two
 * in step, so code that attaches a row must set whichever one is later read.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public class SPECFRAME
    {
        public SPECFRAME()
        {
            // Default equality applies because SPECFRAME_BRANCH does not override Equals, so one
            // object added twice is stored once, while two objects with the same ID are both kept.
            this.SPECFRAME_BRANCH = new HashSet<SPECFRAME_BRANCH>();
        }
    
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string MODEL { get; set; }
        public string COLOUR_CODE { get; set; }
        public string COLOUR_DESCRIPTION { get; set; }
        /// <summary>
        /// SIZE, DEPTH, DIAG, BRIDGE and TEMPLE are nullable doubles with no range check here, so
        /// any value, including a negative or NaN, is accepted.
        /// </summary>
        public Nullable<double> SIZE { get; set; }
        public string DESCRIPTION { get; set; }
        public Nullable<double> DEPTH { get; set; }
        public Nullable<double> DIAG { get; set; }
        public Nullable<double> BRIDGE { get; set; }
        public Nullable<double> TEMPLE { get; set; }
        public string PICTURE { get; set; }
        public string NOTES { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public string GENDER_CODE { get; set; }
        public string STATUS { get; set; }
        public Nullable<double> FRAME_CURVE { get; set; }
        public Nullable<double> PANTO_ANGLE { get; set; }
        public Nullable<bool> CATALOG { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public string SERIALNUMBER { get; set; }
        public string BRAND_IDENTIFIER { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string MATERIAL_IDENTIFIER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string CONSTRUCTION_IDENTIFIER { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
        public string PROSUPPLY { get; set; }
        /// <summary>
        /// MAXMINUSPOWER and MAXPLUSPOWER are stored as given, and no code here checks that one
        /// bounds the other.
        /// </summary>
        public Nullable<double> MAXMINUSPOWER { get; set; }
        public Nullable<double> MAXPLUSPOWER { get; set; }
        /// <summary>
        /// AVAILABLE is a string rather than a bool like CATALOG, so the values it may hold are set
        /// by whatever writes it.
        /// </summary>
        public string AVAILABLE { get; set; }
        public string SWISSCOAT_FRAMECODE { get; set; }
        public string GM_PRODUCT_ID { get; set; }
        public Nullable<int> BRAVAVEL_MIN_REPLENISH_QTY { get; set; }
        public string BRAVAVEL_FULFIL_LOCATION { get; set; }
        public Nullable<System.DateTime> BRAVAVEL_START_DATE { get; set; }
        public Nullable<long> BELROZA_FASHION_TYPE { get; set; }
        public Nullable<bool> BELROZA_CENTRAL_FIT { get; set; }
        public Nullable<int> BELROZA_ORDER_PACK { get; set; }
        public Nullable<System.DateTime> BELROZA_ALLOCATION_DATE { get; set; }
        public Nullable<bool> BELROZA_PLANOGRAM { get; set; }
        public string BELROZA_XCODE { get; set; }
        public Nullable<long> BELROZA_SEASON_CODE { get; set; }
        public Nullable<int> BELROZA_ORDER_MULTIPLE { get; set; }
        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// FRAMESHAPE is a bare nullable long with no navigation property, so resolving it to
        /// anything else is left to callers.
        /// </summary>
        public Nullable<long> FRAMESHAPE { get; set; }
        public Nullable<bool> ECOFRIENDLY { get; set; }
    
        /// <summary>
        /// A public setter lets callers replace or null the set created in the constructor.
        /// </summary>
        public virtual ICollection<SPECFRAME_BRANCH> SPECFRAME_BRANCH { get; set; }
    }
}
