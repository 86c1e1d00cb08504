/*
 * One user's access flag for a screen code, with a description, group and sort values. USERID and
 * the USER reference tie the row to its owning USER.
 */
namespace SolneLia.Models
{
    using System;
    
    public class USERACCESS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string SCREENCODE { get; set; }
        public string SCREENDESCR { get; set; }
        /// <summary>
        /// Nullable, so a row can leave access unset, which is distinct from false.
        /// </summary>
        public Nullable<bool> ACCESS { get; set; }
        public Nullable<int> IN_GROUP { get; set; }
        public Nullable<int> SORT_ORDER { get; set; }
        public Nullable<long> USERID { get; set; }
    
        public virtual USER USER { get; set; }
    }
}
