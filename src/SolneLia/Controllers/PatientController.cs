/*
 * Handles OData create, full replace and partial update of patient records. Post, Put and Patch
 * all go through ProcessRequest, which authorises the call, builds or loads the PATIENT entity,
 * validates a PatientModel and passes the entity to the inherited save step. For updates,
 * Transform first projects the stored entity into a model, the delta is applied to that model, and
 * the merged model is validated and copied back with Transfer, so validation sees the whole
 * resulting record. The first SYSTEMSETTINGS row decides which fields are compulsory and supplies
 * the ordered contact-method defaults used when a new patient omits a preference. Validation
 * failures leave their reason in the inherited error field, which the caller turns into a 400
 * response.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Relies on members it does not declare: db, error, Username and the authorisation, lock-check
    /// and save helpers used below.
    /// </summary>
    public class PatientController : BaseODataController
    {
        /// <summary>
        /// Holds the first SYSTEMSETTINGS row, or null when the table is empty. ModelIsValid and
        /// every GetPref* chain read it without a null check, so those paths need at least one
        /// settings row to exist.
        /// </summary>
        private SYSTEMSETTING Settings { get; }

        /// <summary>
        /// The settings row is read once, when the controller is constructed, and reused by every
        /// check and default in the request.
        /// </summary>
        public PatientController()
        {
            Settings = db.SYSTEMSETTINGS.FirstOrDefault();
        }

        /// <summary>
        /// Create: there is no key or delta, so 0 and null are passed and the full model carries
        /// the data.
        /// </summary>
        public async Task<IHttpActionResult> Post(PatientModel model)
        {
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }

        /// <summary>
        /// Full replace: the delta is applied with Delta.Put, so properties the client omitted are
        /// reset to PatientModel defaults on the merged model rather than kept from the stored
        /// record.
        /// </summary>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<PatientModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        /// <summary>
        /// Partial update over PATCH or MERGE: only the properties present in the delta replace
        /// values on the merged model.
        /// </summary>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<PatientModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared pipeline for all three verbs. Depending on method, exactly one of delta and model
        /// is supplied, and key matters only for Put and Patch. A validation failure throws an
        /// OData error built from error. A missing record returns 404 before anything is changed.
        /// Only a path that reaches the end calls SaveChangesAsync.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<PatientModel> delta, PatientModel model, HttpMethodType method)
        {
            // Called first, before any record is read or validated.
            AuthenticateUser("024", method);

            // For Post this new entity is the one that gets added; for Put and Patch it is
            // replaced by the loaded record.
            PATIENT patient = new PATIENT();

            switch (method)
            {
                case HttpMethodType.Post:
                    {
                        if (RequestIsInvalid(model))
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                        // Post validates with changedPropertyNames set to null, which makes the
                        // Medicare checks in ModelIsValid always run. It uses the incoming
                        // MAIN_CONTACT flag, with absent treated as false.
                        if (!ModelIsValid(model, null, model.MAIN_CONTACT.GetValueOrDefault()))
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                        // The copy happens only after validation has passed. Transfer also fills
                        // in the audit stamps and any empty contact preferences from settings.
                        Transfer(model, patient, method);

                        // The entity is only tracked here; the actual insert is left to
                        // SaveChangesAsync.
                        db.PATIENTs.Add(patient);

                        break;
                    }
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    {
                        if (RequestIsInvalid(delta))
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                        // Check for the existance of the Patient
                        db.Configuration.LazyLoadingEnabled = true;
                        // FindAsync looks up the entity by primary key, and the result stays
                        // tracked by the context, so the changes Transfer later makes to it are
                        // picked up by the save.
                        patient = await db.PATIENTs.FindAsync(key).ConfigureAwait(false);
                        // A missing patient ends the request with 404 before the lock check or any
                        // validation.
                        if (patient == null) return NotFound();

                        // Patient Check
                        await CheckRecordIsLockedAsync("PATIENT", key).ConfigureAwait(false);

                        // The stored record is projected into a model so the delta can be applied
                        // to a complete object. The merged model, not the delta alone, is what
                        // gets validated and copied back.
                        model = Transform(patient);

                        if (method == HttpMethodType.Put)
                            delta.Put(model);
                        else
                            delta.Patch(model);

                        // The ID is set after the delta is applied, so the INACTIVE queries in
                        // ModelIsValid always use the route key, whatever the body carried.
                        model.ID = key;

                        // The changed property names make the Medicare and INACTIVE checks run
                        // only when the client sent those fields. The MAIN_CONTACT flag passed in
                        // is the stored one, not the merged one, so a request that clears
                        // MAIN_CONTACT and sets INACTIVE together is judged by the value the
                        // record had before.
                        if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), patient.MAIN_CONTACT.GetValueOrDefault()))
                            throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                        // Log "Marketing" change
                        if (model.PREF_MARKETING != patient.PREF_MARKETING)
                        {
                            // The merged preference is compared with the stored one before
                            // Transfer overwrites patient.PREF_MARKETING; after Transfer the two
                            // would always be equal and nothing would be logged. Example: stored
                            // "Email" and delta "SMS" give "Preference changed from Email to SMS".
                            // The comparison is ordinal, so a change of case alone is also logged.
                            db.MARKETING_STATUS_LOG.Add(new MARKETING_STATUS_LOG
                            {
                                DATE_ADDED = GetLanlazoAddEditDate(),
                                USER_ADDED = Username,
                                LOCATION = "API",
                                PATIENT_ID = patient.ID,
                                LOG = "Preference changed from " + patient.PREF_MARKETING + " to " + model.PREF_MARKETING
                            });
                        }

                        // Copies the merged values onto the tracked entity and sets the edit
                        // stamps. On this path preferences are copied as given, without the
                        // settings fallbacks used on Post.
                        Transfer(model, patient, method);

                        break;
                    }
            }

            // Both branches end here; the entity, key and verb go to the inherited save step,
            // which produces the response.
            return await SaveChangesAsync(key, patient, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, returning false with
        /// the reason left in error. changedPropertyNames is null on Post and holds the delta's
        /// changed names on Put and Patch. It is forwarded to every ValueIs* helper and read
        /// directly by the Medicare and INACTIVE blocks. The method also trims MEDICARE_EXPIRY and
        /// MEDICARE_NUMBER on the model in place, so Transfer later stores the trimmed values.
        /// </summary>
        private bool ModelIsValid(PatientModel model, IEnumerable<string> changedPropertyNames, bool isMainContact)
        {
            // The reference-code controller is used only for its gender and contact-method
            // lookups. It shares this request's context and is disposed when validation returns.
            using (StaticReferenceCodeController bhv = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                // Surname
                if (ValueIsMissing("SURNAME", model.SURNAME, changedPropertyNames))
                    return false;

                // Optometrist
                if (ValueIsNotFound("OPTOMETRIST_ID", db.USERS.Any(u => u.ID.Equals(model.OPTOMETRIST_ID) && u.USER_TYPE.Equals(1)), changedPropertyNames))
                    return false;

                // Branch
                if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER, changedPropertyNames))
                    return false;
                // The branch existence check follows the presence check for the same field and is
                // an exact match on IDENTIFIER.
                if (ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)), changedPropertyNames))
                    return false;

                // Validations
                if (Settings.VALIDATE_PATIENT_GENDER == "C" && ValueIsMissing("GENDER", model.GENDER, changedPropertyNames))
                    return false;

                // A gender is checked against the allowed list only when one is given. Whether
                // gender is required is the separate settings check above, so an empty gender
                // passes unless that setting is "C".
                if (!string.IsNullOrWhiteSpace(model.GENDER) && ValueIsNotAllowed("GENDER", bhv.GetPersonGender(model.GENDER).Any(), changedPropertyNames))
                    return false;

                // The nullable birth date is turned into text only so the same missing-value
                // helper can be reused; a null date gives a null string.
                if (Settings.VALIDATE_PATIENT_BIRTHDATE == "C" && ValueIsMissing("BIRTHDATE", model.BIRTHDATE?.ToString(), changedPropertyNames))
                    return false;

                if (Settings.VALIDATE_PATIENT_MOBILENUMBER == "C" && ValueIsMissing("MOBILE_PHONE", model.MOBILE_PHONE, changedPropertyNames))
                    return false;

                if (Settings.VALIDATE_PATIENT_EMAILADDRESS == "C" && ValueIsMissing("EMAIL", model.EMAIL, changedPropertyNames))
                    return false;

                // When this setting is "C", all four residential address parts are required
                // together. The || chain stops at the first part that fails, so later parts are
                // not checked.
                if (Settings.VALIDATE_PATIENT_RESIDENTIAL_ADDRESS == "C" &&
                    (ValueIsMissing("RESIDENT_ADDRESS", model.RESIDENT_ADDRESS, changedPropertyNames) ||
                    ValueIsMissing("RESIDENT_SUBURB", model.RESIDENT_SUBURB, changedPropertyNames) ||
                    ValueIsMissing("RESIDENT_STATE", model.RESIDENT_STATE, changedPropertyNames) ||
                    ValueIsMissing("RESIDENT_POSTCODE", model.RESIDENT_POSTCODE, changedPropertyNames)))
                    return false;

                // The length limits are 12 characters for the mobile and 15 for the home and
                // office numbers; empty values skip the check.
                if (!string.IsNullOrEmpty(model.MOBILE_PHONE) && ValueIsTooLong("MOBILE_PHONE", model.MOBILE_PHONE, 12, changedPropertyNames))
                    return false;

                if (!string.IsNullOrEmpty(model.HOME_PHONE) && ValueIsTooLong("HOME_PHONE", model.HOME_PHONE, 15, changedPropertyNames))
                    return false;

                if (!string.IsNullOrEmpty(model.OFFICE_PHONE) && ValueIsTooLong("OFFICE_PHONE", model.OFFICE_PHONE, 15, changedPropertyNames))
                    return false;

                // Contact methods
                if (!string.IsNullOrWhiteSpace(model.PREF_APPOINTMENTS))
                {
                    // The value given is looked up among the contact methods, and at least one
                    // match must carry this preference's flag. An empty preference is not checked
                    // here; on Post, Transfer fills it in later.
                    if (ValueIsNotAllowed("PREF_APPOINTMENTS", bhv.GetContactMethods(model.PREF_APPOINTMENTS).Any(s => s.IS_APPOINTMENTS), changedPropertyNames))
                        return false;
                }

                if (!string.IsNullOrWhiteSpace(model.PREF_MARKETING))
                {
                    if (ValueIsNotAllowed("PREF_MARKETING", bhv.GetContactMethods(model.PREF_MARKETING).Any(s => s.IS_MARKETING), changedPropertyNames))
                        return false;
                }

                if (!string.IsNullOrWhiteSpace(model.PREF_ORDERCOLL))
                {
                    if (ValueIsNotAllowed("PREF_ORDERCOLL", bhv.GetContactMethods(model.PREF_ORDERCOLL).Any(s => s.IS_ORDERCOLL), changedPropertyNames))
                        return false;
                }

                if (!string.IsNullOrWhiteSpace(model.PREF_RECALLINT))
                {
                    if (ValueIsNotAllowed("PREF_RECALLINT", bhv.GetContactMethods(model.PREF_RECALLINT).Any(s => s.IS_RECALLINT), changedPropertyNames))
                        return false;
                }

                if (!string.IsNullOrWhiteSpace(model.PREF_RECALLSUB))
                {
                    if (ValueIsNotAllowed("PREF_RECALLSUB", bhv.GetContactMethods(model.PREF_RECALLSUB).Any(s => s.IS_RECALLSUB), changedPropertyNames))
                        return false;
                }

                if (!string.IsNullOrWhiteSpace(model.PREF_TELEPHONE))
                {
                    if (ValueIsNotAllowed("PREF_TELEPHONE", bhv.GetContactMethods(model.PREF_TELEPHONE).Any(s => s.IS_TELEPHONE), changedPropertyNames))
                        return false;
                }

                // Occupation
                if (!string.IsNullOrWhiteSpace(model.OCCUPATION))
                {
                    // When supplied, occupation must match an existing OCCUPATIONS name exactly.
                    if (ValueIsNotFound("OCCUPATION", db.OCCUPATIONS.Any(p => p.NAME.Equals(model.OCCUPATION)), changedPropertyNames))
                        return false;
                }

                // Source
                if (Settings.VALIDATE_PATIENT_SOURCE == "C" && ValueIsMissing("SOURCE", model.SOURCE, changedPropertyNames))
                    return false;

                // The required check and the existence check for SOURCE are separate, so a missing
                // value and an unknown name are reported differently.
                if (!string.IsNullOrWhiteSpace(model.SOURCE))
                {
                    if (ValueIsNotFound("SOURCE", db.SOURCES.Any(p => p.NAME.Equals(model.SOURCE)), changedPropertyNames))
                        return false;
                }

                // Healthfund Identifier
                if (Settings.VALIDATE_PATIENT_HEALTHFUND == "C" && ValueIsMissing("HEALTHFUND_IDENTIFIER", model.HEALTHFUND_IDENTIFIER, changedPropertyNames))
                    return false;
                // When supplied, the health fund identifier must match an existing HEALTH_FUNDS
                // IDENTIFIER exactly.
                if (!string.IsNullOrWhiteSpace(model.HEALTHFUND_IDENTIFIER))
                {
                    if (ValueIsNotFound("HEALTHFUND_IDENTIFIER", db.HEALTH_FUNDS.Any(p => p.IDENTIFIER.Equals(model.HEALTHFUND_IDENTIFIER)), changedPropertyNames))
                        return false;
                }

                // Member number and fund reference are required only by their own settings,
                // whether or not a health fund identifier was given.
                if (Settings.VALIDATE_HEALTH_FUND_NUMBER == "C" && ValueIsMissing("MEMBER_NUMBER", model.MEMBER_NUMBER, changedPropertyNames))
                    return false;

                if (Settings.VALIDATE_HEALTH_FUND_REFERENCE == "C" && ValueIsMissing("HEALTHFUND_REFNO", model.HEALTHFUND_REFNO?.ToString(), changedPropertyNames))
                    return false;

                // MedicareNumber and MedicareExpiry
                model.MEDICARE_EXPIRY = model.MEDICARE_EXPIRY?.Trim(); // Can come through with leading or trailing whitespaces from legacy barcode scanner, but we'll need to handle these just in case
                model.MEDICARE_NUMBER = model.MEDICARE_NUMBER?.Trim(); // Can come through with leading or trailing whitespaces from legacy barcode scanner, but we'll need to handle these just in case

                // On Post the null list forces this check. On Put and Patch it runs only when
                // MEDICARE_EXPIRY is in the delta, so a stored expiry that has since passed does
                // not block unrelated edits.
                if (changedPropertyNames == null || changedPropertyNames.Contains("MEDICARE_EXPIRY"))
                {
                    if (!string.IsNullOrWhiteSpace(model.MEDICARE_EXPIRY))
                    {
                        // The value is expected as month/two-digit year; anything that does not
                        // split into exactly two parts fails the length test below.
                        string[] parsedMedicareExpiry = model.MEDICARE_EXPIRY.Split('/');

                        // The parts are rebuilt as day 1 of that month in the 2000s and parsed in
                        // Australian day/month order. Example: "07/25" becomes "01/07/2025", which
                        // is 1 July 2025. Adding a month gives 1 August 2025, which is rejected
                        // only once today is later, so the card passes through all of July and on
                        // 1 August. A value such as "13/25" cannot be parsed and also fails.
                        if (parsedMedicareExpiry.Length != 2 || !DateTime.TryParse($"01/{parsedMedicareExpiry[0]}/20{parsedMedicareExpiry[1]}", new CultureInfo("en-AU"), DateTimeStyles.AssumeLocal, out DateTime medicareExpiry) || medicareExpiry.AddMonths(1) < DateTime.Today)
                        {
                            error = ErrorGeneratorLocal.GetErrorFromBase(Common.ErrorHandling.ErrorGenerator.ValueIsNotAllowed("MEDICARE_EXPIRY"));
                            return false;
                        }
                    }
                }

                if (Settings.VALIDATE_PATIENT_MEDICARENUMBER == "C" && ValueIsMissing("MEDICARE_NUMBER", model.MEDICARE_NUMBER, changedPropertyNames))
                    return false;

                // Same changed-field gate as the expiry check. When supplied, the number goes
                // through the shared Medicare validator.
                if (changedPropertyNames == null || changedPropertyNames.Contains("MEDICARE_NUMBER"))
                {
                    if (!string.IsNullOrWhiteSpace(model.MEDICARE_NUMBER) && !Common.Utils.Validation.IsValidMedicareNumber(model.MEDICARE_NUMBER, "YOUR_VALIDATION_KEY"))
                    {
                        error = ErrorGeneratorLocal.GetErrorFromBase(Common.ErrorHandling.ErrorGenerator.ValueIsNotAllowed("MEDICARE_NUMBER"));
                        return false;
                    }
                }

                if (Settings.VALIDATE_PATIENT_MEDICAREREFERENCE == "C" && ValueIsMissing("MEDICARE_REFNO", model.MEDICARE_REFNO?.ToString(), changedPropertyNames))
                    return false;

                // INACTIVE
                if (changedPropertyNames != null && changedPropertyNames.Contains("INACTIVE") && model.INACTIVE)
                {
                    // These checks apply only to updates that set INACTIVE to true in this
                    // request; Post never reaches them because its list is null. One reason, with
                    // codes 890 to 895, is appended to the shared prefix. The checks run in that
                    // order, so only the first blocker is reported.
                    string message = "The Patient cannot be set to Inactive,";

                    // The balance is all invoice totals minus all receipt payments for this
                    // patient, with an empty sum counting as 0. Example: invoices of 200.00 and
                    // receipts of 150.00 leave 50.00, so inactivation is refused. An overpayment
                    // giving -20.00 is refused too, because any non-zero result blocks.
                    if (db.INVOICEs.Where(i => i.PATIENTID == model.ID).Sum(i => i.TOTAL).GetValueOrDefault() - db.RECEIPTS.Where(r => r.PATIENT_ID == model.ID).Sum(r => r.PAID).GetValueOrDefault() != 0M)
                    {
                        error = new ErrorMessageLocal { Code = "890", Message = message + " there is an outstanding balance." };
                        return false;
                    }

                    // An order counts as outstanding when it is not cancelled and has no
                    // collection date; a null CANCELLED counts as not cancelled. Contact lens
                    // orders and repairs below use the same rule.
                    if (db.SPECTACLE_ORDERS.Any(so => so.PATIENTID == model.ID && !(so.CANCELLED ?? false) && !so.COLLECTED_DATE.HasValue))
                    {
                        error = new ErrorMessageLocal { Code = "891", Message = message + " there are outstanding spectacle orders." };
                        return false;
                    }

                    if (db.CONTACT_LENS_ORDERS.Any(co => co.PATIENTID == model.ID && !(co.CANCELLED ?? false) && !co.COLLECTED_DATE.HasValue))
                    {
                        error = new ErrorMessageLocal { Code = "892", Message = message + " there are outstanding contact orders." };
                        return false;
                    }

                    if (db.REPAIRS.Any(r => r.PATIENTID == model.ID && !(r.CANCELLED ?? false) && !r.COLLECTED_DATE.HasValue))
                    {
                        error = new ErrorMessageLocal { Code = "893", Message = message + " there are outstanding repairs." };
                        return false;
                    }

                    // isMainContact is the flag supplied by the caller, not a lookup of family
                    // groups in the database.
                    if (isMainContact)
                    {
                        error = new ErrorMessageLocal { Code = "894", Message = message + " they are a main contact for a family group." };
                        return false;
                    }

                    // Only appointments starting after the current local time block inactivation;
                    // earlier ones on the same day do not.
                    if (db.APPOINTMENTs.Any(a => a.PATIENTID == model.ID && a.STARTDATE > DateTime.Now))
                    {
                        error = new ErrorMessageLocal { Code = "895", Message = message + " there are future appointments." };
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a model from the stored entity for the update path. Most fields are copied, but a
        /// few are converted. MEDICARE_EXPIRY is kept only if it parses as MM/yy or M/yy, and is
        /// otherwise null on the model and so written back as null by Transfer. OPTOMETRIST_ID is
        /// the ID of the user whose IDENTIFIER matches USER_IDENTIFIER, or 0 when none matches. A
        /// null INACTIVE becomes false. The privacy-policy fields are not mapped; Transfer writes
        /// them only on Post.
        /// </summary>
        private PatientModel Transform(PATIENT patient) => new PatientModel
        {
            APPOINTMENT_NOTE = patient.APPOINTMENT_NOTE,
            BIRTHDATE = patient.BIRTHDATE,
            BRANCH_IDENTIFIER = patient.BRANCH_IDENTIFIER,
            CHARGE_TO_ADDRESS = patient.CHARGE_TO_ADDRESS,
            CHARGE_TO_NAME = patient.CHARGE_TO_NAME,
            CHARGE_TO_POSTCODE = patient.CHARGE_TO_POSTCODE,
            CHARGE_TO_SALUTATION = patient.CHARGE_TO_SALUTATION,
            CHARGE_TO_STATE = patient.CHARGE_TO_STATE,
            CHARGE_TO_SUBURB = patient.CHARGE_TO_SUBURB,
            DVA_DETAILS = patient.DVA_DETAILS,
            DVA_NUMBER = patient.DVA_NUMBER,
            EMAIL = patient.EMAIL,
            GENDER = patient.GENDER,
            GENERAL_NOTES = patient.GENERAL_NOTES,
            GIVEN = patient.GIVEN,
            HEALTHFUND_IDENTIFIER = patient.HEALTHFUND_IDENTIFIER,
            HEALTHFUND_REFNO = patient.HEALTHFUND_REFNO,
            HEARAID_GUID = patient.HEARAID_GUID,
            HOME_PHONE = patient.HOME_PHONE,
            INACTIVE = patient.INACTIVE.GetValueOrDefault(),
            IS_BADADDRESS = patient.BADADDRESS,
            IS_BADEMAIL = patient.BADEMAIL,
            IS_BADPHONE = patient.BADPHONE,
            MAIN_CONTACT = patient.MAIN_CONTACT,
            MEDICARE_EXPIRY = DateTime.TryParseExact(patient.MEDICARE_EXPIRY, new[] { "MM/yy", "M/yy" }, new CultureInfo("en-AU"), DateTimeStyles.AssumeLocal, out DateTime MEDICARE_EXPIRY) ? patient.MEDICARE_EXPIRY : null,
            MEDICARE_NUMBER = patient.MEDICARE_NUMBER,
            MEDICARE_REFNO = patient.MEDICARE_REFNO,
            MEMBER_NUMBER = patient.MEMBER_NUMBER,
            MIDDLE = patient.MIDDLE,
            MOBILE_PHONE = patient.MOBILE_PHONE,
            NHI_NUMBER = patient.NHI_NUMBER,
            NICKNAME = patient.NICKNAME,
            NOEMAIL = patient.NOEMAIL,
            NOMOBILE = patient.NOMOBILE,
            NO_HEALTHFUND = patient.NO_HEALTHFUND,
            OCCUPATION = patient.OCCUPATION,
            OFFICE_PHONE = patient.OFFICE_PHONE,
            POSTAL_ADDRESS = patient.POSTAL_ADDRESS,
            POSTAL_POSTCODE = patient.POSTAL_POSTCODE,
            POSTAL_STATE = patient.POSTAL_STATE,
            POSTAL_SUBURB = patient.POSTAL_SUBURB,
            PREF_APPOINTMENTS = patient.PREF_APPOINTMENTS,
            PREF_MARKETING = patient.PREF_MARKETING,
            PREF_ORDERCOLL = patient.PREF_ORDERCOLL,
            PREF_RECALLINT = patient.PREF_RECALLINT,
            PREF_RECALLSUB = patient.PREF_RECALLSUB,
            PREF_TELEPHONE = patient.PREF_TELEPHONE,
            REFERENCE = patient.REFERENCE,
            RESIDENT_ADDRESS = patient.RESIDENT_ADDRESS,
            RESIDENT_POSTCODE = patient.RESIDENT_POSTCODE,
            RESIDENT_STATE = patient.RESIDENT_STATE,
            RESIDENT_SUBURB = patient.RESIDENT_SUBURB,
            SALUTATION = patient.SALUTATION,
            SOURCE = patient.SOURCE,
            SPECIAL_NOTE = patient.SPECIAL_NOTE,
            SURNAME = patient.SURNAME,
            TITLE = patient.TITLE,
            OPTOMETRIST_ID = (int?)db.USERS.Where(u => u.IDENTIFIER.Equals(patient.USER_IDENTIFIER))?.FirstOrDefault()?.ID ?? 0
        };

        /// <summary>
        /// Copies a validated model onto an entity. Post gets creation stamps, cleared edit stamps,
        /// today's PATIENT_SINCE, the privacy-policy fields, and preferences resolved through the
        /// GetPref* fallback chains. The other verbs get edit stamps and preferences copied as
        /// given, and never change the creation or privacy fields.
        /// </summary>
        private void Transfer(PatientModel patientModel, PATIENT patient, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                patient.DATE_ADDED = GetLanlazoAddEditDate();
                patient.USER_ADDED = Username;
                patient.USER_EDITED = null;
                patient.DATE_EDITED = null;
                patient.PATIENT_SINCE = DateTime.Today;
                // Each resolver reads the incoming model, so its fallbacks are judged on the
                // phone, email and address values sent in this same request.
                patient.PREF_APPOINTMENTS = GetPrefAppointmentContactType(patientModel);
                patient.PREF_MARKETING = GetPrefMarketingContactType(patientModel);
                patient.PREF_ORDERCOLL = GetPrefOrderContactType(patientModel);
                patient.PREF_RECALLINT = GetPrefInitRecallContactType(patientModel);
                patient.PREF_RECALLSUB = GetPrefSubRecallContactType(patientModel);
                patient.PREF_TELEPHONE = GetPrefTelephoneContactType(patientModel);
                patient.ADVISED_OF_PRIVACY_POLICY = patientModel.IS_ADVISED_OF_PRIVACY_POLICY;
                patient.ADVISED_OF_PRIVACY_POLICY_DATETIME = patientModel.ADVISED_OF_PRIVACY_POLICY_DATETIME;
                patient.ADVISED_OF_PRIVACY_POLICY_USER = patientModel.ADVISED_OF_PRIVACY_POLICY_USER;
            }
            else
            {
                patient.DATE_EDITED = GetLanlazoAddEditDate();
                patient.USER_EDITED = Username;
                patient.PREF_APPOINTMENTS = patientModel.PREF_APPOINTMENTS;
                patient.PREF_MARKETING = patientModel.PREF_MARKETING;
                patient.PREF_ORDERCOLL = patientModel.PREF_ORDERCOLL;
                patient.PREF_RECALLINT = patientModel.PREF_RECALLINT;
                patient.PREF_RECALLSUB = patientModel.PREF_RECALLSUB;
                patient.PREF_TELEPHONE = patientModel.PREF_TELEPHONE;
            }

            patient.APPOINTMENT_NOTE = patientModel.APPOINTMENT_NOTE;
            patient.BADADDRESS = patientModel.IS_BADADDRESS;
            patient.BADEMAIL = patientModel.IS_BADEMAIL;
            patient.BADPHONE = patientModel.IS_BADPHONE;
            // The time of day is dropped from the birth date.
            patient.BIRTHDATE = patientModel.BIRTHDATE?.Date;
            patient.BRANCH_IDENTIFIER = patientModel.BRANCH_IDENTIFIER;
            patient.CHARGE_TO_ADDRESS = patientModel.CHARGE_TO_ADDRESS;
            patient.CHARGE_TO_NAME = patientModel.CHARGE_TO_NAME;
            patient.CHARGE_TO_POSTCODE = patientModel.CHARGE_TO_POSTCODE;
            patient.CHARGE_TO_SALUTATION = patientModel.CHARGE_TO_SALUTATION;
            patient.CHARGE_TO_STATE = patientModel.CHARGE_TO_STATE;
            patient.CHARGE_TO_SUBURB = patientModel.CHARGE_TO_SUBURB;
            patient.DVA_DETAILS = patientModel.DVA_DETAILS;
            patient.DVA_NUMBER = patientModel.DVA_NUMBER;
            // When NOEMAIL is true the stored email is cleared whatever was sent; the mobile is
            // handled the same way with NOMOBILE.
            patient.EMAIL = patientModel.NOEMAIL.GetValueOrDefault() ? null : patientModel.EMAIL;
            patient.GENDER = patientModel.GENDER;
            patient.GENERAL_NOTES = patientModel.GENERAL_NOTES;
            patient.GIVEN = patientModel.GIVEN;
            patient.HEALTHFUND_IDENTIFIER = patientModel.HEALTHFUND_IDENTIFIER;
            patient.HEALTHFUND_REFNO = patientModel.HEALTHFUND_REFNO;
            patient.HEARAID_GUID = patientModel.HEARAID_GUID;
            patient.HOME_PHONE = patientModel.HOME_PHONE;
            patient.INACTIVE = patientModel.INACTIVE;
            patient.MAIN_CONTACT = patientModel.MAIN_CONTACT;
            patient.MEDICARE_EXPIRY = patientModel.MEDICARE_EXPIRY;
            patient.MEDICARE_NUMBER = patientModel.MEDICARE_NUMBER;
            patient.MEDICARE_REFNO = patientModel.MEDICARE_REFNO;
            patient.MEMBER_NUMBER = patientModel.MEMBER_NUMBER;
            patient.MIDDLE = patientModel.MIDDLE;
            patient.MOBILE_PHONE = patientModel.NOMOBILE.GetValueOrDefault() ? null : patientModel.MOBILE_PHONE;
            patient.NHI_NUMBER = patientModel.NHI_NUMBER;
            patient.NICKNAME = patientModel.NICKNAME;
            patient.NOEMAIL = patientModel.NOEMAIL;
            patient.NOMOBILE = patientModel.NOMOBILE;
            patient.NO_HEALTHFUND = patientModel.NO_HEALTHFUND;
            patient.OCCUPATION = patientModel.OCCUPATION;
            patient.OFFICE_PHONE = patientModel.OFFICE_PHONE;
            patient.POSTAL_ADDRESS = patientModel.POSTAL_ADDRESS;
            patient.POSTAL_POSTCODE = patientModel.POSTAL_POSTCODE;
            // State and suburb are stored trimmed and upper-case for both the postal and the
            // residential address; street and postcode are copied unchanged.
            patient.POSTAL_STATE = patientModel.POSTAL_STATE?.Trim().ToUpper();
            patient.POSTAL_SUBURB = patientModel.POSTAL_SUBURB?.Trim().ToUpper();
            patient.REFERENCE = patientModel.REFERENCE;
            patient.RESIDENT_ADDRESS = patientModel.RESIDENT_ADDRESS;
            patient.RESIDENT_POSTCODE = patientModel.RESIDENT_POSTCODE;
            patient.RESIDENT_STATE = patientModel.RESIDENT_STATE?.Trim().ToUpper();
            patient.RESIDENT_SUBURB = patientModel.RESIDENT_SUBURB?.Trim().ToUpper();
            patient.SALUTATION = patientModel.SALUTATION;
            patient.SOURCE = patientModel.SOURCE;
            patient.SPECIAL_NOTE = patientModel.SPECIAL_NOTE;
            patient.SURNAME = patientModel.SURNAME;
            patient.TITLE = patientModel.TITLE;
            // Reverses the Transform lookup: the user ID becomes that user's IDENTIFIER, or null
            // when no user has that ID.
            patient.USER_IDENTIFIER = db.USERS.Where(u => u.ID.Equals(patientModel.OPTOMETRIST_ID))?.FirstOrDefault()?.IDENTIFIER;
        }

        /// <summary>
        /// All GetPref* methods resolve in the same order. The model's own non-blank value wins,
        /// then settings slots 1, 2 and 3, each filtered by GetPrefContactType, then a fallback
        /// specific to the method. Here the fallback is "SMS" when a mobile is present and allowed,
        /// else "Letter", so this method never returns null. Example: slot 1 "Email" with NOEMAIL
        /// true gives null, then slot 2 "SMS" with a mobile gives "SMS".
        /// </summary>
        private string GetPrefInitRecallContactType(PatientModel patient)
        {
            if (!string.IsNullOrWhiteSpace(patient.PREF_RECALLINT))
                return patient.PREF_RECALLINT;

            string pref = GetPrefContactType(Settings.PREF_RECALLINT_1, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_RECALLINT_2, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_RECALLINT_3, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            if (!patient.NOMOBILE.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.MOBILE_PHONE))
                return "SMS";

            return "Letter";
        }

        /// <summary>
        /// Same chain and same SMS-then-Letter fallback as the initial recall, but reading the
        /// PREF_RECALLSUB slots.
        /// </summary>
        private string GetPrefSubRecallContactType(PatientModel patient)
        {
            if (!string.IsNullOrWhiteSpace(patient.PREF_RECALLSUB))
                return patient.PREF_RECALLSUB;

            string pref = GetPrefContactType(Settings.PREF_RECALLSUB_1, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_RECALLSUB_2, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_RECALLSUB_3, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            if (!patient.NOMOBILE.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.MOBILE_PHONE))
                return "SMS";

            return "Letter";
        }

        /// <summary>
        /// After the settings slots, the fallback order is SMS, home phone, office phone, then
        /// email, and the result is null when the patient has none of these. These fallbacks test
        /// only presence and NOMOBILE or NOEMAIL, not the bad-phone or bad-email flags.
        /// </summary>
        private string GetPrefOrderContactType(PatientModel patient)
        {
            if (!string.IsNullOrWhiteSpace(patient.PREF_ORDERCOLL))
                return patient.PREF_ORDERCOLL;

            string pref = GetPrefContactType(Settings.PREF_ORDERCOLL_1, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_ORDERCOLL_2, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_ORDERCOLL_3, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            if (!patient.NOMOBILE.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.MOBILE_PHONE))
                return "SMS";

            if (!string.IsNullOrWhiteSpace(patient.HOME_PHONE))
                return "Home Phone";

            if (!string.IsNullOrWhiteSpace(patient.OFFICE_PHONE))
                return "Office Phone";

            if (!patient.NOEMAIL.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.EMAIL))
                return "Email";

            return null;
        }

        /// <summary>
        /// Same fallback order as order collection, reading the appointment slots; returns null
        /// when no channel is available.
        /// </summary>
        private string GetPrefAppointmentContactType(PatientModel patient)
        {
            if (!string.IsNullOrWhiteSpace(patient.PREF_APPOINTMENTS))
                return patient.PREF_APPOINTMENTS;

            string pref = GetPrefContactType(Settings.PREF_APPOINTMENTS_1, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_APPOINTMENTS_2, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_APPOINTMENTS_3, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            if (!patient.NOMOBILE.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.MOBILE_PHONE))
                return "SMS";

            if (!string.IsNullOrWhiteSpace(patient.HOME_PHONE))
                return "Home Phone";

            if (!string.IsNullOrWhiteSpace(patient.OFFICE_PHONE))
                return "Office Phone";

            if (!patient.NOEMAIL.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.EMAIL))
                return "Email";

            return null;
        }

        /// <summary>
        /// There is no fallback based on channels: when the model and all three slots give nothing
        /// usable, marketing defaults to "Exclude".
        /// </summary>
        private string GetPrefMarketingContactType(PatientModel patient)
        {
            if (!string.IsNullOrWhiteSpace(patient.PREF_MARKETING))
                return patient.PREF_MARKETING;

            string pref = GetPrefContactType(Settings.PREF_MARKETING_1, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_MARKETING_2, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_MARKETING_3, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            return "Exclude";
        }

        /// <summary>
        /// The telephone fallback prefers landlines: home, then office, then the mobile, labelled
        /// "Mobile Phone" rather than "SMS". It returns null when none is present.
        /// </summary>
        private string GetPrefTelephoneContactType(PatientModel patient)
        {
            if (!string.IsNullOrWhiteSpace(patient.PREF_TELEPHONE))
                return patient.PREF_TELEPHONE;

            string pref = GetPrefContactType(Settings.PREF_TELEPHONE_1, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_TELEPHONE_2, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            pref = GetPrefContactType(Settings.PREF_TELEPHONE_3, patient);
            if (!string.IsNullOrWhiteSpace(pref))
                return pref;

            if (!string.IsNullOrWhiteSpace(patient.HOME_PHONE))
                return "Home Phone";

            if (!string.IsNullOrWhiteSpace(patient.OFFICE_PHONE))
                return "Office Phone";

            if (!patient.NOMOBILE.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.MOBILE_PHONE))
                return "Mobile Phone";

            return null;
        }

        /// <summary>
        /// Returns a configured contact type unchanged only if the patient can be reached that way,
        /// otherwise null so the caller tries the next slot. Matching is exact and case-sensitive,
        /// so any unlisted value, including null, gives null.
        /// </summary>
        private string GetPrefContactType(string contactType, PatientModel patient)
        {
            switch (contactType)
            {
                // SMS and Mobile Phone use the same test, a mobile present and NOMOBILE not true,
                // but return different labels.
                case "SMS":
                    {
                        if (!patient.NOMOBILE.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.MOBILE_PHONE))
                            return "SMS";

                        break;
                    }
                // Email also requires that the address is not flagged bad; a null IS_BADEMAIL
                // counts as not bad.
                case "Email":
                    {
                        if (!patient.NOEMAIL.GetValueOrDefault() && !(patient.IS_BADEMAIL ?? false) && !string.IsNullOrWhiteSpace(patient.EMAIL))
                            return "Email";

                        break;
                    }
                // Letter needs a residential address, not a postal one, that is not flagged bad.
                case "Letter":
                    {
                        if (!string.IsNullOrWhiteSpace(patient.RESIDENT_ADDRESS) && !(patient.IS_BADADDRESS ?? false))
                            return "Letter";

                        break;
                    }
                // A single IS_BADPHONE flag governs both the home and the office number.
                case "Home Phone":
                    {
                        if (!(patient.IS_BADPHONE ?? false) && !string.IsNullOrWhiteSpace(patient.HOME_PHONE))
                            return "Home Phone";

                        break;
                    }
                case "Office Phone":
                    {
                        if (!(patient.IS_BADPHONE ?? false) && !string.IsNullOrWhiteSpace(patient.OFFICE_PHONE))
                            return "Office Phone";

                        break;
                    }
                case "Mobile Phone":
                    {
                        if (!patient.NOMOBILE.GetValueOrDefault() && !string.IsNullOrWhiteSpace(patient.MOBILE_PHONE))
                            return "Mobile Phone";

                        break;
                    }
                // Exclude needs no contact details and is always accepted, so a slot set to it
                // ends the chain.
                case "Exclude":
                    {
                        return "Exclude";
                    }
            }

            return null;
        }

        /// <summary>
        /// Reports whether a PATIENT with this ID exists, using a query rather than loading the
        /// entity.
        /// </summary>
        internal override bool ResourceExists(long key) => db.PATIENTs.Any(e => e.ID.Equals(key));

        /// <summary>
        /// Casts the record to PATIENT and returns its ID; a record of any other type throws
        /// InvalidCastException.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            return ((PATIENT)record).ID;
        }
    }
}
