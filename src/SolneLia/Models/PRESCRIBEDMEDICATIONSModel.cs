/*
 * Has the same medication fields as the current-medication class plus two extra strings,
 * AUTHORITY_NUMBER and AUTHORISATION_NUMBER. It is a property bag that can link to an exam, a
 * patient or neither, since both keys are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class EXAM_PRESCRIBED_MEDICATIONS
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public DateTime? MEDICATION_DATE { get; set; }
        public string COMMON_NAME { get; set; }
        public string DRUG_NAME { get; set; }
        public string ACTIVE_INGREDIENTS { get; set; }
        public string DOSAGE { get; set; }
        public string FREQUENCY { get; set; }
        public string TREATMENT_OF { get; set; }
        public string CLASS { get; set; }
        public bool? PBS_DRUG { get; set; }
        public bool? RPBS_DRUG { get; set; }
        public bool? REQUIRES_AUTHORITY { get; set; }
        public long? REPEATS { get; set; }
        public long? SCHEDULE { get; set; }
        public string PREG_CLASS { get; set; }
        public string EYE { get; set; }
        /// <summary>
        /// These two strings are stored independently, and neither is checked against
        /// REQUIRES_AUTHORITY, so a row may have that flag set while both strings are empty.
        /// </summary>
        public string AUTHORITY_NUMBER { get; set; }
        public string AUTHORISATION_NUMBER { get; set; }
        public long? EXAM_ID { get; set; }
        public long? PATIENT_ID { get; set; }
        public bool? NO_BRAND_SUBSTITUTION { get; set; }

        /// <summary>
        /// QUANTITY and MAX_QUANTITY are stored independently; nothing here caps or adjusts
        /// QUANTITY based on the flag.
        /// </summary>
        public long? QUANTITY { get; set; }
        public bool? MAX_QUANTITY { get; set; }

    }
}
