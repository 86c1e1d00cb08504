/*
 * Extends the shared ErrorMessage type with a long ID property.
 */
namespace SolneLia.Utils
{
    public class ErrorMessageLocal : Common.ErrorHandling.ErrorMessage
    {
        public long ID { get; set; }
    }
}
