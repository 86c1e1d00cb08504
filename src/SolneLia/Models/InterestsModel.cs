/*
 * Holds one interest entry with nothing but ID and NAME.
 */
namespace SolneLia.Models
{
    public class InterestsModel
    {
        public long ID { get; set; }
        public string NAME { get; set; }
    }
}
