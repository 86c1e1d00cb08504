/*
 * A flat view of a supplier's identity and contact fields only. It has no audit, pricing or rep
 * data.
 */
namespace SolneLia.Models
{
    public class SupplierModel
    {
        /// <summary>
        /// ID is a non-nullable long, so an unset model carries 0, not null.
        /// </summary>
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
        public string ADDRESS { get; set; }
        public string SUBURB { get; set; }
        public string STATE { get; set; }
        public string POSTCODE { get; set; }
        public string CONTACT { get; set; }
        public string TELEPHONE1 { get; set; }
        public string TELEPHONE2 { get; set; }
        public string FAX { get; set; }
        public string GENERAL_EMAIL { get; set; }
        public string ORDER_EMAIL { get; set; }
        public string ABN { get; set; }
        public string GENERAL_WEB { get; set; }
        public string ORDER_WEB { get; set; }
    }
}
