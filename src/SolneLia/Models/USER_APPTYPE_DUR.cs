/*
 * Default duration for a user and an appointment type, optionally scoped by branch and clinic.
 * Each link is held both as a numeric id and as an identifier string.
 */
namespace SolneLia.Models
{
    using System;
    
    public class USER_APPTYPE_DUR
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> DEFAULT_DURATION { get; set; }
        /// <summary>
        /// USERID and the USER reference both describe the owner, matching USER.USER_APPTYPE_DUR,
        /// and nothing here keeps the two in step.
        /// </summary>
        public Nullable<long> USERID { get; set; }
        public Nullable<long> BRANCHID { get; set; }
        public Nullable<long> CLINICID { get; set; }
        public Nullable<long> APPOINTMENT_TYPEID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string APPTYPE_IDENTIFIER { get; set; }
        public string USER_IDENTIFIER { get; set; }
    
        public virtual USER USER { get; set; }
    }
}
