/*
 * Creates, replaces and partially updates appointments over OData. Each request is authorised,
 * checked against scheduling rules, copied onto the APPOINTMENT entity, saved, and logged as one
 * transaction row per recorded change. ProcessRequest routes all three verbs. For PUT and PATCH it
 * rebuilds an AppointmentModel from the stored row with Transform, applies the Delta to it, and
 * validates only the changed properties. ModelIsValid fills the startDateTime, endDateTime and
 * patient fields, which Transfer, HasConflicts and SaveChangesAsync then read, so validation has
 * to run before those steps. Rule failures are recorded in the shared error field and turned into
 * BadRequest responses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.ModelBinding;
using Microsoft.AspNet.OData;
using Microsoft.OData.Edm;
using SolneLia.Models;
using Common.Utils.Http;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    public class AppointmentController : BaseODataController
    {
        /// <summary>
        /// Start and end are combined from STARTDATE plus STARTTIME or ENDTIME, so both fall on
        /// STARTDATE's day. Because an end earlier than the start is rejected, an appointment
        /// cannot span midnight.
        /// </summary>
        private DateTime? startDateTime;
        private DateTime? endDateTime;
        /// <summary>
        /// Patient loaded during validation. After a POST, SaveChangesAsync uses it to find that
        /// patient's next upcoming appointment.
        /// </summary>
        private PATIENT patient;

        // POST: OData/AppointmentModel
        public async Task<IHttpActionResult> Post(AppointmentModel model)
        {
            // Key 0 marks a new record. SaveChangesAsync treats it as an insert, and HasConflicts
            // uses it for the excluded ID, which no stored row has.
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(continueOnCapturedContext: false);
        }

        // PUT: OData/AppoinetmntModel(5)
        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<AppointmentModel> delta)
        {
            // PUT and PATCH pass no model. ProcessRequest rebuilds one from the stored row and
            // applies the delta to it.
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(continueOnCapturedContext: false);
        }

        // PATCH OData/AppointmentModel(5)
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<AppointmentModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Shared pipeline for all write verbs: authorise, validate, then map onto the entity with
        /// Transfer and persist with SaveChangesAsync. Validation must come before Transfer because
        /// Transfer reads the start and end fields that ModelIsValid sets.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<AppointmentModel> delta, AppointmentModel model, HttpMethodType method)
        {
            AuthenticateUser("015", method);

            // For POST this new entity is the one added. For PUT and PATCH it is replaced by the
            // tracked row returned by FindAsync.
            APPOINTMENT appointment = new APPOINTMENT();

            switch (method)
            {
                case HttpMethodType.Post:
                    if (RequestIsInvalid(model))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    // Validate model fields
                    if (!await ModelIsValid(model, null, 0).ConfigureAwait(continueOnCapturedContext: false))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    // Transfer to local model
                    Transfer(model, appointment, method);

                    // Insert to database
                    db.APPOINTMENTs.Add(appointment);

                    // Add only starts tracking the entity; the insert itself happens in
                    // SaveChangesAsync.
                    break;

                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    // Find resource in database
                    appointment = await db.APPOINTMENTs.FindAsync(key).ConfigureAwait(continueOnCapturedContext: false);
                    // A missing row returns 404 before the lock check or any validation runs.
                    if (appointment == null)
                        return NotFound();

                    // Check that the resource is not locked
                    await CheckRecordIsLockedAsync("APPOINTMENT", key).ConfigureAwait(continueOnCapturedContext: false);

                    // Populate Delta with appointment data
                    model = Transform(appointment);

                    // Delta.Put overwrites every property of model, resetting ones absent from the
                    // request to defaults. Delta.Patch copies only the properties the client sent.
                    if (method == HttpMethodType.Put)
                        delta.Put(model);
                    else
                        delta.Patch(model);

                    // Passing the changed names limits most rules to what the client touched.
                    // Passing key excludes this appointment from its own overlap check and enables
                    // the break check.
                    if (!await ModelIsValid(model, delta?.GetChangedPropertyNames(), key).ConfigureAwait(continueOnCapturedContext: false))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    // Transfer to local model
                    Transfer(model, appointment, method);

                    break;
            }

            // For POST, key is still 0 here even though the entity gets an ID on save.
            return await SaveChangesAsync(key, appointment, method).ConfigureAwait(false);

        }

        /// <summary>
        /// Applies the rules in order and stops at the first failure, leaving its code and text in
        /// error. A null changedPropertyNames (POST) means every rule is checked. The overlap check
        /// further down runs on every call.
        /// </summary>
        private async Task<bool> ModelIsValid(AppointmentModel model, IEnumerable<string> changedPropertyNames, long key)
        {

            // Check for Earliest / Latest start time
            if (changedPropertyNames == null || changedPropertyNames.Contains("STARTDATE") || changedPropertyNames.Contains("STARTTIME"))
            {
                // The outer condition decides whether the minute check runs. IsValidTime receives
                // null, so its own field-name test always passes.
                if (!IsValidTime("Start Time", model.STARTTIME, null))
                    return false;
            }

            // Seconds are set to 0. When either part is missing the field keeps its existing
            // value, which is null on a new controller instance.
            if (model.STARTDATE.HasValue && model.STARTTIME.HasValue)
                startDateTime = new DateTime(model.STARTDATE.Value.Year, model.STARTDATE.Value.Month,
                    model.STARTDATE.Value.Day, model.STARTTIME.Value.Hours, model.STARTTIME.Value.Minutes, 0);
                

            // Check for Earliest / Latest end time
            if (changedPropertyNames == null || changedPropertyNames.Contains("ENDTIME"))
            {
                if (!IsValidTime("Finish Time", model.ENDTIME, null))
                    return false;
            }

            // The end reuses STARTDATE's day. For example, STARTDATE plus ENDTIME 10:15 gives
            // 10:15 on that same day.
            if (model.STARTDATE.HasValue && model.ENDTIME.HasValue)
                endDateTime = new DateTime(model.STARTDATE.Value.Year, model.STARTDATE.Value.Month,
                    model.STARTDATE.Value.Day, model.ENDTIME.Value.Hours, model.ENDTIME.Value.Minutes, 0);
            

            // Both moments must exist before the ordering, duration and overlap rules can compare
            // them.
            if (!startDateTime.HasValue || !endDateTime.HasValue)
            {
                error = new ErrorMessageLocal
                {
                    Code = "801",
                    Message = "Start and Finish Times are required!"
                };
                return false;
            }

            // Finish time must be after start time
            if (startDateTime.Value > endDateTime.Value)
            {
                // The comparison is strict, so equal start and end pass here and are then rejected
                // by the 5-minute rule.
                error = new ErrorMessageLocal
                {
                    Code = "801",
                    Message = "The Appointment Finish Time must be after the Appointment Start Time!"
                };
                return false;
            }

            // Minimum length of appointment is 5 minute
            TimeSpan duration = endDateTime.Value - startDateTime.Value;
            // Example: start 09:30 and end 09:35 gives 5 minutes and passes; start and end both
            // 09:30 gives 0 and fails.
            if (duration.TotalMinutes < 5)
            {
                error = new ErrorMessageLocal
                {
                    Code = "801",
                    Message = "The Appointment minimum duration is 5 minutes!"
                };
                return false;
            }
            

            // Check that the optometrist is valid
            if (changedPropertyNames == null || changedPropertyNames.Contains("OPTOMETRIST_ID"))
            {
                // Find looks up by primary key, so OPTOMETRIST_ID is the user's numeric ID.
                // Appointments themselves store the user's IDENTIFIER.
                if (db.USERS.Find(model.OPTOMETRIST_ID) == null)
                {
                    error = new ErrorMessageLocal
                    {
                        Code = "801",
                        Message = "'Optometrist' could not be found!"
                    };
                    return false;
                }
            }
           


            // Check booked status
            if (changedPropertyNames == null || changedPropertyNames.Contains("STATUS"))
            {
                // STATUS must equal the ID of one of the entries returned by AppointmentStatuses.
                if (StaticReferenceIdController.AppointmentStatuses().FirstOrDefault(ast => ast.ID
                    .Equals(model.STATUS)) == null)
                {
                    error = new ErrorMessageLocal
                    {
                        Code = "801",
                        Message = "'Status' is invalid!"
                    };
                    return false;
                }
            }


            // Look for Patient and his/her appointments
            if (changedPropertyNames == null || changedPropertyNames.Contains("PATIENT_ID"))
            {
                // patient is only assigned here. On a PATCH that leaves PATIENT_ID out, it is not
                // loaded.
                patient = await db.PATIENTs.FindAsync(model.PATIENT_ID).ConfigureAwait(false);

                if (patient == null)
                {
                    error = new ErrorMessageLocal
                    {
                        Code = "801",
                        Message = "'Patient Id' could not be found!"
                    };
                    return false;
                }
            }
            

            // Check does this Optometrist allow double booking
            if (changedPropertyNames == null || changedPropertyNames.Contains("OPTOMETRIST_ID"))
            {
                // NOAPPDUPS is a nullable flag, so only an explicit true blocks double booking.
                // The overlap test matches on the user's IDENTIFIER because that is what RESID
                // stores.
                if (db.USERS.Find(model.OPTOMETRIST_ID).NOAPPDUPS == true &&
                    HasConflicts(db.USERS.Find(model.OPTOMETRIST_ID).IDENTIFIER, key))
                {
                    error = new ErrorMessageLocal
                    {
                        Code = "600",
                        Message = "The Optometrist '" + db.USERS.Find(model.OPTOMETRIST_ID).GIVEN_NAME + " " +
                                  db.USERS.Find(model.OPTOMETRIST_ID).SURNAME +
                                  "' does not allow double booking!"
                    };
                    return false;
                }
            }
          


            // Check that there are no other appointments within the same timeframe
            if (HasConflicts(db.USERS.Find(model.OPTOMETRIST_ID)?.IDENTIFIER, key))
            {
                // Reached for any overlap, whichever properties changed and whatever NOAPPDUPS
                // holds. The ?. passes a null identifier if the user lookup finds nothing.
                error = new ErrorMessageLocal
                {
                    Code = "600",
                    Message = "This appointment conflicts with an existing appointment in the same timeframe!"
                };
                return false;
            }

            // Break cannot be cancelled
            if (changedPropertyNames == null || changedPropertyNames.Contains("CANCEL_APPOINTMENT"))
            {
                // Only existing appointments (key > 0) are checked, against the stored row's
                // IS_BREAK flag.
                if (key > 0)
                {
                    APPOINTMENT app = db.APPOINTMENTs.Find(key);
                    if (app.IS_BREAK == true)
                    {
                        error = new ErrorMessageLocal
                        {
                            Code = "600",
                            Message = "This appointment is a break and cannot be cancelled!"
                        };
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Two appointments overlap when the other one starts before this one ends and ends after
        /// this one starts. The caller's own row and cancelled rows are ignored. Example: existing
        /// 09:00–09:30 and new 09:30–10:00 gives 09:30 &gt; 09:30 false, so back-to-back bookings
        /// do not conflict. The query is evaluated by Entity Framework against the database.
        /// </summary>
        private bool HasConflicts(string optometristIdentifier, long key)
        {
            return db.APPOINTMENTs.Any(c => c.ID != key && c.RESID == optometristIdentifier &&
                                            c.APP_PROGRESS != AppointmentStatus.Cancelled &&
                                            c.STARTDATE < endDateTime &&
                                            c.ENDDATE > startDateTime);
        }

        /// <summary>
        /// Accepts only minute values that are multiples of 5. time.Value requires a non-null time
        /// whenever the check runs.
        /// </summary>
        private bool IsValidTime(string field, TimeOfDay? time, IEnumerable<string> changedPropertyNames)
        {
            List<int> validMinutes = new List<int> { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55 };

            if (changedPropertyNames == null || changedPropertyNames.Contains(field))
            {
                // Example: 09:35 passes; 09:33 fails because 33 is not in the list.
                if (!validMinutes.Contains(time.Value.Minutes))
                {
                    error = new ErrorMessageLocal
                    {
                        Code = "801",
                        Message = "Only 5-minute time intervals are allowed for " + field + "!"
                    };
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds a model from a stored row so a Delta can be applied to it. STARTDATE and
        /// ENDDATE must be non-null. Seconds are dropped. An optometrist identifier with no
        /// matching user becomes ID 0, a PATIENTID below 1 becomes null, and a null APP_PROGRESS
        /// becomes status 0.
        /// </summary>
        private AppointmentModel Transform(APPOINTMENT appointment)
        {
            AppointmentModel appointmentModel = new AppointmentModel
            {
                APPOINTMENT_TYPE = appointment.APPOINTMENT_TYPE,
                BRANCH_IDENTIFIER = appointment.BRANCH_IDENTIFIER,
                CAPTION = appointment.CAPTION,
                COMMENTS = appointment.COMMENTS,
               
                ENDTIME = new TimeOfDay(appointment.ENDDATE.Value.Hour, appointment.ENDDATE.Value.Minute, 0, 0),
                LOCK_APP = appointment.LOCK_APP,
                OPTOMETRIST_ID = (int?)db.USERS.FirstOrDefault(u => u.IDENTIFIER
                    .Equals(appointment.RESID))?.ID ?? 0,
                PATIENT_ID = appointment.PATIENTID < 1 ? null : (int?)appointment.PATIENTID,
                STARTDATE = new Date(appointment.STARTDATE.Value.Year, appointment.STARTDATE.Value.Month, appointment.STARTDATE.Value.Day),
                STARTTIME = new TimeOfDay(appointment.STARTDATE.Value.Hour, appointment.STARTDATE.Value.Minute, 0, 0),
                STATUS = appointment.APP_PROGRESS ?? 0
            };

            return appointmentModel;
        }

        /// <summary>
        /// Copies model values onto the entity. The optometrist's numeric ID is converted to its
        /// IDENTIFIER, which needs the user to exist. On updates, CANCEL_APPOINTMENT true forces
        /// Cancelled, false leaves the status alone, and null uses STATUS when one is given.
        /// </summary>
        private void Transfer(AppointmentModel appointmentModel, APPOINTMENT appointment, HttpMethodType method)
        {
            string optom = db.USERS.FirstOrDefault(u => u.ID
                    .Equals(appointmentModel.OPTOMETRIST_ID)).IDENTIFIER;

            // New appointments get creation audit fields and fixed defaults. The model's STATUS is
            // not used, so every insert starts as WebAppointment.
            if (method.Equals(HttpMethodType.Post))
            {
                appointment.DATE_ADDED = GetLanlazoAddEditDate();
                appointment.USER_ADDED = Username;
                appointment.USER_EDITED = null;
                appointment.DATE_EDITED = null;
                appointment.EVENTTYPE = 0;
                appointment.OPTIONS = 0;
                appointment.APP_PROGRESS = AppointmentStatus.WebAppointment;
                appointment.SMS_SENT = false;
                appointment.IS_REP_APP = false;
                appointment.IS_BREAK = false;
                appointment.USER_IDENTIFIER = optom;

            }
            else
            {
                // Edits stamp the editing user and time. USER_ADDED and DATE_ADDED are left as
                // stored.
                appointment.DATE_EDITED = GetLanlazoAddEditDate();
                appointment.USER_EDITED = Username;

                //if user wants to cancel the appointment
                //we replace the status with Cancelled
                if (appointmentModel.CANCEL_APPOINTMENT.HasValue)
                    appointment.APP_PROGRESS = appointmentModel.CANCEL_APPOINTMENT.Value ? AppointmentStatus.Cancelled : appointment.APP_PROGRESS;
                else
                    appointment.APP_PROGRESS = appointmentModel.STATUS.HasValue ? appointmentModel.STATUS : appointment.APP_PROGRESS;
            }

            // Set optometrist
            appointment.APPOINTMENT_TYPE = appointmentModel.APPOINTMENT_TYPE;
            appointment.BRANCH_IDENTIFIER = appointmentModel.BRANCH_IDENTIFIER;
            appointment.CAPTION = appointmentModel.CAPTION;
            appointment.COMMENTS = appointmentModel.COMMENTS;
            appointment.LOCK_APP = appointmentModel.LOCK_APP;
            appointment.PATIENTID = appointmentModel.PATIENT_ID;
            // RESID holds the identifier that HasConflicts and Transform match on.
            appointment.RESID = optom;

            // Duration is whole minutes. Example: 09:30 to 10:15 stores 45.
            if (startDateTime.HasValue && endDateTime.HasValue)
            {
                appointment.DURATION = Convert.ToInt32((endDateTime.Value - startDateTime.Value).TotalMinutes);
                appointment.STARTDATE = startDateTime;
                appointment.ENDDATE = endDateTime;
            }

        }

        /// <summary>
        /// Builds the change descriptions, saves the appointment, writes the transaction log even
        /// when the save failed, and only then throws if error is set. A POST returns 201 with the
        /// new ID and an optional reminder message; a PUT or PATCH returns 202.
        /// </summary>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, APPOINTMENT record, HttpMethodType method)
        {
            List<string> transactionDescriptions = new List<string>();

            try
            {
                // Key 0 means POST, recorded as a single "Item created" entry.
                if (key.Equals(0))
                {
                    transactionDescriptions.Add("Item created");
                }
                else
                {
                    var changes = GetPropertyChanges();

                    // LOCK_APP here is the value after Transfer. A request that sets the lock and
                    // also moves the start or end in the same call is therefore refused too.
                    if (record.LOCK_APP == true)
                    {
                        if (changes.Any(c => (c.ItemName.Equals("STARTDATE") && c.OriginalValue != c.CurrentValue) ||
                                          (c.ItemName.Equals("ENDDATE") && c.OriginalValue != c.CurrentValue)))
                            throw ODataErrorException(HttpStatusCode.BadRequest, "806", "The appointment has been marked as 'Do Not Move'.");
                    }
                    

                    foreach (var change in changes)
                    {
                        string before = GetPropertyApplicationName(change.ItemName);

                        var verb = "amended";
                        // Scheduling fields are described as "changed" and all others as
                        // "amended". These labels come from GetPropertyApplicationName, so
                        // renaming a label there changes this test.
                        if(before.Equals("Optometrist") || before.Equals("Start Time") || before.Equals("Finish Time") || before.Equals("Duration"))
                            verb = "changed";

                        // Times are reformatted to a day-first, 12-hour form. For example, a value
                        // at 14:05 becomes "… 02:05 PM". Parsing uses the server's current
                        // culture.
                        if (before.Equals("Start Time") || before.Equals("Finish Time"))
                        {
                            if (!string.IsNullOrWhiteSpace(change.OriginalValue))
                                change.OriginalValue = DateTime.Parse(change.OriginalValue).ToString("dd/MM/yyyy hh:mm tt");
                            if (!string.IsNullOrWhiteSpace(change.CurrentValue))
                                change.CurrentValue = DateTime.Parse(change.CurrentValue).ToString("dd/MM/yyyy hh:mm tt");
                        } 

                        transactionDescriptions.Add(TransactionAction.Updated(new Tuple<string, string, string>
                            (before, change.OriginalValue, change.CurrentValue), verb));
                    }

                        
                }

                // One save covers the appointment insert or update.
                await db.SaveChangesAsync().ConfigureAwait(false);
            }
           
            catch (DbUpdateConcurrencyException ex)
            {
                // A concurrency failure on a row that no longer exists returns 404 instead of an
                // error.
                if (!ResourceExists(key))
                    return NotFound();
                else
                    error = ErrorGeneratorLocal.AppendDbSaveException(ex);
            }
            catch (DbEntityValidationException ex)
            {
                error = ErrorGeneratorLocal.AppendDbValidationException(ex);
            }
            catch (Exception ex)
            {
                error = ErrorGeneratorLocal.AppendDbSaveException(ex);
            }

            // Log to _TRANSACTION file
            try
            {
                // Runs whether or not the save above succeeded. Any exception from logging is
                // discarded, so logging never changes the response.
                await SaveAppointmentTransactions(Username,
                        key.Equals(0) ? "Added" : "Modified", record.ID, record.PATIENTID, record.APPOINTMENT_TYPE,
                        record.COMMENTS, record.STARTDATE, record.ENDDATE, record.DURATION,
                        record.BRANCH_IDENTIFIER, record.USER_IDENTIFIER, transactionDescriptions)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch
            {
            }

            // The stored error is thrown only after the log attempt.
            if (error != null)
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            if (method.Equals(HttpMethodType.Post))
            {
                var appointmentResult = new AppointmentResult
                {
                    ID = record.ID
                };

                // Finds the patient's earliest future, non-cancelled appointment by server local
                // time. The row just inserted is included in this search.
                var appointment = db.APPOINTMENTs.Where(a => a.PATIENTID == patient.ID && a.STARTDATE > DateTime.Now && a.APP_PROGRESS != AppointmentStatus.Cancelled)
                    .OrderBy(a => a.STARTDATE)
                    .FirstOrDefault();

                if(appointment != null)
                    appointmentResult.MESSAGE = $"Please note that {patient.GIVEN} {patient.SURNAME}" +
                                                $" has an appointment booked for {appointment.STARTDATE.Value:dddd MMM dd yyyy} at {appointment.STARTDATE:hh:mm tt}";

                return Content(HttpStatusCode.Created, appointmentResult);
            }
            
            // Updates answer 202 with the ID narrowed to int.
            return Content(HttpStatusCode.Accepted, new Result { ID = (int)record.ID });
        }

        /// <summary>
        /// Turns column names into the labels used in change descriptions. Unknown names pass
        /// through unchanged.
        /// </summary>
        private static string GetPropertyApplicationName(string dbName)
        {
            switch (dbName)
            {
                case "APPOINTMENT_NOTE":
                    return "Notes";
                case "APPOINTMENT_TYPE":
                    return "Appointment Type";
                case "BRANCH_IDENTIFIER":
                    return "Branch Identifier";
                case "DURATION":
                    return "Duration";
                case "ENDDATE":
                    return "Finish Time";
                case "LOCK_APP":
                    return "Do Not Move";
                case "RESID":
                    return "Optometrist";
                case "PATIENTID":
                    return "Patient Id";
                case "STARTDATE":
                    return "Start Time";
                case "CAPTION":
                    return "Caption";
                case "COMMENTS":
                    return "Comments";
                default:
                    return dbName;
            }
        }

        /// <summary>
        /// Does nothing when there are no descriptions. Otherwise it adds one
        /// APPOINTMENT_TRANSACTIONS row per description, all sharing the same appointment snapshot
        /// and type, and saves them in one call. That call also flushes anything else still pending
        /// on db.
        /// </summary>
        private async Task SaveAppointmentTransactions(string userAdded, string transactionType, long id, long? patinetId,
            string appointmentType, string comments, DateTime? startTime, DateTime? finishTime, int? duration, 
            string branchIdentifier, string optometristIdentifier, List<string> changes)
        {

            if (changes.Count <= 0) return;

            foreach (var change in changes)
            {
                this.db.APPOINTMENT_TRANSACTIONS.Add(new APPOINTMENT_TRANSACTIONS
                {
                    DATE_ADDED = GetLanlazoAddEditDate(),
                    USER_ADDED = userAdded,
                    DESCRIPTION = change,
                    TRANSACTION = transactionType,
                    PATIENTID = patinetId,
                    APPOINTMENT_TYPE = appointmentType,
                    APPOINTMENT_COMMENTS = comments,
                    APPOINTMENT_ID = id,
                    BRANCH_IDENTIFIER = branchIdentifier,
                    DURATION = duration,
                    FINISH_TIME = finishTime,
                    OPTOM_IDENTIFIER = optometristIdentifier,
                    START_TIME = startTime
                    
                });
            }
            await this.db.SaveChangesAsync().ConfigureAwait(false);
        }

    }
}
