/*
 * Holds one add-on row for a SPECLENS, with single and multi health fund codes, an AMOUNT and a
 * description, and reaches its parent both by SPECLENSESID and by the SPECLENS object.
 */
namespace SolneLia.Models
{
    using System;
    
    public class SPECLENSADDON
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> SPECLENSESID { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        /// <summary>
        /// Nullable decimal, and LINQ Sum over decimal? skips nulls, so totalling a lens's add-ons
        /// that way treats a missing AMOUNT as contributing nothing.
        /// </summary>
        public Nullable<decimal> AMOUNT { get; set; }
        public string DESCRIPTION { get; set; }
    
        public virtual SPECLENS SPECLENS { get; set; }
    }
}
