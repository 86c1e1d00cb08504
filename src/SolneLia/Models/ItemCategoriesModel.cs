/*
 * Holds an item category with two non-nullable flags, IS_GST and IS_CONSULTATION. Each reads as
 * false unless set.
 */
namespace SolneLia.Models
{
    public class ItemCategoriesModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
        public bool IS_GST { get; set; }
        public bool IS_CONSULTATION { get; set; }
    }
}
