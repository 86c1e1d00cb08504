/*
 * Exchange shape for one appointment that uses an OData Edm Date for the day and separate
 * TimeOfDay values for the start and end times.
 */
using Microsoft.OData.Edm;

namespace SolneLia.Models
{
    public class AppointmentModel
    {
        public long ID { get; set; }
        public Date? STARTDATE { get; set; }
        public TimeOfDay? STARTTIME { get; set; }
        public TimeOfDay? ENDTIME { get; set; }
        public string COMMENTS { get; set; }
        public string CAPTION { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// Non-nullable, so an omitted optometrist reads as 0.
        /// </summary>
        public long OPTOMETRIST_ID { get; set; }
        public string APPOINTMENT_TYPE { get; set; }
        public long? PATIENT_ID { get; set; }
        public bool? CANCEL_APPOINTMENT { get; set; }
        public int? STATUS { get; set; }
        public bool? LOCK_APP { get; set; }
    }
}
