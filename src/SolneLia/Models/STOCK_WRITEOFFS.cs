/*
 * Holds the header of a stock write-off for a branch: its date, the user, a reason and a comment.
 * Its lines are STOCK_WRITEOFF_ITEMS rows linked through WRITEOFF_ID, and no collection of them is
 * held here.
 */
namespace SolneLia.Models
{
    using System;
    
    public class STOCK_WRITEOFFS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<System.DateTime> WRITEOFF_DATE { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string COMMENT { get; set; }
        public string USER { get; set; }
        public string WRITE_OFF_REASON { get; set; }
    }
}
