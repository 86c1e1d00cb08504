/*
 * Holds one dated note about a patient, with a short DESCRIPTION and the NOTE text, tagged by a
 * branch identifier string.
 */
using System;
using System.Web;

namespace SolneLia.Models
{
    public class PATIENT_NOTE
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        /// <summary>
        /// Spelled PATIENTID here but PATIENT_ID on the category link and interest records, so code
        /// that maps between these classes must use each spelling as it stands.
        /// </summary>
        public Nullable<long> PATIENTID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public Nullable<System.DateTime> NOTE_DATE { get; set; }
        public string DESCRIPTION { get; set; }
        public string NOTE { get; set; }
    }
}
