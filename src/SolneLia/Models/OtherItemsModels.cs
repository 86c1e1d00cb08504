/*
 * Property-only classes for items and their per-branch values, in two pairs. OtherItemsModel
 * carries the ID, added/edited audit fields and an IQueryable of non-nullable
 * OtherItemBranchesModel rows. OtherItemModel drops the audit fields and holds a single
 * OtherItemBranch in which every field is nullable.
 */
using System;
using System.Linq;

namespace SolneLia.Models
{
    public class OtherItemsModel
    {
        public long ID { get; set; }

        public System.Nullable<System.DateTime> DATE_ADDED { get; set; }

        public string USER_ADDED { get; set; }

        public System.Nullable<System.DateTime> DATE_EDITED { get; set; }

        public string USER_EDITED { get; set; }

        public string BARCODE { get; set; }

        public string HEALTH_FUND { get; set; }

        public string DESCRIPTION { get; set; }

        public string SUPPLIER_STOCK_CODE { get; set; }

        public bool IS_GST { get; set; }

        public string CATEGORY_IDENTIFIER { get; set; }

        public string SUPPLIER_IDENTIFIER { get; set; }

        public string INSTITUTION_IDENTIFIER { get; set; }

        /// <summary>
        /// Nullable&lt;bool&gt; has three states (true, false and null), so null here is distinct
        /// from false.
        /// </summary>
        public Nullable<bool> IS_VTE { get; set; }

        public string EYETALK_PERMID { get; set; }

        public string EYETALK_BOOKCODE { get; set; }

        public string NOTES { get; set; }

        public Nullable<bool> IS_GIFT_VOUCHER { get; set; }

        public string WEB_ADDRESS { get; set; }

        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }

        /// <summary>
        /// Like the other IQueryable members, this is a deferred query: it runs each time it is
        /// enumerated, not when the model is filled.
        /// </summary>
        public IQueryable<OtherItemBranchesModel> BRANCH_INFOS { get; set; }
    }

    public class OtherItemModel
    {
        public long ID { get; set; }

        public string BARCODE { get; set; }

        public string HEALTH_FUND { get; set; }

        public string DESCRIPTION { get; set; }

        public string SUPPLIER_STOCK_CODE { get; set; }

        public bool IS_GST { get; set; }

        public string CATEGORY_IDENTIFIER { get; set; }

        public string SUPPLIER_IDENTIFIER { get; set; }

        public string INSTITUTION_IDENTIFIER { get; set; }

        public Nullable<bool> IS_VTE { get; set; }

        public string EYETALK_PERMID { get; set; }

        public string EYETALK_BOOKCODE { get; set; }

        public string NOTES { get; set; }

        public Nullable<bool> IS_GIFT_VOUCHER { get; set; }

        public string WEB_ADDRESS { get; set; }

        public Nullable<double> NPO_MEMBER_DISCOUNT { get; set; }

        /// <summary>
        /// Holds one branch's values rather than a collection, so this shape carries at most one
        /// branch per item.
        /// </summary>
        public OtherItemBranch BRANCH_INFO { get; set; }
    }

    public class OtherItemBranchesModel
    {
        public long ID { get; set; }

        public string BRANCH_IDENTIFIER { get; set; }

        /// <summary>
        /// Unlike in OtherItemBranch, these fields cannot be null, and an unset value reads as 0 or
        /// false, so a zero cost and an unknown cost look the same.
        /// </summary>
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

        public bool INVENTORY { get; set; }

        public bool INACTIVE { get; set; }

        public bool FAVOURITE { get; set; }
    }

    public class OtherItemBranch
    {
        /// <summary>
        /// Every value field is nullable, so null stays distinct from 0 or false. Copying into
        /// OtherItemBranchesModel needs an explicit choice for each field, such as COSTINC ?? 0m,
        /// because C# has no implicit conversion from decimal? to decimal.
        /// </summary>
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

        public Nullable<bool> INVENTORY { get; set; }

        public Nullable<bool> INACTIVE { get; set; }

        public Nullable<bool> FAVOURITE { get; set; }
    }
}
