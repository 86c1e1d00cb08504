/*
 * Exercises the clinical endpoints of the API from end to end: examinations, contact lens and
 * spectacle prescriptions, and contact lens and spectacle lens orders. Each test sends JSON bodies
 * through Send and Get from TestApi. It reads the store directly with Sql to seed rows or to check
 * columns. Failures are checked with Error against a status, a numeric error code and a message
 * fragment. The constructor seeds users, a branch, two patients, suppliers, cancel reasons and
 * lens catalogue rows, and the tests rely on those rows getting IDs 1, 2, 3 in insertion order.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>Examinations, contact lens and spectacle prescriptions, contact lens and spectacle lens orders.</summary>
    public class ClinicalTests : TestApi
    {
        /// <summary>
        /// Prescription date six months before today at midnight UTC, in the ISO form the API
        /// accepts. Orders that carry it are expected to get an EXPIRY_DATE two years after it,
        /// which is eighteen months from today. Deriving it from today keeps it in the past, which
        /// matters because a future RXDATE is rejected with 826.
        /// </summary>
        private static readonly string RxDate = DateTime.Today.AddMonths(-6).ToString("yyyy-MM-dd") + "T00:00:00Z";

        /// <summary>
        /// xUnit builds a new instance for every test, so this seed runs before each one. Two users
        /// have USER_TYPE 1 and one has USER_TYPE 2. Tests use 1 and 2 as optometrist IDs and use 3
        /// only where it must fail. The two speclens rows differ in diameter, lens type and
        /// stock/grind, so order tests can tell which lens each copied value came from.
        /// </summary>
        public ClinicalTests()
        {
            Sql("INSERT INTO USERS (IDENTIFIER, GIVEN_NAME, SURNAME, USER_TYPE, IS_ADMINISTRATOR) VALUES ('OPT1','Olive','Park',1,0),('OPT2','Otto','Reyes',1,0),('DSP1','Dana','Sims',2,0);"
              + "INSERT INTO BRANCH (IDENTIFIER, NAME) VALUES ('MAIN','Main street'); INSERT INTO PATIENT (GIVEN, SURNAME) VALUES ('Pat','Ng'),('Sam','Lee');"
              + "INSERT INTO SUPPLIER (IDENTIFIER, NAME) VALUES ('JNJ','Johnson'),('COOP','Cooper'),('HOYA','Hoya'),('ESS','Essilor');"
              + "INSERT INTO CANCELLED_REASONS (REASON) VALUES ('Changed mind'),('Wrong power');"
              + "INSERT INTO CONTACTLENSES (BARCODE, DESCRIPTION) VALUES ('CL100','Acuvue Oasys'),('CL200','Biofinity');"
              + "INSERT INTO SPECLENSES (BARCODE, DESCRIPTION, DIAMETER, LENSTYPE, STOCKGRIND) VALUES ('SL100','Single vision 1.6',70,'D','S'),('SL200','Progressive 1.5',65,'N','G');");
        }

        /// <summary>
        /// Asserts a 201 response and passes the body text as the failure message, so a rejected
        /// create shows the server's error. It then returns the new row's ID from the body.
        /// </summary>
        private long Created((HttpStatusCode Status, JToken Body) r)
        {
            Assert.True(r.Status == HttpStatusCode.Created, r.Body?.ToString());
            return (long)r.Body["ID"];
        }

        /// <summary>
        /// Builds a minimal valid examination body: fixed date, branch MAIN, and a 12-hour time
        /// with AM/PM. That is the time form the 202 check in ExaminationChecksAnswerErrors
        /// accepts. The details argument becomes the nested DETAILS object.
        /// </summary>
        private static object Exam(long patient, long optometrist, string time = "09:30 AM", object details = null) =>
            new { EXAM_DATE = "2026-12-01", EXAM_TIME = time, PATIENT_ID = patient, BRANCH_IDENTIFIER = "MAIN", OPTOMETRIST_ID = optometrist, DETAILS = details };

        [Fact]
        public void ExaminationIsCreatedUpdatedAndReadWithItsParts()
        {
            // The first exam starts with COMPLETED false and two notes. The second uses the other
            // patient, the other optometrist and an afternoon time, so the filters further down
            // can tell the two exams apart.
            long first = Created(Send("POST", "Examination", Exam(1, 1, details: new { COMPLAINT_NOTE = "Blurry near", GENERAL_HEALTH_NOTE = "Good", COMPLETED = false })));
            long second = Created(Send("POST", "Examination", Exam(2, 2, "02:15 PM", new { COMPLAINT_NOTE = "Headaches" })));
            // Creating an exam also creates its contact lens row. Since this is the first exam
            // after a fresh seed, that row is expected to have ID 1 and point back to it.
            Assert.Equal(first, (long)Sql("SELECT EXAM_ID FROM EXAMINATION_CLENS WHERE ID = 1"));
            // Medications, an addendum and contact lens values are written straight into the
            // tables. The read below then checks that the API exposes child rows it was never
            // asked to create.
            Sql($"UPDATE EXAMINATION_CLENS SET WEARING_TIME_HOURS = 8, EXISTING_RX_BARCODE_RIGHT = 'CL100' WHERE EXAM_ID = {first};"
              + $"INSERT INTO EXAM_CURRENT_MEDICATIONS (EXAM_ID, DRUG_NAME, DOSAGE) VALUES ({first},'Xalatan','1 drop');"
              + $"INSERT INTO EXAM_PRESCRIBED_MEDICATIONS (EXAM_ID, DRUG_NAME) VALUES ({first},'Timoptol');"
              + $"INSERT INTO EXAM_ADDENDUMS (EXAM_ID, USER_IDENTIFIER, DESCRIPTION, NOTES) VALUES ({first},'OPT1','Follow-up','Call in 2 weeks')");

            // PATCH skips a note sent as null; PUT writes it
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"Examination({first})", new { DETAILS = new { ADVICE_MANAGEMENT_NOTE = "Reading glasses", COMPLETED = true, COMPLAINT_NOTE = (string)null } }).Status);
            // PUT replaces the whole details set, so the note "Headaches" sent on create is
            // expected to come back null. The PATCH above, by contrast, must leave "Blurry near"
            // in place.
            Assert.Equal(HttpStatusCode.Accepted, Send("PUT", $"Examination({second})", Exam(2, 2, "02:15 PM", new { ADVICE_MANAGEMENT_NOTE = "Rest", COMPLAINT_NOTE = (string)null })).Status);

            // Filtering on optometrist 2 must return only the second exam. $select and the nested
            // $select inside $expand limit the response to the fields asserted.
            var list = Get("Examinations?$filter=OPTOMETRIST_ID eq 2&$select=ID,EXAM_TIME,PATIENT_ID,USER_EDITED&$expand=DETAILS($select=COMPLAINT_NOTE,ADVICE_MANAGEMENT_NOTE)").Body["value"];
            Assert.Equal(second, (long)list.Single()["ID"]);
            Assert.Equal("02:15 PM", (string)list[0]["EXAM_TIME"]);
            // The test never sends USER_EDITED; the server stamps edits made through the API with
            // this value.
            Assert.Equal("TOUCHAPI", (string)list[0]["USER_EDITED"]);
            Assert.Equal(JTokenType.Null, list[0]["DETAILS"]["COMPLAINT_NOTE"].Type);
            Assert.Equal("Rest", (string)list[0]["DETAILS"]["ADVICE_MANAGEMENT_NOTE"]);
            // Both exams exist, so the unfiltered list returns exactly two.
            Assert.Equal(2, Get("Examinations?$select=ID").Body["value"].Count());

            // with $select: an $expand beside the whole model makes EF6 emit OUTER APPLY, which the SQLite stand-in cannot run
            var exam = Get($"Examinations({first})?$select=ID,EXAM_DESCRIPTION,OPTOMETRIST_ID&$expand=DETAILS($select=COMPLAINT_NOTE,ADVICE_MANAGEMENT_NOTE,COMPLETED),CURRENT_MEDICATIONS,PRESCRIBED_MEDICATIONS,ADDENDUMS").Body;
            // EXAM_DESCRIPTION was never sent, so this text is a value the server fills in on
            // create.
            Assert.Equal("Comprehensive Examination", (string)exam["EXAM_DESCRIPTION"]);
            Assert.Equal(1, (long)exam["OPTOMETRIST_ID"]);
            Assert.Equal("Blurry near", (string)exam["DETAILS"]["COMPLAINT_NOTE"]);
            Assert.Equal("Reading glasses", (string)exam["DETAILS"]["ADVICE_MANAGEMENT_NOTE"]);
            // COMPLETED was false on create and became true only through the PATCH, so this proves
            // the PATCH reached the details row.
            Assert.True((bool)exam["DETAILS"]["COMPLETED"]);
            Assert.Equal("1 drop", (string)exam["CURRENT_MEDICATIONS"].Single()["DOSAGE"]);
            Assert.Equal("Timoptol", (string)exam["PRESCRIBED_MEDICATIONS"].Single()["DRUG_NAME"]);
            Assert.Equal("Call in 2 weeks", (string)exam["ADDENDUMS"].Single()["NOTES"]);

            // The navigation reads return the contact lens row and the optometrist user linked to
            // the exam; OPT1 is the seeded user with ID 1.
            var lens = Get($"Examinations({first})/ExaminationContactLens").Body;
            Assert.Equal(8.0, (double)lens["WEARING_TIME_HOURS"]);
            Assert.Equal("CL100", (string)lens["EXISTING_RX_BARCODE_RIGHT"]);
            Assert.Equal("OPT1", (string)Get($"Examinations({first})/Optometrist").Body["IDENTIFIER"]);
        }

        [Fact]
        public void ExaminationChecksAnswerErrors()
        {
            // Error codes follow one pattern in these tests. 201 means a required field is
            // missing. 202 means a value has the wrong format or falls outside its allowed set.
            // 203 means a reference matches no row.
            Error(HttpStatusCode.BadRequest, "201", "OPTOMETRIST_ID is missing", Send("POST", "Examination", new { EXAM_DATE = "2026-12-01", EXAM_TIME = "09:30 AM", PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN" }));
            // Optometrist 3 is the third seeded user, whose USER_TYPE is 2. The lookup is expected
            // to fail even though a user with that ID exists.
            Error(HttpStatusCode.BadRequest, "203", "OPTOMETRIST_ID was not found", Send("POST", "Examination", Exam(1, 3)));
            // "9.30" lacks the hh:mm form and the AM/PM suffix used by Exam, so it fails the time
            // format check.
            Error(HttpStatusCode.BadRequest, "202", "EXAM_TIME", Send("POST", "Examination", Exam(1, 1, "9.30")));
            long id = Created(Send("POST", "Examination", Exam(1, 1)));
            // Finalising happens only through SQL here. Once the flag is set, any PATCH to the
            // exam must be refused with 880.
            Sql($"UPDATE EXAMINATION SET FINALISED = 1 WHERE ID = {id}");
            Error(HttpStatusCode.BadRequest, "880", "Finalised", Send("PATCH", $"Examination({id})", new { DETAILS = new { COMPLETED = true } }));
            // An unknown ID gives 404 rather than a coded error body.
            Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", "Examination(99)", new { DETAILS = new { COMPLETED = true } }).Status);
        }

        [Fact]
        public void ContactLensRxIsCreatedAndRead()
        {
            // Sets values for both eyes, with each lens barcode taken from the seeded contact lens
            // catalogue.
            long both = Created(Send("POST", "ContactLensRx", new { PATIENT_ID = 1, OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN", RXDATE = "2026-12-01T00:00:00Z", EXPIRY_DATE = "2027-12-01T00:00:00Z", RIGHT_SPHERE = "-2.00", RIGHT_LENS_BARCODE = "CL100", RIGHT_DNHML = "D", RIGHT_MONO_DN = "D", LEFT_SPHERE = "-1.75", LEFT_LENS_BARCODE = "CL200", LEFT_DNHML = "N", COMMENT = "Daily wear" }));
            // The prescription is for the right eye only, yet LEFT_SPHERE is still sent; the read
            // further down expects that value to be dropped.
            long right = Created(Send("POST", "ContactLensRx", new { PATIENT_ID = 2, OPTOMETRIST_ID = 2, BRANCH_IDENTIFIER = "MAIN", RXDATE = "2026-11-01T00:00:00Z", EXPIRY_DATE = "2027-11-01T00:00:00Z", RIGHT_EYE_ONLY = true, RIGHT_SPHERE = "+1.00", LEFT_SPHERE = "+0.50" }));

            var rx = Get("ContactLensRxs?$filter=PATIENT_ID eq 1").Body["value"].Single();
            Assert.Equal(both, (long)rx["ID"]);
            Assert.Equal(1, (long)rx["OPTOMETRIST_ID"]);
            Assert.Equal("CL200", (string)rx["LEFT_LENS_BARCODE"]);
            Assert.Equal("N", (string)rx["LEFT_DNHML"]);
            Assert.Equal("Daily wear", (string)rx["COMMENT"]);
            // $top=5 is above the row count, so both prescriptions come back.
            Assert.Equal(2, Get("ContactLensRxs?$top=5").Body["value"].Count());
            var one = Get($"ContactLensRxs({right})").Body;   // a right-eye-only Rx keeps no left values
            Assert.True((bool)one["RIGHT_EYE_ONLY"]);
            Assert.Equal("+1.00", (string)one["RIGHT_SPHERE"]);
            Assert.Equal(JTokenType.Null, one["LEFT_SPHERE"].Type);
            Assert.Equal(2, (long)one["OPTOMETRIST_ID"]);
        }

        [Fact]
        public void PrescriptionChecksAnswerErrors()
        {
            var rx = new { PATIENT_ID = 1, OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN", RXDATE = "2026-12-01T00:00:00Z" };
            // Each case spreads the shared fields of rx and adds one faulty value. Here an
            // EXPIRY_DATE earlier than RXDATE gives 835.
            Error(HttpStatusCode.BadRequest, "835", "EXPIRY_DATE cannot be older", Send("POST", "ContactLensRx", new { rx.PATIENT_ID, rx.OPTOMETRIST_ID, rx.BRANCH_IDENTIFIER, rx.RXDATE, EXPIRY_DATE = "2026-01-01T00:00:00Z" }));
            // Setting both single-eye flags is contradictory and is refused with 836.
            Error(HttpStatusCode.BadRequest, "836", "cannot both be TRUE", Send("POST", "ContactLensRx", new { rx.PATIENT_ID, rx.OPTOMETRIST_ID, rx.BRANCH_IDENTIFIER, rx.RXDATE, EXPIRY_DATE = "2027-01-01T00:00:00Z", LEFT_EYE_ONLY = true, RIGHT_EYE_ONLY = true }));
            Error(HttpStatusCode.BadRequest, "202", "LEFT_DNHML", Send("POST", "ContactLensRx", new { rx.PATIENT_ID, rx.OPTOMETRIST_ID, rx.BRANCH_IDENTIFIER, rx.RXDATE, EXPIRY_DATE = "2027-01-01T00:00:00Z", LEFT_DNHML = "Z" }));
            // The barcode must exist in the contact lens catalogue.
            Error(HttpStatusCode.BadRequest, "203", "RIGHT_LENS_BARCODE was not found", Send("POST", "ContactLensRx", new { rx.PATIENT_ID, rx.OPTOMETRIST_ID, rx.BRANCH_IDENTIFIER, rx.RXDATE, EXPIRY_DATE = "2027-01-01T00:00:00Z", RIGHT_LENS_BARCODE = "NOPE" }));
            // The same checks run on spectacle prescriptions: a prism type outside its allowed
            // values counts as a format error.
            Error(HttpStatusCode.BadRequest, "202", "LEFT_HPRISM_TYPE", Send("POST", "SpectacleLensRx", new { rx.PATIENT_ID, rx.OPTOMETRIST_ID, rx.BRANCH_IDENTIFIER, rx.RXDATE, EXPIRY_DATE = "2028-12-01T00:00:00Z", LEFT_HPRISM_TYPE = "SIDEWAYS" }));
            // An empty string counts as missing, not as an unknown branch.
            Error(HttpStatusCode.BadRequest, "201", "BRANCH_IDENTIFIER is missing", Send("POST", "SpectacleLensRx", new { rx.PATIENT_ID, rx.OPTOMETRIST_ID, BRANCH_IDENTIFIER = "", rx.RXDATE, EXPIRY_DATE = "2028-12-01T00:00:00Z" }));
        }

        [Fact]
        public void SpectacleLensRxIsCreatedPatchedAndRead()
        {
            // Both lens barcodes come from the speclens seed. The read checks that each eye's
            // description is looked up from its barcode.
            long both = Created(Send("POST", "SpectacleLensRx", new { PATIENT_ID = 1, OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN", RXDATE = "2026-12-01T00:00:00Z", EXPIRY_DATE = "2028-12-01T00:00:00Z", RIGHT_SPHERE = "-1.25", RIGHT_LENS_BARCODE = "SL100", RIGHT_HPRISM_TYPE = "IN", LEFT_LENS_BARCODE = "SL200", LEFT_VPRISM_TYPE = "UP", RIGHT_PD = "32", LEFT_PD = "31" }));
            long left = Created(Send("POST", "SpectacleLensRx", new { PATIENT_ID = 2, OPTOMETRIST_ID = 2, BRANCH_IDENTIFIER = "MAIN", RXDATE = "2026-11-01T00:00:00Z", EXPIRY_DATE = "2028-11-01T00:00:00Z", LEFT_EYE_ONLY = true, RIGHT_SPHERE = "+1.00", LEFT_SPHERE = "+0.50" }));

            // PATCH touches only the fields listed. RIGHT_PD goes from "32" to "33", LEFT_PD keeps
            // "31", and LEFT_NEARPD is added as "29.5".
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"SpectacleLensRx({both})", new { RIGHT_PD = "33", LEFT_NEARPD = "29.5" }).Status);
            // On a left-eye-only prescription, the RIGHT_PD in this PATCH is expected not to be
            // stored, just as RIGHT_SPHERE was dropped on create.
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"SpectacleLensRx({left})", new { LEFT_PD = "30", RIGHT_PD = "30" }).Status);

            var rx = Get($"SpectacleLensRxs({both})").Body;
            Assert.Equal("Single vision 1.6", (string)rx["RIGHT_LENS_DESCRIPTION"]);
            Assert.Equal("Progressive 1.5", (string)rx["LEFT_LENS_DESCRIPTION"]);
            Assert.Equal("IN", (string)rx["RIGHT_HPRISM_TYPE"]);
            // Collecting the three values into one array lets a single assertion show all of them
            // on failure.
            Assert.Equal(new[] { "33", "31", "29.5" }, new[] { (string)rx["RIGHT_PD"], (string)rx["LEFT_PD"], (string)rx["LEFT_NEARPD"] });
            Assert.Equal("TOUCHAPI", (string)rx["USER_EDITED"]);
            var one = Get($"SpectacleLensRxs?$filter=PATIENT_ID eq 2").Body["value"].Single();   // left eye only: no right values, right PD not written
            Assert.Equal(new[] { "30", null, "+0.50", null }, new[] { (string)one["LEFT_PD"], (string)one["RIGHT_PD"], (string)one["LEFT_SPHERE"], (string)one["RIGHT_SPHERE"] });
            Assert.Equal(2, (long)one["OPTOMETRIST_ID"]);
            // $top=2 equals the row count, so both prescriptions come back.
            Assert.Equal(2, Get("SpectacleLensRxs?$top=2").Body["value"].Count());
        }

        [Fact]
        public void ContactLensOrderIsCreatedCancelledAndRead()
        {
            // Sends RXDATE, a dispenser and a right lens. ORDER_DATE and EXPIRY_DATE are not sent;
            // they are checked later as derived values.
            long first = Created(Send("POST", "ContactLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", SUPPLIER_IDENTIFIER = "JNJ", RIGHT_LENS_BARCODE = "CL100", RIGHT_QTY = 2, RIGHT_DNHML = "D", DISPENSER_IDENTIFIER = "DSP1", RXDATE = RxDate, ORDER_COMMENTS = "Rush" }));
            // The second order has only a left lens and no RXDATE or dispenser. The create in
            // OrderChecksAnswerErrors also shows such an order is valid.
            long second = Created(Send("POST", "ContactLensOrder", new { PATIENT_ID = 2, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", SUPPLIER_IDENTIFIER = "COOP", LEFT_LENS_BARCODE = "CL200", LEFT_QTY = 1 }));
            // Cancelling with reason ID 2 copies that reason's text, "Wrong power", into the order
            // row, which is checked straight from the table.
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"ContactLensOrder({second})", new { CANCELLED = true, CANCELLED_REASON_ID = 2, PRACTICE_COMMENTS = "Called patient" }).Status);
            Assert.Equal("Wrong power", Sql($"SELECT CANCELLED_REASON FROM CONTACT_LENS_ORDERS WHERE ID = {second}"));
            // RECEIVED_DATE is sent as midnight UTC and is read back further down as a plain date.
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"ContactLensOrder({first})", new { RECEIVED_DATE = "2026-12-09T00:00:00Z" }).Status);
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"ContactLensOrder({first})", new { API_STATUS = "SENT" }).Status);   // keeps RECEIVED_DATE

            var order = Get("ContactLensOrders?$filter=SUPPLIER_IDENTIFIER eq 'JNJ'").Body["value"].Single();
            Assert.Equal(first, (long)order["ID"]);
            Assert.Equal("Acuvue Oasys", (string)order["RIGHT_LENS_DESCRIPTION"]);
            // ORDER_DATE is filled with the current day on create.
            Assert.Equal(DateTime.Today, (DateTime)order["ORDER_DATE"]);
            Assert.Equal(DateTime.Today.AddMonths(-6).AddYears(2), (DateTime)order["EXPIRY_DATE"]);
            Assert.False((bool)order["CANCELLED"]);
            Assert.Equal(new DateTime(2026, 12, 9), (DateTime)order["RECEIVED_DATE"]);
            Assert.Equal("SENT", (string)order["API_STATUS"]);
            // $top=3 is above the two orders that exist.
            Assert.Equal(2, Get("ContactLensOrders?$top=3").Body["value"].Count());
            // The cancelled order keeps its PATCHed comment and still reports the description
            // looked up from its CL200 barcode.
            var cancelled = Get($"ContactLensOrders({second})").Body;
            Assert.True((bool)cancelled["CANCELLED"]);
            Assert.Equal(2, (long)cancelled["CANCELLED_REASON_ID"]);
            Assert.Equal("Called patient", (string)cancelled["PRACTICE_COMMENTS"]);
            Assert.Equal("Biofinity", (string)cancelled["LEFT_LENS_DESCRIPTION"]);
        }

        [Fact]
        public void OrderChecksAnswerErrors()
        {
            // Neither a lens nor a supplier is sent, and the answer is 828, so the lens check runs
            // before the supplier check.
            Error(HttpStatusCode.BadRequest, "828", "At least one", Send("POST", "ContactLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN" }));
            // An RXDATE three days ahead is in the future and gives 826. This body also lacks a
            // supplier, so the date check runs before that check too.
            Error(HttpStatusCode.BadRequest, "826", "RXDATE", Send("POST", "ContactLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", RIGHT_LENS_BARCODE = "CL100", RXDATE = DateTime.Today.AddDays(3) }));
            Error(HttpStatusCode.BadRequest, "201", "SUPPLIER_IDENTIFIER is missing", Send("POST", "ContactLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", RIGHT_LENS_BARCODE = "CL100" }));
            // DISPENSER_IDENTIFIER must name an existing user, and "NOBODY" matches none.
            Error(HttpStatusCode.BadRequest, "827", "DISPENSER_IDENTIFIER", Send("POST", "ContactLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", RIGHT_LENS_BARCODE = "CL100", SUPPLIER_IDENTIFIER = "JNJ", DISPENSER_IDENTIFIER = "NOBODY" }));
            // A spectacle order with neither a frame nor a lens barcode gets 825, and the message
            // names SPECFRAME_BARCODE.
            Error(HttpStatusCode.BadRequest, "825", "SPECFRAME_BARCODE", Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN" }));
            // With IS_SUNGLASS_FRAME true, the expected message names Sunglasses as the place
            // where the frame barcode was searched.
            Error(HttpStatusCode.BadRequest, "203", "SPECFRAME_BARCODE was not found in Sunglasses", Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", SPECFRAME_BARCODE = "NOPE", IS_SUNGLASS_FRAME = true }));
            // No add-on rows are seeded in this test, so ID 42 fails the lookup.
            Error(HttpStatusCode.BadRequest, "203", "SPECTACLELENS_ADDON_ID '42' was not found", Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", RIGHT_LENS_BARCODE = "SL100", SUPPLIER_IDENTIFIER = "HOYA", ADDONS = new[] { new { SPECLENS_ADDON_ID = 42 } } }));

            long clOrder = Created(Send("POST", "ContactLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", RIGHT_LENS_BARCODE = "CL100", SUPPLIER_IDENTIFIER = "JNJ" }));
            long slOrder = Created(Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", RIGHT_LENS_BARCODE = "SL100", SUPPLIER_IDENTIFIER = "HOYA" }));
            // Setting CANCELLED to true requires a reason ID.
            Error(HttpStatusCode.BadRequest, "201", "CANCELLED_REASON_ID is missing", Send("PATCH", $"ContactLensOrder({clOrder})", new { CANCELLED = true }));
            // A reason ID is checked against CANCELLED_REASONS even without CANCELLED, and only
            // IDs 1 and 2 exist.
            Error(HttpStatusCode.BadRequest, "203", "CANCELLED_REASON_ID was not found", Send("PATCH", $"SpectacleLensOrder({slOrder})", new { CANCELLED_REASON_ID = 50 }));
            Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", "SpectacleLensOrder(99)", new { LEFT_PD = "1" }).Status);
        }

        [Fact]
        public void SpectacleLensOrderIsCreatedWithAddonsPatchedAndRead()
        {
            // The add-ons get IDs 1 and 2 in this order. The frame row supplies the model and
            // frame supplier that the first order below is expected to copy.
            Sql("INSERT INTO SPECTACLELENS_ADDON (BARCODE, DESCRIPTION) VALUES ('AR1','Anti-reflection'),('HC1','Hard coat');"
              + "INSERT INTO SPECFRAME (BARCODE, MODEL, COLOUR_CODE, SIZE, BRAND_IDENTIFIER, SUPPLIER_IDENTIFIER) VALUES ('FR1','RB5154','2000',51,'RB','LUX')");
            // LEFT_LENSTYPE is sent as "D" to override the "N" of SL200. The right side takes its
            // type and stock/grind from SL100.
            long first = Created(Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", SUPPLIER_IDENTIFIER = "HOYA", RIGHT_LENS_BARCODE = "SL100", LEFT_LENS_BARCODE = "SL200", LEFT_LENSTYPE = "D", SPECFRAME_BARCODE = "FR1", RIGHT_PD = "32", LITERALITY = "L", DISPENSER_IDENTIFIER = "DSP1", RXDATE = RxDate, ADDONS = new[] { new { SPECLENS_ADDON_ID = 1 }, new { SPECLENS_ADDON_ID = 2 } } }));
            long second = Created(Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 2, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", SUPPLIER_IDENTIFIER = "ESS", RIGHT_LENS_BARCODE = "SL200", FRAME_SUPPLIER_IDENTIFIER = "HOYA" }));
            // The second order has no frame barcode, so its FRAME_SUPPLIER_IDENTIFIER is stored as
            // sent. The first order, which has a frame, instead reads back the frame row's
            // supplier.
            Assert.Equal("HOYA", Sql($"SELECT FRAME_SUPPLIER_IDENTIFIER FROM SPECTACLE_ORDERS WHERE ID = {second}"));
            // Each add-on row copies its barcode and description from the catalogue; add-on ID 2
            // is the second seeded row.
            Assert.Equal("Hard coat", Sql($"SELECT DESCRIPTION FROM SPECTACLE_ORDERS_ADD_ONS WHERE SPECTACLE_ORDER_ID = {first} AND BARCODE = 'HC1'"));
            // Joins four columns into one string to check them at once. LITERALITY "L" is stored
            // as "left", although the API returns "L". The model comes from frame FR1, and the
            // diameters 70 and 65 come from SL100 and SL200.
            Assert.Equal("left|RB5154|70|65", Sql($"SELECT LITERALITY || '|' || MODEL || '|' || RIGHT_DIAMETER || '|' || LEFT_DIAMETER FROM SPECTACLE_ORDERS WHERE ID = {first}"));
            // A single PATCH can cancel an order and change other fields in the same call.
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"SpectacleLensOrder({second})", new { CANCELLED = true, CANCELLED_REASON_ID = 1, LEFT_PD = "30.5", INVOICE_NUMBER = "INV-9" }).Status);

            var order = Get($"SpectacleLensOrders({first})?$expand=ADDONS").Body;
            Assert.Equal("FR1", (string)order["SPECFRAME_BARCODE"]);
            Assert.Equal("LUX", (string)order["FRAME_SUPPLIER_IDENTIFIER"]);
            Assert.Equal("L", (string)order["LITERALITY"]);
            Assert.Equal(new[] { "D", "S", "D", "G" }, new[] { (string)order["RIGHT_LENSTYPE"], (string)order["RIGHT_STOCKGRIND"], (string)order["LEFT_LENSTYPE"], (string)order["LEFT_STOCKGRIND"] });
            // DOMINANT_EYE was not sent, so this is a value the test expects the server to fill in
            // on create.
            Assert.Equal("Q", (string)order["DOMINANT_EYE"]);
            Assert.Equal(DateTime.Today.AddMonths(-6).AddYears(2), (DateTime)order["EXPIRY_DATE"]);
            // The add-ons come back in creation order with the IDs that were sent.
            Assert.Equal(new long[] { 1, 2 }, order["ADDONS"].Select(a => (long)a["SPECLENS_ADDON_ID"]));
            var cancelled = Get("SpectacleLensOrders?$filter=SUPPLIER_IDENTIFIER eq 'ESS'").Body["value"].Single();
            Assert.Equal(second, (long)cancelled["ID"]);
            Assert.True((bool)cancelled["CANCELLED"]);
            Assert.Equal(1, (long)cancelled["CANCELLED_REASON_ID"]);
            Assert.Equal("30.5", (string)cancelled["LEFT_PD"]);
            Assert.Equal("INV-9", (string)cancelled["INVOICE_NUMBER"]);
            // Both orders exist, so $top=5 returns two.
            Assert.Equal(2, Get("SpectacleLensOrders?$top=5").Body["value"].Count());
        }

        [Fact]
        public void SupplierConditionLimitsOrdersToOneSupplier()
        {
            // Orders for two suppliers exist before the access condition is set, so the condition
            // must act on reads rather than on creation.
            Created(Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", SUPPLIER_IDENTIFIER = "HOYA", RIGHT_LENS_BARCODE = "SL100" }));
            long essilor = Created(Send("POST", "SpectacleLensOrder", new { PATIENT_ID = 2, BRANCH_IDENTIFIER = "MAIN", DELIVERY_BRANCH = "MAIN", SUPPLIER_IDENTIFIER = "ESS", RIGHT_LENS_BARCODE = "SL200" }));
            // The condition is written directly to the access row with RESOURCE_CODE '031', and
            // the reads that follow are expected to honour it.
            Sql("UPDATE API_ACCESS_LIST SET CONDITIONS = 'SUPPLIER_IDENTIFIER=HOYA' WHERE RESOURCE_CODE = '031'");

            // The list keeps only orders whose SUPPLIER_IDENTIFIER matches the condition.
            Assert.Equal(new[] { "HOYA" }, Get("SpectacleLensOrders").Body["value"].Select(o => (string)o["SUPPLIER_IDENTIFIER"]));
            // An order outside the condition reads as 404, the same as a missing order.
            Assert.Equal(HttpStatusCode.NotFound, Get($"SpectacleLensOrders({essilor})").Status);
        }
    }
}
