/*
 * Integration tests drive the appointment, appointment transaction, optometrist and user endpoints
 * through the inherited Send and Get calls, then check the results in the JSON answers and,
 * through Sql, in the tables behind them. The constructor seeds one branch, one appointment type,
 * one patient, an optometrist with ID 1 and a dispenser with ID 2; each test builds the rest with
 * raw inserts or API calls. Appointment builds a booking body, and T and Blocks turn returned
 * date-times into short strings so that a whole schedule compares as one string. Several
 * assertions expect fixed IDs such as 1 and 3, so they rely on the seeded rows being the only ones
 * when a test starts.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>Appointments, appointment transactions, optometrists (app setup/adjust) and users.</summary>
    public class AppointmentsTests : TestApi
    {
        // 2040-01-02 is a Monday: far enough ahead that the availability search never clips it to today.
        private const string Mon = "2040-01-02", Tue = "2040-01-03", Wed = "2040-01-04";

        /// <summary>
        /// xUnit builds a new instance for each test, so these inserts run before every test.
        /// USER_TYPE 1 and 2 match UserType.OPTOMETRIST and UserType.DISPENSER. Both users are in
        /// the appointment book (USEAPPBOOK 1) and have NOAPPDUPS 0, which one test later sets to 1
        /// to refuse a second booking in the same slot.
        /// </summary>
        public AppointmentsTests()
        {
            Sql("INSERT INTO BRANCH (IDENTIFIER, NAME) VALUES ('MAIN', 'Main St');"
                + "INSERT INTO APPOINTMENT_TYPES (IDENTIFIER, DESCRIPTION) VALUES ('CONS', 'Consult');"
                + "INSERT INTO PATIENT (GIVEN, SURNAME) VALUES ('Pat', 'Lee');"
                + "INSERT INTO USERS (ID, IDENTIFIER, GIVEN_NAME, SURNAME, USER_TYPE, IS_ADMINISTRATOR, USEAPPBOOK, NOAPPDUPS) VALUES"
                + " (1, 'JS', 'John', 'Smith', 1, 0, 1, 0), (2, 'AD', 'Anna', 'Disp', 2, 0, 1, 0);");
        }

        /// <summary>
        /// Builds a POST or PUT body for the Appointment endpoint. The defaults point at the seeded
        /// optometrist 1 and patient 1. STATUS 15 is the value the tests filter on as an active
        /// booking, while a cancelled booking reads back as 6. COMMENTS "first" is the text that
        /// the transaction log later reports as amended.
        /// </summary>
        private static object Appointment(string date, string start, string end, long optometrist = 1, long patient = 1, int status = 15) => new
        {
            STARTDATE = date, STARTTIME = start, ENDTIME = end, OPTOMETRIST_ID = optometrist, PATIENT_ID = patient,
            BRANCH_IDENTIFIER = "MAIN", APPOINTMENT_TYPE = "CONS", CAPTION = "Pat Lee", COMMENTS = "first", STATUS = status
        };

        /// <summary>
        /// Formats a returned date-time as month-day and 24-hour time, so a value at 5 PM ends in
        /// "17:00".
        /// </summary>
        private static string T(JToken t) => ((DateTime)t).ToString("MM-dd HH:mm");

        /// <summary>
        /// Joins the blocks as the start, a dash and only the time of the end. Substring(6) drops
        /// the five-character month-day and the space, so a block from 09:00 to 17:00 on one day
        /// reads as "MM-dd 09:00-17:00".
        /// </summary>
        private static string Blocks(JToken blocks) => string.Join(", ", blocks.Select(b => T(b["STARTDATETIME"]) + "-" + T(b["ENDDATETIME"]).Substring(6)));

        [Fact]
        public void AppointmentIsBookedMovedCancelledAndLogged()
        {
            // The first POST gets ID 1. Its answer carries a reminder MESSAGE built from the
            // caption, the weekday, the date and the 12-hour start time.
            var post = Send("POST", "Appointment", Appointment(Mon, "10:00:00", "10:30:00"));
            Assert.Equal(HttpStatusCode.Created, post.Status);
            Assert.Equal(1, (long)post.Body["ID"]);
            Assert.Equal("Please note that Pat Lee has an appointment booked for Monday Jan 02 2040 at 10:00 AM", (string)post.Body["MESSAGE"]);

            // The stored row combines STARTDATE with STARTTIME and ENDTIME into full STARTDATETIME
            // and ENDDATETIME values. DURATION is derived as 30 minutes from 10:00 to 10:30, and
            // USER_ADDED reads TOUCHAPI for a row written through the API.
            var a = Get("Appointments(1)").Body;
            Assert.Equal("01-02 10:00", T(a["STARTDATETIME"]));
            Assert.Equal("01-02 10:30", T(a["ENDDATETIME"]));
            Assert.Equal(new object[] { 30L, 1L, 1L, 15L, "MAIN", "CONS", "TOUCHAPI" },
                new object[] { (long)a["DURATION"], (long)a["OPTOMETRIST_ID"], (long)a["PATIENT_ID"], (long)a["STATUS"], (string)a["BRANCH_IDENTIFIER"], (string)a["APPOINTMENT_TYPE"], (string)a["USER_ADDED"] });

            // The PATCH moves the booking to 11:00–11:45, so DURATION becomes 45 and USER_EDITED
            // is filled.
            var patch = Send("PATCH", "Appointment(1)", new { STARTDATE = Mon, STARTTIME = "11:00:00", ENDTIME = "11:45:00" });
            Assert.Equal(HttpStatusCode.Accepted, patch.Status);
            a = Get("Appointments(1)").Body;
            Assert.Equal("01-02 11:00", T(a["STARTDATETIME"]));
            Assert.Equal(45, (int)a["DURATION"]);
            Assert.Equal("TOUCHAPI", (string)a["USER_EDITED"]);

            // A PUT with CANCEL_APPOINTMENT true keeps the times it sends and changes STATUS from
            // 15 to 6.
            var put = Send("PUT", "Appointment(1)", new { STARTDATE = Mon, STARTTIME = "11:00:00", ENDTIME = "11:45:00", OPTOMETRIST_ID = 1, PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", STATUS = 15, CANCEL_APPOINTMENT = true });
            Assert.Equal(HttpStatusCode.Accepted, put.Status);
            Assert.Equal(6, (int)Get("Appointments(1)").Body["STATUS"]);

            // A second booking on the Tuesday makes two rows in all. The STATUS 15 filter finds
            // only ID 2, because ID 1 is now cancelled.
            Assert.Equal(HttpStatusCode.Created, Send("POST", "Appointment", Appointment(Tue, "09:00:00", "09:15:00")).Status);
            Assert.Equal(2, Get("Appointments").Body["value"].Count());
            var active = Get("Appointments?$filter=STATUS eq 15").Body["value"];
            Assert.Equal(2, (int)active.Single()["ID"]);

            // The log for appointment 1 starts with the creation entry, followed by one entry for
            // each time-related field the PATCH changed, in this order. Times are written as
            // day/month/year on a 12-hour clock. COMMENTS was not sent after the POST, and a later
            // write logs it as emptied from "first"; Contains checks for that entry without fixing
            // its position.
            var log = Get("AppointmentTransactions?$filter=APPOINTMENT_ID eq 1").Body["value"];
            Assert.Equal(new[]
            {
                "Item created",
                "Start Time changed from 02/01/2040 10:00 AM to 02/01/2040 11:00 AM",
                "Finish Time changed from 02/01/2040 10:30 AM to 02/01/2040 11:45 AM",
                "Duration changed from 30 to 45"
            }, log.Take(4).Select(t => (string)t["DESCRIPTION"]));
            Assert.Contains("Comments amended from first to ", log.Select(t => (string)t["DESCRIPTION"]));
            // The first log entry keeps the values at creation: TRANSACTION "Added", optometrist 1
            // and the original 10:30 finish. The later entries are "Modified".
            var first = Get("AppointmentTransactions(" + (long)log[0]["ID"] + ")").Body;
            Assert.Equal("Added", (string)first["TRANSACTION"]);
            Assert.Equal(1, (long)first["OPTOMETRIST_ID"]);
            Assert.Equal("01-02 10:30", T(first["FINISH_TIME"]));
            Assert.Equal("Modified", (string)log[1]["TRANSACTION"]);
        }

        [Fact]
        public void AppointmentChecksRejectBadTimesUnknownIdsDoubleBookingConflictsAndCancelledBreaks()
        {
            // Books optometrist 1 from 10:00 to 10:30 so that later requests have something to
            // collide with. The refusals answer 801 for field checks: 14:03 is not on a 5-minute
            // step, 14:30 to 14:00 ends before it starts, 14:00 to 14:00 lasts 0 minutes, and
            // optometrist 9, status 99 and patient 9 do not exist.
            Assert.Equal(HttpStatusCode.Created, Send("POST", "Appointment", Appointment(Mon, "10:00:00", "10:30:00")).Status);

            Error(HttpStatusCode.BadRequest, "801", "Only 5-minute time intervals are allowed for Start Time!", Send("POST", "Appointment", Appointment(Mon, "14:03:00", "14:30:00")));
            Error(HttpStatusCode.BadRequest, "801", "Finish Time must be after the Appointment Start Time!", Send("POST", "Appointment", Appointment(Mon, "14:30:00", "14:00:00")));
            Error(HttpStatusCode.BadRequest, "801", "minimum duration is 5 minutes!", Send("POST", "Appointment", Appointment(Mon, "14:00:00", "14:00:00")));
            Error(HttpStatusCode.BadRequest, "801", "'Optometrist' could not be found!", Send("POST", "Appointment", Appointment(Mon, "14:00:00", "14:30:00", optometrist: 9)));
            Error(HttpStatusCode.BadRequest, "801", "'Status' is invalid!", Send("POST", "Appointment", Appointment(Mon, "14:00:00", "14:30:00", status: 99)));
            Error(HttpStatusCode.BadRequest, "801", "'Patient Id' could not be found!", Send("POST", "Appointment", Appointment(Mon, "14:00:00", "14:30:00", patient: 9)));
            // 09:45–10:15 overlaps the 10:00–10:30 booking of optometrist 1 by 15 minutes and is
            // refused with 600.
            Error(HttpStatusCode.BadRequest, "600", "conflicts with an existing appointment", Send("POST", "Appointment", Appointment(Mon, "09:45:00", "10:15:00")));
            // With NOAPPDUPS at 1 for user 2, the first 10:00 booking for that user succeeds. An
            // identical second booking is refused with 600, and the message names the user.
            Sql("UPDATE USERS SET NOAPPDUPS = 1 WHERE ID = 2");
            Assert.Equal(HttpStatusCode.Created, Send("POST", "Appointment", Appointment(Mon, "10:00:00", "10:30:00", optometrist: 2)).Status);
            Error(HttpStatusCode.BadRequest, "600", "The Optometrist 'Anna Disp' does not allow double booking!", Send("POST", "Appointment", Appointment(Mon, "10:00:00", "10:30:00", optometrist: 2)));

            // A PATCH keeps the stored times when it changes none of them, and applies a start time changed alone.
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", "Appointment(1)", new { COMMENTS = "x" }).Status);
            // The end stays at 10:30 while the start moves to 10:10, so the stored DURATION is 20.
            // This proves that the PATCH carrying only COMMENTS kept both times.
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", "Appointment(1)", new { STARTTIME = "10:10:00" }).Status);
            Assert.Equal(20, Sql("SELECT DURATION FROM APPOINTMENT WHERE ID = 1"));
            // Unlike a PATCH, a PUT with no STARTDATE, STARTTIME or ENDTIME is refused instead of
            // keeping the stored times.
            Error(HttpStatusCode.BadRequest, "801", "Start and Finish Times are required!", Send("PUT", "Appointment(1)", new { OPTOMETRIST_ID = 1, PATIENT_ID = 1, STATUS = 15 }));
            // A PATCH on an ID with no row answers 404.
            Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", "Appointment(9)", new { COMMENTS = "x" }).Status);
            // A PATCH that sends times runs the same 5-minute check as the POST.
            Error(HttpStatusCode.BadRequest, "801", "allowed for Start Time!", Send("PATCH", "Appointment(1)", new { STARTDATE = Mon, STARTTIME = "12:03:00", ENDTIME = "12:30:00" }));
            // Marking every row as a break makes the cancel request fail with 600. The count of 2
            // afterwards covers appointment 1 and the booking for user 2, so none of the refused
            // requests wrote a row.
            Sql("UPDATE APPOINTMENT SET IS_BREAK = 1");
            Error(HttpStatusCode.BadRequest, "600", "is a break and cannot be cancelled!", Send("PATCH", "Appointment(1)", new { STARTDATE = Mon, STARTTIME = "10:00:00", ENDTIME = "10:30:00", CANCEL_APPOINTMENT = true }));
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM APPOINTMENT"));
        }

        [Fact]
        public void AvailabilityIsTheScheduleOrAdjustmentLessTheBookedAppointments()
        {
            // The weekly setup gives optometrist JS 09:00–17:00 from Monday to Wednesday, and
            // dispenser AD 08:00–12:00 on Monday only. The adjustments replace JS's Tuesday hours
            // with 11:00–15:00 and mark JS's Wednesday inactive. RESID ties each raw appointment
            // to a user. The Monday 13:00–14:00 booking has APP_PROGRESS 6, the status a cancelled
            // booking reads back with.
            Sql("INSERT INTO USER_APPSETUP (BRANCH_IDENTIFIER, USER_IDENTIFIER, MONSTART, MONFIN, MONACTIVE, TUESTART, TUEFIN, TUEACTIVE, WEDSTART, WEDFIN, WEDACTIVE) VALUES"
                + " ('MAIN', 'JS', '09:00 AM', '05:00 PM', 1, '09:00 AM', '05:00 PM', 1, '09:00 AM', '05:00 PM', 1), ('MAIN', 'AD', '08:00 AM', '12:00 PM', 1, NULL, NULL, 0, NULL, NULL, 0);"
                + $"INSERT INTO USER_APP_ADJUST (ADJUST_DATE, BRANCH_IDENTIFIER, USER_IDENTIFIER, ADJUST_START, ADJUST_FINISH, INACTIVE) VALUES ('{Tue} 00:00:00', 'MAIN', 'JS', '11:00 AM', '03:00 PM', 0), ('{Wed} 00:00:00', 'MAIN', 'JS', '09:00 AM', '05:00 PM', 1);"
                + "INSERT INTO APPOINTMENT (STARTDATE, ENDDATE, RESID, BRANCH_IDENTIFIER, APP_PROGRESS) VALUES"
                + $" ('{Mon} 10:00:00', '{Mon} 10:30:00', 'JS', 'MAIN', 15), ('{Mon} 13:00:00', '{Mon} 14:00:00', 'JS', 'MAIN', 6),"
                + $" ('{Tue} 12:00:00', '{Tue} 12:30:00', 'JS', 'MAIN', 15), ('{Mon} 08:30:00', '{Mon} 09:00:00', 'AD', 'MAIN', 15);");

            // An empty OPTOMETRIST_IDS does not narrow the search. The optometrist search returns
            // only JS and leaves DISPENSERS empty, even though AD has a setup at the branch.
            var optometrists = Send("POST", "Appointments/Default.OptometristsAvailability", new { SEARCH = new { BRANCH_IDENTIFIER = "MAIN", OPTOMETRIST_IDS = new long[0], STARTDATETIME = Mon + " 00:00", ENDDATETIME = Wed + " 23:59" } });
            Assert.Equal(HttpStatusCode.OK, optometrists.Status);
            Assert.Empty(optometrists.Body["DISPENSERS"]);
            var js = optometrists.Body["OPTOMETRISTS"].Single();
            Assert.Equal("John", (string)js["GIVEN_NAME"]);
            // SCHEDULE is the working time before bookings are removed: Monday comes from the
            // setup and Tuesday from the adjustment. Wednesday has no block because its adjustment
            // is inactive.
            Assert.Equal("01-02 09:00-17:00, 01-03 11:00-15:00", Blocks(js["SCHEDULE"]));
            // Active bookings are cut out of each block. Monday 09:00–17:00 minus 10:00–10:30
            // gives two blocks, and Tuesday 11:00–15:00 minus 12:00–12:30 gives two more. The
            // cancelled 13:00–14:00 booking removes nothing.
            Assert.Equal("01-02 09:00-10:00, 01-02 10:30-17:00, 01-03 11:00-12:00, 01-03 12:30-15:00", Blocks(js["AVAILABLE_TIMEBLOCKS"]));

            // Asking only for user 2 from 07:00 on Monday finds AD's 08:00–12:00 minus the
            // 08:30–09:00 booking. AD's Tuesday is inactive in the setup, so it adds no block.
            var dispensers = Send("POST", "Appointments/Default.DispensersAvailability", new { SEARCH = new { BRANCH_IDENTIFIER = "MAIN", OPTOMETRIST_IDS = new[] { 2L }, STARTDATETIME = Mon + " 07:00", ENDDATETIME = Tue + " 23:59" } });
            Assert.Empty(dispensers.Body["OPTOMETRISTS"]);
            Assert.Equal("01-02 08:00-08:30, 01-02 09:00-12:00", Blocks(dispensers.Body["DISPENSERS"].Single()["AVAILABLE_TIMEBLOCKS"]));
        }

        [Fact]
        public void AvailabilitySearchNeedsBranchAndOrderedTimes()
        {
            // Builds a request around a SEARCH object. The times are bare day strings, so both
            // start and end fall at midnight.
            object Search(string branch, string start, string end) => new { SEARCH = new { BRANCH_IDENTIFIER = branch, OPTOMETRIST_IDS = new long[0], STARTDATETIME = start, ENDDATETIME = end } };
            const string url = "Appointments/Default.OptometristsAvailability";
            // A body without SEARCH answers 860, an empty branch 201, an unknown branch 203, and a
            // start later than the end 800.
            Error(HttpStatusCode.BadRequest, "860", "Missing or invalid search parameter!", Send("POST", url, "{}"));
            Error(HttpStatusCode.BadRequest, "201", "BRANCH_IDENTIFIER is missing!", Send("POST", url, Search("", Mon, Tue)));
            Error(HttpStatusCode.BadRequest, "203", "BRANCH_IDENTIFIER was not found!", Send("POST", url, Search("NOPE", Mon, Tue)));
            Error(HttpStatusCode.BadRequest, "800", "STARTTIME must be earlier than ENDTIME!", Send("POST", url, Search("MAIN", Tue, Mon)));
        }

        [Fact]
        public void OptometristAppSetupAndAppAdjustAreSavedThenUpdatedAndListed()
        {
            var setup = new { BRANCH_IDENTIFIER = "MAIN", DEFAULT_DURATION = 30, DEFAULT_APP_TYPE = "CONS", MONACTIVE = true, MONSTART = "09:00 AM", MONFIN = "05:00 PM", FRIACTIVE = true, FRISTART = "09:00 AM", FRIFIN = "12:00 PM" };
            // The first AppSetup for optometrist 1 at MAIN creates a row. A second post for the
            // same branch updates that row and answers 202 with the same ID.
            var created = Send("POST", "Optometrist(1)/Default.AppSetup", new { APP_SETUP = setup });
            Assert.Equal(HttpStatusCode.Created, created.Status);
            var updated = Send("POST", "Optometrist(1)/Default.AppSetup", new { APP_SETUP = new { BRANCH_IDENTIFIER = "MAIN", DEFAULT_DURATION = 15, MONACTIVE = true, MONSTART = "08:00 AM", MONFIN = "04:00 PM" } });
            Assert.Equal(HttpStatusCode.Accepted, updated.Status);
            Assert.Equal((long)created.Body["ID"], (long)updated.Body["ID"]);

            // The adjustment is stored against the Tuesday date.
            created = Send("POST", "Optometrist(1)/Default.AppAdjust", new { APP_ADJUST = new { BRANCH_IDENTIFIER = "MAIN", ADJUST_DATE = Tue + "T00:00:00Z", ADJUST_START = "10:00 AM", ADJUST_FINISH = "02:00 PM" } });
            Assert.Equal(HttpStatusCode.Created, created.Status);
            // Same day at another hour: SqlFunctions.DateDiff("day", ...) == 0 finds the row to update.
            updated = Send("POST", "Optometrist(1)/Default.AppAdjust", new { APP_ADJUST = new { BRANCH_IDENTIFIER = "MAIN", ADJUST_DATE = Tue + "T09:00:00Z", ADJUST_START = "11:00 AM", ADJUST_FINISH = "03:00 PM", INACTIVE = true } });
            Assert.Equal(HttpStatusCode.Accepted, updated.Status);
            Assert.Equal((long)created.Body["ID"], (long)updated.Body["ID"]);

            // Adds a third type-1 user, KB, a 45-minute default duration for user 1 and the first
            // appointment type, and one examination each for JS and AD.
            Sql("INSERT INTO USERS (IDENTIFIER, GIVEN_NAME, SURNAME, USER_TYPE, IS_ADMINISTRATOR) VALUES ('KB', 'Kim', 'Brown', 1, 0);"
                + "INSERT INTO USER_APPTYPE_DUR (USERID, BRANCH_IDENTIFIER, APPOINTMENT_TYPEID, DEFAULT_DURATION) VALUES (1, 'MAIN', 1, 45);"
                + $"INSERT INTO EXAMINATION (USER_IDENTIFIER, PATIENT_ID, BRANCH_IDENTIFIER, EXAM_DATE, EXAM_DESCRIPTION) VALUES ('JS', 1, 'MAIN', '{Mon}', 'Full exam'), ('AD', 1, 'MAIN', '{Mon}', 'Other');");
            // The Optometrists set lists only users of type 1, so AD is left out both here and in
            // the surname filter.
            Assert.Equal(new[] { "JS", "KB" }, Get("Optometrists").Body["value"].Select(o => (string)o["IDENTIFIER"]));
            Assert.Equal("KB", (string)Get("Optometrists?$filter=SURNAME eq 'Brown'").Body["value"].Single()["IDENTIFIER"]);

            var js = Get("Optometrists(1)?$expand=APP_SETUPS,APP_ADJUSTS,APP_TYPE_DURATIONS").Body;
            Assert.Equal("John", (string)js["GIVEN_NAME"]);
            var s = js["APP_SETUPS"].Single();
            // The second AppSetup replaced the whole row. DEFAULT_APP_TYPE, which it did not send,
            // is now empty. Friday reads back as inactive with a 12:00 AM start, although the
            // first post had set it active.
            Assert.Equal(new object[] { 15L, "", "08:00 AM", "04:00 PM", true, "12:00 AM", false },
                new object[] { (long)s["DEFAULT_DURATION"], (string)s["DEFAULT_APP_TYPE"], (string)s["MONSTART"], (string)s["MONFIN"], (bool)s["MONACTIVE"], (string)s["FRISTART"], (bool)s["FRIACTIVE"] });
            // Only one adjustment exists, and it holds the second post's times and INACTIVE flag.
            // Its ADJUST_DATE still reads midnight, although the second post sent 09:00.
            var adj = js["APP_ADJUSTS"].Single();
            Assert.Equal(new object[] { "01-03 00:00", "11:00 AM", "03:00 PM", true },
                new object[] { T(adj["ADJUST_DATE"]), (string)adj["ADJUST_START"], (string)adj["ADJUST_FINISH"], (bool)adj["INACTIVE"] });
            Assert.Equal(45, (int)js["APP_TYPE_DURATIONS"].Single()["DEFAULT_DURATION"]);

            // Examinations are linked through the user identifier, so only JS's exam appears.
            // Optometrists(2) answers 404 because user 2 is a dispenser.
            Assert.Equal("Full exam", (string)Get("Optometrists(1)/Examinations").Body["value"].Single()["EXAM_DESCRIPTION"]);
            Assert.Equal(HttpStatusCode.NotFound, Get("Optometrists(2)").Status);
        }

        [Fact]
        public void OptometristActionsRejectDispensersBadBranchTimesAndUsersOutsideTheAppointmentBook()
        {
            // AppSetup on dispenser 2 answers 404, as the GET does.
            Assert.Equal(HttpStatusCode.NotFound, Send("POST", "Optometrist(2)/Default.AppSetup", new { APP_SETUP = new { BRANCH_IDENTIFIER = "MAIN" } }).Status);
            // An empty branch answers 201, and a Monday start later than its finish answers 871. A
            // time not written as "hh:mm AM", such as "9am", answers 202 naming MONSTART, and a
            // DEFAULT_DURATION of 7 answers 202 naming that field.
            Error(HttpStatusCode.BadRequest, "201", "BRANCH_IDENTIFIER is missing!", Send("POST", "Optometrist(1)/Default.AppSetup", new { APP_SETUP = new { BRANCH_IDENTIFIER = "" } }));
            Error(HttpStatusCode.BadRequest, "871", "MONSTART must be earlier than MONFIN!", Send("POST", "Optometrist(1)/Default.AppSetup", new { APP_SETUP = new { BRANCH_IDENTIFIER = "MAIN", MONACTIVE = true, MONSTART = "05:00 PM", MONFIN = "09:00 AM" } }));
            Error(HttpStatusCode.BadRequest, "202", "MONSTART", Send("POST", "Optometrist(1)/Default.AppSetup", new { APP_SETUP = new { BRANCH_IDENTIFIER = "MAIN", MONACTIVE = true, MONSTART = "9am", MONFIN = "05:00 PM" } }));
            Error(HttpStatusCode.BadRequest, "202", "DEFAULT_DURATION", Send("POST", "Optometrist(1)/Default.AppSetup", new { APP_SETUP = new { BRANCH_IDENTIFIER = "MAIN", DEFAULT_DURATION = 7 } }));
            // Taking user 1 out of the appointment book makes AppAdjust answer 870. The final
            // count shows that no refused call wrote a setup or adjustment row.
            Sql("UPDATE USERS SET USEAPPBOOK = 0 WHERE ID = 1");
            Error(HttpStatusCode.BadRequest, "870", "not included in the Appointment Book", Send("POST", "Optometrist(1)/Default.AppAdjust", new { APP_ADJUST = new { BRANCH_IDENTIFIER = "MAIN", ADJUST_DATE = Tue + "T00:00:00Z", ADJUST_START = "10:00 AM", ADJUST_FINISH = "02:00 PM" } }));
            Assert.Equal(0L, Sql("SELECT (SELECT COUNT(*) FROM USER_APPSETUP) + (SELECT COUNT(*) FROM USER_APP_ADJUST)"));
        }

        [Fact]
        public void UserIsCreatedAndPatchedWithAnEncryptedPassword()
        {
            // The test builds its own Encryption to decrypt the stored column, which shows that
            // the password is kept encrypted and can be recovered.
            var encryption = new Common.Utils.Encryption("<encryption-key>", "<encryption-salt>");
            // USER_TYPE 4 is accepted here, while 99 is refused in the test below.
            var post = Send("POST", "User", new { IDENTIFIER = "MW", USERNAME = "mwhite", PASSWORD = "secret1", GIVEN_NAME = "Mary", SURNAME = "White", USER_TYPE = 4, USE_APPBOOK = true, EMAIL_ADDRESS = "mw@x.test" });
            Assert.Equal(HttpStatusCode.Created, post.Status);
            long id = (long)post.Body["ID"];
            // ID 3 follows the two seeded users.
            Assert.Equal(3, id);
            var u = Get("Users(3)").Body;
            Assert.Equal(new object[] { "MW", "mwhite", "Mary", "White", 4L, true, "mw@x.test", "TOUCHAPI" },
                new object[] { (string)u["IDENTIFIER"], (string)u["USERNAME"], (string)u["GIVEN_NAME"], (string)u["SURNAME"], (long)u["USER_TYPE"], (bool)u["USE_APPBOOK"], (string)u["EMAIL_ADDRESS"], (string)u["USER_ADDED"] });
            // The GET answer leaves PASSWORD out, so the token reads as null.
            Assert.Null(u["PASSWORD"]);
            Assert.Equal("secret1", encryption.Decrypt((string)Sql("SELECT PASSWORD FROM USERS WHERE ID = 3")));

            // The PATCH re-encrypts the new password, and FULL_NAME is rebuilt from the given name
            // and the new surname.
            var patch = Send("PATCH", "User(3)", new { SURNAME = "Green", PASSWORD = "newpw" });
            Assert.Equal(HttpStatusCode.Accepted, patch.Status);
            Assert.Equal("Green", (string)Get("Users(3)").Body["SURNAME"]);
            Assert.Equal("Mary Green", Sql("SELECT FULL_NAME FROM USERS WHERE ID = 3"));
            Assert.Equal("newpw", encryption.Decrypt((string)Sql("SELECT PASSWORD FROM USERS WHERE ID = 3")));

            // There are three users in all. The USER_TYPE 2 filter finds only the seeded
            // dispenser, and $top=1 cuts the list to one row.
            Assert.Equal(3, Get("Users").Body["value"].Count());
            Assert.Equal("AD", (string)Get("Users?$filter=USER_TYPE eq 2").Body["value"].Single()["IDENTIFIER"]);
            Assert.Single(Get("Users?$top=1").Body["value"]);
        }

        [Fact]
        public void UserPostNeedsAUniqueIdentifierAndAKnownUserType()
        {
            // Builds a user body in which only the identifier and type vary. An empty IDENTIFIER
            // answers 201, the seeded JS answers 204, and type 99 answers 202. The count of 2
            // shows that none of them was written.
            object User(string identifier, int type) => new { IDENTIFIER = identifier, USERNAME = "u" + identifier, PASSWORD = "p", GIVEN_NAME = "A", SURNAME = "B", USER_TYPE = type };
            Error(HttpStatusCode.BadRequest, "201", "IDENTIFIER is missing!", Send("POST", "User", User("", 1)));
            Error(HttpStatusCode.BadRequest, "204", "IDENTIFIER already exists!", Send("POST", "User", User("JS", 1)));
            Error(HttpStatusCode.BadRequest, "202", "The value is not allowed for USER_TYPE!", Send("POST", "User", User("ZZ", 99)));
            Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", "User(9)", new { SURNAME = "x" }).Status);
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM USERS"));
        }
    }
}
