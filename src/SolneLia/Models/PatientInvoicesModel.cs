/*
 * Data shapes for patient invoices, with no arithmetic of their own. PatientInvoicesModel holds an
 * invoice header with audit fields, money totals split into CONS and STOCK amounts charged and
 * paid, order and link references, and a queryable set of line items shaped by
 * PatientInvoiceItemsModel. PatientInvoiceModel carries only the ID and the EXPORTED flag. Totals,
 * tax and discount values agree with each other only if the code that fills them keeps them that
 * way.
 */
using System;
using System.Linq;
using System.Web;

namespace SolneLia.Models
{
    public class PatientInvoicesModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }

        /// <summary>
        /// TYPE is a plain int with no bounds, so any range of valid values is set by the code that
        /// reads and writes it.
        /// </summary>
        public int TYPE { get; set; }
        public DateTime? SALE_DATE { get; set; }
        public decimal NET_TOTAL { get; set; }
        public decimal SALES_TAX { get; set; }
        public decimal DISCOUNT { get; set; }
        public long? DISCOUNT_ID { get; set; }
        public string DISCOUNT_REASON { get; set; }
        public decimal SUB_TOTAL { get; set; }
        public decimal TOTAL { get; set; }
        public decimal CONS_CHARGED { get; set; }
        public decimal CONS_PAID { get; set; }
        public decimal STOCK_CHARGED { get; set; }
        public decimal STOCK_PAID { get; set; }
        public string COMMENT { get; set; }
        public long? ORDER_ID { get; set; }
        public long? ORDER_TYPE { get; set; }
        /// <summary>
        /// GST_RATE is a double while the money fields are decimal, so any amount worked out from
        /// it needs an explicit conversion to decimal.
        /// </summary>
        public double? GST_RATE { get; set; }
        public long PATIENT_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public long OPTOMETRIST_ID { get; set; }
        public bool EXPORTED { get; set; }
        public DateTime? ORIG_EXAM_DATE { get; set; }
        public long? LINKED_ID { get; set; }
        public string LINKED_TYPE { get; set; }
        /// <summary>
        /// ITEMS is a query rather than a loaded list; it is null unless a caller assigns it.
        /// </summary>
        public IQueryable<PatientInvoiceItemsModel> ITEMS { get; set; }
        public long? SPECTACLE_ORDER_ID { get; set; }
    }
    /// <summary>
    /// Holds only the ID and the EXPORTED flag out of the full invoice shape.
    /// </summary>
    public class PatientInvoiceModel
    {
        public long ID { get; set; }
        public bool EXPORTED { get; set; }
    }
    public class PatientInvoiceItemsModel
    {
        public long ID { get; set; }
        /// <summary>
        /// Every numeric item field except ID is nullable, so a missing quantity, cost or price
        /// reads as null rather than zero.
        /// </summary>
        public int? STOCK_TYPE_ID { get; set; }
        public long? SUPPLIER_ID { get; set; }
        public int? QTY { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? COSTINC { get; set; }
        public decimal? UNIT_PRICE { get; set; }
        /// <summary>
        /// The discount is held both as a double percentage and as a decimal amount, and nothing
        /// here keeps the two consistent.
        /// </summary>
        public double? DISCOUNT_PERCENT { get; set; }
        public decimal? DISCOUNT_AMOUNT { get; set; }
        public decimal? TOTAL { get; set; }
        public bool IS_GST { get; set; }
        public decimal? GST_AMOUNT { get; set; }
        public string CHARGE_TO { get; set; }
        public decimal? REBATE { get; set; }
    }
}
