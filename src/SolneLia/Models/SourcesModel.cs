/*
 * Holds one source entry with nothing but ID and NAME.
 */
namespace SolneLia.Models
{
    public class SourcesModel
    {
        public long ID { get; set; }
        public string NAME { get; set; }
    }
}
