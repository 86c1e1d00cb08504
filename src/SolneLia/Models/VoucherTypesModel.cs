/*
 * Holds a voucher type. AMOUNT and EXPIRY_DATE are nullable, so either may be absent.
 */
using System;

namespace SolneLia.Models
{
    public class VoucherTypesModel
    {
        public long ID { get; set; }
        public string VOUCHER_TYPE { get; set; }
        public decimal? AMOUNT { get; set; }
        public DateTime? EXPIRY_DATE { get; set; }
    }
}
