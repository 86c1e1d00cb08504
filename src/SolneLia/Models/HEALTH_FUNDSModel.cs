/*
 * Stores a health fund's contact details, notes, per-category percentages and several external
 * code strings as plain properties. The class itself computes and checks nothing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class HEALTH_FUNDS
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
        public string PHONE1 { get; set; }
        public string PHONE2 { get; set; }
        public string FAX { get; set; }
        public string EMAIL { get; set; }
        public string WEBSITE { get; set; }
        public string CONTACT { get; set; }
        public string NOTES { get; set; }
        /// <summary>
        /// REBATE is a string, not a number, so it cannot be used in arithmetic without first being
        /// parsed.
        /// </summary>
        public string REBATE { get; set; }
        /// <summary>
        /// Each percentage is a nullable double, and null means no value was stored. The class does
        /// not fix whether ten percent is held as 10 or as 0.1.
        /// </summary>
        public double? SPECFRAMEPER { get; set; }
        public double? SUNGLASSPER { get; set; }
        public double? SPECLENSPER { get; set; }
        public double? CONTLENSPER { get; set; }
        public double? SOLUTIONPER { get; set; }
        public double? ITEMSPER { get; set; }
        public string WHITECOAT_HEALTHFUND_CODE { get; set; }
        public string ATO_ID { get; set; }
        public string ECLIPSE_CODE { get; set; }
        public long? MWS_ID { get; set; }
        public bool? ACCEPTS_PACKAGES { get; set; }
    }
}
