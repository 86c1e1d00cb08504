/*
 * Defines one recall kind: an IDENTIFIER, a DESCRIPTION, an interval in NO_MONTHS, letter, email
 * and SMS template strings, and an email subject.
 */
using System;
using System.Web;

namespace SolneLia.Models
{
    public class RECALL
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// Spelled NO_MONTHS here but NOMONTHS on PATIENT_RECALLS, so code copying the interval
        /// between them must name each as it stands.
        /// </summary>
        public Nullable<long> NO_MONTHS { get; set; }
        public string LETTER_TEMPLATE { get; set; }
        public string EMAIL_TEMPLATE { get; set; }
        public string SMS_TEMPLATE { get; set; }
        public string EMAIL_SUBJECT { get; set; }
    }
}
