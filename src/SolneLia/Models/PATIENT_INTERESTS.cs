/*
 * Holds one interest recorded against a patient, as free text in INTEREST_NAME keyed by a nullable
 * PATIENT_ID, so the interest is stored by name rather than by a reference.
 */
using System;
using System.Web;

namespace SolneLia.Models
{
    public class PATIENT_INTERESTS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> PATIENT_ID { get; set; }
        public string INTEREST_NAME { get; set; }
    }
}
