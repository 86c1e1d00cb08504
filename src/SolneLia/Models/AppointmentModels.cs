/*
 * Holds one appointment transaction row with no behaviour. Every time, duration and link field is
 * nullable, so readers must handle missing values.
 */
using System;

namespace SolneLia.Models
{
    public class AppointmentTransactionsModel
    {
        public long ID { get; set; }
        public string TRANSACTION { get; set; }
        public string DESCRIPTION { get; set; }
        public string APPOINTMENT_COMMENTS { get; set; }
        public DateTime? START_TIME { get; set; }
        public DateTime? FINISH_TIME { get; set; }
        /// <summary>
        /// DURATION is stored apart from START_TIME and FINISH_TIME, and nothing here keeps them
        /// consistent.
        /// </summary>
        public long? DURATION { get; set; }
        public long? APPOINTMENT_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public long? OPTOMETRIST_ID { get; set; }
        public int? STATUS_ID { get; set; }
    }
}
