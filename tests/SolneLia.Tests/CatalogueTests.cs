/*
 * Integration tests post, put and patch the supplier, supplier rep, brand and stock item
 * endpoints, then read the results back through the API and through raw Sql queries on the tables
 * behind them. Created and Accepted send a request and fail, using the response body as the
 * message, when the status is wrong; Created also returns the new ID for later URLs. Branches
 * seeds two branches, a stock category and a supplier with identifier LUX, and most tests run it
 * first. The stock tests check three kinds of write together: one row per branch, QOH_AUDIT rows
 * for quantity changes, and STOCK_TRANSACTIONS rows describing each amended field.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>Suppliers, supplier reps, frame and contact lens brands, and the stock items: frames, sunglasses, solutions, other items.</summary>
    public class CatalogueTests : TestApi
    {
        /// <summary>
        /// The stock tests depend on there being two branches, because a BRANCH_INFO without
        /// BRANCH_IDENTIFIER is written to both of them.
        /// </summary>
        private const string Branches = "INSERT INTO BRANCH (IDENTIFIER, NAME) VALUES ('MAIN', 'Main'), ('NTH', 'North');"
            + "INSERT INTO ITEMCATEGORY (IDENTIFIER, NAME) VALUES ('CAT', 'Stock');"
            + "INSERT INTO SUPPLIER (IDENTIFIER, NAME) VALUES ('LUX', 'Luxottica');";

        private long Created(string set, object body)
        {
            var r = Send("POST", set, body);
            Assert.True(HttpStatusCode.Created == r.Status, r.Body?.ToString());
            return (long)r.Body["ID"];
        }

        private void Accepted(string method, string url, object body)
        {
            var r = Send(method, url, body);
            Assert.True(HttpStatusCode.Accepted == r.Status, r.Body?.ToString());
        }

        /// <summary>
        /// Compares the status, the error code and the full message text with Assert.Equal. The
        /// tuple has the shape that Send returns.
        /// </summary>
        private void ExactError(HttpStatusCode status, string code, string message, (HttpStatusCode Status, Newtonsoft.Json.Linq.JToken Body) r)
        {
            Assert.Equal(status, r.Status);
            Assert.Equal(code, (string)r.Body["error"]["code"]);
            Assert.Equal(message, (string)r.Body["error"]["message"]);
        }

        /// <summary>
        /// Runs a scalar query and returns it as text, or null when Sql returns null. This lets
        /// numbers and concatenations compare as strings.
        /// </summary>
        private string Row(string sql) => Sql(sql)?.ToString();

        [Fact]
        public void SuppliersArePostedPutPatchedAndListedWithTheirNavigations()
        {
            // Identifiers are trimmed and uppercased, and so are SUBURB and STATE: " lux " is
            // stored as "LUX" and "sydney " as "SYDNEY".
            long lux = Created("Supplier", new { IDENTIFIER = " lux ", NAME = "Luxottica", SUBURB = "sydney ", STATE = "nsw" });
            long saf = Created("Supplier", new { IDENTIFIER = "SAF", NAME = "Safilo" });
            // The PATCH changes only NAME and POSTCODE, while the PUT sends a whole record.
            Accepted("PATCH", $"Supplier({lux})", new { NAME = "Luxottica Group", POSTCODE = "2000" });
            Accepted("PUT", $"Supplier({saf})", new { IDENTIFIER = "SAF", NAME = "Safilo Pty", SUBURB = "melbourne" });
            // Raw inserts give the suppliers children. Reps link through SUPPLIER_ID and brands
            // through SUPPLIER_IDENTIFIER, so each navigation read below returns only its own
            // supplier's rows.
            Sql($"INSERT INTO SUPPLIER_REP (SUPPLIER_ID, FIRST_NAME) VALUES ({lux}, 'Anna');"
                + "INSERT INTO FRAMEBRANDS (IDENTIFIER, SUPPLIER_IDENTIFIER) VALUES ('RB', 'LUX');"
                + "INSERT INTO CONTACTLENSBRANDS (IDENTIFIER, SUPPLIER_IDENTIFIER) VALUES ('ACUVUE', 'SAF')");

            var one = Get($"Suppliers({lux})").Body;
            Assert.Equal(("LUX", "Luxottica Group", "SYDNEY", "NSW", "2000", "TOUCHAPI"),
                ((string)one["IDENTIFIER"], (string)one["NAME"], (string)one["SUBURB"], (string)one["STATE"], (string)one["POSTCODE"], (string)one["USER_EDITED"]));
            Assert.Equal(2, Get("Suppliers").Body["value"].Count());
            var saf2 = Get("Suppliers?$filter=IDENTIFIER eq 'SAF'").Body["value"].Single();
            Assert.Equal(("Safilo Pty", "MELBOURNE"), ((string)saf2["NAME"], (string)saf2["SUBURB"]));
            Assert.Equal("Anna", (string)Get($"Suppliers({lux})/SupplierReps").Body["value"].Single()["FIRST_NAME"]);
            Assert.Equal("RB", (string)Get($"Suppliers({lux})/FrameBrands").Body["value"].Single()["IDENTIFIER"]);
            // LUX has a frame brand but no contact lens brand, and SAF has the reverse.
            Assert.Empty(Get($"Suppliers({lux})/ContactLensBrands").Body["value"]);
            Assert.Equal("ACUVUE", (string)Get($"Suppliers({saf})/ContactLensBrands").Body["value"].Single()["IDENTIFIER"]);
        }

        [Fact]
        public void SupplierRepsArePostedPutPatchedAndLinkedToTheirSupplier()
        {
            Sql(Branches);
            long lux = (long)Sql("SELECT ID FROM SUPPLIER WHERE IDENTIFIER = 'LUX'");
            // RATING 7 and 3 are accepted. The PATCH raises the first rep's RATING to 9 and keeps
            // its names, and the PUT renames the second rep.
            long anna = Created("SupplierRep", new { SUPPLIER_ID = lux, FIRST_NAME = "Anna", SURNAME = "Lee", RATING = 7 });
            long bob = Created("SupplierRep", new { SUPPLIER_ID = lux, FIRST_NAME = "Bob", RATING = 3 });
            Accepted("PATCH", $"SupplierRep({anna})", new { PHONE = "0400111222", RATING = 9 });
            Accepted("PUT", $"SupplierRep({bob})", new { SUPPLIER_ID = lux, FIRST_NAME = "Robert", SURNAME = "Ng", RATING = 4 });

            var a = Get($"SupplierReps({anna})").Body;
            Assert.Equal(("Anna", "Lee", "0400111222", 9, "TOUCHAPI"), ((string)a["FIRST_NAME"], (string)a["SURNAME"], (string)a["PHONE"], (int)a["RATING"], (string)a["USER_EDITED"]));
            Assert.Equal(2, Get("SupplierReps").Body["value"].Count());
            // Only the second rep, now rated 4, falls below 5.
            var low = Get("SupplierReps?$filter=RATING lt 5").Body["value"].Single();
            Assert.Equal(("Robert", "Ng"), ((string)low["FIRST_NAME"], (string)low["SURNAME"]));
            Assert.Equal("LUX", (string)Get($"SupplierReps({bob})/Supplier").Body["IDENTIFIER"]);
        }

        [Fact]
        public void FrameBrandsArePostedForASupplierPutAndListed()
        {
            Sql(Branches);
            long lux = (long)Sql("SELECT ID FROM SUPPLIER WHERE IDENTIFIER = 'LUX'");
            // A brand posted with SUPPLIER_ID gets SUPPLIER_IDENTIFIER filled from that supplier,
            // and " rb" is stored as "RB".
            long rb = Created("FrameBrand", new { SUPPLIER_ID = lux, IDENTIFIER = " rb", DOWNLOAD = true });
            long oak = Created("FrameBrand", new { SUPPLIER_ID = lux, IDENTIFIER = "OAK" });
            // This PUT sends only DOWNLOAD, yet IDENTIFIER and SUPPLIER_ID read back unchanged.
            Accepted("PUT", $"FrameBrand({oak})", new { DOWNLOAD = true });

            Assert.Equal("RB|LUX", Row($"SELECT IDENTIFIER || '|' || SUPPLIER_IDENTIFIER FROM FRAMEBRANDS WHERE ID = {rb}"));
            var o = Get($"FrameBrands({oak})").Body;
            Assert.Equal(("OAK", true, lux, "TOUCHAPI"), ((string)o["IDENTIFIER"], (bool)o["DOWNLOAD"], (long)o["SUPPLIER_ID"], (string)o["USER_EDITED"]));
            Assert.Equal(2, Get("FrameBrands").Body["value"].Count());
            // $top=1 returns the brand that was posted first.
            Assert.Equal("RB", (string)Get("FrameBrands?$top=1").Body["value"].Single()["IDENTIFIER"]);
            Assert.Equal("Luxottica", (string)Get($"FrameBrands({oak})/Supplier").Body["NAME"]);
        }

        [Fact]
        public void ContactLensBrandsArePostedAndListedWithTheirSupplier()
        {
            Sql(Branches + "INSERT INTO SUPPLIER (IDENTIFIER, NAME) VALUES ('SAF', 'Safilo')");
            long saf = (long)Sql("SELECT ID FROM SUPPLIER WHERE IDENTIFIER = 'SAF'");
            long acuvue = Created("ContactLensBrand", new { SUPPLIER_ID = saf, IDENTIFIER = "acuvue " });
            // saf - 1 is the ID of LUX, which Branches inserts just before SAF. This second brand
            // therefore belongs to the other supplier, and the filter on SAF's ID finds only the
            // first brand.
            Created("ContactLensBrand", new { SUPPLIER_ID = saf - 1, IDENTIFIER = "AIROPTIX" });

            Assert.Equal(2, Get("ContactLensBrands").Body["value"].Count());
            var a = Get($"ContactLensBrands?$filter=SUPPLIER_ID eq {saf}").Body["value"].Single();
            Assert.Equal(("ACUVUE", acuvue, "TOUCHAPI"), ((string)a["IDENTIFIER"], (long)a["ID"], (string)a["USER_ADDED"]));
            Assert.Equal("Safilo", (string)Get($"ContactLensBrands({acuvue})/Supplier").Body["NAME"]);
        }

        [Fact]
        public void SpectacleFramesWriteBranchRowsQohAuditsAndStockTransactions()
        {
            Sql(Branches);
            // A BRANCH_INFO without a branch is copied to both branches: two SPECFRAME_BRANCH rows
            // with QOH 3, COSTEX 50.123 stored as 50.12, STOCK_TYPE 2 on the frame, and one
            // QOH_AUDIT row per branch. The second frame has INVENTORY false, so its QOH of 8 is
            // stored as 0 and no audit row is written.
            long f = Created("SpectacleFrame", new { BARCODE = "fr001", DESCRIPTION = "Aviator", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", SIZE = 54, GENDER_CODE = "M", STATUS = "C",
                BRANCH_INFO = new { COSTEX = 50.123, SELLINC = 199, QOH = 3, INVENTORY = true, REORDER_LEVEL = 1 } });
            long g = Created("SpectacleFrame", new { BARCODE = "FR002", DESCRIPTION = "Holbrook", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", GENDER_CODE = "F", STATUS = "C",
                BRANCH_INFO = new { SELLINC = 149, QOH = 8, INVENTORY = false } });
            Assert.Equal("2|2|50.12|MAIN:3,NTH:3", Row($"SELECT (SELECT STOCK_TYPE FROM SPECFRAME WHERE ID = {f}) || '|' || COUNT(*) || '|' || MAX(COSTEX) || '|' || GROUP_CONCAT(BRANCH_IDENTIFIER || ':' || QOH) FROM SPECFRAME_BRANCH WHERE SPECFRAMEID = {f}"));
            Assert.Equal("0", Row($"SELECT SUM(QOH) FROM SPECFRAME_BRANCH WHERE SPECFRAMEID = {g}"));
            Assert.Equal("2", Row("SELECT COUNT(*) FROM QOH_AUDIT WHERE BARCODE = 'FR001'"));
            Assert.Equal("0", Row("SELECT COUNT(*) FROM QOH_AUDIT WHERE BARCODE = 'FR002'"));

            // A BRANCH_INFO naming MAIN changes only that row, so NTH keeps QOH 3 and SELLINC 199.
            Accepted("PATCH", $"SpectacleFrame({f})", new { DESCRIPTION = "Aviator Gold", STATUS = "P", BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", QOH = 5, SELLINC = 210.5 } });
            Assert.Equal("MAIN:5:210.5,NTH:3:199", Row($"SELECT GROUP_CONCAT(BRANCH_IDENTIFIER || ':' || QOH || ':' || SELLINC) FROM (SELECT * FROM SPECFRAME_BRANCH WHERE SPECFRAMEID = {f} ORDER BY ID)"));
            // The newest audit row records MAIN going from 3 to 5: TYPE 16, QTY 2 (that is, 5 -
            // 3), and INVENTORY_TYPE 2, which matches the frame's STOCK_TYPE.
            Assert.Equal("MAIN|16|2|3|5|2", Row("SELECT BRANCH_IDENTIFIER || '|' || TYPE || '|' || QTY || '|' || PRE_QOH || '|' || POST_QOH || '|' || INVENTORY_TYPE FROM QOH_AUDIT WHERE BARCODE = 'FR001' ORDER BY ID DESC"));
            // Changes to frame fields are logged without a branch, and branch changes are logged
            // with MAIN. Codes and money are written out: C as Current, P as Sale Stock, and 199
            // as $199.00. CURRENT_QOH on the QOH entry holds the new value, 5.
            Assert.Equal("|Description amended from Aviator to Aviator Gold;|Status amended from Current to Sale Stock;MAIN|Sell (Inc-Tax) amended from $199.00 to $210.50;MAIN|QOH amended from 3 to 5",
                Row($"SELECT GROUP_CONCAT(IFNULL(BRANCH_IDENTIFIER, '') || '|' || DESCRIPTION, ';') FROM (SELECT * FROM STOCK_TRANSACTIONS WHERE STOCKID = {f} AND TYPE = 'Modified' AND STOCK_TYPE = 2 ORDER BY ID)"));
            Assert.Equal("5", Row($"SELECT CURRENT_QOH FROM STOCK_TRANSACTIONS WHERE STOCKID = {f} AND DESCRIPTION LIKE 'QOH%'"));

            // The PUT's BRANCH_INFO names NTH, so MAIN keeps the 149 and 0 it got at creation
            // while NTH takes 159 and 4. SIZE reads back as a double.
            Accepted("PUT", $"SpectacleFrame({g})", new { DESCRIPTION = "Holbrook XL", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", SIZE = 57, GENDER_CODE = "F", STATUS = "C",
                BRANCH_INFO = new { BRANCH_IDENTIFIER = "NTH", SELLINC = 159, QOH = 4, INVENTORY = true } });
            var list = Get("SpectacleFrames?$expand=BRANCH_INFOS").Body["value"];
            Assert.Equal(2, list.Count());
            var holbrook = list.Single(x => (long)x["ID"] == g);
            Assert.Equal(("Holbrook XL", 57.0, "TOUCHAPI"), ((string)holbrook["DESCRIPTION"], (double)holbrook["SIZE"], (string)holbrook["USER_EDITED"]));
            Assert.Equal("MAIN:149:0,NTH:159:4", string.Join(",", holbrook["BRANCH_INFOS"].Select(b => $"{b["BRANCH_IDENTIFIER"]}:{b["SELLINC"]}:{b["QOH"]}")));
            // Only the first frame is male, and it kept the STATUS P set by the PATCH.
            Assert.Equal("P", (string)Get($"SpectacleFrames?$filter=GENDER_CODE eq 'M'").Body["value"].Single()["STATUS"]);
            Assert.Equal("Aviator Gold", (string)Get($"SpectacleFrames({f})").Body["DESCRIPTION"]);
        }

        [Fact]
        public void SunglassesArePostedPatchedPutAndListed()
        {
            Sql(Branches);
            // SELLINC 249.999 is stored on both branches rounded to 250.
            long s = Created("Sunglass", new { BARCODE = "sg001", DESCRIPTION = "Wayfarer", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", GENDER_CODE = "M", STATUS = "C", UVRATING = 3, RX = true,
                BRANCH_INFO = new { SELLINC = 249.999, QOH = 2, INVENTORY = true } });
            long t = Created("Sunglass", new { BARCODE = "SG002", DESCRIPTION = "Frogskins", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", GENDER_CODE = "F", STATUS = "C", BRANCH_INFO = new { SELLINC = 180 } });
            // The PATCH raises NTH's QOH from 2 to 7 and sets FAVOURITE. The audit row therefore
            // reads NTH, QTY 5, INVENTORY_TYPE 3, and the log writes the gender codes as Male and
            // Female.
            Accepted("PATCH", $"Sunglass({s})", new { GENDER_CODE = "F", BRANCH_INFO = new { BRANCH_IDENTIFIER = "NTH", QOH = 7, FAVOURITE = true } });
            Accepted("PUT", $"Sunglass({t})", new { DESCRIPTION = "Frogskins Lite", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", GENDER_CODE = "F", STATUS = "C", BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", SELLINC = 190 } });

            Assert.Equal("NTH|16|5|2|7|3", Row("SELECT BRANCH_IDENTIFIER || '|' || TYPE || '|' || QTY || '|' || PRE_QOH || '|' || POST_QOH || '|' || INVENTORY_TYPE FROM QOH_AUDIT WHERE BARCODE = 'SG001' ORDER BY ID DESC"));
            Assert.Equal("|Gender amended from Male to Female;NTH|QOH amended from 2 to 7;NTH|Favourite amended from False to True",
                Row($"SELECT GROUP_CONCAT(IFNULL(BRANCH_IDENTIFIER, '') || '|' || DESCRIPTION, ';') FROM (SELECT * FROM STOCK_TRANSACTIONS WHERE STOCKID = {s} AND STOCK_TYPE = 3 AND TYPE = 'Modified' ORDER BY ID)"));
            var w = Get($"Sunglasses({s})?$expand=BRANCH_INFOS").Body;
            Assert.Equal(("F", 3, true), ((string)w["GENDER_CODE"], (int)w["UVRATING"], (bool)w["RX"]));
            Assert.Equal("MAIN:250:2:False,NTH:250:7:True", string.Join(",", w["BRANCH_INFOS"].Select(b => $"{b["BRANCH_IDENTIFIER"]}:{b["SELLINC"]}:{b["QOH"]}:{b["FAVOURITE"]}")));
            Assert.Equal(2, Get("Sunglasses").Body["value"].Count());
            // The second sunglass never sent RX, so the filter on RX false finds it.
            Assert.Equal("Frogskins Lite", (string)Get("Sunglasses?$filter=RX eq false").Body["value"].Single()["DESCRIPTION"]);
        }

        [Fact]
        public void SolutionsArePostedPatchedPutAndListed()
        {
            Sql(Branches);
            long s = Created("Solution", new { BARCODE = "so001", DESCRIPTION = "Biotrue 300ml", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", IS_GST = true, BRANCH_INFO = new { COSTEX = 8.5, SELLINC = 19.95, QOH = 10, INVENTORY = true } });
            long t = Created("Solution", new { BARCODE = "SO002", DESCRIPTION = "Opti-Free 90ml", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", BRANCH_INFO = new { COSTEX = 4, SELLINC = 9.5 } });
            // MAIN goes from 10 to 6, which is a QTY of -4 with INVENTORY_TYPE 6. NOTES was empty
            // before, so its log entry reads "from  to fridge".
            Accepted("PATCH", $"Solution({s})", new { NOTES = "fridge", BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", QOH = 6, INACTIVE = true } });
            Accepted("PUT", $"Solution({t})", new { DESCRIPTION = "Opti-Free 120ml", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", BRANCH_INFO = new { SELLINC = 12, QOH = 3, INVENTORY = true } });

            Assert.Equal("MAIN|16|-4|10|6|6", Row("SELECT BRANCH_IDENTIFIER || '|' || TYPE || '|' || QTY || '|' || PRE_QOH || '|' || POST_QOH || '|' || INVENTORY_TYPE FROM QOH_AUDIT WHERE BARCODE = 'SO001' ORDER BY ID DESC"));
            // The second solution got no QOH at creation. The PUT sets QOH 3 with INVENTORY on
            // both branches, which gives two audit rows with QTY 3.
            Assert.Equal("2", Row("SELECT COUNT(*) FROM QOH_AUDIT WHERE BARCODE = 'SO002' AND QTY = 3"));
            Assert.Equal("|Notes amended from  to fridge;MAIN|QOH amended from 10 to 6;MAIN|Inactive amended from False to True",
                Row($"SELECT GROUP_CONCAT(IFNULL(BRANCH_IDENTIFIER, '') || '|' || DESCRIPTION, ';') FROM (SELECT * FROM STOCK_TRANSACTIONS WHERE STOCKID = {s} AND STOCK_TYPE = 6 AND TYPE = 'Modified' ORDER BY ID)"));
            // PUT sets every branch value from BRANCH_INFO: the cost not sent becomes 0
            var o = Get($"Solutions({t})?$expand=BRANCH_INFOS").Body;
            Assert.Equal("Opti-Free 120ml", (string)o["DESCRIPTION"]);
            // Both rows match because the PUT's BRANCH_INFO named no branch.
            Assert.Equal("MAIN:0:12:3,NTH:0:12:3", string.Join(",", o["BRANCH_INFOS"].Select(b => $"{b["BRANCH_IDENTIFIER"]}:{b["COSTEX"]}:{b["SELLINC"]}:{b["QOH"]}")));
            Assert.Equal(2, Get("Solutions").Body["value"].Count());
            Assert.Equal("fridge", (string)Get("Solutions?$filter=startswith(DESCRIPTION,'Bio')").Body["value"].Single()["NOTES"]);
        }

        [Fact]
        public void OtherItemsArePostedPatchedPutAndListed()
        {
            Sql(Branches);
            // Other items carry STOCK_TYPE 7. The PATCH lowers NTH from 40 to 35, a QTY of -5,
            // while MAIN keeps cost 1.25 and QOH 40.
            long c = Created("OtherItem", new { BARCODE = "it001", DESCRIPTION = "Cloth", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", IS_GST = true, BRANCH_INFO = new { COSTEX = 1.25, SELLINC = 5, QOH = 40, INVENTORY = true } });
            long v = Created("OtherItem", new { BARCODE = "IT002", DESCRIPTION = "Voucher $50", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", IS_GIFT_VOUCHER = true, BRANCH_INFO = new { SELLINC = 50 } });
            Accepted("PATCH", $"OtherItem({c})", new { BRANCH_INFO = new { BRANCH_IDENTIFIER = "NTH", QOH = 35, COSTEX = 1.5 } });
            Accepted("PUT", $"OtherItem({v})", new { DESCRIPTION = "Voucher $100", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", IS_GIFT_VOUCHER = true, BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", SELLINC = 100 } });

            Assert.Equal("7|NTH|16|-5|40|35|7", Row($"SELECT (SELECT STOCK_TYPE FROM ITEMS WHERE ID = {c}) || '|' || BRANCH_IDENTIFIER || '|' || TYPE || '|' || QTY || '|' || PRE_QOH || '|' || POST_QOH || '|' || INVENTORY_TYPE FROM QOH_AUDIT WHERE BARCODE = 'IT001' ORDER BY ID DESC"));
            // The cost change is logged in dollars to two places and comes before the QOH entry.
            Assert.Equal("NTH|Cost (Ex-Tax) amended from $1.25 to $1.50;NTH|QOH amended from 40 to 35",
                Row($"SELECT GROUP_CONCAT(BRANCH_IDENTIFIER || '|' || DESCRIPTION, ';') FROM (SELECT * FROM STOCK_TRANSACTIONS WHERE STOCKID = {c} AND STOCK_TYPE = 7 AND BRANCH_IDENTIFIER IS NOT NULL ORDER BY ID)"));
            var o = Get($"OtherItems({c})?$expand=BRANCH_INFOS").Body;
            Assert.Equal("MAIN:1.25:40,NTH:1.5:35", string.Join(",", o["BRANCH_INFOS"].Select(b => $"{b["BRANCH_IDENTIFIER"]}:{b["COSTEX"]}:{b["QOH"]}")));
            Assert.Equal(2, Get("OtherItems").Body["value"].Count());
            // A bare boolean property works as a whole $filter expression.
            var voucher = Get("OtherItems?$filter=IS_GIFT_VOUCHER").Body["value"].Single();
            Assert.Equal(("Voucher $100", "TOUCHAPI"), ((string)voucher["DESCRIPTION"], (string)voucher["USER_EDITED"]));
        }

        [Fact]
        public void MissingRequiredValuesAreRefused()
        {
            Sql(Branches);
            // A blank value counts as missing. BARCODE " " and DESCRIPTION " " are refused in the
            // same way as an empty NAME or an absent SUPPLIER_ID, and the refused PATCH leaves
            // DESCRIPTION as it was.
            ExactError(HttpStatusCode.BadRequest, "201", "NAME is missing!", Send("POST", "Supplier", new { IDENTIFIER = "X1", NAME = "" }));
            ExactError(HttpStatusCode.BadRequest, "201", "SUPPLIER_ID is missing!", Send("POST", "FrameBrand", new { IDENTIFIER = "ZZ" }));
            ExactError(HttpStatusCode.BadRequest, "201", "BARCODE is missing!", Send("POST", "Solution", new { BARCODE = " ", DESCRIPTION = "x", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX" }));
            long i = Created("OtherItem", new { BARCODE = "IT1", DESCRIPTION = "Cloth", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX" });
            ExactError(HttpStatusCode.BadRequest, "201", "DESCRIPTION is missing!", Send("PATCH", $"OtherItem({i})", new { DESCRIPTION = " " }));
            Assert.Equal("Cloth", Row($"SELECT DESCRIPTION FROM ITEMS WHERE ID = {i}"));
        }

        [Fact]
        public void ExistingIdentifiersAndBarcodesAreRefused()
        {
            Sql(Branches);
            // Identifier and barcode checks ignore case: "lux" clashes with LUX, the brand
            // identifier clashes whatever its case, and "b1" clashes with B1. The barcode message
            // names the table that holds the match.
            ExactError(HttpStatusCode.BadRequest, "204", "IDENTIFIER already exists!", Send("POST", "Supplier", new { IDENTIFIER = "lux", NAME = "Again" }));
            Sql("INSERT INTO CONTACTLENSBRANDS (IDENTIFIER, SUPPLIER_IDENTIFIER) VALUES ('ACUVUE', 'LUX')");
            ExactError(HttpStatusCode.BadRequest, "204", "IDENTIFIER already exists!", Send("POST", "ContactLensBrand", new { SUPPLIER_ID = 1, IDENTIFIER = "Acuvue" }));
            Created("Solution", new { BARCODE = "B1", DESCRIPTION = "Biotrue", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX" });
            // a barcode is unique across every stock table
            ExactError(HttpStatusCode.BadRequest, "204", "BARCODE already exists in SOLUTIONS!", Send("POST", "SpectacleFrame", new { BARCODE = "b1", DESCRIPTION = "x", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", GENDER_CODE = "M", STATUS = "C" }));
        }

        [Fact]
        public void UnknownReferencesAreRefused()
        {
            Sql(Branches);
            // Unknown references answer 203 with the field path; a branch inside BRANCH_INFO is
            // reported as BRANCH_INFO.BRANCH_IDENTIFIER.
            ExactError(HttpStatusCode.BadRequest, "203", "SUPPLIER_ID was not found!", Send("POST", "SupplierRep", new { SUPPLIER_ID = 99, FIRST_NAME = "Cy" }));
            ExactError(HttpStatusCode.BadRequest, "203", "SUPPLIER_IDENTIFIER was not found!", Send("POST", "Sunglass", new { BARCODE = "S1", DESCRIPTION = "x", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "NOPE", GENDER_CODE = "M", STATUS = "C" }));
            long s = Created("Solution", new { BARCODE = "B1", DESCRIPTION = "Biotrue", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX" });
            ExactError(HttpStatusCode.BadRequest, "203", "BRANCH_INFO.BRANCH_IDENTIFIER was not found!", Send("PATCH", $"Solution({s})", new { BRANCH_INFO = new { BRANCH_IDENTIFIER = "ZZZ", QOH = 1 } }));
            ExactError(HttpStatusCode.BadRequest, "203", "CATEGORY_IDENTIFIER was not found!", Send("PATCH", $"Solution({s})", new { CATEGORY_IDENTIFIER = "NOPE" }));
        }

        [Fact]
        public void ValuesOutsideTheirListsAreRefused()
        {
            Sql(Branches);
            // RATING 11 and UVRATING 9 are refused, while RATING 9 and UVRATING 3 are accepted in
            // other tests. The sum of 0 shows that no rep, frame or sunglass row was written.
            ExactError(HttpStatusCode.BadRequest, "202", "The value is not allowed for RATING!", Send("POST", "SupplierRep", new { SUPPLIER_ID = 1, FIRST_NAME = "Cy", RATING = 11 }));
            ExactError(HttpStatusCode.BadRequest, "202", "The value is not allowed for GENDER_CODE!", Send("POST", "SpectacleFrame", new { BARCODE = "F9", DESCRIPTION = "x", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", GENDER_CODE = "X", STATUS = "C" }));
            ExactError(HttpStatusCode.BadRequest, "202", "The value is not allowed for UVRATING!", Send("POST", "Sunglass", new { BARCODE = "S9", DESCRIPTION = "x", CATEGORY_IDENTIFIER = "CAT", SUPPLIER_IDENTIFIER = "LUX", GENDER_CODE = "F", STATUS = "C", UVRATING = 9 }));
            Assert.Equal("0", Row("SELECT (SELECT COUNT(*) FROM SUPPLIER_REP) + (SELECT COUNT(*) FROM SPECFRAME) + (SELECT COUNT(*) FROM SUNGLASS)"));
        }

        [Fact]
        public void WritesToAMissingRecordAnswerNotFound()
        {
            Sql(Branches);
            // A PATCH or PUT on an ID with no row answers 404. The final count shows that none of
            // the stock patches left a STOCK_TRANSACTIONS row behind.
            Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", "Supplier(99)", new { NAME = "x" }).Status);
            Assert.Equal(HttpStatusCode.NotFound, Send("PUT", "SupplierRep(99)", new { FIRST_NAME = "x" }).Status);
            Assert.Equal(HttpStatusCode.NotFound, Send("PUT", "FrameBrand(99)", new { DOWNLOAD = true }).Status);
            foreach (var set in new[] { "SpectacleFrame", "Sunglass", "Solution", "OtherItem" })
            {
                Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", set + "(77)", new { DESCRIPTION = "x" }).Status);
            }
            Assert.Equal("0", Row("SELECT COUNT(*) FROM STOCK_TRANSACTIONS"));
        }
    }
}
