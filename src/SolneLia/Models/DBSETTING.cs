/*
 * Entity for database-wide settings: schema version, wizard and theme flags, last download times,
 * program version details and subscription state.
 */
using System;

namespace SolneLia.Models
{
    public class DBSETTING
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public long? DBVERSION { get; set; }
        public bool? WIZARD { get; set; }
        public bool? THEMES { get; set; }
        public DateTime? LAST_ADVERT_DOWNLOAD { get; set; }
        public DateTime? LAST_MBS_DOWNLOAD { get; set; }
        /// <summary>
        /// MBS_MEDICARE_VERSION and MBS_DVA_VERSION are stored as dates, not numbers.
        /// </summary>
        public DateTime? MBS_MEDICARE_VERSION { get; set; }
        public DateTime? MBS_DVA_VERSION { get; set; }
        public string PROGRAM_VERSION { get; set; }
        /// <summary>
        /// These expiry and validation fields are strings, not DateTime, so comparing them as dates
        /// means parsing them with a known format wherever they are read.
        /// </summary>
        public string SUBSCRIPTION_VALIDATION_DATE { get; set; }
        public string SUBSCRIPTION_EXPIRY_DATE { get; set; }
        public bool? SUBSCRIPTION_CANCELLED { get; set; }
        public string PROGRAM_BIT_VERSION { get; set; }
        public string VALSARO_EXPIRY_DATE { get; set; }
    }
}
