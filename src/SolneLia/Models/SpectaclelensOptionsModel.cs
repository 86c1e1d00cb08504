/*
 * Entity classes describe catalogue items for lens add-ons and tints, each paired with a
 * per-branch child class that holds prices and settings for one branch. Parent and child point at
 * each other: the parent holds a collection of branch rows, and each branch row holds a nullable
 * parent id plus a reference back to its parent. The add-on and tint pairs are built the same way
 * and differ only in a few item-specific fields. The only behaviour is that each constructor
 * starts its branch collection empty.
 */
using System;
using System.Collections.Generic;

namespace SolneLia.Models
{
   
    public class SPECTACLELENS_ADDON
    {
        /// <summary>
        /// Starting the branch collection as an empty HashSet lets a new item be enumerated or
        /// given rows without a null check, though the public setter can still replace it with
        /// null. SPECTACLELENS_ADDON_BRANCH does not override Equals or GetHashCode, so the set
        /// compares by reference and keeps two separate objects for the same branch.
        /// </summary>
        public SPECTACLELENS_ADDON()
        {
            this.SPECTACLELENS_ADDON_BRANCH = new HashSet<SPECTACLELENS_ADDON_BRANCH>();
        }

        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string ACCOUNT_BENEFITS { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        /// <summary>
        /// Nullable flags such as IS_GST and CATALOG treat null as a third state distinct from
        /// false, and a check like IS_GST == true counts null as false.
        /// </summary>
        public Nullable<bool> IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
        public Nullable<bool> CATALOG { get; set; }
        public string WINLINX_CODE { get; set; }
        public string NOTES { get; set; }
        public string GM_PRODUCT_ID { get; set; }
        /// <summary>
        /// Discounts are double while branch prices are decimal, so combining them in arithmetic
        /// needs an explicit conversion.
        /// </summary>
        public Nullable<double> GENOP_PERC_DISCOUNT { get; set; }
        public string EYETALK_PERMID { get; set; }
        public string EYETALK_BOOKCODE { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public string VISUSTORE_COATING_TYPE { get; set; }
        public Nullable<long> BELROZA_FASHION_TYPE { get; set; }
        public Nullable<bool> BELROZA_CENTRAL_FIT { get; set; }
        public Nullable<int> BELROZA_ORDER_PACK { get; set; }
        public Nullable<System.DateTime> BELROZA_ALLOCATION_DATE { get; set; }
        public Nullable<bool> BELROZA_PLANOGRAM { get; set; }
        public string BELROZA_XCODE { get; set; }
        public Nullable<long> BELROZA_SEASON_CODE { get; set; }
        public Nullable<int> BELROZA_ORDER_MULTIPLE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public string SHAMIRCODE { get; set; }
        public string HOYACODE { get; set; }
        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }
        public string RODENSTOCK_COMMERCIAL_CODE { get; set; }
        public string RODENSTOCK_COATING_TYPE { get; set; }

        /// <summary>
        /// The property is virtual so that a proxy-generating framework such as Entity Framework
        /// can override it, for example to load branch rows lazily on first access.
        /// </summary>
        public virtual ICollection<SPECTACLELENS_ADDON_BRANCH> SPECTACLELENS_ADDON_BRANCH { get; set; }
    }

    /// <summary>
    /// Each row holds one branch's pricing and settings for an add-on. BRANCH_IDENTIFIER is a plain
    /// string, and nothing here prevents two rows for the same add-on and branch.
    /// </summary>
    public class SPECTACLELENS_ADDON_BRANCH
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// The parent id is nullable, so a branch row can exist without an add-on. This id and the
        /// SPECTACLELENS_ADDON reference are separate members, and this class does not keep them in
        /// step.
        /// </summary>
        public Nullable<long> SPECTACLELENS_ADDONID { get; set; }
        /// <summary>
        /// Prices are decimal, which keeps base-ten amounts such as 0.10 exact, unlike double.
        /// </summary>
        public Nullable<decimal> COSTINC { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        public Nullable<decimal> SELLINC { get; set; }
        public Nullable<decimal> MEMBER_SELLINC { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        public Nullable<System.DateTime> GM_PRICE_UPDATED { get; set; }
        public string BELROZA_STATUS { get; set; }
        /// <summary>
        /// A null INACTIVE value behaves differently under different filters. INACTIVE != true
        /// includes null rows, while INACTIVE == false excludes them.
        /// </summary>
        public Nullable<bool> INACTIVE { get; set; }
        public Nullable<long> DEFAULTSELLQTY { get; set; }
        public Nullable<bool> FAVOURITE { get; set; }
        public Nullable<decimal> EYETALK_SRP { get; set; }

        public virtual SPECTACLELENS_ADDON SPECTACLELENS_ADDON { get; set; }
    }

    /// <summary>
    /// The tint item is built like the add-on. It adds TYPE, SERIALNUMBER and LAB_OR_INHOUSE and
    /// lacks some of the add-on's discount and code fields. Its constructor and the
    /// reference-equality behaviour of its set work the same way.
    /// </summary>
    public class SPECTACLELENS_TINT
    {
        public SPECTACLELENS_TINT()
        {
            this.SPECTACLELENS_TINT_BRANCH = new HashSet<SPECTACLELENS_TINT_BRANCH>();
        }

        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public string TYPE { get; set; }
        public string SERIALNUMBER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
        public Nullable<bool> CATALOG { get; set; }
        public string WINLINX_CODE { get; set; }
        public string NOTES { get; set; }
        public string GM_PRODUCT_ID { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public Nullable<long> BELROZA_FASHION_TYPE { get; set; }
        public Nullable<bool> BELROZA_CENTRAL_FIT { get; set; }
        public Nullable<int> BELROZA_ORDER_PACK { get; set; }
        public Nullable<System.DateTime> BELROZA_ALLOCATION_DATE { get; set; }
        public Nullable<bool> BELROZA_PLANOGRAM { get; set; }
        public string BELROZA_XCODE { get; set; }
        public Nullable<long> BELROZA_SEASON_CODE { get; set; }
        public Nullable<int> BELROZA_ORDER_MULTIPLE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public string HOYACODE { get; set; }
        public string LAB_OR_INHOUSE { get; set; }
        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }
        public string RODENSTOCK_COMMERCIAL_CODE { get; set; }

        public virtual ICollection<SPECTACLELENS_TINT_BRANCH> SPECTACLELENS_TINT_BRANCH { get; set; }
    }

    public class SPECTACLELENS_TINT_BRANCH
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// As on the add-on branch row, the parent id is nullable, so a tint branch row may have no
        /// tint. This class does not keep the id in step with the SPECTACLELENS_TINT reference.
        /// </summary>
        public Nullable<long> SPECTACLELENS_TINTID { get; set; }
        public Nullable<decimal> COSTINC { get; set; }
        public Nullable<decimal> COSTEX { get; set; }
        public Nullable<decimal> SELLINC { get; set; }
        public Nullable<decimal> MEMBER_SELLINC { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        public Nullable<System.DateTime> GM_PRICE_UPDATED { get; set; }
        public string BELROZA_STATUS { get; set; }
        public Nullable<bool> INACTIVE { get; set; }
        public Nullable<long> DEFAULTSELLQTY { get; set; }
        public Nullable<bool> FAVOURITE { get; set; }
        public Nullable<decimal> EYETALK_SRP { get; set; }

        public virtual SPECTACLELENS_TINT SPECTACLELENS_TINT { get; set; }
    }
}
