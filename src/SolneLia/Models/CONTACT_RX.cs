/*
 * Entity for one contact-lens prescription, linked to a patient by PATIENTID and optionally to
 * EXAM_ID and CONTACT_TRIAL_ID. The right and left eyes carry mirrored field sets: three base
 * curves, three diameters, optic size, two sphere values, cylinder, axis, add and further
 * measurements. Flags select which eyes apply and whether the record is for a trial only. No
 * navigation properties are declared, so related rows must be loaded by their ids.
 */
using System;

namespace SolneLia.Models
{
    public class CONTACT_RX
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? TIMESTMP { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        public long? PATIENTID { get; set; }
        public DateTime? RXDATE { get; set; }
        public DateTime? EXPIRY_DATE { get; set; }
        public string COMMENT { get; set; }
        /// <summary>
        /// All measurements are strings, so any numeric check or conversion happens where they are
        /// read, and an empty or unparsable value is not rejected by this class.
        /// </summary>
        public string RIGHT_BASE_CURVE_1 { get; set; }
        public string RIGHT_BASE_CURVE_2 { get; set; }
        public string RIGHT_BASE_CURVE_3 { get; set; }
        public string RIGHT_DIAMETER_1 { get; set; }
        public string RIGHT_DIAMETER_2 { get; set; }
        public string RIGHT_DIAMETER_3 { get; set; }
        public string RIGHT_OPTIC_SIZE { get; set; }
        public string RIGHT_SPHERE { get; set; }
        public string RIGHT_SPHERE2 { get; set; }
        public string RIGHT_CYL { get; set; }
        public string RIGHT_AXIS { get; set; }
        public string RIGHT_ADD { get; set; }
        public string RIGHT_DNHML { get; set; }
        public string RIGHT_MONO_DN { get; set; }
        public string LEFT_BASE_CURVE_1 { get; set; }
        public string LEFT_BASE_CURVE_2 { get; set; }
        public string LEFT_BASE_CURVE_3 { get; set; }
        public string LEFT_DIAMETER_1 { get; set; }
        public string LEFT_DIAMETER_2 { get; set; }
        public string LEFT_DIAMETER_3 { get; set; }
        public string LEFT_OPTIC_SIZE { get; set; }
        public string LEFT_SPHERE { get; set; }
        public string LEFT_SPHERE2 { get; set; }
        public string LEFT_CYL { get; set; }
        public string LEFT_AXIS { get; set; }
        public string LEFT_ADD { get; set; }
        public string LEFT_DNHML { get; set; }
        public string LEFT_MONO_DN { get; set; }
        public string RIGHT_LENSCODE { get; set; }
        public string RIGHT_LENS_DESCRIPTION { get; set; }
        public string LEFT_LENSCODE { get; set; }
        public string LEFT_LENS_DESCRIPTION { get; set; }
        /// <summary>
        /// RIGHT_EYE, LEFT_EYE, RIGHT_EYE_ONLY and LEFT_EYE_ONLY are independent nullable flags,
        /// and nothing here prevents contradictory combinations such as both "only" flags being
        /// true.
        /// </summary>
        public bool? RIGHT_EYE { get; set; }
        public bool? LEFT_EYE { get; set; }
        public bool? TRIAL_ONLY { get; set; }
        public long? CONTACT_TRIAL_ID { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        public bool? RIGHT_EYE_ONLY { get; set; }
        public bool? LEFT_EYE_ONLY { get; set; }
        /// <summary>
        /// The NEXTCONTACTS group holds an upload time, a suppress flag and a discount. The
        /// discount is a double, unlike the decimal money columns elsewhere, so mixing them in
        /// arithmetic needs an explicit conversion.
        /// </summary>
        public DateTime? NEXTCONTACTS_UPLOAD { get; set; }
        public string PRACTICE_COMMENT { get; set; }
        public bool? NEXTCONTACTS_SUPPRESS_UPLOAD { get; set; }
        public double? NEXTCONTACTS_DISCOUNT_AMOUNT { get; set; }
        public long? EXAM_ID { get; set; }
        public bool? PRINT_ON_RX { get; set; }
    }
}
