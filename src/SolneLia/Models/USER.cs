/*
 * Holds one user's record: identity and login fields, audit columns, mail and external-service
 * settings, and many per-user display and default preferences. Most of these are nullable, so an
 * unset value stays distinct from false or zero. The constructor fills the two navigation
 * collections with empty sets so a new instance can take related rows at once. Apart from that,
 * the class is plain get/set storage with no checks or conversions.
 */
namespace SolneLia.Models
{
    using System;
    using System.Collections.Generic;
    
    public class USER
    {
        /// <summary>
        /// Without these assignments a newly built USER would hold null collections and Add would
        /// throw. The sets compare by reference, because neither element class overrides Equals, so
        /// adding the same object twice keeps one copy.
        /// </summary>
        public USER()
        {
            // In the type argument, USER_APPTYPE_DUR resolves to the class rather than to the
            // property of the same name, under C#'s rule for a member named like its type.
            this.USER_APPTYPE_DUR = new HashSet<USER_APPTYPE_DUR>();
            this.USERACCESSes = new HashSet<USERACCESS>();
        }
    
        /// <summary>
        /// 64-bit key. UsersModel and UserModel also declare ID as long, so it copies across
        /// without narrowing.
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// Audit columns repeated in every table model here. Nothing in this class fills them, so
        /// DATE_ADDED, USER_ADDED, the edit pair and TIMESTMP hold whatever callers assign.
        /// </summary>
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string GIVEN_NAME { get; set; }
        public string SURNAME { get; set; }
        public string FULL_NAME { get; set; }
        /// <summary>
        /// Nullable here but plain bool in UsersModel and UserModel, so a null value has no direct
        /// counterpart when copying across.
        /// </summary>
        public Nullable<bool> INACTIVE { get; set; }
        /// <summary>
        /// Stored as long while both request models use int, so copying needs a cast, and values
        /// outside the int range do not fit.
        /// </summary>
        public long USER_TYPE { get; set; }
        public bool IS_ADMINISTRATOR { get; set; }
        public string USERNAME { get; set; }
        /// <summary>
        /// Kept as a plain string, and this class applies no hashing or encoding of its own.
        /// </summary>
        public string PASSWORD { get; set; }
        public string QUALIFICATION { get; set; }
        public string ENDORSEMENT_NUMBER { get; set; }
        public string PBS_PRESCRIBER_NUMBER { get; set; }
        public string EMAILDOMAIN { get; set; }
        public string EMAILPOP3 { get; set; }
        public string EMAILSMTP { get; set; }
        public string EMAILNAME { get; set; }
        public string EMAILADDRESS { get; set; }
        public Nullable<bool> EMAILSMTPAUTH { get; set; }
        public Nullable<bool> EMAILNOSSL { get; set; }
        public Nullable<bool> EMAILSTARTTLS { get; set; }
        public string EMAILUSERNAME { get; set; }
        public string EMAILPASSWORD { get; set; }
        /// <summary>
        /// The mail ports are strings rather than numbers, so code that uses them has to parse them
        /// and cope with empty or non-numeric text.
        /// </summary>
        public string EMAILOUTPORT { get; set; }
        public string EMAILINPORT { get; set; }
        public string REFERENCEID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public Nullable<bool> USEAPPBOOK { get; set; }
        public string PROVIDERNO { get; set; }
        public Nullable<bool> USEPAYEEPROV { get; set; }
        /// <summary>
        /// Null means no value is set. The same holds for the other Nullable&lt;long&gt; DEFAULT_
        /// fields below.
        /// </summary>
        public Nullable<long> DEFAULT_EXAM_TEMPLATE { get; set; }
        public Nullable<long> DEFAULT_EXAM_TEMPLATE_OVER65 { get; set; }
        public string DEFAULT_REF_LETTER { get; set; }
        public string USER_PICTURE_LOCATION { get; set; }
        public Nullable<long> DEFAULT_APP_SMS_TEMPLATE { get; set; }
        public Nullable<long> DEFAULT_ORD_FU_SMS_TEMPLATE { get; set; }
        public Nullable<long> DEFAULT_ORD_CO_SMS_TEMPLATE { get; set; }
        public Nullable<long> DEFAULT_ORD_RE_SMS_TEMPLATE { get; set; }
        public Nullable<long> DEFAULT_PAT_SMS_TEMPLATE { get; set; }
        public Nullable<long> DEFAULT_REC_SMS_TEMPLATE { get; set; }
        public Nullable<long> DEFAULT_SUP_SMS_TEMPLATE { get; set; }
        public Nullable<bool> SUP_UPD_PAT_OPTOM { get; set; }
        /// <summary>
        /// Ten parallel free-text slots numbered 01 to 10, with no further structure given by the
        /// class.
        /// </summary>
        public string REPORT_OPTION_01 { get; set; }
        public string REPORT_OPTION_02 { get; set; }
        public string REPORT_OPTION_03 { get; set; }
        public string REPORT_OPTION_04 { get; set; }
        public string REPORT_OPTION_05 { get; set; }
        public string REPORT_OPTION_06 { get; set; }
        public string REPORT_OPTION_07 { get; set; }
        public string REPORT_OPTION_08 { get; set; }
        public string REPORT_OPTION_09 { get; set; }
        public string REPORT_OPTION_10 { get; set; }
        public Nullable<bool> PATIENT_SEARCH_ALL_BRANCH { get; set; }
        public Nullable<bool> PATIENT_SEARCH_SUPPRESS_INACTIVE_PATIENTS { get; set; }
        public string OCULO_USERNAME { get; set; }
        public string OCULO_PASSWORD { get; set; }
        public string OCULO_ACCESS_KEY { get; set; }
        public string OCULO_SECRET_KEY { get; set; }
        public string DEFAULT_REGION { get; set; }
        public Nullable<int> GM_EMPLOYEE_ID { get; set; }
        public string THEME { get; set; }
        public Nullable<bool> USER_DISPLAY_FAVOURITES { get; set; }
        public Nullable<bool> USER_SUPPRESS_INACTIVE_STOCK { get; set; }
        public Nullable<bool> USER_INCLUDE_ZERO_LEVEL_ITEMS { get; set; }
        /// <summary>
        /// Held as a nullable int, so a PIN cannot keep leading zeros, and null means no PIN is
        /// stored.
        /// </summary>
        public Nullable<int> USER_PIN { get; set; }
        public Nullable<bool> ROAMING_USER { get; set; }
        public Nullable<bool> PROMPT_CONSULT_INVOICE { get; set; }
        public Nullable<bool> NOAPPDUPS { get; set; }
        public string DEFAULT_CUSTOM1_RX_TYPE { get; set; }
        public string DEFAULT_CUSTOM2_RX_TYPE { get; set; }
        public string DEFAULT_CUSTOM3_RX_TYPE { get; set; }
        public string DEFAULT_CUSTOM4_RX_TYPE { get; set; }
        public string DEFAULT_CUSTOM5_RX_TYPE { get; set; }
        public Nullable<bool> BUPA_LAB_USER { get; set; }
        public string PREMIER_REFERENCE { get; set; }
        public Nullable<bool> SUPPRESS_OBSOLETE_FRAMES { get; set; }
        public Nullable<bool> SUPPRESS_ZERO_LEVEL_FRAMES { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_FRAMES_ONLY { get; set; }
        public Nullable<bool> SUPPRESS_OBSOLETE_SUNGLASSES { get; set; }
        public Nullable<bool> SUPPRESS_ZERO_LEVEL_SUNGLASSES { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_SUNGLASSES_ONLY { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_SPECLENS { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_SPECLENS_ONLY { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_CONTACTLENS { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_CONTACTLENS_ONLY { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_SOLUTIONS { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_SOLUTIONS_ONLY { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_ITEMS { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_ITEMS_ONLY { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_CTINTS { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_STINTS { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_ADDONS { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_SPEC_TINT_ONLY { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_SPEC_ADDON_ONLY { get; set; }
        public Nullable<bool> SHOW_FAVOURITE_CONT_TINT_ONLY { get; set; }
        public string DEFAULT_PAT_LETTER { get; set; }
        public string DEFAULT_IOP { get; set; }
        public string DEFAULT_PERIMETRY { get; set; }
        public string DEFAULT_OCT { get; set; }
        public string DEFAULT_TOPOGRAPHY { get; set; }
        public string DEFAULT_COLOUR_VISION { get; set; }
        public string DEFAULT_DILATED_FUNDUS { get; set; }
        public string DEFAULT_STEREOPSIS { get; set; }
        public string DEFAULT_SUPPRESSION { get; set; }
        public string DEFAULT_AXIAL_LENGTH { get; set; }
        public string MAIN_BACKGROUND_COLOUR { get; set; }
        public Nullable<bool> STUDENT { get; set; }
        public Nullable<long> DEFAULT_EXAM_MEMO_FONT_SIZE { get; set; }
        public string EXTERNAL_USER_ID { get; set; }
        public Nullable<bool> PROMPT_FINAL_RX { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_HISTORY_NOTES { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_DRIVING_STATUS { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_PD { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_CONDITIONS { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_MEDICATIONS { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_RX { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_PUPIL_NOTES { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_PERIMETRY_NOTES { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_ANTERIOR_NOTES { get; set; }
        public Nullable<bool> EXAM_COPY_PREVIOUS_POSTERIOR_NOTES { get; set; }
        public string CLINIC_IDENTIFIER { get; set; }
        public string EMAILOAUTHAUTHENDPOINT { get; set; }
        public string EMAILOAUTHTOKENENDPOINT { get; set; }
        public string EMAILOAUTHCLIENTID { get; set; }
        public string EMAILOAUTHCLIENTSECRET { get; set; }
        public string EMAILOAUTHPORT { get; set; }
        public string EMAILOAUTHSCOPE { get; set; }
        public string EMAILOAUTHTYPE { get; set; }
        public string EMAILOAUTHTOKEN { get; set; }
        /// <summary>
        /// Null when no expiry has been stored. Comparing it with the current time is left to
        /// callers.
        /// </summary>
        public Nullable<System.DateTime> EMAILOAUTHEXPIRE { get; set; }
        public string EMAILOAUTH_REFRESH_TOKEN { get; set; }
        public Nullable<bool> SUPPRESS_INACTIVE_CONSULTS { get; set; }
        public string EXAM_IMAGE_EDITOR { get; set; }
        public Nullable<bool> USE_OUTLOOK_OLE_EMAIL { get; set; }
        public Nullable<bool> SUPPRESS_REFRACTION_RESULTS { get; set; }
        public string PARCHMENT_USER_ID { get; set; }
        public string DEFAULT_EXAM_HIRES { get; set; }
    
        /// <summary>
        /// Virtual, so a derived proxy class can override it. Each USER_APPTYPE_DUR entry has its
        /// own USER back-reference and USERID value, and keeping them matched with this user is up
        /// to the code that adds entries.
        /// </summary>
        public virtual ICollection<USER_APPTYPE_DUR> USER_APPTYPE_DUR { get; set; }
        /// <summary>
        /// Same pattern for access rows: each USERACCESS carries a USERID and a USER reference that
        /// point back here.
        /// </summary>
        public virtual ICollection<USERACCESS> USERACCESSes { get; set; }
    }
}
