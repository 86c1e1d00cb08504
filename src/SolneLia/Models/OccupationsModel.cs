/*
 * Holds one occupation entry with nothing but ID and NAME.
 */
namespace SolneLia.Models
{
    public class OccupationsModel
    {
        public long ID { get; set; }
        public string NAME { get; set; }
    }
}
