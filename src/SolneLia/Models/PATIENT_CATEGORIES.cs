/*
 * Holds one patient category record as settable properties: a numeric ID, a string IDENTIFIER and
 * a NAME, plus who added or last edited it and when.
 */
using System;

namespace SolneLia.Models
{
    public class PATIENT_CATEGORIES
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
    }
}
