/*
 * Plain property bag holding a NAME and an API_VERSION string, alongside the same ID, add, edit
 * and TIMESTMP audit fields the other records carry.
 */
namespace SolneLia.Models
{
    using System;
    
    
    public class API_INFO
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string NAME { get; set; }
        public string API_VERSION { get; set; }
    }
}
