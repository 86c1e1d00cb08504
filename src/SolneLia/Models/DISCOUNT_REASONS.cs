/*
 * Entity for one discount reason text, with a STAFF_TYPE number and a nullable INACTIVE flag.
 */
using System;

namespace SolneLia.Models
{
    public class DISCOUNT_REASONS
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string REASON { get; set; }
        public long? STAFF_TYPE { get; set; }
        public bool? INACTIVE { get; set; }
    }
}
