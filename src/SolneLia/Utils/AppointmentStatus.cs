/*
 * Two named appointment status values, each stored as a byte.
 */
namespace SolneLia.Utils
{
    public static class AppointmentStatus
    {
        public const byte Cancelled = 6;
        public const byte WebAppointment = 15;
    }
}
