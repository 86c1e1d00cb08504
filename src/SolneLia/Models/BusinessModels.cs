/*
 * Holds a business's contact details and a numeric software type, with no logic or validation, so
 * any string field may be null.
 */
namespace SolneLia.Models
{
    public class BusinessDetailsModel
    {
        public long ID { get; set; }
        public string BUSINESS_NAME { get; set; }
        public string ADDRESS { get; set; }
        public string SUBURB { get; set; }
        public string STATE { get; set; }
        public string POSTCODE { get; set; }
        public string PHONE { get; set; }
        public string FAX { get; set; }
        public string EMAIL { get; set; }
        public string WEBSITE { get; set; }
        /// <summary>
        /// This is a non-nullable short, so it reads as 0 when never set.
        /// </summary>
        public short SOFTWARE_TYPE_ID { get; set; }
    }
}
