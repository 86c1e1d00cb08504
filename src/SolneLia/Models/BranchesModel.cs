/*
 * Plain data classes with public get/set properties and no behaviour: BranchesModel holds a full
 * branch record, and BranchModel holds a narrower set of the same contact and business fields.
 */
using System;

namespace SolneLia.Models
{
    public class BranchesModel
    {
        public long ID { get; set; }
        /// <summary>
        /// Nullable, so a record may have no value for this stamp.
        /// </summary>
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
        public string ADDRESS { get; set; }
        public string SUBURB { get; set; }
        public string STATE { get; set; }
        public string POSTCODE { get; set; }
        public string PHONE { get; set; }
        public string FAX { get; set; }
        public string EMAIL { get; set; }
        public string WEBSITE { get; set; }
        public string ABN { get; set; }
        public string BUSINESS_PROVIDER_NUMBER { get; set; }
        /// <summary>
        /// Null means no value is set, which is not the same as zero, so code that reads these must
        /// handle the empty case.
        /// </summary>
        public Nullable<long> DEFAULT_APP_DURATION { get; set; }
        public Nullable<long> DEFAULT_OPTOMETRIST_ID { get; set; }
        public Nullable<long> REGION_ID { get; set; }
    }

    /// <summary>
    /// Uses the same field names as BranchesModel but has no audit, IDENTIFIER, default or
    /// REGION_ID fields, so it cannot carry those values.
    /// </summary>
    public class BranchModel
    {
        public long ID { get; set; }
        public string NAME { get; set; }
        public string ADDRESS { get; set; }
        public string SUBURB { get; set; }
        public string STATE { get; set; }
        public string POSTCODE { get; set; }
        public string PHONE { get; set; }
        public string FAX { get; set; }
        public string EMAIL { get; set; }
        public string WEBSITE { get; set; }
        public string ABN { get; set; }
        public string BUSINESS_PROVIDER_NUMBER { get; set; }
    }
}
