/*
 * Plain data shapes for payments received from an institution, with no behaviour of their own.
 * InstitutionReceiptsModel is a stored receipt with audit fields and a queryable set of per-item
 * rebate payments. InstitutionReceiptModel is a flatter shape that also carries patient, invoice,
 * payment type and optometrist values. InvoiceRebatePaymentsModel records one payment against one
 * invoice item.
 */
using System;

namespace SolneLia.Models
{
    public class InstitutionReceiptsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public long INSTITUTION_ID { get; set; }
        public decimal PAID_AMOUNT { get; set; }
        public DateTime? DATE_OF_PAYMENT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// This is an IQueryable rather than a list, so the rebate payments stay a query that runs
        /// only when it is enumerated, and the property is null unless it is assigned.
        /// </summary>
        public System.Linq.IQueryable<InvoiceRebatePaymentsModel> REBATE_PAYMENTS { get; set; }
    }

    public class InstitutionReceiptModel
    {
        /// <summary>
        /// Key makes INSTITUTION_ID, not a separate ID, the entity key for frameworks that read
        /// data annotations, so each institution can be keyed only once in that shape.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public long INSTITUTION_ID { get; set; }
        public long PATIENT_ID { get; set; }
        public long INVOICE_ID { get; set; }
        public decimal PAID_AMOUNT { get; set; }
        public string PAYMENT_TYPE_CODE { get; set; }
        public DateTime? DATE_OF_PAYMENT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public long OPTOMETRIST_ID { get; set; }
    }
    public class InvoiceRebatePaymentsModel
    {
        public long ID { get; set; }
        public long PATIENT_ID { get; set; }
        public long INVOICE_ID { get; set; }
        public long INVOICE_ITEM_ID { get; set; }
        public decimal PAID_AMOUNT { get; set; }
    }
}
