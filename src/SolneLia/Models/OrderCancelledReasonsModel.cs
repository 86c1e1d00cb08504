/*
 * Holds one order cancellation reason text, keyed by ID.
 */
namespace SolneLia.Models
{
    public class OrderCancelledReasonsModel
    {
        public long ID { get; set; }
        public string REASON { get; set; }
    }
}
