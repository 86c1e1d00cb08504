/*
 * Holds one item attached to an SM row, linked by SMS_ID and the SM navigation property. It
 * carries received text, a viewed flag, a RECEIPTID and a response date.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class SMS_ITEMS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> SMS_ID { get; set; }
        public Nullable<System.DateTime> SMS_RECEIVED_DATETIME { get; set; }
        public string SMS_RECEIVED { get; set; }
        public Nullable<bool> VIEWED { get; set; }
        public Nullable<long> RECEIPTID { get; set; }
        public Nullable<System.DateTime> PATIENT_RESPONSE_DATE { get; set; }
        public Nullable<long> MWS_ID { get; set; }
        public string MWS_DESTINATION_ID { get; set; }
    
        /// <summary>
        /// This navigation is not kept in step with SMS_ID by this class.
        /// </summary>
        public virtual SM SM { get; set; }
    }
}
