/*
 * Projects every PATIENT row, in ID order, into a PatientsModel after an access check under code
 * "024" for a read. The access record returned by that check decides, through ShowAllProperties,
 * whether a group of identifying fields is filled or nulled out. That flag is also left set on the
 * controller, where other members can read it. The optometrist is resolved from an identifier to a
 * USERS.ID; every other field is copied across.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System.Linq;

namespace SolneLia.Controllers
{
    public partial class PatientsController
    {
        /// <summary>
        /// The patients, as GetPatients(), Get(key) and SensitiveSearch() return them.
        /// The Patients resource's read condition (API_ACCESS_LIST.CONDITIONS, "Read Conditions" under
        /// System Settings > API Access) restricts the fields the API exposes: when it is set, the sensitive
        /// fields (those SensitiveSearch only lets you search on with ShowAllProperties) come back null.
        /// </summary>
        internal IQueryable<PatientsModel> GetPatientsData()
        {
            // The returned access record is what decides field visibility below. The check runs at
            // call time, before the query is built.
            API_ACCESS_LIST access = AuthenticateUser("024", HttpMethodType.Get);

            // IsNullOrWhiteSpace counts a null record, a null CONDITIONS and one made only of
            // spaces as no condition, so the sensitive fields are shown. Any other text hides
            // them.
            ShowAllProperties = string.IsNullOrWhiteSpace(access?.CONDITIONS);

            // The flag is copied into a local that is never reassigned, so the query captures this
            // call's value. Reading the property inside the query would instead pick up whatever
            // it held when the query was enumerated.
            bool showAll = ShowAllProperties;

            // Every patient row is returned, inactive ones included. A null INACTIVE is reported
            // as false, not filtered out.
            return from p in db.PATIENTs
                   orderby p.ID
                   select new PatientsModel
                   {
                       // OPTOMETRIST_ID takes the lowest USERS.ID whose IDENTIFIER equals the
                       // patient's USER_IDENTIFIER, or 0 when none matches or the patient has
                       // none. The sensitive group at the end switches as one. With showAll false,
                       // all twelve of those fields come back null, so a null MEDICARE_NUMBER in a
                       // result can mean hidden rather than never recorded.
                       ID = p.ID,
                       DATE_ADDED = p.DATE_ADDED,
                       USER_ADDED = p.USER_ADDED,
                       DATE_EDITED = p.DATE_EDITED,
                       USER_EDITED = p.USER_EDITED,
                       TITLE = p.TITLE,
                       GIVEN = p.GIVEN,
                       MIDDLE = p.MIDDLE,
                       SURNAME = p.SURNAME,
                       SALUTATION = p.SALUTATION,
                       BIRTHDATE = p.BIRTHDATE,
                       GENDER = p.GENDER,
                       CHARGE_TO_NAME = p.CHARGE_TO_NAME,
                       CHARGE_TO_SALUTATION = p.CHARGE_TO_SALUTATION,
                       CHARGE_TO_ADDRESS = p.CHARGE_TO_ADDRESS,
                       CHARGE_TO_SUBURB = p.CHARGE_TO_SUBURB,
                       CHARGE_TO_STATE = p.CHARGE_TO_STATE,
                       CHARGE_TO_POSTCODE = p.CHARGE_TO_POSTCODE,
                       HEARAID_GUID = p.HEARAID_GUID,
                       RESIDENT_ADDRESS = p.RESIDENT_ADDRESS,
                       RESIDENT_SUBURB = p.RESIDENT_SUBURB,
                       RESIDENT_STATE = p.RESIDENT_STATE,
                       RESIDENT_POSTCODE = p.RESIDENT_POSTCODE,
                       POSTAL_ADDRESS = p.POSTAL_ADDRESS,
                       POSTAL_SUBURB = p.POSTAL_SUBURB,
                       POSTAL_STATE = p.POSTAL_STATE,
                       POSTAL_POSTCODE = p.POSTAL_POSTCODE,
                       HOME_PHONE = p.HOME_PHONE,
                       OFFICE_PHONE = p.OFFICE_PHONE,
                       LAST_INITIAL = p.LAST_INITIAL,
                       LAST_CONSULTATION = p.LAST_CONS,
                       LAST_VISIT = p.LAST_VISIT,
                       // PATIENT.USER_IDENTIFIER is the optometrist's USERS.IDENTIFIER (as PatientController.Transform)
                       OPTOMETRIST_ID = db.USERS
                           .Where(u => u.IDENTIFIER != null && u.IDENTIFIER == p.USER_IDENTIFIER)
                           .Min(u => (long?)u.ID) ?? 0,
                       BRANCH_IDENTIFIER = p.BRANCH_IDENTIFIER,
                       NO_HEALTHFUND = p.NO_HEALTHFUND,
                       MEDICARE_EXPIRY = p.MEDICARE_EXPIRY,
                       DVA_DETAILS = p.DVA_DETAILS,
                       INACTIVE = p.INACTIVE ?? false,
                       PREF_RECALLINT = p.PREF_RECALLINT,
                       PREF_RECALLSUB = p.PREF_RECALLSUB,
                       PREF_ORDERCOLL = p.PREF_ORDERCOLL,
                       PREF_APPOINTMENTS = p.PREF_APPOINTMENTS,
                       PREF_MARKETING = p.PREF_MARKETING,
                       PREF_TELEPHONE = p.PREF_TELEPHONE,
                       IS_BADADDRESS = p.BADADDRESS,
                       IS_BADPHONE = p.BADPHONE,
                       IS_BADEMAIL = p.BADEMAIL,
                       NOEMAIL = p.NOEMAIL,
                       GENERAL_NOTES = p.GENERAL_NOTES,
                       MAIN_CONTACT = p.MAIN_CONTACT,
                       PATIENT_SINCE = p.PATIENT_SINCE,
                       SPECIAL_NOTE = p.SPECIAL_NOTE,
                       APPOINTMENT_NOTE = p.APPOINTMENT_NOTE,
                       NOMOBILE = p.NOMOBILE,
                       OCCUPATION = p.OCCUPATION,
                       GROUP_NUMBER = p.GROUP_NUMBER,
                       NATIONALITY = p.NATIONALITY,
                       GP = p.GP_IDENTIFIER,
                       REFERRER_FROM = p.REFERRER_FROM_IDENTIFIER,
                       REFERRER_TO = p.REFERRER_TO_IDENTIFIER,
                       IS_ADVISED_OF_PRIVACY_POLICY = p.ADVISED_OF_PRIVACY_POLICY,
                       ADVISED_OF_PRIVACY_POLICY_USER = p.ADVISED_OF_PRIVACY_POLICY_USER,
                       ADVISED_OF_PRIVACY_POLICY_DATETIME = p.ADVISED_OF_PRIVACY_POLICY_DATETIME,
                       LAST_KEEPSIGHT_SENT_DATE = p.LAST_KEEPSIGHT_SENT_DATE,

                       // Sensitive: only with ShowAllProperties (the fields SensitiveSearch gates on it)
                       REFERENCE = showAll ? p.REFERENCE : null,
                       NICKNAME = showAll ? p.NICKNAME : null,
                       MOBILE_PHONE = showAll ? p.MOBILE_PHONE : null,
                       EMAIL = showAll ? p.EMAIL : null,
                       SOURCE = showAll ? p.SOURCE : null,
                       HEALTHFUND_IDENTIFIER = showAll ? p.HEALTHFUND_IDENTIFIER : null,
                       MEMBER_NUMBER = showAll ? p.MEMBER_NUMBER : null,
                       HEALTHFUND_REFNO = showAll ? p.HEALTHFUND_REFNO : null,
                       MEDICARE_NUMBER = showAll ? p.MEDICARE_NUMBER : null,
                       MEDICARE_REFNO = showAll ? p.MEDICARE_REFNO : null,
                       DVA_NUMBER = showAll ? p.DVA_NUMBER : null,
                       NHI_NUMBER = showAll ? p.NHI_NUMBER : null
                   };
        }
    }
}
