/*
 * Holds one frame material entry with ID, IDENTIFIER and NAME.
 */
namespace SolneLia.Models
{
    public class FrameMaterialsModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
    }
}
