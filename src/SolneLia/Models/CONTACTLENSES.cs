/*
 * Represents one contact lens product row with audit columns, descriptive and optical attributes,
 * codes and flags, plus two child collections: per-branch stock and price rows, and measurement
 * rows. The constructor fills both collections with empty HashSets, so children can be added to a
 * new lens without a null check. Most value columns are Nullable, so an unset value reads as null
 * rather than zero or false. Brand, category, supplier and institution are held only as identifier
 * strings.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class CONTACTLENS
    {
        /// <summary>
        /// Starting with empty sets means code that reads Count or enumerates a freshly built lens
        /// gets zero items instead of a NullReferenceException; the public setters can still
        /// replace either set with null.
        /// </summary>
        public CONTACTLENS()
        {
            this.CONTACTLENSES_BRANCH = new HashSet<CONTACTLENSES_BRANCH>();
            this.CONTACTLENSESMEASUREs = new HashSet<CONTACTLENSESMEASURE>();
        }
    
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION1 { get; set; }
        public string ACCOUNT_DESCRIPTION2 { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        /// <summary>
        /// Nullable bool has three states: true, false and null for never set. Use HasValue or
        /// GetValueOrDefault() wherever null must count as false.
        /// </summary>
        public Nullable<bool> IS_GST { get; set; }
        public string FEATURES { get; set; }
        public string AXIS { get; set; }
        public string POWER { get; set; }
        public string TINT { get; set; }
        public Nullable<double> WATERCONTENT { get; set; }
        public string OXYGEN { get; set; }
        public Nullable<bool> DISPOSABLE { get; set; }
        public Nullable<bool> EXTENDEDWEAR { get; set; }
        public Nullable<double> NUMBEROFDAYSUSAGE { get; set; }
        public string FREQUENCY { get; set; }
        public Nullable<double> NODAYSATLAB { get; set; }
        /// <summary>
        /// These four identifiers are plain strings with no navigation property, so nothing in this
        /// class checks that they match an existing record.
        /// </summary>
        public string BRAND_IDENTIFIER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
        public string EYETALK_PERMID { get; set; }
        public string EYETALK_BOOKCODE { get; set; }
        public Nullable<bool> CATALOG { get; set; }
        public string CIBA_CODE { get; set; }
        public string JJ_PRODUCTCODE { get; set; }
        public string NOTES { get; set; }
        public string GM_PRODUCT_ID { get; set; }
        public Nullable<int> HF_BILL_QTY { get; set; }
        public Nullable<long> BIGW_FASHION_TYPE { get; set; }
        public Nullable<bool> BIGW_CENTRAL_FIT { get; set; }
        public Nullable<int> BIGW_ORDER_PACK { get; set; }
        public Nullable<System.DateTime> BIGW_ALLOCATION_DATE { get; set; }
        public Nullable<bool> BIGW_PLANOGRAM { get; set; }
        public string BIGW_XCODE { get; set; }
        public Nullable<long> BIGW_SEASON_CODE { get; set; }
        public Nullable<int> BIGW_ORDER_MULTIPLE { get; set; }
        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }
    
        public virtual ICollection<CONTACTLENSES_BRANCH> CONTACTLENSES_BRANCH { get; set; }
        public virtual ICollection<CONTACTLENSESMEASURE> CONTACTLENSESMEASUREs { get; set; }
    }
}
