/*
 * Checks the reference and lookup endpoints by seeding tables with Sql, reading them through List
 * or Get, and comparing flattened strings of the returned fields. Static lists come in two
 * families. CodeLists are keyed by a string code, where '*' or '' selects all. IdLists are keyed
 * by a number, where -1 selects all, and an unknown key gives an empty list. The database-backed
 * lists show which rows each list drops and how nulls read back. The two summaries show how totals
 * group and how the optional dateFrom and dateTo bound them.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>Reference data, branches, business details, the read-only lists and the summaries.</summary>
    public class ReferenceTests : TestApi
    {
        /// <summary>
        /// Lists served under StaticReferenceCode(key) and filtered by CODE; each must hold at
        /// least two rows.
        /// </summary>
        private static readonly string[] CodeLists = { "ContactLensFrequencies", "ContactLensMono", "ContactLensOrderTypes", "ContactMethods", "EyeSelections",
            "HPrismTypes", "MeasureHml", "InvoiceLinkedTypes", "OptilinkLensGroups", "PaymentTypes", "PersonGender", "PurchaseOrderStatuses", "ResourceOperations",
            "SpectacleLensDab", "SpectacleLensFitUncut", "SpectacleLensLabInhouse", "SpectacleLensMaterials", "SpectacleLensOrderTypes", "SpectacleLensStockGrind",
            "SpectacleLensTintTypes", "SpectacleLensTypes", "StockItemGender", "StockItemStatuses", "VPrismTypes", "WarrantyTypes", "WhenReadyNotificationTypes" };
        /// <summary>
        /// Lists served under StaticReferenceId(key) and filtered by numeric ID; each must hold at
        /// least three rows, one of them with ID 2.
        /// </summary>
        private static readonly string[] IdLists = { "AppointmentStatuses", "ArrivalTypes", "InventoryMovementTypes", "InvoiceTypes", "OrderTypes", "ReceiptTypes",
            "ReturnTypes", "SmsTypes", "SoftwareTypes", "StockTypes", "SunglassesUvRating", "UserTypes" };

        /// <summary>
        /// Puts the URL, status and body in the failure message, so a failing list inside the loops
        /// can be identified.
        /// </summary>
        private JArray List(string url)
        {
            var r = Get(url);
            Assert.True(r.Status == HttpStatusCode.OK, url + ": " + r.Status + " " + r.Body);
            return (JArray)r.Body["value"];
        }

        /// <summary>
        /// Flattens rows into comma-joined "a=b" pairs, for example "D=Distance,N=Near".
        /// </summary>
        private static string Pairs(JArray rows, string a, string b) => string.Join(",", rows.Select(r => r[a] + "=" + r[b]));

        [Fact]
        public void StaticReference_NamesTheApiAndReadsTheProgramVersion_AndEveryListFiltersByItsKey()
        {
            // OT_VERSION is read from DBSETTINGS.PROGRAM_VERSION; the other three fields are not
            // seeded and come from the service.
            Sql("INSERT INTO DBSETTINGS (PROGRAM_VERSION) VALUES ('12.19.3')");
            var api = Get("StaticReference").Body;
            Assert.Equal("Lanlazo Touch API|2.12.19|4.0.0|12.19.3", $"{api["NAME"]}|{api["API_VERSION"]}|{api["MIN_OT_VERSION"]}|{api["OT_VERSION"]}");

            // For each code list, keying by the last row's CODE must return only rows with that
            // code.
            foreach (string list in CodeLists)
            {
                JArray all = List($"StaticReferenceCode('*')/{list}");
                Assert.True(all.Count >= 2, list);
                string code = (string)all.Last["CODE"];
                JArray one = List($"StaticReferenceCode('{code}')/{list}");
                Assert.True(one.Count >= 1 && one.All(r => (string)r["CODE"] == code), list);
            }
            // For each ID list, key 2 must return exactly one row, the one whose ID is 2 in the
            // full list.
            foreach (string list in IdLists)
            {
                JArray all = List($"StaticReferenceId(-1)/{list}");
                Assert.True(all.Count >= 3, list);
                Assert.Equal((string)all.First(r => (int)r["ID"] == 2)["NAME"], (string)List($"StaticReferenceId(2)/{list}").Single()["NAME"]);
            }

            // the lists of Common.ReferenceData
            Assert.Equal("D=Distance,N=Near", Pairs(List("StaticReferenceCode('*')/ContactLensMono"), "CODE", "NAME"));
            Assert.Equal("D=Distance,N=Near,H=High Add,M=Medium Add,L=Low Add", Pairs(List("StaticReferenceCode('*')/ContactLensOrderTypes"), "CODE", "NAME"));
            Assert.Equal("F=Female", Pairs(List("StaticReferenceCode('F')/PersonGender"), "CODE", "NAME"));
            // Only payment types flagged for institution payment pass the filter, and the first
            // two in list order are EFT and VIS.
            Assert.Equal("EFT,VIS", string.Join(",", List("StaticReferenceCode('*')/PaymentTypes?$filter=IS_INSTITUTION_PAYMENT eq true&$top=2").Select(r => r["CODE"])));
        }

        [Fact]
        public void StaticReference_KeyBranches_EmptyKeyIsAll_UnknownKeyIsNone()
        {
            // The empty key acts like '*', returning all 4 frequencies and all 3 genders.
            Assert.Equal(4, List("StaticReferenceCode('')/ContactLensFrequencies").Count);
            Assert.Empty(List("StaticReferenceCode('Z')/ContactLensFrequencies"));
            Assert.Equal(3, List("StaticReferenceCode('')/PersonGender").Count);
            Assert.Empty(List("StaticReferenceCode('Z')/PersonGender"));
            Assert.Empty(List("StaticReferenceId(99)/UserTypes"));
        }

        [Fact]
        public void Branches_ListAndSingle_ResolveOptometristAndRegion_PatchIsReadBack()
        {
            // In the expected output OPT1 resolves to user ID 2 and STH to region ID 2. The branch
            // rows store identifiers, and the API returns them as IDs.
            Sql("INSERT INTO REGIONS (IDENTIFIER, DESCRIPTION) VALUES ('NTH','North'),('STH','South');" +
                "INSERT INTO USERS (IDENTIFIER, GIVEN_NAME, USER_TYPE, IS_ADMINISTRATOR) VALUES ('DSP1','Bob',2,0),('OPT1','Ann',1,0);" +
                "INSERT INTO BRANCH (IDENTIFIER, NAME, STATE, DEFAULT_APP_DURATION, DEFAULT_PATIENT_OPTOMETRIST, REGION_IDENTIFIER) VALUES " +
                "('MAIN','Main Street','VIC',30,'OPT1','STH'),('EAST','East Side','NSW',20,NULL,'NTH')");
            JArray all = List("Branches");
            // EAST has no default optometrist, which prints empty, and its region NTH resolves to
            // 1.
            Assert.Equal("MAIN|2|2|30,EAST||1|20", string.Join(",", all.Select(b => $"{b["IDENTIFIER"]}|{b["DEFAULT_OPTOMETRIST_ID"]}|{b["REGION_ID"]}|{b["DEFAULT_APP_DURATION"]}")));
            Assert.Equal("East Side", (string)List("Branches?$filter=STATE eq 'NSW'").Single()["NAME"]);
            Assert.Equal("Main Street", (string)Get("Branches(1)").Body["NAME"]);

            // The PATCH reply carries the branch ID, and fields not sent, such as STATE, keep
            // their values.
            var patch = Send("PATCH", "Branch(1)", new { NAME = "Main St Optical", PHONE = "03 9000 1111" });
            Assert.Equal(HttpStatusCode.Accepted, patch.Status);
            Assert.Equal(1, (long)patch.Body["ID"]);
            var back = Get("Branches(1)").Body;
            Assert.Equal("Main St Optical|03 9000 1111|VIC", $"{back["NAME"]}|{back["PHONE"]}|{back["STATE"]}");
        }

        [Fact]
        public void Branch_Patch_EmptyNameIsRefused_UnknownBranchIsNotFound()
        {
            Sql("INSERT INTO BRANCH (IDENTIFIER, NAME) VALUES ('MAIN','Main Street')");
            // A whitespace-only NAME counts as missing, and the table keeps the old name.
            var r = Send("PATCH", "Branch(1)", new { NAME = " " });
            Assert.Equal(HttpStatusCode.BadRequest, r.Status);
            Assert.Equal("NAME is missing!", (string)r.Body["error"]["message"]);
            Assert.Equal("Main Street", Sql("SELECT NAME FROM BRANCH WHERE ID = 1"));
            Assert.Equal(HttpStatusCode.NotFound, Get("Branches(9)").Status);
        }

        [Fact]
        public void BusinessDetails_AndRegions()
        {
            // SYSTEMSETTINGS is emptied first so only these two rows are listed; the NULL
            // SOFTWARETYPE reads back as 0 in SOFTWARE_TYPE_ID.
            Sql("DELETE FROM SYSTEMSETTINGS; INSERT INTO SYSTEMSETTINGS (ID, BUSINESS_NAME, SUBURB, SOFTWARETYPE) VALUES (1,'Clear Eyes','Carlton',3),(2,'Clear Eyes Two','Fitzroy',NULL);" +
                "INSERT INTO REGIONS (IDENTIFIER, DESCRIPTION) VALUES ('NTH','North'),('STH','South')");
            Assert.Equal("Clear Eyes=3,Clear Eyes Two=0", Pairs(List("BusinessDetails"), "BUSINESS_NAME", "SOFTWARE_TYPE_ID"));
            Assert.Equal("Fitzroy", (string)Get("BusinessDetails(2)").Body["SUBURB"]);
            Assert.Equal("Clear Eyes", (string)List("BusinessDetails?$filter=SOFTWARE_TYPE_ID eq 3").Single()["BUSINESS_NAME"]);
            Assert.Equal("NTH=North,STH=South", Pairs(List("Regions"), "IDENTIFIER", "DESCRIPTION"));
            Assert.Equal("STH", (string)Get("Regions(2)").Body["IDENTIFIER"]);
            Assert.Equal("North", (string)List("Regions?$filter=contains(DESCRIPTION,'ort')").Single()["DESCRIPTION"]);
        }

        [Fact]
        public void ReadOnlyLists_ListSingleAndQuery()
        {
            Sql("INSERT INTO FRAMECONSTRUCTION (IDENTIFIER,NAME) VALUES ('FR','Full Rim'),('RL','Rimless');" +
                "INSERT INTO FRAMEMATERIALS (IDENTIFIER,NAME) VALUES ('TI','Titanium'),('AC','Acetate');" +
                "INSERT INTO HEALTH_FUNDS (IDENTIFIER,NAME,STATE,REBATE) VALUES ('BUP','Bupa','VIC','Y'),('MED','Medibank','NSW','N');" +
                "INSERT INTO INTERESTS (NAME) VALUES ('Sport'),('Reading');" +
                "INSERT INTO OCCUPATIONS (NAME) VALUES ('Teacher'),('Pilot');" +
                "INSERT INTO CANCELLED_REASONS (REASON) VALUES ('Changed mind'),('Too expensive');" +
                "INSERT INTO RECALLS (IDENTIFIER,DESCRIPTION,NO_MONTHS) VALUES ('R12','Annual',12),('R24','Two yearly',NULL);" +
                "INSERT INTO SOURCES (NAME) VALUES ('Walk-in'),('Referral');" +
                "INSERT INTO SPECLENS_ADDON_LOOKUP (SINGLE,MULTI,DESCRIPTION) VALUES ('S1','M1','Hard coat'),('S2','M2','Anti-reflection');" +
                "INSERT INTO VOUCHER_TYPES (VOUCHER_TYPE,AMOUNT,EXPIRY_DATE) VALUES ('Gift 50',50,'2026-12-31 00:00:00'),('Gift 100',100.5,NULL);" +
                "INSERT INTO PATIENT_CATEGORIES (IDENTIFIER,NAME) VALUES ('VIP','Very Important'),('STU','Student')");
            // Each tuple holds a list name, one field and its two expected values in order.
            // RecallTypes shows a NULL NO_MONTHS as 0, and SpectacleLensAddonsDescriptions exposes
            // the SINGLE column as SINGLE_HEALTH_FUND.
            var sets = new[] { ("FrameConstructions", "NAME", "Full Rim,Rimless"), ("FrameMaterials", "NAME", "Titanium,Acetate"), ("HealthFunds", "REBATE", "Y,N"),
                ("Interests", "NAME", "Sport,Reading"), ("Occupations", "NAME", "Teacher,Pilot"), ("OrderCancelledReasons", "REASON", "Changed mind,Too expensive"),
                ("RecallTypes", "NO_MONTHS", "12,0"), ("Sources", "NAME", "Walk-in,Referral"), ("SpectacleLensAddonsDescriptions", "SINGLE_HEALTH_FUND", "S1,S2"),
                ("VoucherTypes", "AMOUNT", "50,100.5"), ("PatientCategories", "IDENTIFIER", "VIP,STU") };
            foreach (var (set, field, values) in sets)
            {
                Assert.Equal(values, string.Join(",", List(set).Select(r => r[field])));
                // Every list takes a filter on ID, and all but the addon descriptions also serve a
                // single row by key.
                Assert.Equal(values.Split(',')[1], (string)List($"{set}?$filter=ID eq 2").Single()[field]);
                if (set != "SpectacleLensAddonsDescriptions") { Assert.Equal(values.Split(',')[1], (string)Get($"{set}(2)").Body[field]); }
            }
            // $orderby applies before $top, so Pilot comes before Teacher.
            Assert.Equal("Pilot", (string)List("Occupations?$orderby=NAME&$top=1").Single()["NAME"]);
            // Only the voucher with an expiry before the bound matches; the NULL expiry does not.
            Assert.Equal("Gift 50", (string)List("VoucherTypes?$filter=EXPIRY_DATE lt 2027-01-01T00:00:00Z").Single()["VOUCHER_TYPE"]);
        }

        [Fact]
        public void ReadOnlyLists_ThatFilterOrNest_Institutions_ItemCategories_ConsultationItems_Dispensers_SmsTransactions()
        {
            // Each table mixes in a row with an empty or null key and nullable flags, to show what
            // the lists drop and how nulls read back.
            Sql("INSERT INTO INSTITUTIONS (IDENTIFIER,NAME) VALUES ('DVA','Veterans Affairs'),('',' No identifier'),('TAC','Transport Accident');" +
                "INSERT INTO ITEMCATEGORY (IDENTIFIER,NAME,IS_GST,IS_CONSULTATION) VALUES ('CON','Consults',0,1),(NULL,'Blank',1,0),('ACC','Accessories',1,NULL);" +
                "INSERT INTO CONSULTATIONS (BARCODE,DESCRIPTION,DESCRIPTION2,SCHUDULE_FEE,DIRECT_FEE,INITIAL_CONSULT) VALUES ('10905','Comprehensive','Msg',75.05,80,1),(NULL,'No barcode',NULL,1,1,0),('10916','Brief',NULL,40,NULL,NULL);" +
                "INSERT INTO USERS (IDENTIFIER, GIVEN_NAME, USER_TYPE, IS_ADMINISTRATOR, INACTIVE) VALUES ('OPT1','Ann',1,0,0),('DSP1','Bob',2,0,NULL),('DSP2','Cy',2,0,1);" +
                "INSERT INTO SMS (SMS_TYPE,PATIENTID,MOBILE_NUMBER,SUCCESS_SENT,HAS_REPLIES) VALUES (1,7,'0400111222',1,1),(12,NULL,'0400333444',0,NULL);" +
                "INSERT INTO SMS_ITEMS (SMS_ID,SMS_RECEIVED,VIEWED) VALUES (1,'YES',1),(1,'Thanks',NULL)");
            // Institution 2 has an empty identifier and is neither listed nor found by key.
            Assert.Equal("1=DVA,3=TAC", Pairs(List("Institutions"), "ID", "IDENTIFIER"));
            Assert.Equal(HttpStatusCode.NotFound, Get("Institutions(2)").Status);
            Assert.Equal("Transport Accident", (string)Get("Institutions(3)").Body["NAME"]);
            // The category with a null IDENTIFIER is dropped, and a null IS_CONSULTATION reads as
            // False.
            Assert.Equal("CON|False|True,ACC|True|False", string.Join(",", List("ItemCategories").Select(r => $"{r["IDENTIFIER"]}|{r["IS_GST"]}|{r["IS_CONSULTATION"]}")));
            Assert.Equal("Accessories", (string)List("ItemCategories?$filter=IS_GST eq true").Single()["NAME"]);
            // The consultation without a barcode is dropped. A null DIRECT_FEE reads 0, a null
            // INITIAL_CONSULT reads False, and DESCRIPTION2 appears as MESSAGE, empty when null.
            Assert.Equal("10905|80|True|Msg,10916|0|False|", string.Join(",", List("ConsultationItems").Select(r => $"{r["BARCODE"]}|{r["DIRECT_FEE"]}|{r["INITIAL_CONSULTATION"]}|{r["MESSAGE"]}")));
            Assert.Equal(75.05m, (decimal)Get("ConsultationItems(1)").Body["SCHUDULE_FEE"]);
            // Only users of type 2 are listed, so user 1 (type 1) is 404; a null INACTIVE reads
            // False.
            Assert.Equal("2=False,3=True", Pairs(List("Dispensers"), "ID", "INACTIVE"));
            Assert.Equal("DSP1", (string)List("Dispensers?$filter=INACTIVE eq false").Single()["IDENTIFIER"]);
            Assert.Equal(HttpStatusCode.NotFound, Get("Dispensers(1)").Status);
            // The first SMS with its items: a null VIEWED reads False.
            Assert.Equal("7|True|YES=True,Thanks=False", string.Join(",", List("SmsTransactions?$expand=ITEMS&$top=1").Select(s => $"{s["PATIENT_ID"]}|{s["HAS_REPLIES"]}|{Pairs((JArray)s["ITEMS"], "SMS_RECEIVED_TEXT", "IS_VIEWED")}")));
            // The second SMS has a null patient, shown as 0, and a null HAS_REPLIES, shown as
            // False.
            var second = Get("SmsTransactions(2)").Body;
            Assert.Equal("0|12|False", $"{second["PATIENT_ID"]}|{second["SMS_TYPE_ID"]}|{second["HAS_REPLIES"]}");
        }

        [Fact]
        public void OnlineAppointmentTypes_OnlyOnlineTypes_PagedByMaxExportRows()
        {
            // Only rows with ONLINE_APP = 1 are listed: 0 and NULL both leave a type out, and a
            // non-online key is 404.
            Sql("INSERT INTO APPOINTMENT_TYPES (IDENTIFIER,DESCRIPTION,ONLINE_APP,DEFAULT_DURATION) VALUES ('EYE','Eye test',1,30),('REP','Repair',0,15),('KID','Child exam',NULL,20),('CL','Contact lens fitting',1,45)");
            Assert.Equal("EYE=30,CL=45", Pairs(List("OnlineAppointmentTypes"), "IDENTIFIER", "DEFAULT_DURATION"));
            Assert.Equal("CL", (string)Get("OnlineAppointmentTypes(4)").Body["IDENTIFIER"]);
            Assert.Equal(HttpStatusCode.NotFound, Get("OnlineAppointmentTypes(2)").Status);
            // Filter and $select combine on this list.
            Assert.Equal("CL", (string)List("OnlineAppointmentTypes?$filter=DEFAULT_DURATION gt 40&$select=ID,IDENTIFIER").Single()["IDENTIFIER"]);
            Assert.Equal("Eye test", (string)List("OnlineAppointmentTypes?$orderby=DESCRIPTION desc&$top=1").Single()["DESCRIPTION"]);

            // The recursive CTE adds 999 online types, T1 to T999, giving 1001 online rows in all.
            Sql("WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 999) INSERT INTO APPOINTMENT_TYPES (IDENTIFIER,ONLINE_APP) SELECT 'T' || i, 1 FROM n");
            var page = Get("OnlineAppointmentTypes").Body;
            // A page holds 1000 rows and ends with a nextLink to $skip=1000, where the one
            // remaining row, in ID order, is T999.
            Assert.Equal(1000, ((JArray)page["value"]).Count);
            Assert.EndsWith("OnlineAppointmentTypes?$skip=1000", (string)page["@odata.nextLink"]);
            Assert.Equal("T999", (string)List("OnlineAppointmentTypes?$skip=1000").Single()["IDENTIFIER"]);
        }

        [Fact]
        public void ReceiptSummary_TotalsByPaymentTypeInsideTheDates()
        {
            // Receipt 3 falls outside the March window, and receipt 4's item has no payment type.
            Sql("INSERT INTO RECEIPTS (ID,RECEIPT_DATE) VALUES (1,'2026-03-05 09:00:00'),(2,'2026-03-20 15:30:00'),(3,'2026-05-01 10:00:00'),(4,'2026-03-10 11:00:00');" +
                "INSERT INTO RECEIPTS_ITEMS (RECEIPT_ID,PAYMENT_TYPE,AMOUNT,GST) VALUES (1,'EFT',110,10),(1,'CSH',55,5),(2,'EFT',22,2),(3,'EFT',1000,100),(4,NULL,11,1)");
            // Rows group receipt items by PAYMENT_TYPE: COUNT counts item rows and AMOUNT_EX_GST
            // is AMOUNT less GST.
            string Sum(JArray rows) => string.Join(",", rows.Select(r => $"{r["PAYMENT_TYPE"]}:{r["COUNT"]}:{r["AMOUNT_INC_GST"]}:{r["AMOUNT_EX_GST"]}"));
            // For March, EFT is 110 + 22 = 132 over 2 items, less GST of 10 + 2 gives 120. Groups
            // are ordered by type, with the null type first as an empty key.
            Assert.Equal(":1:11:10,CSH:1:55:50,EFT:2:132:120", Sum(List("ReceiptSummary?dateFrom=2026-03-01&dateTo=2026-03-31")));
            Assert.Equal("EFT:2:132:120", Sum(List("ReceiptSummary?dateFrom=2026-03-01&dateTo=2026-03-31&$filter=COUNT gt 1")));
            Assert.Equal("CSH:1:55:50,EFT:2:132:120", Sum(List("ReceiptSummary?dateFrom=2026-03-01&dateTo=2026-03-31&$filter=AMOUNT_INC_GST gt 50.5")));
            // Query options apply to the grouped rows: sorted by total as 132, 55, 11, skipping
            // one and taking one leaves CSH.
            Assert.Equal("CSH:1:55:50", Sum(List("ReceiptSummary?dateFrom=2026-03-01&dateTo=2026-03-31&$orderby=AMOUNT_INC_GST desc&$skip=1&$top=1")));
            // Without dates every receipt counts, and receipt 3 lifts EFT to 3 items, 1132 and
            // 1020.
            Assert.Equal(":1:11:10,CSH:1:55:50,EFT:3:1132:1020", Sum(List("ReceiptSummary")));
        }

        [Fact]
        public void SalesSummary_TotalsByStockTypeOfSaleInvoicesInsideTheDates()
        {
            // In March, invoice types 1, 2 and 9 count as sales while type 3 and NULL do not;
            // invoice 4 lies outside March.
            Sql("INSERT INTO INVOICE (ID,TYPE,SALE_DATE) VALUES (1,1,'2026-03-05 09:00:00'),(2,2,'2026-03-20 10:00:00'),(3,3,'2026-03-12 10:00:00'),(4,1,'2026-05-01 10:00:00'),(5,NULL,'2026-03-06 10:00:00'),(6,9,'2026-03-07 10:00:00');" +
                "INSERT INTO INVOICE_ITEMS (INVOICEID,STOCK_TYPE,QTY,EXTENDED,REBATE,GST_AMOUNT) VALUES (1,2,1,200,20,20),(1,1,1,80,0,0),(2,2,2,300,30,30),(3,2,5,999,0,99),(4,2,7,777,0,77),(5,2,9,888,0,88),(6,5,3,60,6,6)");
            string Sum(JArray rows) => string.Join(",", rows.Select(r => $"{r["STOCK_TYPE"]}:{r["QTY"]}:{r["AMOUNT_INC_GST"]}:{r["AMOUNT_EX_GST"]}"));
            // The expected totals fit AMOUNT_INC_GST = EXTENDED + REBATE and AMOUNT_EX_GST = that
            // less GST_AMOUNT. For stock type 2 that is 200 + 300 + 20 + 30 = 550, then 550 − 50 =
            // 500, over QTY 1 + 2.
            Assert.Equal("1:1:80:80,2:3:550:500,5:3:66:60", Sum(List("SalesSummary?dateFrom=2026-03-01&dateTo=2026-03-31")));
            Assert.Equal("2:3:550:500", Sum(List("SalesSummary?dateFrom=2026-03-01&dateTo=2026-03-31&$filter=STOCK_TYPE eq 2")));
            // With only dateFrom there is no upper bound, and invoice 1 falls before the start.
            // Invoice 4 joins invoice 2 in stock type 2: 1077 extended plus 30 rebate is 1107,
            // less 107 GST is 1000.
            Assert.Equal("2:9:1107:1000,5:3:66:60", Sum(List("SalesSummary?dateFrom=2026-03-06")));
        }
    }
}
