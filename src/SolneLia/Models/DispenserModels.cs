/*
 * Holds one dispenser row. INACTIVE is a non-nullable bool, so an unset value reads as false.
 */
namespace SolneLia.Models
{
    public class DispensersModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string GIVEN_NAME { get; set; }
        public string SURNAME { get; set; }
        public bool INACTIVE { get; set; }
    }
}
