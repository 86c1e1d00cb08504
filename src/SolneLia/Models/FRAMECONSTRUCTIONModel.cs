/*
 * A property-only lookup row that pairs a string IDENTIFIER with a display NAME, plus audit
 * fields. Nothing here requires either value to be unique or non-empty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class FRAMECONSTRUCTION
    {
        public long ID { get; set; }
        public System.Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public System.Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public System.Nullable<System.DateTime> TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
    }
}
