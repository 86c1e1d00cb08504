/*
 * SmsTransactionsModel carries one sent message with its ITEMS, and SmsTransactionItemsModel
 * carries each item. The bool flags and PATIENT_ID are non-nullable, so unset values read as false
 * or 0.
 */
using System;
using System.Linq;

namespace SolneLia.Models
{
    public class SmsTransactionsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? SMS_SENT_DATETIME { get; set; }
        public long? SMS_TYPE_ID { get; set; }
        public long PATIENT_ID { get; set; }
        public long? REP_ID { get; set; }
        public long? ORDER_ID { get; set; }
        public string MOBILE_NUMBER { get; set; }
        public string SMS_SENT_TEXT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public bool SUCCESSFULLY_SENT { get; set; }
        public bool IS_VIEWED { get; set; }
        public string DELIVERY_STATUS { get; set; }
        public string FAILED_REASON { get; set; }
        public bool HAS_REPLIES { get; set; }
        public long? SUPPLIER_ID { get; set; }
        /// <summary>
        /// Because this is an IQueryable, it may be a deferred query rather than loaded data, and
        /// each enumeration can run it again. It stays null until assigned.
        /// </summary>
        public IQueryable<SmsTransactionItemsModel> ITEMS { get; set; }
    }

    public class SmsTransactionItemsModel
    {
        public long ID { get; set; }
        public DateTime? SMS_RECEIVED_DATETIME { get; set; }
        public string SMS_RECEIVED_TEXT { get; set; }
        public bool IS_VIEWED { get; set; }
        public long? RECEIPT_ID { get; set; }
        public DateTime? PATIENT_RESPONSE_DATE { get; set; }
    }
}
