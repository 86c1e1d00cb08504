/*
 * Serves two POST OData actions on a user chosen by key. AppSetup creates or updates a weekly
 * schedule of per-weekday active flags, start and finish times, a default duration and a default
 * appointment type for one branch; AppAdjust does the same for a single-day start and finish
 * adjustment. Both run in the same order: authenticate, take the named model from the action
 * parameters, validate it, load the user and require USER_TYPE 1, confirm the branch exists, then
 * check each time pair as 12-hour text with finish after start. Then each finds an existing row by
 * user and branch (and calendar day, for adjustments), adds one if none is found and answers 201
 * Created, or updates it in place and answers 202 Accepted, returning the row's ID either way. The
 * check helpers, the shared error value, db and Username come from BaseODataController.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using Common.ErrorHandling;

namespace SolneLia.Controllers
{
    public class OptometristController : BaseODataController
    {
        /// <summary>
        /// Culture used for every time parse in this class; its AM/PM designators decide which text
        /// after the minutes is accepted.
        /// </summary>
        private readonly System.Globalization.CultureInfo enAU = new System.Globalization.CultureInfo("en-AU");
        /// <summary>
        /// Twelve-hour clock text with AM/PM, e.g. "09:30 AM"; the weekly times and the adjustment
        /// times are all parsed with it.
        /// </summary>
        private readonly string timeFormat = "hh:mm tt";

        /// <summary>
        /// Creates or replaces the weekly schedule for user key at one branch. Checks run in a
        /// fixed order and the first failure wins: parameter, model, user, branch, each weekday
        /// from Monday to Sunday, duration, then appointment type. Nothing is written until every
        /// check has passed, so a rejected request leaves any stored row unchanged.
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> AppSetup([FromODataUri] long key, ODataActionParameters parameters)
        {
            AuthenticateUser(ApiResource.Optometrists, HttpMethodType.Post);

            // A null parameter set, or one without the APP_SETUP key, gets the generic
            // invalid-request 400 before any model is read.
            if (parameters == null || !parameters.ContainsKey("APP_SETUP"))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.InvalidRequest()));
            }

            var model = (OptometristAppSetupModel)parameters["APP_SETUP"];

            // A check helper that returns true means failure; the request is then rejected with
            // 400 carrying the inherited error value, the same pattern used after each helper
            // below.
            if (RequestIsInvalid(model))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }
            // FindAsync looks up key as the primary key; a missing user or one whose USER_TYPE is
            // not 1 gets 404 rather than 400.
            var user = await db.USERS.FindAsync(key).ConfigureAwait(false);
            if (user == null || user.USER_TYPE != 1)
            {
                return NotFound();
            }

            // The || short-circuits, so the branch query only runs when an identifier was
            // supplied; an unknown identifier is a 400, not a 404.
            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER) || ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }

            // Written into both start and finish of any inactive day, so an inactive day never
            // keeps the text the client sent for it.
            const string defaultTime = "12:00 AM";
            // Active day: both times must be present, parse with timeFormat under en-AU, and
            // finish must be strictly later than start. Both parse onto the same date, so only the
            // time of day is compared: "09:00 AM" to "05:30 PM" passes (09:00 < 17:30), equal
            // times fail, and "10:00 PM" to "02:00 AM" fails because 02:00 < 22:00, so a range
            // cannot cross midnight.
            if (model.MONACTIVE)
            {
                // A missing start is reported before a missing finish, and neither is parsed until
                // both are present.
                if (ValueIsMissing("MONSTART", model.MONSTART?.ToString()) || ValueIsMissing("MONFIN", model.MONFIN?.ToString()))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
                if (!DateTime.TryParseExact(model.MONSTART, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var monStart))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("MONSTART", model.MONSTART)));
                }
                if (!DateTime.TryParseExact(model.MONFIN, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var monFin))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("MONFIN", model.MONFIN)));
                }
                // Uses TimeError (code 871), which names both fields, rather than the not-allowed
                // error used for unparseable text.
                if (monFin <= monStart)
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("MONSTART", "MONFIN"));
                }
            }
            else
            {
                // Inactive day: both times become defaultTime without parsing whatever was sent.
                model.MONFIN = model.MONSTART = defaultTime;
            }

            // Tuesday, checked exactly as Monday; reaching an error here means Monday already
            // passed.
            if (model.TUEACTIVE)
            {
                if (ValueIsMissing("TUESTART", model.TUESTART?.ToString()) || ValueIsMissing("TUEFIN", model.TUEFIN?.ToString()))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
                if (!DateTime.TryParseExact(model.TUESTART, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var tueStart))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("TUESTART", model.TUESTART)));
                }
                if (!DateTime.TryParseExact(model.TUEFIN, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var tueFin))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("TUEFIN", model.TUEFIN)));
                }
                if (tueFin <= tueStart)
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("TUESTART", "TUEFIN"));
                }
            }
            else
            {
                model.TUEFIN = model.TUESTART = defaultTime;
            }

            // Wednesday, with the same rules and the same defaultTime for an inactive day.
            if (model.WEDACTIVE)
            {
                if (ValueIsMissing("WEDSTART", model.WEDSTART?.ToString()) || ValueIsMissing("WEDFIN", model.WEDFIN?.ToString()))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
                if (!DateTime.TryParseExact(model.WEDSTART, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var wedStart))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("WEDSTART", model.WEDSTART)));
                }
                if (!DateTime.TryParseExact(model.WEDFIN, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var wedFin))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("WEDFIN", model.WEDFIN)));
                }
                if (wedFin <= wedStart)
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("WEDSTART", "WEDFIN"));
                }
            }
            else
            {
                model.WEDFIN = model.WEDSTART = defaultTime;
            }

            // Thursday, using the THR fields with the same rules.
            if (model.THRACTIVE)
            {
                if (ValueIsMissing("THRSTART", model.THRSTART?.ToString()) || ValueIsMissing("THRFIN", model.THRFIN?.ToString()))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
                if (!DateTime.TryParseExact(model.THRSTART, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var thrStart))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("THRSTART", model.THRSTART)));
                }
                if (!DateTime.TryParseExact(model.THRFIN, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var thrFin))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("THRFIN", model.THRFIN)));
                }
                if (thrFin <= thrStart)
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("THRSTART", "THRFIN"));
                }
            }
            else
            {
                model.THRFIN = model.THRSTART = defaultTime;
            }

            // Friday, with the same rules.
            if (model.FRIACTIVE)
            {
                if (ValueIsMissing("FRISTART", model.FRISTART?.ToString()) || ValueIsMissing("FRIFIN", model.FRIFIN?.ToString()))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
                if (!DateTime.TryParseExact(model.FRISTART, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var friStart))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("FRISTART", model.FRISTART)));
                }
                if (!DateTime.TryParseExact(model.FRIFIN, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var friFin))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("FRIFIN", model.FRIFIN)));
                }
                if (friFin <= friStart)
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("FRISTART", "FRIFIN"));
                }
            }
            else
            {
                model.FRIFIN = model.FRISTART = defaultTime;
            }

            // Saturday, with the same rules.
            if (model.SATACTIVE)
            {
                if (ValueIsMissing("SATSTART", model.SATSTART?.ToString()) || ValueIsMissing("SATFIN", model.SATFIN?.ToString()))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
                if (!DateTime.TryParseExact(model.SATSTART, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var satStart))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("SATSTART", model.SATSTART)));
                }
                if (!DateTime.TryParseExact(model.SATFIN, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var satFin))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("SATFIN", model.SATFIN)));
                }
                if (satFin <= satStart)
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("SATSTART", "SATFIN"));
                }
            }
            else
            {
                model.SATFIN = model.SATSTART = defaultTime;
            }

            // Sunday, the last day checked before the duration and appointment type.
            if (model.SUNACTIVE)
            {
                if (ValueIsMissing("SUNSTART", model.SUNSTART?.ToString()) || ValueIsMissing("SUNFIN", model.SUNFIN?.ToString()))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
                if (!DateTime.TryParseExact(model.SUNSTART, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var sunStart))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("SUNSTART", model.SUNSTART)));
                }
                if (!DateTime.TryParseExact(model.SUNFIN, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var sunFin))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("SUNFIN", model.SUNFIN)));
                }
                if (sunFin <= sunStart)
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("SUNSTART", "SUNFIN"));
                }
            }
            else
            {
                model.SUNFIN = model.SUNSTART = defaultTime;
            }

            // Only 0, 5, 10, 15, 20, 30 or 60 are accepted, so 25 or 45, for instance, is
            // rejected; this holds even when no day is active.
            if (ValueIsNotAllowed("DEFAULT_DURATION", new List<long> { 0, 5, 10, 15, 20, 30, 60 }.Contains(model.DEFAULT_DURATION)))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }

            // Optional: null or empty skips the lookup, while any other value must match an
            // existing appointment type identifier.
            if (!string.IsNullOrEmpty(model.DEFAULT_APP_TYPE))
            {
                if (ValueIsNotFound("DEFAULT_APP_TYPE", db.APPOINTMENT_TYPES.Any(at => at.IDENTIFIER.Equals(model.DEFAULT_APP_TYPE))))
                {
                    throw ODataErrorException(HttpStatusCode.BadRequest, error);
                }
            }

            // The lookup pair is user and branch; the first match is updated, otherwise a new row
            // is created.
            var appSetup = await db.USER_APPSETUP.FirstOrDefaultAsync(uas => uas.USER_IDENTIFIER.Equals(user.IDENTIFIER) && uas.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER)).ConfigureAwait(false);
            // Starts as 201 Created for the insert path; the update path switches it to 202
            // Accepted.
            var status = HttpStatusCode.Created;

            if (appSetup == null)
            {
                // DATE_ADDED and USER_ADDED are set only here, so an update never changes who
                // added the row or when. A null DEFAULT_APP_TYPE is stored as an empty string, as
                // on the update path.
                appSetup = new USER_APPSETUP
                {
                    DATE_ADDED = GetLanlazoAddEditDate(),
                    USER_ADDED = Username,
                    DEFAULT_APP_TYPE = model.DEFAULT_APP_TYPE ?? "",
                    DEFAULT_DURATION = model.DEFAULT_DURATION,
                    MONACTIVE = model.MONACTIVE,
                    MONSTART = model.MONSTART,
                    MONFIN = model.MONFIN,
                    TUEACTIVE = model.TUEACTIVE,
                    TUESTART = model.TUESTART,
                    TUEFIN = model.TUEFIN,
                    WEDACTIVE = model.WEDACTIVE,
                    WEDSTART = model.WEDSTART,
                    WEDFIN = model.WEDFIN,
                    THRACTIVE = model.THRACTIVE,
                    THRSTART = model.THRSTART,
                    THRFIN = model.THRFIN,
                    FRIACTIVE = model.FRIACTIVE,
                    FRISTART = model.FRISTART,
                    FRIFIN = model.FRIFIN,
                    SATACTIVE = model.SATACTIVE,
                    SATSTART = model.SATSTART,
                    SATFIN = model.SATFIN,
                    SUNACTIVE = model.SUNACTIVE,
                    SUNSTART = model.SUNSTART,
                    SUNFIN = model.SUNFIN,
                    BRANCH_IDENTIFIER = model.BRANCH_IDENTIFIER,
                    USER_IDENTIFIER = user.IDENTIFIER
                };

                // Only staged here; the insert happens in the SaveChangesAsync below.
                db.USER_APPSETUP.Add(appSetup);

            }
            else
            {
                // Every schedule field is overwritten, including inactive days that now hold
                // defaultTime; branch and user identifiers stay as found since they matched the
                // lookup.
                appSetup.DEFAULT_APP_TYPE = model.DEFAULT_APP_TYPE ?? "";
                appSetup.DEFAULT_DURATION = model.DEFAULT_DURATION;
                appSetup.MONACTIVE = model.MONACTIVE;
                appSetup.MONSTART = model.MONSTART;
                appSetup.MONFIN = model.MONFIN;
                appSetup.TUEACTIVE = model.TUEACTIVE;
                appSetup.TUESTART = model.TUESTART;
                appSetup.TUEFIN = model.TUEFIN;
                appSetup.WEDACTIVE = model.WEDACTIVE;
                appSetup.WEDSTART = model.WEDSTART;
                appSetup.WEDFIN = model.WEDFIN;
                appSetup.THRACTIVE = model.THRACTIVE;
                appSetup.THRSTART = model.THRSTART;
                appSetup.THRFIN = model.THRFIN;
                appSetup.FRIACTIVE = model.FRIACTIVE;
                appSetup.FRISTART = model.FRISTART;
                appSetup.FRIFIN = model.FRIFIN;
                appSetup.SATACTIVE = model.SATACTIVE;
                appSetup.SATSTART = model.SATSTART;
                appSetup.SATFIN = model.SATFIN;
                appSetup.SUNACTIVE = model.SUNACTIVE;
                appSetup.SUNSTART = model.SUNSTART;
                appSetup.SUNFIN = model.SUNFIN;
                status = HttpStatusCode.Accepted;
            }

            // One save covers either path, and ID is read after it so that any store-generated key
            // on a newly added row is already filled in.
            await db.SaveChangesAsync().ConfigureAwait(false);
            // The body carries only the row's ID; the status code tells the caller whether the row
            // was created or updated.
            return Content(status, new Result { ID = appSetup.ID });
        }
        /// <summary>
        /// Builds the code 871 error used whenever a finish time is not later than its start; e.g.
        /// ("MONSTART", "MONFIN") gives the message "MONSTART must be earlier than MONFIN!".
        /// </summary>
        private static ErrorMessageLocal TimeError(string startTimeName, string endTimeName)
        {
            return new ErrorMessageLocal
            {
                Code = "871",
                Message = startTimeName + " must be earlier than " + endTimeName + "!"
            };
        }

        /// <summary>
        /// Creates or updates a single-day time adjustment for user key at one branch, keyed on the
        /// calendar day of ADJUST_DATE. It follows AppSetup's order, but also refuses users that
        /// are inactive or not in the appointment book, and validates one start and finish pair
        /// under the same time rules.
        /// </summary>
        [HttpPost]
        public async Task<IHttpActionResult> AppAdjust([FromODataUri] long key, ODataActionParameters parameters)
        {
            AuthenticateUser(ApiResource.Optometrists, HttpMethodType.Post);

            if (parameters == null || !parameters.ContainsKey("APP_ADJUST"))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.InvalidRequest()));
            }

            var model = (OptometristAppAdjustModel)parameters["APP_ADJUST"];

            if (RequestIsInvalid(model))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }
            var user = await db.USERS.FindAsync(key).ConfigureAwait(false);
            if (user == null || user.USER_TYPE != 1)
            {
                return NotFound();
            }
            // INACTIVE == true and USEAPPBOOK != true treat a null flag differently: a null
            // INACTIVE passes, but a null USEAPPBOOK fails, so the book flag must be exactly true.
            // Error 870 is a 400, unlike the 404 for a missing or wrong-type user.
            if (user.INACTIVE == true || user.USEAPPBOOK != true)
                throw ODataErrorException(HttpStatusCode.BadRequest, new ErrorMessage { Code = "870", Message = "Optometrist is inactive or not included in the Appointment Book" });

            if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER) || ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }

            // The date and both times are each required, checked in that order, before any
            // parsing.
            if (ValueIsMissing("ADJUST_DATE", model.ADJUST_DATE?.ToString()))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }

            if (ValueIsMissing("ADJUST_START", model.ADJUST_START?.ToString()))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }

            if (ValueIsMissing("ADJUST_FINISH", model.ADJUST_FINISH?.ToString()))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error);
            }

            // Same time rules as AppSetup: both must parse with timeFormat and finish must be
            // strictly later, so "11:00 AM" to "11:00 AM" is rejected with code 871.
            if (!DateTime.TryParseExact(model.ADJUST_START, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var starth))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("ADJUST_START", model.ADJUST_START)));
            }
            if (!DateTime.TryParseExact(model.ADJUST_FINISH, timeFormat, enAU, System.Globalization.DateTimeStyles.None, out var finishh))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("ADJUST_FINISH", model.ADJUST_FINISH)));
            }
            if (finishh <= starth)
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, TimeError("ADJUST_START", "ADJUST_FINISH"));
            }

            // SqlFunctions.DateDiff becomes SQL DATEDIFF counted in day boundaries, so 0 means the
            // stored and requested dates fall on the same calendar day whatever their times; with
            // user and branch this forms the lookup key.
            var appAdjust = await db.USER_APP_ADJUST.FirstOrDefaultAsync(uaa => uaa.USER_IDENTIFIER.Equals(user.IDENTIFIER) && uaa.BRANCH_IDENTIFIER.Equals(model.BRANCH_IDENTIFIER) && SqlFunctions.DateDiff("day", uaa.ADJUST_DATE, model.ADJUST_DATE) == 0).ConfigureAwait(false);
            var status = HttpStatusCode.Created;

            if (appAdjust == null)
            {
                // ADJUST_DATE keeps only the date part, e.g. a value of 14:15 on some day is
                // stored as 00:00 of that day, so later requests for the same day find this row.
                appAdjust = new USER_APP_ADJUST
                {
                    DATE_ADDED = GetLanlazoAddEditDate(),
                    USER_ADDED = Username,
                    INACTIVE = model.INACTIVE,
                    ADJUST_DATE = model.ADJUST_DATE?.Date,
                    ADJUST_START = model.ADJUST_START,
                    ADJUST_FINISH = model.ADJUST_FINISH,
                    BRANCH_IDENTIFIER = model.BRANCH_IDENTIFIER,
                    USER_IDENTIFIER = user.IDENTIFIER
                };

                db.USER_APP_ADJUST.Add(appAdjust);

            }
            else
            {
                // The existing row keeps its ADJUST_DATE, branch, user and added-by fields; only
                // the flag and the two times change.
                appAdjust.INACTIVE = model.INACTIVE;
                appAdjust.ADJUST_START = model.ADJUST_START;
                appAdjust.ADJUST_FINISH = model.ADJUST_FINISH;
                status = HttpStatusCode.Accepted;
            }

            // A single save for both paths, then the row's ID is returned with 201 or 202 as in
            // AppSetup.
            await db.SaveChangesAsync().ConfigureAwait(false);
            return Content(status, new Result { ID = appAdjust.ID });
        }
    }
}
