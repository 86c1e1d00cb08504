/*
 * Entity for one contact-lens tint record, with audit columns, descriptive and supplier codes, and
 * a collection of the tint's per-branch rows. The constructor starts that collection as an empty
 * set, so code can add branch rows to a new tint without a null check. The collection is virtual,
 * so a subclass or proxy can override how it is supplied.
 */
using System;
using System.Collections.Generic;

namespace SolneLia.Models
{
    public class CONTACTLENS_TINT
    {
        public CONTACTLENS_TINT()
        {
            // A new tint therefore has zero branch rows, not null. The branch class shown does not
            // override Equals, so the set only stops the same instance from being added twice.
            this.CONTACTLENS_TINT_BRANCH = new HashSet<CONTACTLENS_TINT_BRANCH>();
        }

        public long ID { get; set; }
        /// <summary>
        /// Every column except ID is nullable, so readers must handle null even for flags such as
        /// IS_GST.
        /// </summary>
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public bool? IS_GST { get; set; }
        public string SERIALNUMBER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public int? STOCK_TYPE { get; set; }
        public string CIBA_CODE { get; set; }
        public string NOTES { get; set; }
        public string GM_PRODUCT_ID { get; set; }
        public long? BELROZA_FASHION_TYPE { get; set; }
        public bool? BELROZA_CENTRAL_FIT { get; set; }
        public int? BELROZA_ORDER_PACK { get; set; }
        public DateTime? BELROZA_ALLOCATION_DATE { get; set; }
        public bool? BELROZA_PLANOGRAM { get; set; }
        public string BELROZA_XCODE { get; set; }
        public long? BELROZA_SEASON_CODE { get; set; }
        public int? BELROZA_ORDER_MULTIPLE { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }

        /// <summary>
        /// Each row in this collection points back to its tint through CONTACTLENS_TINTID and its
        /// own CONTACTLENS_TINT navigation property.
        /// </summary>
        public virtual ICollection<CONTACTLENS_TINT_BRANCH> CONTACTLENS_TINT_BRANCH { get; set; }
    }
}
