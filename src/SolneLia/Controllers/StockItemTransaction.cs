/*
 * Records one change event on a stock record as a plain settable object: who added it, its kind,
 * the stock identity, the location and a list of changes.
 */
using System.Collections.Generic;
using Common.ReferenceData;

namespace SolneLia.Controllers
{
    public class StockItemTransaction
    {
        public string UserAdded { get; set; }
        public string TransactionType { get; set; }
        public StockType StockType { get; set; }
        public long StockId { get; set; }
        public string Barcode { get; set; }
        public string Location { get; set; }
        public long? LocationId { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until assigned.
        /// </summary>
        public List<TransactionDescription> Changes { get; set; }
    }
}
