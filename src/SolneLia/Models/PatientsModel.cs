/*
 * Carries a full patient record: every field PatientModel has, plus added and edited stamps, the
 * last initial, consultation and visit dates, PATIENT_SINCE, GROUP_NUMBER, NATIONALITY, GP, the
 * two referrer fields and LAST_KEEPSIGHT_SENT_DATE. Unlike the record classes with audit stamps,
 * it has no TIMESTMP field.
 */
using System;
using System.Web;

namespace SolneLia.Models
{
    public class PatientsModel
    {
        public long ID { get; set; }
        /// <summary>
        /// The added and edited stamps are nullable dates paired with USER_ strings, so a record
        /// built in code has none of them until they are set.
        /// </summary>
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string REFERENCE { get; set; }
        public string TITLE { get; set; }
        public string GIVEN { get; set; }
        public string MIDDLE { get; set; }
        public string SURNAME { get; set; }
        public string SALUTATION { get; set; }
        public string NICKNAME { get; set; }
        public Nullable<System.DateTime> BIRTHDATE { get; set; }
        public string GENDER { get; set; }
        public string CHARGE_TO_NAME { get; set; }
        public string CHARGE_TO_SALUTATION { get; set; }
        public string CHARGE_TO_ADDRESS { get; set; }
        public string CHARGE_TO_SUBURB { get; set; }
        public string CHARGE_TO_STATE { get; set; }
        public string CHARGE_TO_POSTCODE { get; set; }
        public string HEARAID_GUID { get; set; }
        public string RESIDENT_ADDRESS { get; set; }
        public string RESIDENT_SUBURB { get; set; }
        public string RESIDENT_STATE { get; set; }
        public string RESIDENT_POSTCODE { get; set; }
        public string POSTAL_ADDRESS { get; set; }
        public string POSTAL_SUBURB { get; set; }
        public string POSTAL_STATE { get; set; }
        public string POSTAL_POSTCODE { get; set; }
        public string HOME_PHONE { get; set; }
        public string MOBILE_PHONE { get; set; }
        public string OFFICE_PHONE { get; set; }
        public string EMAIL { get; set; }
        /// <summary>
        /// The three LAST_ dates are separate nullable values. Nothing here derives LAST_VISIT from
        /// LAST_INITIAL or LAST_CONSULTATION.
        /// </summary>
        public Nullable<System.DateTime> LAST_INITIAL { get; set; }
        public Nullable<System.DateTime> LAST_CONSULTATION { get; set; }
        public Nullable<System.DateTime> LAST_VISIT { get; set; }
        /// <summary>
        /// As in PatientModel, a non-nullable long, so it reads 0 when unset rather than null.
        /// </summary>
        public long OPTOMETRIST_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string HEALTHFUND_IDENTIFIER { get; set; }
        public string MEMBER_NUMBER { get; set; }
        /// <summary>
        /// A double, as in PatientModel, so leading zeros and very long reference numbers are not
        /// kept exactly.
        /// </summary>
        public Nullable<double> HEALTHFUND_REFNO { get; set; }
        public Nullable<bool> NO_HEALTHFUND { get; set; }
        public string MEDICARE_NUMBER { get; set; }
        public Nullable<double> MEDICARE_REFNO { get; set; }
        /// <summary>
        /// Free text, not a date, so nothing here checks its format.
        /// </summary>
        public string MEDICARE_EXPIRY { get; set; }
        public string DVA_NUMBER { get; set; }
        public string DVA_DETAILS { get; set; }
        /// <summary>
        /// Defaults to false, so a new instance counts as active. The other flags are nullable and
        /// have a null state besides true and false.
        /// </summary>
        public bool INACTIVE { get; set; }
        public string PREF_RECALLINT { get; set; }
        public string PREF_RECALLSUB { get; set; }
        public string PREF_ORDERCOLL { get; set; }
        public string PREF_APPOINTMENTS { get; set; }
        public string PREF_MARKETING { get; set; }
        public string PREF_TELEPHONE { get; set; }
        public Nullable<bool> IS_BADADDRESS { get; set; }
        public Nullable<bool> IS_BADPHONE { get; set; }
        public Nullable<bool> IS_BADEMAIL { get; set; }
        public Nullable<bool> NOEMAIL { get; set; }
        public string GENERAL_NOTES { get; set; }
        public Nullable<bool> MAIN_CONTACT { get; set; }
        public string SOURCE { get; set; }
        /// <summary>
        /// PATIENT_SINCE is a separate nullable date from DATE_ADDED. Neither is filled from the
        /// other here.
        /// </summary>
        public Nullable<System.DateTime> PATIENT_SINCE { get; set; }
        public string SPECIAL_NOTE { get; set; }
        public string APPOINTMENT_NOTE { get; set; }
        public Nullable<bool> NOMOBILE { get; set; }
        public string OCCUPATION { get; set; }
        /// <summary>
        /// A nullable long, so null and 0 are different values that code testing for "no group"
        /// must tell apart.
        /// </summary>
        public Nullable<long> GROUP_NUMBER { get; set; }
        public string NATIONALITY { get; set; }
        public string GP { get; set; }
        public string REFERRER_FROM { get; set; }
        public string REFERRER_TO { get; set; }
        public Nullable<bool> IS_ADVISED_OF_PRIVACY_POLICY { get; set; }
        public string ADVISED_OF_PRIVACY_POLICY_USER { get; set; }
        /// <summary>
        /// Flag, user and time are independent nullable fields, so they agree only if the code
        /// recording the acknowledgement fills all three.
        /// </summary>
        public Nullable<System.DateTime> ADVISED_OF_PRIVACY_POLICY_DATETIME { get; set; }
        public Nullable<System.DateTime> LAST_KEEPSIGHT_SENT_DATE { get; set; }
        public string NHI_NUMBER { get; set; }
    }
}
