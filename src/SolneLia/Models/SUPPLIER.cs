/*
 * Holds one supplier's contact details, audit stamps and catalogue pricing settings, plus the reps
 * linked to it through the SUPPLIER_REP collection. ECAT pricing appears as a base set and as one
 * set each for ADDON, TINT, SOLUTION and OTHER. Each set has a PLUS_MINUS string, a double percent
 * and a decimal amount, with matching UPDATE_*_SELLINC and UPDATE_*_DESCRIPTION flags. It has no
 * behaviour beyond setting up an empty rep set.
 */
using System;
using System.Collections.Generic;

namespace SolneLia.Models
{
    public class SUPPLIER
    {
        public SUPPLIER()
        {
            // Starting with an empty set lets callers add reps to a new supplier without a null
            // check. SUPPLIER_REP does not override Equals, so the set compares reps by reference:
            // adding the same instance twice keeps one copy, but two equal-looking reps are both
            // kept.
            this.SUPPLIER_REP = new HashSet<SUPPLIER_REP>();
        }
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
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
        public string OOCODE { get; set; }
        public string OOCODE_LENS { get; set; }
        /// <summary>
        /// Both markup settings are stored as strings, not numbers, so any arithmetic on them needs
        /// a parse that can fail.
        /// </summary>
        public string MARKUP_ACTUAL_SUPPLIER { get; set; }
        public string MARKUP_AMOUNT_PERCENT { get; set; }
        public string GENERAL_WEB { get; set; }
        public string ORDER_WEB { get; set; }
        public string ECAT_PLUS_MINUS { get; set; }
        /// <summary>
        /// The percent is a double while the amount is a decimal. Combining them means converting
        /// one type, and a double-to-decimal cast throws OverflowException for values out of
        /// decimal range.
        /// </summary>
        public Nullable<double> ECAT_SELL_PERCENT { get; set; }
        public Nullable<decimal> ECAT_SELL_AMOUNT { get; set; }
        public Nullable<bool> IMPORT_FRAME_DISPLAY { get; set; }
        public Nullable<bool> IMPORT_SUN_DISPLAY { get; set; }
        public string CATALOGVERSION_FRAME { get; set; }
        public string CATALOGVERSION_LENS { get; set; }
        /// <summary>
        /// Each UPDATE flag is a nullable bool, so there are three states. Reading it with
        /// GetValueOrDefault treats null as false.
        /// </summary>
        public Nullable<bool> UPDATE_LENS_SELLINC_CATALOGUE { get; set; }
        public string COMMENTS { get; set; }
        public string EQ_CATEGORY { get; set; }
        public Nullable<bool> UPDATE_LENS_DESCRIPTION_CATALOGUE { get; set; }
        public string PROACCOUNTS_SUPPLIER_CODE { get; set; }
        public string ECAT_PLUS_MINUS_ADDON { get; set; }
        public string ECAT_PLUS_MINUS_TINT { get; set; }
        public string ECAT_PLUS_MINUS_SOLUTION { get; set; }
        public string ECAT_PLUS_MINUS_OTHER { get; set; }
        public Nullable<double> ECAT_SELL_PERCENT_ADDON { get; set; }
        public Nullable<double> ECAT_SELL_PERCENT_TINT { get; set; }
        public Nullable<double> ECAT_SELL_PERCENT_SOLUTION { get; set; }
        public Nullable<double> ECAT_SELL_PERCENT_OTHER { get; set; }
        public Nullable<decimal> ECAT_SELL_AMOUNT_ADDON { get; set; }
        public Nullable<decimal> ECAT_SELL_AMOUNT_TINT { get; set; }
        public Nullable<decimal> ECAT_SELL_AMOUNT_SOLUTION { get; set; }
        public Nullable<decimal> ECAT_SELL_AMOUNT_OTHER { get; set; }
        public Nullable<bool> UPDATE_ADDON_SELLINC_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_TINT_SELLINC_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_SOLUTION_SELLINC_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_OTHER_SELLINC_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_ADDON_DESCRIPTION_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_TINT_DESCRIPTION_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_SOLUTION_DESCRIPTION_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_OTHER_DESCRIPTION_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_FRAME_DESCRIPTION_CATALOGUE { get; set; }
        public Nullable<bool> UPDATE_SUNGLASS_DESCRIPTION_CATALOGUE { get; set; }
        public Nullable<bool> USE_EYETALK_SRP_MARKUP { get; set; }
    
        /// <summary>
        /// This is the other side of SUPPLIER_REP.SUPPLIER and SUPPLIER_REP.SUPPLIER_ID. The setter
        /// is public, so it can be set back to null after construction.
        /// </summary>
        public virtual ICollection<SUPPLIER_REP> SUPPLIER_REP { get; set; }
    }
}
