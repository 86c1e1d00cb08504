/*
 * Tint view model that adds audit users and dates, and carries all branch rows at once through
 * BRANCH_INFOS, whereas ContactLensTintModel carries only one branch.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SolneLia.Models
{
    public class ContactLensTintsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }

        public string USER_ADDED { get; set; }

        public DateTime? DATE_EDITED { get; set; }

        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }

        public string DESCRIPTION { get; set; }

        public string ACCOUNT_DESCRIPTION { get; set; }

        public string SINGLE_HEALTH_FUND { get; set; }

        public string MULTI_HEALTH_FUND { get; set; }

        public string SUPPLIER_STOCK_CODE { get; set; }

        public bool IS_GST { get; set; }

        public string CATEGORY_IDENTIFIER { get; set; }

        public string SUPPLIER_IDENTIFIER { get; set; }

        public string CIBA_CODE { get; set; }

        public string NOTES { get; set; }

        public double? NPO_MEMBER_DISCOUNT { get; set; }

        /// <summary>
        /// As an IQueryable this may be a deferred query: each enumeration can run again against
        /// its source, and that only works while the source is still usable.
        /// </summary>
        public IQueryable<ContactLensTintBranchesModel> BRANCH_INFOS { get; set; }

   }
}
