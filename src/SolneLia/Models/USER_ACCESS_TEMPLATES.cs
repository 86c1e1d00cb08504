/*
 * Same screen-access columns as USERACCESS, but keyed by a nullable int USER_TYPE instead of a
 * user, and with no navigation property. USER.USER_TYPE is a long, so matching the two needs a
 * conversion.
 */
namespace SolneLia.Models
{
    using System;
    
    public class USER_ACCESS_TEMPLATES
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<int> USER_TYPE { get; set; }
        public string SCREENCODE { get; set; }
        public string SCREENDESCR { get; set; }
        public Nullable<bool> ACCESS { get; set; }
        public Nullable<int> IN_GROUP { get; set; }
        public Nullable<int> SORT_ORDER { get; set; }
    }
}
