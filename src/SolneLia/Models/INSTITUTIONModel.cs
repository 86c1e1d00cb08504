/*
 * Holds an institution's address, contacts and bank details as settable strings with audit fields.
 * It carries both a numeric ID and a separate string IDENTIFIER.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class INSTITUTION
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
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
        public string DRAWER { get; set; }
        public string BANK { get; set; }
        public string BRANCH { get; set; }
        /// <summary>
        /// ABN and ACCOUNTNUMBER are strings, so leading zeros and spacing are kept as entered, and
        /// no digit check is done here.
        /// </summary>
        public string ABN { get; set; }
        public string ACCOUNTNUMBER { get; set; }
        public string EMAIL { get; set; }
    }
}
