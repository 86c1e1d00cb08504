/*
 * Defines lighter shapes of SOLUTION data that leave out TIMESTMP. SolutionsModel pairs the main
 * fields with a query of branch rows, while SolutionModel pairs them with a single SolutionBranch.
 * SolutionBranchesModel holds non-nullable values, so filling it from SOLUTIONS_BRANCH needs a
 * default for every null, whereas SolutionBranch keeps the nulls. None of these classes copies
 * data itself; callers do the mapping.
 */
namespace SolneLia.Models
{
    using System;
    using System.Linq;

    public class SolutionsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public bool? IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string EYETALK_PERMID { get; set; }
        public string EYETALK_BOOKCODE { get; set; }
        public string NOTES { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// IQueryable is deferred: the branch query runs each time BRANCH_INFOS is enumerated, and
        /// only while its query source can still be used, so a caller needing stable data should
        /// materialize it first.
        /// </summary>
        public IQueryable<SolutionBranchesModel> BRANCH_INFOS { get; set; }
    }

    /// <summary>
    /// Unlike SolutionsModel, it has no audit fields and carries one branch object rather than a
    /// query.
    /// </summary>
    public class SolutionModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }

        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public bool? IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string EYETALK_PERMID { get; set; }
        public string EYETALK_BOOKCODE { get; set; }
        public string NOTES { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }


        public SolutionBranch BRANCH_INFO { get; set; }
    }

    public class SolutionBranchesModel
    {
        public long ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// Non-nullable: mapping a null COSTINC through .Value or a cast throws
        /// InvalidOperationException, and a mapping that uses ?? 0 instead makes a missing price
        /// look like a zero price.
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
        /// <summary>
        /// The flags need a default in the same way; with ?? false, a null INACTIVE reads as false.
        /// </summary>
        public bool CONSIGNMENT { get; set; }
        public bool INVENTORY { get; set; }
        public bool INACTIVE { get; set; }
        public bool FAVOURITE { get; set; }

    }
    /// <summary>
    /// Keeps the branch fields as nullable, so a null from SOLUTIONS_BRANCH survives a straight
    /// copy. It has no ID, so it cannot by itself say which branch row it came from.
    /// </summary>
    public class SolutionBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal? COSTINC { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? SELLINC { get; set; }
        public decimal? MEMBER_SELLINC { get; set; }
        public decimal? LISTPRICEEX { get; set; }
        public decimal? RRPINC { get; set; }
        public long? QOH { get; set; }
        public long? REORDER_LEVEL { get; set; }
        public long? REORDER_QUANTITY { get; set; }
        public bool? CONSIGNMENT { get; set; }
        public bool? INVENTORY { get; set; }
        public bool? INACTIVE { get; set; }
        public bool? FAVOURITE { get; set; }
    }

}
