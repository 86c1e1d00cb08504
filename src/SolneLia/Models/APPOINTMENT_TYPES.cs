/*
 * Plain property bag describing one kind of appointment by IDENTIFIER. It holds a description, a
 * colour string, a default duration, a warning message, and hard-coded, online and do-not-book
 * flags.
 */
namespace SolneLia.Models
{
    using System;
    
    
    public class APPOINTMENT_TYPES
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
        public string COLOUR { get; set; }
        public Nullable<bool> HARD_CODED { get; set; }
        public Nullable<bool> ONLINE_APP { get; set; }
        public Nullable<long> DEFAULT_DURATION { get; set; }
        /// <summary>
        /// Nullable, so null is a third state distinct from true and false.
        /// </summary>
        public Nullable<bool> DO_NOT_BOOK { get; set; }
        public string WARNING_MESSAGE { get; set; }
    }
}
