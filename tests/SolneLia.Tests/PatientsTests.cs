/*
 * Exercises the patient part of the HTTP API end to end: each test seeds rows with raw SQL through
 * Sql, drives the service with Send or Get, and checks both the response and the stored rows.
 * Writes go to singular paths such as Patient or PatientRecall, while reads use plural paths with
 * OData options such as $filter, $expand, $select, $top and $skip. The seed strings build on each
 * other, from Optometrist to TwoPatients to Recalls or Invoices. The assertions on counts and
 * explicit IDs rely on every test starting from empty tables.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>Patients, their category links, interests, notes, recalls, invoices and receipts, and institution receipts.</summary>
    public class PatientsTests : TestApi
    {
        /// <summary>
        /// Seeds branch MAIN and user OPT1, whom the tests address as OPTOMETRIST_ID 1; an
        /// OPTOMETRIST_ID of 9 is expected to be reported as not found.
        /// </summary>
        private const string Optometrist = "INSERT INTO BRANCH (IDENTIFIER, NAME) VALUES ('MAIN','Main'); INSERT INTO USERS (IDENTIFIER, GIVEN_NAME, SURNAME, USER_TYPE, IS_ADMINISTRATOR) VALUES ('OPT1','Olive','Smith',1,0);";

        /// <summary>
        /// Adds patients 1 and 2 with explicit IDs so later assertions can name them. Patient 2's
        /// HEALTHFUND_REFNO of 2 is what the numeric predicate in the search test matches.
        /// </summary>
        private const string TwoPatients = Optometrist + "INSERT INTO PATIENT (ID, SURNAME, GIVEN, BIRTHDATE, BRANCH_IDENTIFIER, USER_IDENTIFIER, MEDICARE_NUMBER, HEALTHFUND_REFNO) VALUES "
            + "(1,'Jones','Amy','1980-05-04 00:00:00','MAIN','OPT1','2123456701',NULL),(2,'Browne','Ben','1975-01-02 00:00:00','MAIN','OPT1','3123456711',2);";

        /// <summary>
        /// Wraps a search tree in the Search property that the SensitiveSearch action reads from
        /// the body.
        /// </summary>
        private static object Search(object search) => new { Search = search };

        /// <summary>
        /// Builds one search leaf. Only the predicate passed in is non-null, so a call that names a
        /// property and nothing else yields a leaf with no predicate at all.
        /// </summary>
        private static object Pred(string property, object stringPredicate = null, object datePredicate = null, object doublePredicate = null)
            => new { PropertyName = property, StringPredicate = stringPredicate, DatePredicate = datePredicate, DoublePredicate = doublePredicate };

        /// <summary>
        /// Reads the ID of every entry in an OData "value" array, in response order; a body without
        /// "value" makes the Select fail.
        /// </summary>
        private static long[] Ids(JToken body) => body["value"].Select(v => (long)v["ID"]).ToArray();

        [Fact]
        public void PatientIsCreatedReadBackPatchedAndPut()
        {
            Sql(Optometrist);
            // MEDICARE_NUMBER is sent with surrounding spaces and read back without them, so the
            // write trims it before it is stored.
            var post = Send("POST", "Patient", new { SURNAME = "Jones", GIVEN = "Amy", OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN", BIRTHDATE = "1980-05-04T00:00:00Z", MEDICARE_NUMBER = " 2123456701 ", MEDICARE_EXPIRY = "3/35", EMAIL = "amy@example.com" });
            Assert.Equal(HttpStatusCode.Created, post.Status);
            long id = (long)post.Body["ID"];

            var patient = Get($"Patients({id})").Body;
            Assert.Equal("Jones", (string)patient["SURNAME"]);
            Assert.Equal("2123456701", (string)patient["MEDICARE_NUMBER"]);
            Assert.Equal(1L, (long)patient["OPTOMETRIST_ID"]);
            // None of the preference fields were sent, so these values and PATIENT_SINCE are
            // defaults filled in on create.
            Assert.Equal("Email", (string)patient["PREF_APPOINTMENTS"]);
            Assert.Equal("Exclude", (string)patient["PREF_MARKETING"]);
            Assert.Equal(DateTime.Today, ((DateTime)patient["PATIENT_SINCE"]).Date);
            Assert.Equal("TOUCHAPI", (string)patient["USER_ADDED"]);

            // PATCH changes only the fields sent, so SURNAME and MEDICARE_EXPIRY keep their
            // earlier values. Moving PREF_MARKETING from its default Exclude to SMS writes one row
            // to MARKETING_STATUS_LOG.
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"Patient({id})", new { GIVEN = "Amelia", PREF_MARKETING = "SMS" }).Status);
            patient = Get($"Patients({id})").Body;
            Assert.Equal("Amelia", (string)patient["GIVEN"]);
            Assert.Equal("Jones", (string)patient["SURNAME"]);
            Assert.Equal("TOUCHAPI", (string)patient["USER_EDITED"]);
            Assert.Equal("3/35", Sql("SELECT MEDICARE_EXPIRY FROM PATIENT WHERE ID = " + id));
            Assert.Equal("Preference changed from Exclude to SMS", Sql("SELECT LOG FROM MARKETING_STATUS_LOG WHERE PATIENT_ID = " + id + " ORDER BY ID"));

            // PUT replaces the whole record, so GIVEN, which this body leaves out, comes back
            // null.
            Assert.Equal(HttpStatusCode.Accepted, Send("PUT", $"Patient({id})", new { SURNAME = "Smith", OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN" }).Status);
            patient = Get($"Patients({id})").Body;
            Assert.Equal("Smith", (string)patient["SURNAME"]);
            Assert.Null((string)patient["GIVEN"]);

            Send("POST", "Patient", new { SURNAME = "Browne", OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN" });
            Assert.Equal(2, Get("Patients").Body["value"].Count());
            // Jones was renamed Smith by the PUT, so only Browne (ID 2) starts with "Br".
            Assert.Equal(new[] { 2L }, Ids(Get("Patients?$filter=startswith(SURNAME,'Br')").Body));
        }

        [Fact]
        public void PatientWritesAreCheckedBeforeSaving()
        {
            Sql(Optometrist);
            // Each rejected write answers 400 with a message naming the field; the final COUNT of
            // 0 shows that none of them stored a row.
            var missing = Send("POST", "Patient", new { GIVEN = "Amy", OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN" });
            Assert.Equal(HttpStatusCode.BadRequest, missing.Status);
            Assert.Equal("SURNAME is missing!", (string)missing.Body["error"]["message"]);

            // This number differs from the accepted 2123456701 in a single digit, yet the write is
            // refused.
            var medicare = Send("POST", "Patient", new { SURNAME = "Jones", OPTOMETRIST_ID = 1, BRANCH_IDENTIFIER = "MAIN", MEDICARE_NUMBER = "2123456711" });
            Assert.Equal(HttpStatusCode.BadRequest, medicare.Status);
            Assert.Equal("The value is not allowed for MEDICARE_NUMBER!", (string)medicare.Body["error"]["message"]);

            var optometrist = Send("POST", "Patient", new { SURNAME = "Jones", OPTOMETRIST_ID = 9, BRANCH_IDENTIFIER = "MAIN" });
            Assert.Equal("OPTOMETRIST_ID was not found!", (string)optometrist.Body["error"]["message"]);

            // PATCH on an ID that does not exist answers 404 rather than creating the patient.
            Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", "Patient(9)", new { GIVEN = "Amy" }).Status);
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM PATIENT"));
        }

        [Fact]
        public void SensitiveSearchCombinesStringDateAndNumberPredicates()
        {
            // Patient 3 has no branch, optometrist or Medicare number, which lets each predicate
            // below pick patients apart.
            Sql(TwoPatients + "INSERT INTO PATIENT (ID, SURNAME, GIVEN, BIRTHDATE) VALUES (3,'Nash','Cal','1990-01-01 00:00:00');");
            const string url = "Patients/Default.SensitiveSearch";

            // And requires every leaf to match. Jones (has "o", born 1980) passes. Browne has an
            // "o" but was born in 1975. Nash has no "o". So only ID 1 is returned.
            var and = Send("POST", url, Search(new { And = new[] { Pred("SURNAME", new { ContainsVal = "o" }), Pred("BIRTHDATE", datePredicate: new { GreaterOrEqualVal = "1979-01-01T00:00:00Z" }) } }));
            Assert.Equal(HttpStatusCode.OK, and.Status);
            Assert.Equal(new[] { 1L }, Ids(and.Body));

            // Or needs any leaf to match. Patient 1 matches on MEDICARE_NUMBER and patient 2
            // matches on HEALTHFUND_REFNO 2, so both are returned.
            var or = Send("POST", url, Search(new { Or = new[] { Pred("MEDICARE_NUMBER", new { EqualsVal = "2123456701" }), Pred("HEALTHFUND_REFNO", doublePredicate: new { EqualsVal = 2 }) } }));
            Assert.Equal(new[] { 1L, 2L }, Ids(or.Body));

            // An Or group can nest inside an And. GIVEN in ["Cal"] picks patient 3 and a birth
            // date on or before 1976 picks patient 2, giving 2 and 3.
            var nested = Send("POST", url, Search(new { And = new[] { new { Or = new[] { Pred("GIVEN", new { InVals = new[] { "Cal" } }), Pred("BIRTHDATE", datePredicate: new { LessOrEqualVal = "1976-01-01T00:00:00Z" }) } } } }));
            Assert.Equal(new[] { 2L, 3L }, Ids(nested.Body));

            // A date predicate that carries both bounds is treated as a range, so 1979 to 1985
            // matches only the 1980 birth date. The NHI_NUMBER leaf adds no row, so the result
            // stays [1].
            var range = Send("POST", url, Search(new { Or = new[] { Pred("BIRTHDATE", datePredicate: new { GreaterOrEqualVal = "1979-01-01T00:00:00Z", LessOrEqualVal = "1985-01-01T00:00:00Z" }), Pred("NHI_NUMBER", new { EqualsVal = "ZZZ0016" }) } }));
            Assert.Equal(new[] { 1L }, Ids(range.Body));

            // $top and $skip apply after the search: with the matches in ID order, skipping one
            // and taking one leaves patient 2.
            Assert.Equal(new[] { 2L }, Ids(Send("POST", url + "?$top=1&$skip=1", Search(new { Or = new[] { Pred("SURNAME", new { ContainsVal = "n" }) } })).Body));

            // $select trims each result to exactly the listed properties, in the listed order.
            var selected = (JObject)Send("POST", url + "?$select=ID,SURNAME", Search(new { Or = new[] { Pred("SURNAME", new { EqualsVal = "Jones" }) } })).Body["value"][0];
            Assert.Equal(new[] { "ID", "SURNAME" }, selected.Properties().Select(p => p.Name));
        }

        [Fact]
        public void SensitiveSearchAnswersErrorsForABadSearch()
        {
            const string url = "Patients/Default.SensitiveSearch";
            // Each malformed request shape has its own error code: no Search property, no And or
            // Or in it, or a leaf carrying no predicate.
            var none = Send("POST", url, new { });
            Assert.Equal(HttpStatusCode.BadRequest, none.Status);
            Assert.Equal("860", (string)none.Body["error"]["code"]);

            var unknown = Send("POST", url, Search(new { And = new[] { Pred("COLOUR", new { EqualsVal = "x" }) } }));
            // A property the search does not know is named in the message, which also names the
            // predicate type used.
            Assert.Equal("Invalid StringPredicate property COLOUR!", (string)unknown.Body["error"]["message"]);

            Assert.Equal("861", (string)Send("POST", url, Search(new { })).Body["error"]["code"]);
            Assert.Equal("862", (string)Send("POST", url, Search(new { Or = new[] { new { PropertyName = "SURNAME" } } })).Body["error"]["code"]);
        }

        [Fact]
        public void ReadConditionHidesSensitivePatientFields()
        {
            // The condition placed on the access list entry leaves SURNAME readable but returns
            // MEDICARE_NUMBER as null.
            Sql(TwoPatients + "UPDATE API_ACCESS_LIST SET CONDITIONS = 'BRANCH_IDENTIFIER=MAIN' WHERE RESOURCE_CODE = '024';");
            var patient = Get("Patients(1)").Body;
            Assert.Equal("Jones", (string)patient["SURNAME"]);
            Assert.Null((string)patient["MEDICARE_NUMBER"]);

            // Searching on a field the read condition hides is refused with 400, so the search
            // cannot be used to match on hidden values.
            var search = Send("POST", "Patients/Default.SensitiveSearch", Search(new { Or = new[] { Pred("MEDICARE_NUMBER", new { EqualsVal = "2123456701" }) } }));
            Assert.Equal(HttpStatusCode.BadRequest, search.Status);
            Assert.Equal("864", (string)search.Body["error"]["code"]);
        }

        [Fact]
        public void PatientCategoryLinksAreCreatedChangedAndListed()
        {
            // The categories get IDs 1 to 3 in insert order, which the links below refer to as
            // PATIENT_CATEGORY_ID.
            Sql(TwoPatients + "INSERT INTO PATIENT_CATEGORIES (IDENTIFIER, NAME) VALUES ('VIP','Very important'),('DIAB','Diabetic'),('KIDS','Children');");
            Assert.Equal(HttpStatusCode.Created, Send("POST", "PatientCategoryLink", new { PATIENT_ID = 1, PATIENT_CATEGORY_ID = 1 }).Status);
            long id = (long)Send("POST", "PatientCategoryLink", new { PATIENT_ID = 2, PATIENT_CATEGORY_ID = 2 }).Body["ID"];
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", $"PatientCategoryLink({id})", new { PATIENT_CATEGORY_ID = 3 }).Status);
            // The link stores the category's IDENTIFIER, so changing PATIENT_CATEGORY_ID to 3 is
            // read back as KIDS.
            Assert.Equal("KIDS", Sql($"SELECT IDENTIFIER FROM PATIENT_CATEGORIES_LINK WHERE ID = {id}"));
            Assert.Equal(HttpStatusCode.Accepted, Send("PUT", $"PatientCategoryLink({id})", new { PATIENT_ID = 1, PATIENT_CATEGORY_ID = 2 }).Status);

            var links = Get("PatientCategoryLinks").Body["value"];
            // After the PUT both links belong to patient 1, with categories 1 and 2, in the order
            // they were created.
            Assert.Equal(new[] { 1L, 2L }, links.Select(l => (long)l["PATIENT_CATEGORY_ID"]));
            Assert.Equal("TOUCHAPI", (string)links[1]["USER_EDITED"]);
            // The key in PatientCategoryLinks(1) is a patient ID and returns a collection, which
            // holds both links after the PUT.
            Assert.Equal(2, Get("PatientCategoryLinks(1)").Body["value"].Count());
            Assert.Equal(new[] { id }, Ids(Get("PatientCategoryLinks?$filter=PATIENT_CATEGORY_ID eq 2").Body));

            // Linking the same patient to the same category a second time is refused with 400 and
            // its own code.
            var duplicate = Send("POST", "PatientCategoryLink", new { PATIENT_ID = 1, PATIENT_CATEGORY_ID = 1 });
            Assert.Equal(HttpStatusCode.BadRequest, duplicate.Status);
            Assert.Equal("885", (string)duplicate.Body["error"]["code"]);
            Assert.Equal("PATIENT_CATEGORY_ID was not found!", (string)Send("POST", "PatientCategoryLink", new { PATIENT_ID = 2, PATIENT_CATEGORY_ID = 9 }).Body["error"]["message"]);
        }

        [Fact]
        public void PatientInterestsAreCreatedAndListedByPatient()
        {
            // Interests are linked by NAME through INTEREST_NAME, not by an ID.
            Sql(TwoPatients + "INSERT INTO INTERESTS (NAME) VALUES ('Golf'),('Cycling');");
            Assert.Equal(HttpStatusCode.Created, Send("POST", "PatientInterest", new { PATIENT_ID = 1, INTEREST_NAME = "Golf" }).Status);
            Send("POST", "PatientInterest", new { PATIENT_ID = 1, INTEREST_NAME = "Cycling" });
            Send("POST", "PatientInterest", new { PATIENT_ID = 2, INTEREST_NAME = "Golf" });

            // The key in PatientInterests(1) is the patient ID, and the interests come back in the
            // order they were added.
            Assert.Equal(new[] { "Golf", "Cycling" }, Get("PatientInterests(1)").Body["value"].Select(i => (string)i["INTEREST_NAME"]));
            Assert.Equal(new[] { 1L, 2L }, Get("PatientInterests?$filter=INTEREST_NAME eq 'Golf'").Body["value"].Select(i => (long)i["PATIENT_ID"]));

            // A repeated patient and interest pair and an interest missing from INTERESTS each
            // have their own message.
            Assert.Equal("Patient INTEREST_NAME already exists!", (string)Send("POST", "PatientInterest", new { PATIENT_ID = 1, INTEREST_NAME = "Golf" }).Body["error"]["message"]);
            Assert.Equal("INTEREST_NAME was not found!", (string)Send("POST", "PatientInterest", new { PATIENT_ID = 1, INTEREST_NAME = "Chess" }).Body["error"]["message"]);
        }

        [Fact]
        public void PatientNotesAreCreatedAndListedByPatient()
        {
            Sql(TwoPatients);
            Assert.Equal(HttpStatusCode.Created, Send("POST", "PatientNote", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", NOTE = "Prefers mornings", NOTE_DATE = "2020-01-15" }).Status);
            // This note is sent without a NOTE_DATE, and the assertion below finds it stored as
            // today's date.
            Send("POST", "PatientNote", new { PATIENT_ID = 2, BRANCH_IDENTIFIER = "MAIN", NOTE = "Wears contacts" });

            Assert.Equal(2, Get("PatientNotes").Body["value"].Count());
            // PatientNotes(2) selects by patient ID, and $top=1 still returns a one-item array
            // rather than a single entity.
            var note = Get("PatientNotes(2)?$top=1").Body["value"].Single();
            Assert.Equal("Wears contacts", (string)note["NOTE"]);
            Assert.Equal(DateTime.Today, ((DateTime)note["NOTE_DATE"]).Date);
            Assert.Equal(new DateTime(2020, 1, 15), ((DateTime)Get("PatientNotes(1)").Body["value"][0]["NOTE_DATE"]).Date);

            // A NOTE_DATE two days ahead is refused, so future note dates are not accepted.
            var future = Send("POST", "PatientNote", new { PATIENT_ID = 1, BRANCH_IDENTIFIER = "MAIN", NOTE = "x", NOTE_DATE = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd") });
            Assert.Equal("The value is not allowed for NOTE_DATE!", (string)future.Body["error"]["message"]);
        }

        /// <summary>
        /// Recall 2 is patient 1's Subsequent R24 recall with no due date, waiting for recall 1 to
        /// be sent. Recalls 3 and 4 are patient 2's unsent CL6 recalls. Recall 5 is patient 2's R24
        /// recall, already sent.
        /// </summary>
        private const string Recalls = TwoPatients + "INSERT INTO RECALLS (IDENTIFIER, DESCRIPTION, NO_MONTHS) VALUES ('R24','Eye test',24),('CL6','Contact lens check',6);"
            + "INSERT INTO PATIENT_RECALLS (ID, PATIENTID, RECALLIDENT, NOMONTHS, RECALL_TYPE, DATE_DUE, BRANCH_IDENTIFIER) VALUES (1,1,'R24',24,'Initial','2026-11-01 00:00:00','MAIN'),(2,1,'R24',24,'Subsequent',NULL,'MAIN'),(3,2,'CL6',6,'Initial','2026-12-01 00:00:00','MAIN'),(4,2,'CL6',6,'Initial','2026-10-01 00:00:00','MAIN');"
            + "INSERT INTO PATIENT_RECALLS (ID, PATIENTID, RECALLIDENT, NOMONTHS, RECALL_TYPE, DATE_DUE, DATE_SENT, DATE_RUN, SENT_VIA) VALUES (5,2,'R24',24,'Initial','2024-01-01 00:00:00','2024-01-02 00:00:00','2024-01-02 00:00:00','Email');";

        [Fact]
        public void RecallIsSentAndItsSubsequentRecallFallsDue()
        {
            Sql(Recalls);
            var recall = Get("PatientRecalls(3)").Body;
            Assert.Equal("Contact lens check", (string)recall["DESCRIPTION"]);
            // Recall 3 belongs to patient 2, and SentRecalls holds only recall 5, the one seeded
            // row for that patient with a DATE_SENT.
            Assert.Equal(new[] { 5L }, recall["SentRecalls"].Select(s => (long)s["ID"]));

            // Sending recall 1 sets the due date of its Subsequent recall from DATE_RUN plus
            // NOMONTHS: 2026-12-05 plus 24 months gives 2028-12-05.
            Assert.Equal(HttpStatusCode.Accepted, Send("PUT", "PatientRecall(1)", new { DATE_RUN = "2026-12-05T00:00:00Z", DATE_SENT = "2026-12-06T00:00:00Z", SENT_VIA = "SMS" }).Status);
            Assert.Equal("2028-12-05", Sql("SELECT strftime('%Y-%m-%d', DATE_DUE) FROM PATIENT_RECALLS WHERE ID = 2"));
            // Once sent, a recall is no longer found by PatientRecalls(id) and is listed by Sent()
            // instead, together with the already-sent recall 5.
            Assert.Equal(HttpStatusCode.NotFound, Get("PatientRecalls(1)").Status);

            Assert.Equal(new[] { 1L, 5L }, Ids(Get("PatientRecalls/Default.Sent()").Body));
            var sms = Get("PatientRecalls/Default.Sent()?$filter=SENT_VIA eq 'SMS'").Body["value"].Single();
            Assert.Equal(new DateTime(2026, 12, 6), ((DateTime)sms["DATE_SENT"]).Date);

            // Sending recall 1 again answers 830. The call answering 832 differs from an accepted
            // one only in DATE_RUN, 2026-11-05, which is earlier than recall 3's due date of
            // 2026-12-01.
            Assert.Equal("830", (string)Send("PUT", "PatientRecall(1)", new { DATE_RUN = "2026-12-05T00:00:00Z", DATE_SENT = "2026-12-06T00:00:00Z", SENT_VIA = "SMS" }).Body["error"]["code"]);
            Assert.Equal("832", (string)Send("PUT", "PatientRecall(3)", new { DATE_RUN = "2026-11-05T00:00:00Z", DATE_SENT = "2026-12-06T00:00:00Z", SENT_VIA = "SMS" }).Body["error"]["code"]);
            Assert.Equal("The value is not allowed for SENT_VIA!", (string)Send("PUT", "PatientRecall(3)", new { DATE_RUN = "2026-12-05T00:00:00Z", DATE_SENT = "2026-12-06T00:00:00Z", SENT_VIA = "Pigeon" }).Body["error"]["message"]);
        }

        [Fact]
        public void RecallBatchSavesOnlyWhenEveryRecallIsValid()
        {
            Sql(Recalls);
            // Builds a complete send record for one recall ID; recall 4 below is built without
            // DATE_RUN on purpose.
            object Info(long id) => new { ID = id, DATE_RUN = "2026-12-07T00:00:00Z", DATE_SENT = "2026-12-08T00:00:00Z", SENT_VIA = "Letter" };

            // The batch answers 202 even when it fails and reports per-item errors in its body.
            // Recall 3 is valid, 99 does not exist, 5 was already sent and 4 lacks DATE_RUN.
            var failed = Send("POST", "PatientRecallsBatch", new { PATIENT_RECALLS = new[] { Info(3), Info(99), Info(5), new { ID = 4L, DATE_SENT = "2026-12-08T00:00:00Z", SENT_VIA = "Letter" } } });
            Assert.Equal(HttpStatusCode.Accepted, failed.Status);
            Assert.False((bool)failed.Body["SUCCESS"]);
            Assert.Equal(3, (int)failed.Body["FAILED"]);
            // ERRORS arrives as a JSON string, not an array, so it is parsed before the IDs and
            // codes are compared.
            var errors = JArray.Parse((string)failed.Body["ERRORS"]);
            Assert.Equal(new[] { "99:203", "5:830", "4:201" }, errors.Select(e => e["ID"] + ":" + e["Code"]));
            // Recall 3 was valid but is not saved either, because one failing item leaves the
            // whole batch unsaved.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM PATIENT_RECALLS WHERE DATE_SENT IS NOT NULL AND ID <> 5"));

            var saved = Send("POST", "PatientRecallsBatch", new { PATIENT_RECALLS = new[] { Info(3), Info(4) } });
            Assert.True((bool)saved.Body["SUCCESS"]);
            // Both recalls are saved with the sent values and the API user; DATE_SENT is stored in
            // the "yyyy-MM-dd HH:mm:ss" text form.
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM PATIENT_RECALLS WHERE SENT_VIA = 'Letter' AND DATE_SENT = '2026-12-08 00:00:00' AND USER_EDITED = 'TOUCHAPI'"));
        }

        /// <summary>
        /// Invoice 1 belongs to patient 1 and has a frame line (FR100, supplier LUX) and a CONS
        /// line. Invoice 2 belongs to patient 2 and has one CONS line. Every line is charged to 'P'
        /// and none is exported yet.
        /// </summary>
        private const string Invoices = TwoPatients + "INSERT INTO SUPPLIER (IDENTIFIER, NAME) VALUES ('LUX','Luxottica'); INSERT INTO SPECFRAME (BARCODE, SUPPLIER_IDENTIFIER) VALUES ('FR100','LUX');"
            + "INSERT INTO INVOICE (ID, TYPE, SALE_DATE, NET_TOTAL, SALES_TAX, SUB_TOTAL, TOTAL, CONS_CHARGED, STOCK_CHARGED, PATIENTID, BRANCH_IDENTIFIER, USER_IDENTIFIER, EXPORTED) VALUES "
            + "(1,1,'2026-12-01 00:00:00',200,20,220,220,80,140,1,'MAIN','OPT1',0),(2,1,'2026-12-02 00:00:00',50,5,55,55,55,0,2,'MAIN','OPT1',0);"
            + "INSERT INTO INVOICE_ITEMS (ID, INVOICEID, ITEM_BARCODE, QTY, UNITPRICE, EXTENDED, STOCK_TYPE, IS_GST, CHARGETO, REBATE, REBATE_PAID, EXPORTED) VALUES "
            + "(1,1,'FR100',1,140,140,2,1,'P',0,0,0),(2,1,'CONS',1,80,80,1,0,'P',0,0,0),(3,2,'CONS',1,55,55,1,1,'P',0,0,0);";

        [Fact]
        public void InvoiceIsMarkedExportedAndReadWithItsItems()
        {
            Sql(Invoices);
            // Marking the invoice exported also marks each of its items, which the count of 2
            // checks.
            Assert.Equal(HttpStatusCode.Accepted, Send("PUT", "PatientInvoice(1)", new { EXPORTED = true }).Status);
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM INVOICE_ITEMS WHERE INVOICEID = 1 AND EXPORTED = 1"));

            var invoice = Get("PatientInvoices(1)?$expand=ITEMS").Body;
            Assert.True((bool)invoice["EXPORTED"]);
            Assert.Equal(220m, (decimal)invoice["TOTAL"]);
            // OPTOMETRIST_ID 1 comes from the invoice's USER_IDENTIFIER of OPT1.
            Assert.Equal(1L, (long)invoice["OPTOMETRIST_ID"]);
            // Only the FR100 line has a frame with a supplier, so the CONS line's SUPPLIER_ID is
            // null. Item TOTAL matches the seeded EXTENDED values.
            Assert.Equal(new long?[] { 1, null }, invoice["ITEMS"].Select(i => (long?)i["SUPPLIER_ID"]));
            Assert.Equal(new[] { 140m, 80m }, invoice["ITEMS"].Select(i => (decimal)i["TOTAL"]));

            Assert.Equal(new[] { 2L }, Ids(Get("PatientInvoices?$filter=PATIENT_ID eq 2").Body));
            Assert.Equal(2, Get("PatientInvoices").Body["value"].Count());
            Assert.Equal(HttpStatusCode.NotFound, Send("PUT", "PatientInvoice(9)", new { EXPORTED = true }).Status);
        }

        [Fact]
        public void PatientReceiptsAreReadWithItemsAndInvoices()
        {
            // Receipt 1 has a null institution, receipt 2 an empty one and receipt 3 is tied to
            // MEDI. Only receipt 1 is linked to invoice 1 through INVOICE_RECEIPTS.
            Sql(Invoices + "INSERT INTO RECEIPTS (ID, PAYABLE, PAID, DUE, PATIENT_ID, RECEIPT_DATE, REFERENCE, USER_IDENTIFIER, TYPE, BRANCH_IDENTIFIER, INSTITUTION_IDENTIFIER) VALUES "
                + "(1,220,80,140,1,'2026-12-01 00:00:00','R-1','OPT1',1,'MAIN',NULL),(2,55,55,0,2,'2026-12-02 00:00:00','R-2','OPT1',1,'MAIN',''),(3,10,10,0,2,'2026-12-03 00:00:00','I-1','OPT1',1,'MAIN','MEDI');"
                + "INSERT INTO RECEIPTS_ITEMS (RECEIPT_ID, PAYMENT_TYPE, AMOUNT, CASHOUT) VALUES (1,'EFT',80,0),(2,'Cash',50,0),(2,'EFT',5,0);"
                + "INSERT INTO INVOICE_RECEIPTS (INVOICE_DATE, INVOICE_ID, RECEIPT_ID, CONS_DUE, STOCK_DUE, CONS_PAID, STOCK_PAID) VALUES ('2026-12-01 00:00:00',1,1,80,140,80,0);");

            var receipt = Get("PatientReceipts(1)?$expand=RECEIPT_ITEMS,INVOICE_RECEIPTS").Body;
            Assert.Equal(140m, (decimal)receipt["DUE"]);
            Assert.Equal(1L, (long)receipt["OPTOMETRIST_ID"]);
            Assert.Equal("EFT", (string)receipt["RECEIPT_ITEMS"].Single()["PAYMENT_TYPE_CODE"]);
            Assert.Equal(140m, (decimal)receipt["INVOICE_RECEIPTS"].Single()["STOCK_DUE"]);

            // Both the null and the empty institution count as patient receipts, while receipt 3
            // is left out of the list and answers 404 when read by ID.
            Assert.Equal(new[] { 1L, 2L }, Ids(Get("PatientReceipts").Body));
            // Receipt 1 paid 80 and receipt 2 paid 55, so "PAID gt 60" leaves only receipt 1.
            var cash = Get("PatientReceipts?$filter=PAID gt 60&$expand=RECEIPT_ITEMS").Body["value"].Single();
            Assert.Equal(1L, (long)cash["ID"]);
            Assert.Equal(new[] { 2L }, Ids(Get("PatientReceipts?$top=1&$skip=1").Body));
            Assert.Equal(HttpStatusCode.NotFound, Get("PatientReceipts(3)").Status);
        }

        [Fact]
        public void InstitutionReceiptPaysTheInstitutionsRebates()
        {
            // On invoice 1, MEDI is owed rebates of 70 (item 4, CONS) and 44 (item 5, FR100), and
            // HCF is owed 10 (item 6). Each item has a zero rebate payment row ready to be filled.
            Sql(Invoices + "INSERT INTO INSTITUTIONS (ID, IDENTIFIER, NAME) VALUES (1,'MEDI','Medicare'),(2,'HCF','HCF Health');"
                + "INSERT INTO INVOICE_ITEMS (ID, INVOICEID, ITEM_BARCODE, QTY, EXTENDED, STOCK_TYPE, IS_GST, CHARGETO, REBATE, REBATE_PAID) VALUES (4,1,'CONS',1,90,1,0,'MEDI',70,0),(5,1,'FR100',1,60,2,1,'MEDI',44,0),(6,1,'CONS',1,0,1,0,'HCF',10,0);"
                + "INSERT INTO INVOICE_REBATE_PAYMENTS (PATIENT_ID, INVOICE_ID, INVOICE_ITEM_ID, PAID_AMOUNT) VALUES (1,1,4,0),(1,1,5,0),(1,1,6,0);");
            // Builds a receipt from one institution for invoice 1; the amount must equal that
            // institution's unpaid rebates on the invoice.
            object Receipt(long institution, long patient, decimal amount) => new { INSTITUTION_ID = institution, PATIENT_ID = patient, INVOICE_ID = 1, PAID_AMOUNT = amount, PAYMENT_TYPE_CODE = "EFT", DATE_OF_PAYMENT = "2025-12-09T00:00:00Z", BRANCH_IDENTIFIER = "MAIN", OPTOMETRIST_ID = 1 };

            var post = Send("POST", "InstitutionReceipt", Receipt(1, 1, 114));
            Assert.Equal(HttpStatusCode.Created, post.Status);
            long id = (long)post.Body["ID"];
            // 114 is split into 70 for consultations and 44 for frames. The GST figures equal one
            // eleventh of each amount: 70/11 ≈ 6.36 and 44/11 = 4, totalling 10.36.
            Assert.Equal("114|70|44|44|10.36|6.36|4|MEDI", Sql($"SELECT printf('%g|%g|%g|%g|%g|%g|%g|%s', PAID, TOT_CON, TOT_FRM, TOT_FRM_INCGST, GST_TOTAL, GST_CONS, GST_DISP, INSTITUTION_IDENTIFIER) FROM RECEIPTS WHERE ID = {id}"));
            Assert.Equal("EFTPOS - Cheque/Savings|70|44", Sql($"SELECT printf('%s|%g|%g', PAYMENT_DESCRIPTION, CONS_AMOUNT, DISP_AMOUNT) FROM RECEIPTS_ITEMS WHERE RECEIPT_ID = {id}"));
            // The receipt pays the MEDI items' rebates, so their REBATE_PAID adds up to the full
            // 114.
            Assert.Equal(114.0, Convert.ToDouble(Sql("SELECT SUM(REBATE_PAID) FROM INVOICE_ITEMS WHERE CHARGETO = 'MEDI'")));
            // HCF's single 10 rebate is paid by a separate receipt, which leaves MEDI's items as
            // they were.
            Assert.Equal(HttpStatusCode.Created, Send("POST", "InstitutionReceipt", Receipt(2, 1, 10)).Status);

            var receipts = Get("InstitutionReceipts?$expand=REBATE_PAYMENTS").Body["value"];
            Assert.Equal(new[] { 1L, 2L }, receipts.Select(r => (long)r["INSTITUTION_ID"]));
            // REBATE_PAYMENTS on the first receipt carries the amounts paid to items 4 and 5, in
            // item order.
            Assert.Equal(new[] { 70m, 44m }, receipts[0]["REBATE_PAYMENTS"].Select(p => (decimal)p["PAID_AMOUNT"]));
            Assert.Equal(new[] { 10m }, Get("InstitutionReceipts?$filter=INSTITUTION_ID eq 2").Body["value"].Select(r => (decimal)r["PAID_AMOUNT"]));

            // A second MEDI receipt for the same invoice is refused with its own code once its
            // rebates are paid.
            Assert.Equal("842", (string)Send("POST", "InstitutionReceipt", Receipt(1, 1, 114)).Body["error"]["code"]);
        }

        [Fact]
        public void InstitutionReceiptMustMatchTheInvoice()
        {
            // The single MEDI item on invoice 1 has a rebate of 70, so 70 is the only amount the
            // receipts below can use.
            Sql(Invoices + "INSERT INTO INSTITUTIONS (ID, IDENTIFIER, NAME) VALUES (1,'MEDI','Medicare'); INSERT INTO INVOICE_ITEMS (INVOICEID, STOCK_TYPE, CHARGETO, REBATE, REBATE_PAID) VALUES (1,1,'MEDI',70,0);");
            object Receipt(long patient, decimal amount, string payment = "EFT") => new { INSTITUTION_ID = 1, PATIENT_ID = patient, INVOICE_ID = 1, PAID_AMOUNT = amount, PAYMENT_TYPE_CODE = payment, BRANCH_IDENTIFIER = "MAIN", OPTOMETRIST_ID = 1 };

            // 50 does not match the 70 owed and answers 843; patient 2 does not own invoice 1 and
            // answers 840.
            var amount = Send("POST", "InstitutionReceipt", Receipt(1, 50));
            Assert.Equal(HttpStatusCode.BadRequest, amount.Status);
            Assert.Equal("843", (string)amount.Body["error"]["code"]);
            Assert.Equal("840", (string)Send("POST", "InstitutionReceipt", Receipt(2, 70)).Body["error"]["code"]);
            Assert.Equal("The value is not allowed for PAYMENT_TYPE_CODE!", (string)Send("POST", "InstitutionReceipt", Receipt(1, 70, "XXX")).Body["error"]["message"]);
            // None of the refused receipts stored a row.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM RECEIPTS"));
        }
    }
}
