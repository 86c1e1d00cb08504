/*
 * Describes one record through audit fields, descriptive codes, nullable flags and numbers, and a
 * collection of per-branch SOLUTIONS_BRANCH rows. The constructor fills that collection with an
 * empty HashSet, so code can add branch rows to a new object without a null check. Each branch row
 * points back both by its SOLUTIONSID number and by a SOLUTION object, and nothing in either class
 * keeps those two in step.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public class SOLUTION
    {
        public SOLUTION()
        {
            // The HashSet uses default equality, and SOLUTIONS_BRANCH does not override Equals, so
            // adding the same object twice keeps one entry while two distinct objects with equal
            // ID are both kept.
            this.SOLUTIONS_BRANCH = new HashSet<SOLUTIONS_BRANCH>();
        }
    
        /// <summary>
        /// ID is the only non-nullable value property here; every other scalar can be null, so a
        /// reader must check HasValue before using a flag such as IS_GST.
        /// </summary>
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
        public string EYETALK_PERMID { get; set; }
        public string EYETALK_BOOKCODE { get; set; }
        public string NOTES { get; set; }
        public string GM_PRODUCT_ID { get; set; }
        public Nullable<bool> CATALOG { get; set; }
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
        /// The setter is public, so a caller can replace or null the set made in the constructor,
        /// and the empty-collection guarantee lasts only until then.
        /// </summary>
        public virtual ICollection<SOLUTIONS_BRANCH> SOLUTIONS_BRANCH { get; set; }
    }
}
