/*
 * Holds one recall set for a patient: the recall's identifier string, a description, an interval
 * in months, a type, the due date, when and how it was sent and when it was run, plus branch,
 * clinic and comment text.
 */
using System;

namespace SolneLia.Models
{
    public class PATIENT_RECALLS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> PATIENTID { get; set; }
        public string RECALLIDENT { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// NOMONTHS and DATE_DUE are stored independently. Nothing here derives one from the other,
        /// so they agree only if the code that writes the record sets both.
        /// </summary>
        public Nullable<long> NOMONTHS { get; set; }
        public string RECALL_TYPE { get; set; }
        public Nullable<System.DateTime> DATE_DUE { get; set; }
        public Nullable<System.DateTime> DATE_SENT { get; set; }
        public string SENT_VIA { get; set; }
        public Nullable<System.DateTime> DATE_RUN { get; set; }
        /// <summary>
        /// Nullable, like every other value field here except ID, so an unset value reads as null
        /// rather than 0.
        /// </summary>
        public Nullable<long> SUB_RECALL_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        public string RECALL_COMMENT { get; set; }
    }
}
