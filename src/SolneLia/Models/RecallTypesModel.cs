/*
 * Holds a recall type. NO_MONTHS is a non-nullable long, so an unset value reads as 0.
 */
using System.Web;

namespace SolneLia.Models
{
    public class RecallTypesModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
        public long NO_MONTHS { get; set; }
    }
}
