/*
 * Holds one summary row per STOCK_TYPE, which [Key] marks as the key, with a quantity and
 * GST-inclusive and exclusive amounts.
 */
using System.ComponentModel.DataAnnotations;

namespace SolneLia.Models
{
    public class SalesSummaryModel
    {
        [Key]
        public int STOCK_TYPE { get; set; }
        public int QTY { get; set; }
        public decimal AMOUNT_INC_GST { get; set; }
        public decimal AMOUNT_EX_GST { get; set; }
    }
}
