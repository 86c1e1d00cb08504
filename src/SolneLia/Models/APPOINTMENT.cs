/*
 * Plain property bag for a full appointment record. It holds start and end stamps, patient and
 * supplier links, branch and user identifiers, state flags, progress and duration, reminder
 * settings and a finalisation time. Every field except ID is nullable or a reference type, so code
 * reading it must handle absent values.
 */
namespace SolneLia.Models
{
    using System;
    
    
    public class APPOINTMENT
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<System.DateTime> STARTDATE { get; set; }
        public Nullable<System.DateTime> ENDDATE { get; set; }
        public string RESID { get; set; }
        public string COMMENTS { get; set; }
        public Nullable<int> EVENTTYPE { get; set; }
        public Nullable<int> OPTIONS { get; set; }
        public string CAPTION { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public string APPOINTMENT_TYPE { get; set; }
        public Nullable<long> PATIENTID { get; set; }
        public Nullable<long> SUPPLIER_REPID { get; set; }
        public Nullable<bool> IS_REP_APP { get; set; }
        public Nullable<bool> IS_BREAK { get; set; }
        public Nullable<bool> LOCK_APP { get; set; }
        public Nullable<int> APP_PROGRESS { get; set; }
        /// <summary>
        /// Nothing in this class ties DURATION to the gap between STARTDATE and ENDDATE, because
        /// the three are set independently.
        /// </summary>
        public Nullable<int> DURATION { get; set; }
        public Nullable<bool> SMS_SENT { get; set; }
        public Nullable<int> RECUR_ID { get; set; }
        public string APPOINTMENT_NOTE { get; set; }
        public string SYNC_ID { get; set; }
        public string REMINDTEXT { get; set; }
        /// <summary>
        /// This is a long while DURATION is an int, and it is kept apart from REMINDDATE, which is
        /// never derived from it here.
        /// </summary>
        public Nullable<long> REMINDMIN { get; set; }
        public Nullable<System.DateTime> REMINDDATE { get; set; }
        public Nullable<System.DateTime> FINALISED_APPOINTMENT_DATETIME { get; set; }
    }
}
