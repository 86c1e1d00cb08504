/*
 * Plain property bag for one access entry, with an ID, add and edit audit stamps, a username and
 * password string, an enabled flag and a comment, and no logic of its own.
 */
namespace SolneLia.Models
{
    using System;
    
    
    public class API_ACCESS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string USERNAME { get; set; }
        public string PASSWORD { get; set; }
        public Nullable<bool> ENABLED { get; set; }
        public string COMMENT { get; set; }
    }
}
