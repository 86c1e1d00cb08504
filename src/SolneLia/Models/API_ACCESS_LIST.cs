/*
 * Plain property bag for one per-resource permission row, keyed by a nullable USERNAME_ID, with
 * audit stamps, a resource code and name, two sets of read, create and update flags, and a
 * free-text CONDITIONS string.
 */
namespace SolneLia.Models
{
    using System;
    
    
    public class API_ACCESS_LIST
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> USERNAME_ID { get; set; }
        public string RESOURCE_CODE { get; set; }
        public string RESOURCE_NAME { get; set; }
        /// <summary>
        /// All six permission flags are non-nullable bool, so a flag that is never set reads as
        /// false.
        /// </summary>
        public bool SET_READ { get; set; }
        public bool SET_CREATE { get; set; }
        public bool SET_UPDATE { get; set; }
        public bool ALLOW_READ { get; set; }
        public bool ALLOW_CREATE { get; set; }
        public bool ALLOW_UPDATE { get; set; }
        public string CONDITIONS { get; set; }
    }
}
