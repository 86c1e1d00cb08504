/*
 * Holds one payment record as plain settable properties: patient, invoice, amount paid, payment
 * type, optional date and branch.
 */
using System;
using System.Web;

namespace SolneLia.Models
{
    public class PatientReceiptModel
    {
        public long PATIENT_ID { get; set; }
        public long INVOICE_ID { get; set; }
        public decimal AMOUNT_PAID { get; set; }
        public string PAYMENT_TYPE_CODE { get; set; }
        /// <summary>
        /// Nullable, so the payment date may be left unset.
        /// </summary>
        public DateTime? DATE_OF_PAYMENT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }     
    }
}
