/*
 * Stores a voucher type name with an optional decimal amount and an optional expiry date, plus the
 * same audit columns as the user tables.
 */
namespace SolneLia.Models
{
    using System;
    
    public class VOUCHER_TYPES
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string VOUCHER_TYPE { get; set; }
        /// <summary>
        /// Decimal keeps base-ten values exact, and null means no amount is set.
        /// </summary>
        public Nullable<decimal> AMOUNT { get; set; }
        public Nullable<System.DateTime> EXPIRY_DATE { get; set; }
    }
}
