/*
 * Records a payment against an institution, which is named by the INSTITUTION_IDENTIFIER string
 * rather than a numeric key. It also holds the decimal amount paid and the period the payment
 * covers.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class INSTITUTION_PAYMENTS
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public DateTime? PAYMENT_DATE { get; set; }
        /// <summary>
        /// Nothing here checks that PAYMENT_FROM_DATE is on or before PAYMENT_TO_DATE.
        /// </summary>
        public DateTime? PAYMENT_FROM_DATE { get; set; }
        public DateTime? PAYMENT_TO_DATE { get; set; }
        public decimal? PAID_AMOUNT { get; set; }
        public string PREMIER_REFERENCE { get; set; }
    }
}
