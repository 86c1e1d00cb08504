/*
 * Holds one summary row per PAYMENT_TYPE, which [Key] marks as the key, with a count and
 * GST-inclusive and exclusive totals.
 */
using System.ComponentModel.DataAnnotations;

namespace SolneLia.Models
{
    public class ReceiptSummaryModel
    {
        [Key]
        public string PAYMENT_TYPE { get; set; }
        public int COUNT { get; set; }
        public decimal AMOUNT_INC_GST { get; set; }
        public decimal AMOUNT_EX_GST { get; set; }
    }
}
