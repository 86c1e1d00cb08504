/*
 * Entity for one tint's costs, sell prices, status and flags at one branch, tied to its parent
 * tint by CONTACTLENS_TINTID and the CONTACTLENS_TINT navigation property.
 */
using System;

namespace SolneLia.Models
{
    public class CONTACTLENS_TINT_BRANCH
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// This is nullable, so a branch row with no parent tint can be stored.
        /// </summary>
        public long? CONTACTLENS_TINTID { get; set; }
        /// <summary>
        /// COSTINC and COSTEX are separate columns, and nothing here derives one from the other, so
        /// both must be set explicitly.
        /// </summary>
        public decimal? COSTINC { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? SELLINC { get; set; }
        public decimal? MEMBER_SELLINC { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        public DateTime? GM_PRICE_UPDATED { get; set; }
        public string BELROZA_STATUS { get; set; }
        public bool? INACTIVE { get; set; }
        public long? DEFAULTSELLQTY { get; set; }
        public bool? FAVOURITE { get; set; }
        public decimal? VALSARO_SRP { get; set; }

        public virtual CONTACTLENS_TINT CONTACTLENS_TINT { get; set; }
    }
}
