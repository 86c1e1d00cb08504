/*
 * Holds a standalone row pairing a SINGLE and a MULTI string with a description; with no
 * navigation property, it links to other types only through values that callers compare.
 */
namespace SolneLia.Models
{
    using System;
    
    public class SPECLENS_ADDON_LOOKUP
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string SINGLE { get; set; }
        public string MULTI { get; set; }
        public string DESCRIPTION { get; set; }
    }
}
