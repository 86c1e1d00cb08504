/*
 * Entity that keeps a copy of a removed record's details: its type, database id, identifier,
 * description, values with and without tax, dates and branch, along with the usual audit columns
 * and a clinic identifier.
 */
using System;

namespace SolneLia.Models
{
    public class DELETION_AUDIT
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// RECORD_TYPE is a plain long, and this class does not define what each value means.
        /// </summary>
        public long? RECORD_TYPE { get; set; }
        public long? RECORD_DATABASE_ID { get; set; }
        public DateTime? RECORD_DATE_ADDED { get; set; }
        public string RECORD_BRANCH_IDENTIFIER { get; set; }
        public string RECORD_IDENTIFIER { get; set; }
        public string RECORD_DESCRIPTION { get; set; }
        /// <summary>
        /// The values with and without tax are stored separately, and neither is computed from the
        /// other here.
        /// </summary>
        public decimal? RECORD_VALUE_EXTAX { get; set; }
        public decimal? RECORD_VALUE_INCTAX { get; set; }
        public DateTime? RECORD_TRANSACTION_DATE { get; set; }
        public string ACO_DELETE_CUT_REASON { get; set; }
        public DateTime? ACO_APP_ORIG_DATETIME { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
    }
}
