/*
 * One dated adjustment to a user's hours at a branch, with the start and finish kept as strings
 * and an optional ADJUST_RECUR_ID value.
 */
namespace SolneLia.Models
{
    using System;
    
    public class USER_APP_ADJUST
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<System.DateTime> ADJUST_DATE { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public string ADJUST_START { get; set; }
        public string ADJUST_FINISH { get; set; }
        /// <summary>
        /// Nullable, so null is a third state beside true and false, and filters for active rows
        /// must decide how to treat it.
        /// </summary>
        public Nullable<bool> INACTIVE { get; set; }
        public Nullable<long> ADJUST_RECUR_ID { get; set; }
    }
}
