/*
 * Holds an online appointment type. DEFAULT_DURATION is nullable, so it may be absent.
 */
namespace SolneLia.Models
{
    public class OnlineAppointmentTypesModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
        public int? DEFAULT_DURATION { get; set; }
    }
}
