/*
 * Two shapes link a patient to a patient category: a stored link row with its own ID and audit
 * fields, and a lighter pair without them.
 */
using System;

namespace SolneLia.Models
{
    public class PatientCategoryLinksModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public long PATIENT_ID { get; set; }
        public long PATIENT_CATEGORY_ID { get; set; }
    }
    public class PatientCategoryLinkModel
    {
        /// <summary>
        /// Key sits on PATIENT_ID alone, so key-based lookups treat each patient as one entity even
        /// though the pair also names a category.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public long PATIENT_ID { get; set; }
        public long PATIENT_CATEGORY_ID { get; set; }
    }
}
