/*
 * Flattened appointment shape with full start and end date-times. STATUS, IS_BREAK and LOCK_APP
 * are non-nullable, so unset values surface as 0 or false rather than null.
 */
using System;

namespace SolneLia.Models
{
    public class AppointmentsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        /// <summary>
        /// Required DateTime, so an unset start reads as DateTime.MinValue, while ENDDATETIME stays
        /// nullable.
        /// </summary>
        public DateTime STARTDATETIME { get; set; }
        public DateTime? ENDDATETIME { get; set; }
        public string COMMENTS { get; set; }
        public string CAPTION { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public long OPTOMETRIST_ID { get; set; }
        public string APPOINTMENT_TYPE { get; set; }
        public long? PATIENT_ID { get; set; }
        public int STATUS { get; set; }
        public bool IS_BREAK { get; set; }
        public bool LOCK_APP { get; set; }
        public int? DURATION { get; set; }
        public DateTime? FINALISED_APPOINTMENT_DATETIME { get; set; }
    }
}
