/*
 * Holds one health fund's identity, address, phones, contact, notes and REBATE. There is no logic,
 * so any string field may be null.
 */
namespace SolneLia.Models
{
    public class HealthFundsModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
        public string ADDRESS { get; set; }
        public string SUBURB { get; set; }
        public string STATE { get; set; }
        public string POSTCODE { get; set; }
        public string PHONE1 { get; set; }
        public string PHONE2 { get; set; }
        public string FAX { get; set; }
        public string EMAIL { get; set; }
        public string WEBSITE { get; set; }
        public string CONTACT { get; set; }
        public string NOTES { get; set; }
        /// <summary>
        /// REBATE is a string rather than a number, so a caller must parse it before doing any
        /// arithmetic and handle text that does not parse.
        /// </summary>
        public string REBATE { get; set; }
    }
}
