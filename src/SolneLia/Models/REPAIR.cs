/*
 * Holds one repair record for a patient, from ordering through collection and follow-up, with
 * cancellation, warranty, fee and notification flags. Each stage date is a separate nullable
 * DateTime, so a stage not yet reached reads as null. Nothing here enforces that ORDER_DATE comes
 * before RECEIVED_DATE or COLLECTED_DATE.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class REPAIR
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        /// <summary>
        /// PATIENTID is a bare key with no navigation property.
        /// </summary>
        public Nullable<long> PATIENTID { get; set; }
        public Nullable<System.DateTime> ORDER_DATE { get; set; }
        public Nullable<System.DateTime> REQUIRED_DATE { get; set; }
        public Nullable<System.DateTime> ORDERED_DATE { get; set; }
        public Nullable<System.DateTime> RECEIVED_DATE { get; set; }
        public Nullable<System.DateTime> COLLECTED_DATE { get; set; }
        public Nullable<System.DateTime> FOLLOWED_UP_DATE { get; set; }
        public string WHEN_READY { get; set; }
        public string WHEN_READY_TEXT { get; set; }
        /// <summary>
        /// CANCELLED and CANCELLED_REASON are set independently, so a reason without the flag is
        /// not prevented.
        /// </summary>
        public Nullable<bool> CANCELLED { get; set; }
        public string CANCELLED_REASON { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        /// <summary>
        /// The values of this nullable int code are not defined in this class.
        /// </summary>
        public Nullable<int> REPAIR_TYPE { get; set; }
        public string REASON { get; set; }
        public Nullable<bool> WARRANTY { get; set; }
        public Nullable<decimal> REPAIR_FEE { get; set; }
        public string NOTES { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        /// <summary>
        /// Four separate flags record SMS and email sends for collection and follow-up, and each
        /// stays null until set.
        /// </summary>
        public Nullable<bool> SMS_SENT_COLLECTION { get; set; }
        public Nullable<bool> SMS_SENT_FOLLOWUP { get; set; }
        public Nullable<bool> EMAIL_SENT_COLLECTION { get; set; }
        public Nullable<bool> EMAIL_SENT_FOLLOWUP { get; set; }
        public string DISPENSER_IDENTIFIER { get; set; }
        public string SENT_VIA { get; set; }
    }
}
