/*
 * Arrival kinds with explicit integer values; none is assigned 4.
 */
namespace SolneLia.Utils
{
    public enum ArrivalType
    {
        Invoice = 1,
        ConsignmentInvoice = 2,
        ConsignmentNote = 3,
        DisplayInvoice = 5,
    }
}
