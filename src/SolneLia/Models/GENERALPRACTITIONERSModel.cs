/*
 * Holds a general practitioner's contact record as plain properties. It is tied to a branch by the
 * BRANCH_IDENTIFIER string and carries a nullable INACTIVE flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class GENERAL_PRACTITIONERS
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string TITLE { get; set; }
        public string GIVEN { get; set; }
        public string SURNAME { get; set; }
        /// <summary>
        /// NAME sits beside TITLE, GIVEN and SURNAME, and nothing in this class keeps it in step
        /// with them when they change.
        /// </summary>
        public string NAME { get; set; }
        public string ADDRESS { get; set; }
        public string SUBURB { get; set; }
        public string STATE { get; set; }
        public string POSTCODE { get; set; }
        public string TELEPHONE { get; set; }
        public string FAX { get; set; }
        public string EMAIL { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// In C#, INACTIVE == false is false for a null value, so a filter built on that test
        /// leaves out rows that have no value stored.
        /// </summary>
        public bool? INACTIVE { get; set; }
    }
}
