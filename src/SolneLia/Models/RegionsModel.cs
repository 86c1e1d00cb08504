/*
 * Holds one region entry with ID, IDENTIFIER and DESCRIPTION.
 */
namespace SolneLia.Models
{
    public class RegionsModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
    }
}
