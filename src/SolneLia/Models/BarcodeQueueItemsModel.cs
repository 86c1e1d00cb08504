/*
 * Fuller queue entry view in which QTY and INCLUDE are non-nullable, defaulting to 0 and false,
 * while STOCK_TYPE stays nullable, unlike in BarcodeQueueItemModel.
 */
using System;

namespace SolneLia.Models
{
    public class BarcodeQueueItemsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public long STOCK_ID { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public int QTY { get; set; }
        public bool INCLUDE { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public int? STOCK_TYPE { get; set; }
    }
}
