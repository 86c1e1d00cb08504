/*
 * Holds a lens addon description with separate SINGLE_HEALTH_FUND and MULTI_HEALTH_FUND strings.
 */
namespace SolneLia.Models
{
    public class SpectacleLensAddonsDescriptionsModel
    {
        public long ID { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
    }
}
