/*
 * Adds a single MESSAGE string to whatever the Result base type carries.
 */
namespace SolneLia.Models
{
    public class AppointmentResult : Result
    {
        public string MESSAGE { get; set; }
    }
}
