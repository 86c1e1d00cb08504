/*
 * Holds one SMS record as a plain entity, with send, delivery and audit fields keyed by ID, plus a
 * collection of related SMS_ITEMS that the constructor starts empty.
 */
namespace SolneLia.Models {
    using System;
    using System.Collections.Generic;
    
    public class SMS
    {
        /// <summary>
        /// The constructor fills SMS_ITEMS with an empty HashSet, so a new record can take items
        /// without a null check; the set drops any item equal to one already present by the item
        /// type's equality.
        /// </summary>
        public SMS()
        {
            this.SMS_ITEMS = new HashSet<SMS_ITEMS>();
        }
    
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<System.DateTime> SMS_SENT_DATETIME { get; set; }
        public Nullable<long> SMS_TYPE { get; set; }
        public Nullable<long> PATIENTID { get; set; }
        public Nullable<long> REP_ID { get; set; }
        public Nullable<long> ORDER_ID { get; set; }
        public string MOBILE_NUMBER { get; set; }
        public string SMS_SENT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public Nullable<bool> SUCCESS_SENT { get; set; }
        public Nullable<bool> VIEWED { get; set; }
        public string DELIVERY_STATUS { get; set; }
        public string FAILED_REASON { get; set; }
        public Nullable<bool> HAS_REPLIES { get; set; }
        public Nullable<long> SUPPLIER_ID { get; set; }
        public Nullable<long> CONVERTED_ID { get; set; }
        public Nullable<long> MWS_ID { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
    
        /// <summary>
        /// Being virtual, this collection can be overridden by a derived type, and its public
        /// setter can still replace the set, including with null.
        /// </summary>
        public virtual ICollection<SMS_ITEMS> SMS_ITEMS { get; set; }
    }
}
