/*
 * Declares two distinct types: an empty partial MarketingStatusLog, and MARKETING_STATUS_LOG,
 * which stores a LOG text for a patient id at a LOCATION alongside the usual six bookkeeping
 * columns.
 */
namespace SolneLia.Models
{
    using System;

    public partial class MarketingStatusLog
    {
    }

    public partial class MARKETING_STATUS_LOG
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string LOCATION { get; set; }
        public Nullable<long> PATIENT_ID { get; set; }
        public string LOG { get; set; }
    }
}
