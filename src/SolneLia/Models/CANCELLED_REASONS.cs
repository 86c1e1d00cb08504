/*
 * A plain property bag for one cancellation reason record, with a long ID, nullable audit stamps,
 * TIMESTMP and the REASON text.
 */
using System;

namespace SolneLia.Models
{
    public class CANCELLED_REASONS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string REASON { get; set; }
    }
}
