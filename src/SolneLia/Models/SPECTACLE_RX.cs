/*
 * Plain data holder for one spectacle prescription, with audit stamps, links to a patient and an
 * exam, validity dates, and paired RIGHT_/LEFT_ measurements. Every measurement is a string, so
 * this class does no numeric parsing, sign handling or range check. Every date, flag and link is
 * nullable, so a row can be partly filled.
 */
using System;

namespace SolneLia.Models
{
    public class SPECTACLE_RX
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        /// <summary>
        /// A null link means no patient is recorded, which is a different state from an id of 0;
        /// EXAM_ID follows the same rule.
        /// </summary>
        public Nullable<long> PATIENTID { get; set; }
        public Nullable<System.DateTime> RXDATE { get; set; }
        public Nullable<System.DateTime> EXPIRY_DATE { get; set; }
        public string COMMENT { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        /// <summary>
        /// Each measurement is held as text in a RIGHT_/LEFT_ pair and is kept as whatever string
        /// is assigned, so null and an empty string remain distinct values.
        /// </summary>
        public string RIGHT_SPHERE { get; set; }
        public string LEFT_SPHERE { get; set; }
        public string RIGHT_CYLINDER { get; set; }
        public string LEFT_CYLINDER { get; set; }
        public string RIGHT_AXIS { get; set; }
        public string LEFT_AXIS { get; set; }
        public string RIGHT_ADD { get; set; }
        public string LEFT_ADD { get; set; }
        public string RIGHT_INTADD { get; set; }
        public string LEFT_INTADD { get; set; }
        public string RIGHT_PD { get; set; }
        public string LEFT_PD { get; set; }
        public string RIGHT_NEARPD { get; set; }
        public string LEFT_NEARPD { get; set; }
        public string RIGHT_HPRISM { get; set; }
        public string LEFT_HPRISM { get; set; }
        public string RIGHT_HPRISM_TYPE { get; set; }
        public string LEFT_HPRISM_TYPE { get; set; }
        public string RIGHT_VPRISM { get; set; }
        public string LEFT_VPRISM { get; set; }
        public string RIGHT_VPRISM_TYPE { get; set; }
        public string LEFT_VPRISM_TYPE { get; set; }
        public string RIGHT_LENSCODE { get; set; }
        public string RIGHT_LENS_DESCRIPTION { get; set; }
        public string LEFT_LENSCODE { get; set; }
        public string LEFT_LENS_DESCRIPTION { get; set; }
        /// <summary>
        /// Nullable bools give three states: true, false and unset. The ONLY flags below are
        /// separate properties, so any consistency between the eye flags is left to callers.
        /// </summary>
        public Nullable<bool> RIGHT_EYE { get; set; }
        public Nullable<bool> LEFT_EYE { get; set; }
        public Nullable<long> EXAM_ID { get; set; }
        public Nullable<bool> RIGHT_EYE_ONLY { get; set; }
        public Nullable<bool> LEFT_EYE_ONLY { get; set; }
        public string RIGHT_VA { get; set; }
        public string LEFT_VA { get; set; }
        /// <summary>
        /// The OU_ fields stand outside the right/left pairs as a third, single value.
        /// </summary>
        public string OU_VA { get; set; }
        public string RIGHT_NVA { get; set; }
        public string LEFT_NVA { get; set; }
        public string OU_NVA { get; set; }
        public string RIGHT_BVD { get; set; }
        public string LEFT_BVD { get; set; }
        public string PRACTICE_COMMENT { get; set; }
        public Nullable<bool> PRINT_ON_RX { get; set; }
    }
}
