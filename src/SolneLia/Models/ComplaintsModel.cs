/*
 * Holds a single complaint description with the usual add, edit and timestamp audit fields. Unlike
 * the addendum and medication classes, it carries no exam or patient key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class EXAM_COMPLAINTS
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string DESCRIPTION { get; set; }
    }
}
