/*
 * Plain property bag for one logged change against an appointment. It carries the patient and
 * appointment IDs, a TRANSACTION text, a description, appointment comments, start and finish
 * times, a duration, branch, clinic and optometrist identifiers, and a progress value.
 */
namespace SolneLia.Models
{
    using System;
    
    
    public class APPOINTMENT_TRANSACTIONS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> PATIENTID { get; set; }
        public string APPOINTMENT_TYPE { get; set; }
        public string TRANSACTION { get; set; }
        public string DESCRIPTION { get; set; }
        public string APPOINTMENT_COMMENTS { get; set; }
        public Nullable<System.DateTime> START_TIME { get; set; }
        public Nullable<System.DateTime> FINISH_TIME { get; set; }
        /// <summary>
        /// This is a nullable long while APPOINTMENT.DURATION is a nullable int, so copying a value
        /// from here into that field needs a cast.
        /// </summary>
        public Nullable<long> DURATION { get; set; }
        public Nullable<long> APPOINTMENT_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        public string OPTOM_IDENTIFIER { get; set; }
        public Nullable<int> APP_PROGRESS { get; set; }
    }
}
