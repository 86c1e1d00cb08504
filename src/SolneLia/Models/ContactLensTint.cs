/*
 * View model exposing a tint's editable fields plus a single branch's pricing in BRANCH_INFO,
 * leaving out the audit columns and the BELROZA fields. IS_GST is a non-nullable bool here, unlike
 * the entity's bool?, so a null from the entity must be resolved to a value when mapped.
 */
using System.ComponentModel.DataAnnotations;

namespace SolneLia.Models
{
    public class ContactLensTintModel
    {
        public long ID { get; set; }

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

        public ContactLensTintBranch BRANCH_INFO { get; set; }
    }
}
