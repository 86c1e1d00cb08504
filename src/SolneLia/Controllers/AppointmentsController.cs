/*
 * Serves appointment data over OData and works out free time slots for staff of one user type at a
 * branch. GetAppointments builds a query that joins stored appointments to their user, and Get
 * narrows that query to one key. The two availability actions share GetAppointmentAvailability. It
 * validates the SEARCH parameter through ModelIsValid and splits the requested range into per-day
 * windows with AddDays. It then loads working-hour setups, per-date adjustments and overlapping
 * appointments once, and for each matching user subtracts booked appointments from each day's
 * working window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using System.Data.Entity;
using Common.ErrorHandling;
using Common.Utils.Http;
using SolneLia.Models;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Uses db, error, AuthenticateUser, ODataErrorException and the validation helpers from
    /// BaseODataController. The error field is read right after a failed check to build the
    /// BadRequest response.
    /// </summary>
    public class AppointmentsController : BaseODataController
    {
        /// <summary>
        /// The inner join on RESID = user IDENTIFIER leaves out any appointment whose RESID matches
        /// no user. OPTOMETRIST_ID carries the joined user's numeric ID, not RESID. Null IS_BREAK
        /// and LOCK_APP become false, and a null APP_PROGRESS becomes status 0.
        /// </summary>
        public IQueryable<AppointmentsModel> GetAppointments()
        {
            // Called with code "015" for GET, the same pair the availability actions pass, before
            // the query is built.
            AuthenticateUser("015", HttpMethodType.GET);
            return db.APPOINTMENTs.Join(db.USERS, appointment => appointment.RESID, u => u.IDENTIFIER,
                (appointment, u) => new AppointmentsModel
                {
                    ID = appointment.ID,
                    DATE_ADDED = appointment.DATE_ADDED,
                    DATE_EDITED = appointment.DATE_EDITED,
                    APPOINTMENT_TYPE = appointment.APPOINTMENT_TYPE,
                    BRANCH_IDENTIFIER = appointment.BRANCH_IDENTIFIER,
                    CAPTION = appointment.CAPTION,
                    COMMENTS = appointment.COMMENTS,
                    DURATION = appointment.DURATION,
                    ENDDATETIME = appointment.ENDDATE.Value,
                    FINALISED_APPOINTMENT_DATETIME = appointment.FINALISED_APPOINTMENT_DATETIME,
                    IS_BREAK = appointment.IS_BREAK ?? false,
                    LOCK_APP = appointment.LOCK_APP ?? false,
                    PATIENT_ID = appointment.PATIENTID,
                    STATUS = appointment.APP_PROGRESS ?? 0,
                    STARTDATETIME = appointment.STARTDATE.Value,
                    OPTOMETRIST_ID = u.ID,
                    USER_ADDED = appointment.USER_ADDED,
                    USER_EDITED = appointment.USER_EDITED
                });
        }

        /// <summary>
        /// Builds on GetAppointments, so the same authentication call and join apply. A key that
        /// matches no joined row yields an empty single result.
        /// </summary>
        public SingleResult<AppointmentsModel> Get([FromODataUri] long key)
        {
            return SingleResult.Create(GetAppointments().Where(a => a.ID.Equals(key)));
        }

        [HttpPost]
        [ActionName("OptometristsAvailability")]
        public IHttpActionResult GetOptometristsAvailability(ODataActionParameters parameters)
        {
            // The two POST actions differ only in the user type passed, which also decides whether
            // OPTOMETRISTS or DISPENSERS is filled in the result.
            return GetAppointmentAvailability(parameters, UserType.OPTOMETRIST);
        }

        [HttpPost]
        [ActionName("DispensersAvailability")]
        public IHttpActionResult GetDispensersAvailability(ODataActionParameters parameters)
        {
            return GetAppointmentAvailability(parameters, UserType.DISPENSER);
        }

        /// <summary>
        /// Returns 200 with an AppointmentsAvailabilitiesModel, or throws a BadRequest OData error
        /// when validation fails.
        /// </summary>
        private IHttpActionResult GetAppointmentAvailability(ODataActionParameters parameters, UserType userType)
        {
            AuthenticateUser("015", HttpMethodType.GET);

            // Validate request
            if (parameters?.TryGetValue("SEARCH", out var modelObject) != true)
            {
                // When parameters is null the conditional access yields null, which is not true,
                // so a null object is rejected here along with a missing SEARCH key.
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingSearchParameter());
            }

            // Direct cast, so a SEARCH value of another type throws InvalidCastException rather
            // than producing a BadRequest.
            var model = (AppointmentsAvailabilitySearchModel)modelObject;
            if (RequestIsInvalid(model)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            // ModelIsValid can also throw by itself when BRANCH_IDENTIFIER is missing.
            if (!ModelIsValid(model)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            // Parameters:
            // * BRANCH_IDENTIFIER
            // * OPTOMETRIST_IDS
            // * STARTDATETIME
            // * ENDDATETIME

            var startDateTime = DateTime.Parse(model.STARTDATETIME);
            // A start on a past day moves to midnight today and loses its time of day, while a
            // start later today keeps its time. For example, yesterday 09:00 to tomorrow 12:00 is
            // searched from today 00:00.
            startDateTime = startDateTime.Date < DateTime.Today ? DateTime.Today : startDateTime;
            var endDateTime = DateTime.Parse(model.ENDDATETIME);

            // Validate it (business)
            if (endDateTime.Date < startDateTime.Date)
            {
                // Reached when the whole range lies before today, for example a range ending
                // yesterday. An empty model comes back with 200 rather than an error.
                return Ok(new AppointmentsAvailabilitiesModel());
            }

            // Populate result object with dates
            var selectedDays = new List<AvailableTimeBlock>();
            // selectedDays gets one window per calendar day. The first starts at the clamped start
            // and the last ends at the requested end.
            AddDays(startDateTime, endDateTime, selectedDays);

            // Iterate through OPTOMETRISTS on branch and attach to availability object
            var availability = new List<OptometristAvailabilityModel>();

            // These values are placeholders. startTime and endTime are shared across all days and
            // users and are overwritten before any block is built from them. isScheduleAvailable
            // is reassigned by every weekday branch of the switch.
            var startTime = DateTime.Today;
            var endTime = DateTime.Today;
            var isScheduleAvailable = false;
            
            // Selects users of the requested type without limiting them to the branch. An empty
            // OPTOMETRIST_IDS list means all such users, and the same list also filters
            // dispensers. A user with no branch setup and no adjustment gets no schedule and is
            // dropped at the end.
            var optometrists = db.USERS.Where(u => u.INACTIVE != true && u.USER_TYPE == (long)userType
                                                                      && (model.OPTOMETRIST_IDS.Count == 0 || model.OPTOMETRIST_IDS.Contains(u.ID)))
                .ToList();
            
            // Loads the weekly working-hour rows for this branch once, so the per-user lookup
            // below runs in memory.
            var optometristAppointSetup = db.USERS.Join(db.USER_APPSETUP, 
                u => u.IDENTIFIER,
                uas => uas.USER_IDENTIFIER,
                (u, uas) => new { u, uas })
                .Where(h => h.uas.BRANCH_IDENTIFIER == model.BRANCH_IDENTIFIER
                            && h.u.INACTIVE != true && h.u.USER_TYPE == (long)userType
                            && (model.OPTOMETRIST_IDS.Count == 0 || model.OPTOMETRIST_IDS.Contains(h.u.ID)))
                .Select(h => h.uas).ToList();
            
            // Loads the per-date overrides for the branch. The range test runs after ToList on the
            // loaded rows and compares date parts only, so an adjustment anywhere on the first or
            // last day is included.
            var optometristAppointAdjust = db.USER_APP_ADJUST
                .Join(db.USERS,
                uaa => uaa.USER_IDENTIFIER,
                u => u.IDENTIFIER,
                (uaa, u) => new { uaa, u })
                .Where(h => h.u.INACTIVE != true && h.u.USER_TYPE == (long)userType
                            && (model.OPTOMETRIST_IDS.Count == 0 || model.OPTOMETRIST_IDS.Contains(h.u.ID))
                            && h.uaa.BRANCH_IDENTIFIER == model.BRANCH_IDENTIFIER
                            && h.uaa.ADJUST_DATE != null)
                .Select(h => h.uaa)
                .ToList()
                .Where(uaa => uaa.ADJUST_DATE.Value.Date >= startDateTime.Date && uaa.ADJUST_DATE.Value.Date <= endDateTime.Date)
                .ToList();
            
            // Keeps non-cancelled appointments with both times set that overlap the search range.
            // They must start before its end and end after its start, so an appointment ending
            // exactly at the start is excluded.
            var optometristAppoint = db.APPOINTMENTs.Join(db.USERS,
                    a => a.RESID,
                    u => u.IDENTIFIER,
                    (a, u) => new { a, u })
                .Where(h => h.u.INACTIVE != true && h.u.USER_TYPE == (long)userType
                            && (model.OPTOMETRIST_IDS.Count == 0 || model.OPTOMETRIST_IDS.Contains(h.u.ID))
                            && h.a.BRANCH_IDENTIFIER == model.BRANCH_IDENTIFIER
                            && h.a.APP_PROGRESS != AppointmentStatus.Cancelled
                            && h.a.STARTDATE.HasValue && h.a.ENDDATE.HasValue).Select(h => h.a)
                .Where(a => a.STARTDATE < endDateTime
                            && a.ENDDATE > startDateTime)
                .OrderBy(a => a.STARTDATE).ToList();
            
            foreach (var optometrist in optometrists)
            {
                // SCHEDULE collects the user's working windows, and AVAILABLE_TIMEBLOCKS collects
                // the free parts of those windows. Both start empty.
                var itemAvailability = new OptometristAvailabilityModel
                {
                    ID = optometrist.ID,
                    GIVEN_NAME = optometrist.GIVEN_NAME,
                    SURNAME = optometrist.SURNAME,
                    // No times available unless we determine there are
                    AVAILABLE_TIMEBLOCKS = new List<AvailableTimeBlock>(),
                    SCHEDULE = new List<AvailableTimeBlock>()
                };

                // If the user has several setup rows at this branch, only the first is used.
                var defaultSetup = optometristAppointSetup.FirstOrDefault(uas => uas.USER_IDENTIFIER == optometrist.IDENTIFIER);
                
                foreach (var selectedDay in selectedDays)
                {
                    // Holds the free window still left for this day. The appointment sweep moves
                    // its start forward, and the object itself is added to the result once the
                    // sweep is done with it.
                    AvailableTimeBlock tempTimeBlock = new AvailableTimeBlock();
                    // Date text used to re-anchor time-of-day values onto this day.
                    var date = selectedDay.STARTDATETIME.Value.ToString("yyyy-MM-dd");
                    
                    // Appointment times that are available
                    var appointmentAdjust = optometristAppointAdjust.FirstOrDefault(uaa => 
                        uaa.USER_IDENTIFIER == optometrist.IDENTIFIER && uaa.ADJUST_DATE.Value.Date == selectedDay.STARTDATETIME.Value.Date);
                    // An adjustment for the date takes precedence over the weekly setup, including
                    // an inactive adjustment.
                    if (appointmentAdjust != null)
                    {
                        // ADJUST_START and ADJUST_FINISH are time texts appended to the date. A
                        // value that DateTime cannot parse throws FormatException here.
                        startTime = DateTime.Parse($"{date} {appointmentAdjust.ADJUST_START}");
                        endTime = DateTime.Parse($"{date} {appointmentAdjust.ADJUST_FINISH}");
                    
                        // An inactive adjustment marks the day as not worked: no schedule entry
                        // and no free time, even when the weekly setup has hours for that day.
                        if (appointmentAdjust.INACTIVE == true) continue;
                        
                        itemAvailability.SCHEDULE.Add(new AvailableTimeBlock
                        {
                            STARTDATETIME = startTime,
                            ENDDATETIME = endTime
                        });
                        
                        // If no time will be available on the start date - continue
                        if (selectedDay.STARTDATETIME > endTime) continue;

                        // If no time will be available on the end date - continue
                        if (selectedDay.ENDDATETIME < startTime) continue;

                        // Otherwise time is available - push the date into the model
                        tempTimeBlock.STARTDATETIME = selectedDay.STARTDATETIME > startTime
                            ? selectedDay.STARTDATETIME
                            : startTime;
                        // Both bounds clip the window to the overlap of the day window and the
                        // working window. For example, a day window of 10:00–23:59:59 with hours
                        // 09:00–17:00 gives 10:00–17:00.
                        tempTimeBlock.ENDDATETIME = selectedDay.ENDDATETIME < endTime
                            ? selectedDay.ENDDATETIME
                            : endTime;
                    }
                    else
                    {
                        // No adjustments found, use default schedule
                        if (defaultSetup != null)
                        {
                            // When the day's ACTIVE flag is not true, short-circuiting skips both
                            // TryParse calls and the result is false.
                            switch (selectedDay.STARTDATETIME.Value.DayOfWeek)
                            {
                                case DayOfWeek.Monday:
                                    isScheduleAvailable = defaultSetup.MONACTIVE == true 
                                                          && DateTime.TryParse(defaultSetup.MONSTART, out startTime) 
                                                          && DateTime.TryParse(defaultSetup.MONFIN, out endTime);
                                    break;
                                case DayOfWeek.Tuesday:
                                    isScheduleAvailable = defaultSetup.TUEACTIVE == true 
                                                          && DateTime.TryParse(defaultSetup.TUESTART, out startTime)
                                                          && DateTime.TryParse(defaultSetup.TUEFIN, out endTime);
                                    break;
                                case DayOfWeek.Wednesday:
                                    isScheduleAvailable = defaultSetup.WEDACTIVE == true 
                                                          && DateTime.TryParse(defaultSetup.WEDSTART, out startTime) 
                                                          && DateTime.TryParse(defaultSetup.WEDFIN, out endTime);
                                    break;
                                case DayOfWeek.Thursday:
                                    isScheduleAvailable = defaultSetup.THRACTIVE == true 
                                                          && DateTime.TryParse(defaultSetup.THRSTART, out startTime)
                                                          && DateTime.TryParse(defaultSetup.THRFIN, out endTime);
                                    break;
                                case DayOfWeek.Friday:
                                    isScheduleAvailable = defaultSetup.FRIACTIVE == true 
                                                          && DateTime.TryParse(defaultSetup.FRISTART, out startTime)
                                                          && DateTime.TryParse(defaultSetup.FRIFIN, out endTime);
                                    break;
                                case DayOfWeek.Saturday:
                                    isScheduleAvailable = defaultSetup.SATACTIVE == true 
                                                          && DateTime.TryParse(defaultSetup.SATSTART, out startTime)
                                                          && DateTime.TryParse(defaultSetup.SATFIN, out endTime);
                                    break;
                                case DayOfWeek.Sunday:
                                    isScheduleAvailable = defaultSetup.SUNACTIVE == true 
                                                          && DateTime.TryParse(defaultSetup.SUNSTART, out startTime)
                                                          && DateTime.TryParse(defaultSetup.SUNFIN, out endTime);
                                    break;
                            }
                            
                            // A day with an inactive flag, or a start or finish text that does not
                            // parse, is skipped with nothing recorded.
                            if (!isScheduleAvailable) continue;
                            
                            // TryParse on a time-only text gives today's date, so only TimeOfDay
                            // is kept and joined to this day's date. For example, "08:30" on a
                            // Tuesday becomes that Tuesday 08:30.
                            startTime = DateTime.Parse($"{date} {startTime.TimeOfDay}");
                            endTime = DateTime.Parse($"{date} {endTime.TimeOfDay}");
                        
                            itemAvailability.SCHEDULE.Add(new AvailableTimeBlock
                            {
                                STARTDATETIME = startTime,
                                ENDDATETIME = endTime
                            });
                            
                            // If no time will be available on the start date - continue
                            if (selectedDay.STARTDATETIME > endTime) continue;
                            
                            // If no time will be available on the end date - continue
                            if (selectedDay.ENDDATETIME < startTime) continue;

                            // Otherwise time is available - push the date into the model
                            tempTimeBlock.STARTDATETIME = selectedDay.STARTDATETIME > startTime
                                ? selectedDay.STARTDATETIME
                                : startTime;
                            // Same clipping as in the adjustment path.
                            tempTimeBlock.ENDDATETIME = selectedDay.ENDDATETIME < endTime
                                ? selectedDay.ENDDATETIME
                                : endTime;
                        }
                        else
                        {
                            // With no adjustment and no weekly setup, the user does not work this
                            // day.
                            continue;   
                        }
                    }
                    
                    // Appointments are matched against the full day window, not the clipped
                    // working window, and sorted by start so the sweep can walk through them left
                    // to right.
                    var appointmentsFound = optometristAppoint.Where(a => a.RESID == optometrist.IDENTIFIER
                                                                          && a.STARTDATE.Value < selectedDay.ENDDATETIME
                                                                          && a.ENDDATE.Value > selectedDay.STARTDATETIME)
                        .OrderBy(a => a.STARTDATE).ToList();
                    
                    // If there is no appointment, we are available - add ALL selected time to availability
                    if (!appointmentsFound.Any())
                    {
                        // With no overlapping appointment, the whole clipped window is free.
                        itemAvailability.AVAILABLE_TIMEBLOCKS.Add(tempTimeBlock);
                        continue;
                    }
                    
                    // iterate through appointments and construct available TIMES (not appointments)
                    foreach (var appointment in appointmentsFound)
                    {
                        // If appointment starts later than tempTimeBlock.STARTDATETIME
                        if (tempTimeBlock.STARTDATETIME < appointment.STARTDATE)
                        {
                            // Add TIME at the start of the appointment
                            itemAvailability.AVAILABLE_TIMEBLOCKS.Add(new AvailableTimeBlock
                            {
                                STARTDATETIME = tempTimeBlock.STARTDATETIME,
                                ENDDATETIME = appointment.STARTDATE
                            });
                        }

                        // If the appointment ends after tempTimeBlock starts
                        if (tempTimeBlock.STARTDATETIME < appointment.ENDDATE)
                        {
                            // Move tempTimeBlock start to the end of the appointment
                            tempTimeBlock.STARTDATETIME = appointment.ENDDATE;
                        }

                        // If we have no time remaining - finish assessment
                        if (tempTimeBlock.STARTDATETIME >= tempTimeBlock.ENDDATETIME) break;
                    }

                    // If we have time remaining outside of any appointments - add it to availability
                    if (tempTimeBlock.STARTDATETIME < tempTimeBlock.ENDDATETIME)
                    {
                        // For example, a window of 09:00–17:00 with appointments 10:00–11:00 and
                        // 13:00–14:00 adds 09:00–10:00 and 11:00–13:00 in the loop. It leaves the
                        // start at 14:00 and adds 14:00–17:00 here. Overlapping appointments are
                        // absorbed because the start only ever moves forward.
                        itemAvailability.AVAILABLE_TIMEBLOCKS.Add(tempTimeBlock);
                    }
                }
                
                // If the optometrist is working within the selected period... push them into our availability model
                if (itemAvailability.SCHEDULE.Count > 0)
                {
                    // Order available times by starttime ascending.
                    itemAvailability.AVAILABLE_TIMEBLOCKS = itemAvailability.AVAILABLE_TIMEBLOCKS.OrderBy(at => at.STARTDATETIME).ToList();
                    // A user is listed when they have working hours in the range, even if every
                    // minute is booked. An empty AVAILABLE_TIMEBLOCKS therefore means fully
                    // booked, not off work.
                    availability.Add(itemAvailability);
                }
            }

            // Construct return
            var returnObject = userType == UserType.OPTOMETRIST
                ? new AppointmentsAvailabilitiesModel { OPTOMETRISTS = availability.OrderBy(oa => oa.GIVEN_NAME).ToList() }
                : new AppointmentsAvailabilitiesModel { DISPENSERS = availability.OrderBy(oa => oa.GIVEN_NAME).ToList() };
            
            // Only the property that matches userType is filled, and the other keeps its
            // constructed value.
            return Ok(returnObject);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, and the caller reads error
        /// afterwards. A missing branch throws here instead of returning false.
        /// </summary>
        private bool ModelIsValid(AppointmentsAvailabilitySearchModel model)
        {
            if (ValueIsMissing(nameof(model.BRANCH_IDENTIFIER), model.BRANCH_IDENTIFIER))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }
            
            // The branch must exist in BRANCHes. The existence flag is handed to ValueIsNotFound,
            // which decides the outcome.
            if (ValueIsNotFound(nameof(model.BRANCH_IDENTIFIER), db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
            {
                return false;
            }
            
            if (ValueIsMissing(nameof(model.STARTDATETIME), model.STARTDATETIME)) return false;
            if (ValueIsMissing(nameof(model.ENDDATETIME), model.ENDDATETIME)) return false;
            // The caller parses both texts again with DateTime.Parse and relies on this check
            // having passed.
            if (!DateTime.TryParse(model.STARTDATETIME, out var startDateTime) || !DateTime.TryParse(model.ENDDATETIME, out var endDateTime))
            {
                error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.InvalidRequest());
                return false;
            }

            // Equal start and end also fail, so the range must be non-empty. Full timestamps are
            // compared here, before the caller clamps the start to today.
            if (endDateTime <= startDateTime)
            {
                error = new ErrorMessageLocal
                {
                    Code = "800",
                    Message = "STARTTIME must be earlier than ENDTIME!"
                };
                return false;
            }

            return true;
        }

        /// <summary>
        /// Recursively appends one window per calendar day from startDate to endDate, going one
        /// recursion level deeper for each day in the range.
        /// </summary>
        private void AddDays(DateTime startDate, DateTime endDate, List<AvailableTimeBlock> selectedDays)
        {
            // For example, Monday 10:00 to Wednesday 12:00 yields Monday 10:00–23:59:59, Tuesday
            // 00:00–23:59:59 and Wednesday 00:00–12:00.
            var dateItem = new AvailableTimeBlock {STARTDATETIME = startDate, ENDDATETIME = endDate};
            // The range runs past this day only when endDate is strictly after the next midnight.
            // An end exactly at the next midnight stays as this window's end, and the recursion
            // then stops.
            if (endDate > startDate.Date.AddDays(1))
            {
                // Caps the window at 23:59:59, so the last second of each full day is in no
                // window.
                dateItem.ENDDATETIME = new DateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59);
            }

            selectedDays.Add(dateItem);

            // Every later day starts at midnight.
            startDate = startDate.Date.AddDays(1);
            if (endDate > startDate)
            {
                AddDays(startDate, endDate, selectedDays);
            }
        }
    }
}
