/*
 * Two plain data classes with public get/set properties and no logic. CONSULTATION holds a full
 * item record in which the flags, fees and other numbers are nullable. ConsultationItemsModel
 * holds a smaller set that uses non-nullable bools for its flags, adds a MESSAGE field and has
 * none of the payer-specific fees.
 */
using System;

namespace SolneLia.Models
{
    public class CONSULTATION
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string DESCRIPTION2 { get; set; }
        public string MBS_ITEM_NUMBER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        /// <summary>
        /// A Nullable&lt;bool&gt; has three states, and null is neither true nor false, so a test
        /// must use == true or GetValueOrDefault instead of assuming false.
        /// </summary>
        public Nullable<bool> INITIAL_CONSULT { get; set; }
        public Nullable<bool> PRINT_REF_ON_ACCREC { get; set; }
        public Nullable<bool> INCLUDE_MSG_ON_ACCREC { get; set; }
        /// <summary>
        /// Each fee is a nullable decimal, so a missing fee (null) is kept apart from a fee of
        /// zero.
        /// </summary>
        public Nullable<decimal> SCHUDULE_FEE { get; set; }
        public Nullable<decimal> DIRECT_FEE { get; set; }
        public Nullable<decimal> HEALTHCARECARD_FEE { get; set; }
        public Nullable<decimal> MEDICARE_FEE { get; set; }
        public Nullable<decimal> DVA_FEE { get; set; }
        public Nullable<decimal> WORKCOVER_FEE { get; set; }
        public Nullable<decimal> TAC_FEE { get; set; }
        public Nullable<bool> IS_GST { get; set; }
        public Nullable<int> STOCK_TYPE { get; set; }
        public string DEFAULT_RECALL { get; set; }
        public Nullable<double> VCOWEIGHT { get; set; }
        public Nullable<bool> INACTIVE { get; set; }
    }

    public class ConsultationItemsModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string MESSAGE { get; set; }
        public string MBS_ITEM_NUMBER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        /// <summary>
        /// This is a plain bool, unlike the nullable flags in CONSULTATION, so a null source value
        /// needs an explicit default such as false before it can be stored here.
        /// </summary>
        public bool INITIAL_CONSULTATION { get; set; }
        public bool PRINT_REF_ON_INVREC { get; set; }
        public bool INCLUDE_MSG_ON_INVREC { get; set; }
        public Nullable<decimal> SCHUDULE_FEE { get; set; }
        public Nullable<decimal> DIRECT_FEE { get; set; }
        public bool IS_GST { get; set; }
    }
}
