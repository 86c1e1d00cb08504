/*
 * Shapes for a patient's recorded interest: a full row with audit fields and a slimmer one without
 * them. PATIENT_ID is nullable in both, so an interest may have no patient set.
 */
using System;
using System.Web;

namespace SolneLia.Models
{
    public class PatientInterestsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public long? PATIENT_ID { get; set; }
        public string INTEREST_NAME { get; set; }
    }
    public class PatientInterestModel
    {
        public long ID { get; set; }
        public long? PATIENT_ID { get; set; }
        public string INTEREST_NAME { get; set; }
    }
}
