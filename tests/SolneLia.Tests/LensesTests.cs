/*
 * Exercises the create, patch, put and read endpoints for spectacle lenses, their add-ons and
 * tints, and contact lenses and their tints. The tests check price rounding, how branch rows are
 * filled, and which audit rows each change writes. The constructor seeds two branches, a supplier,
 * a GST category and one add-on lookup before every test, since xUnit makes a new instance per
 * test. Transactions gathers a stock type's Modified descriptions in ID order, each prefixed by
 * its branch, and Branch picks one branch from an expanded BRANCH_INFOS array.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>Spectacle lenses, lens add-ons, spectacle lens tints, contact lenses and contact lens tints.</summary>
    public class LensesTests : TestApi
    {
        public LensesTests()
        {
            Sql("INSERT INTO BRANCH (IDENTIFIER, NAME) VALUES ('MAIN', 'Main St'), ('NTH', 'North');"
                + "INSERT INTO SUPPLIER (IDENTIFIER, NAME) VALUES ('ESS', 'Essilor');"
                + "INSERT INTO ITEMCATEGORY (IDENTIFIER, NAME, IS_GST) VALUES ('LEN', 'Lenses', 1);"
                + "INSERT INTO SPECLENS_ADDON_LOOKUP (SINGLE, MULTI, DESCRIPTION) VALUES ('S100', 'M100', 'Coating');");
        }

        /// <summary>
        /// IFNULL gives item-wide changes, which have no branch, an empty prefix, so they read as
        /// ":description". The stock types used are 4 spectacle lens, 5 contact lens, 8 add-on, 9
        /// spectacle lens tint and 10 contact lens tint.
        /// </summary>
        private string Transactions(int stockType) =>
            (string)Sql("SELECT group_concat(IFNULL(BRANCH_IDENTIFIER, '') || ':' || DESCRIPTION, '|') FROM (SELECT * FROM STOCK_TRANSACTIONS WHERE STOCK_TYPE = " + stockType + " AND TYPE = 'Modified' ORDER BY ID)");

        /// <summary>
        /// First throws when the branch row is absent, so a missing branch fails the test at that
        /// point.
        /// </summary>
        private static JToken Branch(JToken item, string branch) => item["BRANCH_INFOS"].First(b => (string)b["BRANCH_IDENTIFIER"] == branch);

        [Fact]
        public void SpectacleLensIsCreatedWithBranchesAndAddOnsThenPatchedWithAudit()
        {
            // BRANCH_INFO has no BRANCH_IDENTIFIER here, so creation applies it to every branch:
            // NTH also gets QOH 5 and the same prices.
            var created = Send("POST", "SpectacleLens", new
            {
                BARCODE = "sl001", DESCRIPTION = "Single vision 1.5", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", MATERIAL = "G",
                BRANCH_INFO = new { COSTINC = 12.345m, SELLINC = 99.999m, QOH = 5, INVENTORY = true, REORDER_LEVEL = 2 },
                ADDONS = new[] { new { OPERATION = "C", SPECLENS_ADDON_DESCRIPTION_ID = 1, AMOUNT = 15.5m } }
            });
            Send("POST", "SpectacleLens", new { BARCODE = "sl002", DESCRIPTION = "Progressive", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" });
            Assert.Equal(HttpStatusCode.Created, created.Status);
            long id = (long)created.Body["ID"];

            // This BRANCH_INFO names MAIN, so only MAIN's row changes; NTH keeps its values from
            // creation.
            var patched = Send("PATCH", "SpectacleLens(" + id + ")", new
            {
                MATERIAL = "P",
                BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", QOH = 8, SELLINC = 120.5m, FAVOURITE = true },
                ADDONS = new[] { new { OPERATION = "U", ID = 1, AMOUNT = 17.456m } }
            });
            Assert.Equal(HttpStatusCode.Accepted, patched.Status);

            var lens = Get("SpectacleLenses(" + id + ")?$expand=BRANCH_INFOS,ADDONS").Body;
            // The lower-case barcode is stored upper-cased.
            Assert.Equal("SL001", (string)lens["BARCODE"]);
            Assert.Equal("P", (string)lens["MATERIAL"]);
            // Money is rounded to two places with halves away from zero: 12.345 becomes 12.35, not
            // 12.34. FAVOURITE is turned into 1 or 0 so that one decimal array can compare all
            // four values.
            Assert.Equal(new[] { 12.35m, 120.5m, 8m, 1m }, new[] { (decimal)Branch(lens, "MAIN")["COSTINC"], (decimal)Branch(lens, "MAIN")["SELLINC"], (decimal)Branch(lens, "MAIN")["QOH"], (bool)Branch(lens, "MAIN")["FAVOURITE"] ? 1m : 0m });
            // NTH still has its values from creation: 99.999 rounded to 100 and QOH 5.
            Assert.Equal(new[] { 100m, 5m }, new[] { (decimal)Branch(lens, "NTH")["SELLINC"], (decimal)Branch(lens, "NTH")["QOH"] });
            // The updated add-on amount 17.456 rounds to 17.46.
            Assert.Equal(17.46m, (decimal)lens["ADDONS"][0]["AMOUNT"]);
            Assert.Equal(1L, (long)lens["ADDONS"][0]["SPECLENS_ADDON_DESCRIPTION_ID"]);
            // Item fields are logged first, then branch fields, then add-ons. Codes are shown by
            // name, such as material G as Glass, and money is shown with two decimals.
            Assert.Equal(":Lens Material amended from Glass to Plastic|MAIN:Sell (Inc-Tax) amended from $100.00 to $120.50|MAIN:QOH amended from 5 to 8"
                + "|MAIN:Favourite amended from False to True|:Add-On 'S100','M100' amended from $15.50 to $17.46", Transactions(4));
            // The latest audit row is the patch: TYPE 16, QTY 8 - 5 = 3, at MAIN.
            Assert.Equal("MAIN,16,3,5,8", Sql("SELECT BRANCH_IDENTIFIER || ',' || TYPE || ',' || QTY || ',' || PRE_QOH || ',' || POST_QOH FROM QOH_AUDIT ORDER BY ID DESC LIMIT 1"));
            // Creation wrote one 0-to-5 audit row for each of the two branches.
            Assert.Equal(2L, Sql("SELECT count(*) FROM QOH_AUDIT WHERE PRE_QOH = 0 AND POST_QOH = 5"));

            var list = Get("SpectacleLenses?$filter=contains(DESCRIPTION,'Progressive')&$select=BARCODE").Body["value"];
            Assert.Equal("SL002", (string)list.Single()["BARCODE"]);
            Assert.Equal(2, Get("SpectacleLenses?$top=5").Body["value"].Count());
        }

        [Fact]
        public void SpectacleLensAddonIsCreatedPatchedAndPut()
        {
            // COSTINC 10.005 rounds to 10.01, and SELLINC 30.499 to 30.50, as the logged "from"
            // value shows.
            var created = Send("POST", "SpectacleLensAddon", new
            {
                BARCODE = "ad001", DESCRIPTION = "Hard coat", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", VISUSTORE_COATING_TYPE = "HARD",
                BRANCH_INFO = new { COSTINC = 10.005m, SELLINC = 30.499m, FAVOURITE = true }
            });
            Send("POST", "SpectacleLensAddon", new { BARCODE = "ad002", DESCRIPTION = "Anti-reflex", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" });
            Assert.Equal(HttpStatusCode.Created, created.Status);

            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", "SpectacleLensAddon(1)", new { NOTES = "n", BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", SELLINC = 32.1m, INACTIVE = true } }).Status);
            // PUT replaces the whole record. Fields it leaves out, such as the coating type and
            // NOTES, become null. Its BRANCH_INFO resets NTH's unsent prices to 0, while MAIN
            // keeps its patched values.
            Assert.Equal(HttpStatusCode.Accepted, Send("PUT", "SpectacleLensAddon(1)", new { BARCODE = "AD001", DESCRIPTION = "Hard coat plus", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", BRANCH_INFO = new { BRANCH_IDENTIFIER = "NTH", COSTEX = 20 } }).Status);

            var addOn = Get("SpectacleLensAddons(1)?$expand=BRANCH_INFOS").Body;
            Assert.Equal("Hard coat plus", (string)addOn["DESCRIPTION"]);
            Assert.Null((string)addOn["VISUSTORE_COATING_TYPE"]);
            Assert.Null((string)addOn["NOTES"]);
            Assert.Equal(new[] { 10.01m, 32.1m, 1m }, new[] { (decimal)Branch(addOn, "MAIN")["COSTINC"], (decimal)Branch(addOn, "MAIN")["SELLINC"], (bool)Branch(addOn, "MAIN")["INACTIVE"] ? 1m : 0m });
            Assert.Equal(new[] { 0m, 20m, 0m }, new[] { (decimal)Branch(addOn, "NTH")["COSTINC"], (decimal)Branch(addOn, "NTH")["COSTEX"], (decimal)Branch(addOn, "NTH")["SELLINC"] });
            // The PUT also logs NTH changes, so only MAIN's entries are compared exactly.
            Assert.Equal("MAIN:Sell (Inc-Tax) amended from $30.50 to $32.10|MAIN:Inactive amended from False to True", string.Join("|", Transactions(8).Split('|').Where(t => t.StartsWith("MAIN"))));
            // The PUT's reset of NTH's cost is logged against NTH, from 10.01 to 0.00.
            Assert.Contains("NTH:Cost (Inc-Tax) amended from $10.01 to $0.00", Transactions(8));
            Assert.Equal("AD002", (string)Get("SpectacleLensAddons?$filter=DESCRIPTION eq 'Anti-reflex'").Body["value"].Single()["BARCODE"]);
        }

        [Fact]
        public void SpectacleLensTintTypeChangeIsDescribedByName()
        {
            // COSTEX 4.444 rounds to 4.44, and SELLINC 19.995 to 20.00.
            Assert.Equal(HttpStatusCode.Created, Send("POST", "SpectacleLensTint", new { BARCODE = "tn001", DESCRIPTION = "Grey grad", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", TYPE = "G", BRANCH_INFO = new { COSTEX = 4.444m, SELLINC = 19.995m } }).Status);
            Send("POST", "SpectacleLensTint", new { BARCODE = "tn002", DESCRIPTION = "Brown", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" });

            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", "SpectacleLensTint(1)", new { TYPE = "Q", BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", MEMBER_SELLINC = 17.5m } }).Status);

            var tint = Get("SpectacleLensTints(1)?$expand=BRANCH_INFOS").Body;
            Assert.Equal("Q", (string)tint["TYPE"]);
            Assert.Equal(new[] { 4.44m, 20m, 17.5m }, new[] { (decimal)Branch(tint, "MAIN")["COSTEX"], (decimal)Branch(tint, "MAIN")["SELLINC"], (decimal)Branch(tint, "MAIN")["MEMBER_SELLINC"] });
            // The patch named MAIN, so NTH's member price stays 0.
            Assert.Equal(0m, (decimal)Branch(tint, "NTH")["MEMBER_SELLINC"]);
            // TYPE codes are logged by name: G as Grad, Q as None.
            Assert.Equal(":Type amended from Grad to None|MAIN:Member Sell (Inc-Tax) amended from $0.00 to $17.50", Transactions(9));
            // tn002 was created without TYPE and still matches TYPE eq 'Q', so Q is the default.
            Assert.Equal("TN002", (string)Get("SpectacleLensTints?$filter=TYPE eq 'Q' and ID ne 1").Body["value"].Single()["BARCODE"]);
        }

        [Fact]
        public void ContactLensIsCreatedWithMeasuresThenPatched()
        {
            Sql("INSERT INTO CONTACTLENSBRANDS (IDENTIFIER, SUPPLIER_IDENTIFIER) VALUES ('ACU', 'ESS')");
            var created = Send("POST", "ContactLens", new
            {
                BARCODE = "cl001", DESCRIPTION = "Oasys", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", BRAND_IDENTIFIER = "ACU", FREQUENCY = "F",
                BRANCH_INFO = new { COSTEX = 20.125m, SELLINC = 55.555m, INVENTORY = true, QOH = 12 },
                MEASURES = new[] { new { OPERATION = "C", BASECURVE = 8.4, DIAMETER = 14.0, HML = "M" }, new { OPERATION = "C", BASECURVE = 8.8, DIAMETER = 14.2, HML = (string)null } }
            });
            // A second lens, used by the closing filter, which excludes ID 1.
            Send("POST", "ContactLens", new { BARCODE = "cl002", DESCRIPTION = "Dailies", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", FREQUENCY = "D" });
            Assert.Equal(HttpStatusCode.Created, created.Status);

            var patched = Send("PATCH", "ContactLens(1)", new
            {
                FREQUENCY = "D",
                BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", QOH = 7, RRPINC = 60.004m, INACTIVE = true },
                MEASURES = new object[] { new { OPERATION = "U", ID = 1, BASECURVE = 8.5, DIAMETER = 14.1, HML = "H" }, new { OPERATION = "D", ID = 2 } }
            });
            Assert.Equal(HttpStatusCode.Accepted, patched.Status);

            var lens = Get("ContactLenses(1)?$expand=BRANCH_INFOS,MEASURES").Body;
            Assert.Equal("D", (string)lens["FREQUENCY"]);
            // Rounding gives COSTEX 20.125 to 20.13, SELLINC 55.555 to 55.56 and RRPINC 60.004 to
            // 60.
            Assert.Equal(new[] { 20.13m, 55.56m, 60m, 7m }, new[] { (decimal)Branch(lens, "MAIN")["COSTEX"], (decimal)Branch(lens, "MAIN")["SELLINC"], (decimal)Branch(lens, "MAIN")["RRPINC"], (decimal)Branch(lens, "MAIN")["QOH"] });
            // The patch named MAIN, so NTH keeps the QOH of 12 it got at creation.
            Assert.Equal(12m, (decimal)Branch(lens, "NTH")["QOH"]);
            var measure = lens["MEASURES"].Single();
            Assert.Equal(new[] { 8.5, 14.1 }, new[] { (double)measure["BASECURVE"], (double)measure["DIAMETER"] });
            Assert.Equal("H", (string)measure["HML"]);
            // Measure changes are logged item-wide with no branch. Numbers drop trailing zeros, so
            // the diameter reads 14, not 14.0.
            Assert.Equal(":Frequency amended from Fortnightly to Daily|MAIN:RRP (Inc-Tax) amended from $0.00 to $60.00|MAIN:QOH amended from 12 to 7"
                + "|MAIN:Inactive amended from False to True|:Base Curve amended from 8.4 to 8.5|:Diameter amended from 14 to 14.1|:HML amended from M to H", Transactions(5));
            // A fall in QOH is logged with the same TYPE 16 as a rise, but with a negative QTY: 7
            // - 12 = -5.
            Assert.Equal("MAIN,16,-5,12,7", Sql("SELECT BRANCH_IDENTIFIER || ',' || TYPE || ',' || QTY || ',' || PRE_QOH || ',' || POST_QOH FROM QOH_AUDIT ORDER BY ID DESC LIMIT 1"));
            Assert.Equal("CL002", (string)Get("ContactLenses?$filter=FREQUENCY eq 'D' and ID ne 1").Body["value"].Single()["BARCODE"]);
        }

        [Fact]
        public void ContactLensTintIsCreatedPatchedAndPut()
        {
            Assert.Equal(HttpStatusCode.Created, Send("POST", "ContactLensTint", new { BARCODE = "ct001", DESCRIPTION = "Blue", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", CIBA_CODE = "C1", BRANCH_INFO = new { COSTINC = 3.333m, SELLINC = 12.5m } }).Status);
            Send("POST", "ContactLensTint", new { BARCODE = "ct002", DESCRIPTION = "Green", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" });

            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", "ContactLensTint(1)", new { CIBA_CODE = "C2", BRANCH_INFO = new { BRANCH_IDENTIFIER = "NTH", COSTEX = 2.005m } }).Status);
            Assert.Equal(HttpStatusCode.Accepted, Send("PUT", "ContactLensTint(2)", new { BARCODE = "CT002", DESCRIPTION = "Green v2", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" }).Status);

            var tint = Get("ContactLensTints(1)?$expand=BRANCH_INFOS").Body;
            Assert.Equal("C2", (string)tint["CIBA_CODE"]);
            // NTH was given COSTINC 3.333 (rounded to 3.33) and SELLINC at creation. The patch
            // added COSTEX 2.005, rounded to 2.01.
            Assert.Equal(new[] { 3.33m, 12.5m, 2.01m }, new[] { (decimal)Branch(tint, "NTH")["COSTINC"], (decimal)Branch(tint, "NTH")["SELLINC"], (decimal)Branch(tint, "NTH")["COSTEX"] });
            // Setting COSTINC at creation did not fill COSTEX, so MAIN's stays 0.
            Assert.Equal(0m, (decimal)Branch(tint, "MAIN")["COSTEX"]);
            // The PUT on tint 2 logs its description change item-wide, after tint 1's entries.
            Assert.Equal(":Ciba Stock Code amended from C1 to C2|NTH:Cost (Ex-Tax) amended from $0.00 to $2.01|:Description amended from Green to Green v2", Transactions(10));
            Assert.Equal("Green v2", (string)Get("ContactLensTints?$top=1&$orderby=ID desc").Body["value"].Single()["DESCRIPTION"]);
        }

        [Fact]
        public void InvalidInputIsRefusedWithTheFieldInError()
        {
            // An empty DESCRIPTION is treated as missing.
            var missing = Send("POST", "SpectacleLens", new { BARCODE = "x1", DESCRIPTION = "", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" });
            Assert.Equal(HttpStatusCode.BadRequest, missing.Status);
            Assert.Equal("DESCRIPTION is missing!", (string)missing.Body["error"]["message"]);

            Send("POST", "ContactLensTint", new { BARCODE = "dup", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" });
            // Barcodes are compared after upper-casing and across the stock tables: "DUP" clashes
            // with the contact lens tint saved as "dup".
            Assert.Equal("BARCODE already exists in CONTACTLENS_TINT!", (string)Send("POST", "SpectacleLensAddon", new { BARCODE = "DUP", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" }).Body["error"]["message"]);
            Assert.Equal("SUPPLIER_IDENTIFIER was not found!", (string)Send("POST", "ContactLens", new { BARCODE = "x2", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "NOPE", CATEGORY_IDENTIFIER = "LEN" }).Body["error"]["message"]);
            Assert.Equal("The value is not allowed for TYPE!", (string)Send("POST", "SpectacleLensTint", new { BARCODE = "x3", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", TYPE = "X" }).Body["error"]["message"]);
            // Tint 1 here is the "dup" tint created above, so only the unknown branch causes the
            // error.
            Assert.Equal("BRANCH_INFO.BRANCH_IDENTIFIER was not found!", (string)Send("PATCH", "ContactLensTint(1)", new { BRANCH_INFO = new { BRANCH_IDENTIFIER = "ZZZ", SELLINC = 1 } }).Body["error"]["message"]);
            // None of the rejected requests wrote a Modified transaction.
            Assert.Equal(0L, Sql("SELECT count(*) FROM STOCK_TRANSACTIONS WHERE TYPE = 'Modified'"));
        }

        [Fact]
        public void UnknownKeysAnswerNotFound()
        {
            Assert.Equal(HttpStatusCode.NotFound, Send("PATCH", "SpectacleLens(99)", new { NOTES = "x" }).Status);
            Assert.Equal(HttpStatusCode.NotFound, Send("PUT", "ContactLens(99)", new { DESCRIPTION = "x" }).Status);
            Assert.Equal(HttpStatusCode.NotFound, Get("SpectacleLensTints(99)").Status);
        }

        [Fact]
        public void NestedRowOperationsAreChecked()
        {
            Send("POST", "ContactLens", new { BARCODE = "cl1", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN" });
            // On POST nothing exists to update, so an OPERATION of U is refused.
            Assert.Equal("The value 'U' is not allowed for MEASURES.OPERATION!", (string)Send("POST", "ContactLens", new { BARCODE = "cl2", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", MEASURES = new[] { new { OPERATION = "U", ID = 1 } } }).Body["error"]["message"]);
            // Updating a measure ID that the lens does not have is refused by naming that ID.
            Assert.Equal("MEASURES.ID '99' was not found!", (string)Send("PATCH", "ContactLens(1)", new { MEASURES = new[] { new { OPERATION = "U", ID = 99 } } }).Body["error"]["message"]);
            // Add-on lookup 42 does not exist, so the create is refused.
            Assert.Equal(HttpStatusCode.BadRequest, Send("POST", "SpectacleLens", new { BARCODE = "sl1", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", ADDONS = new[] { new { OPERATION = "C", SPECLENS_ADDON_DESCRIPTION_ID = 42 } } }).Status);
        }

        [Fact]
        public void QuantityOnHandStaysZeroOffInventory()
        {
            // With INVENTORY false, the QOH sent at creation is not stored.
            Send("POST", "SpectacleLens", new { BARCODE = "sl1", DESCRIPTION = "d", SUPPLIER_IDENTIFIER = "ESS", CATEGORY_IDENTIFIER = "LEN", BRANCH_INFO = new { QOH = 4, INVENTORY = false } });
            Assert.Equal(HttpStatusCode.Accepted, Send("PATCH", "SpectacleLens(1)", new { BRANCH_INFO = new { BRANCH_IDENTIFIER = "MAIN", QOH = 9 } }).Status);
            // Neither the create nor the patch set a QOH on either branch row.
            Assert.Equal(0L, Sql("SELECT sum(QOH) FROM SPECLENSES_BRANCH"));
            // No QOH change was kept, so no QOH audit row was written.
            Assert.Equal(0L, Sql("SELECT count(*) FROM QOH_AUDIT"));
        }

        [Fact]
        public void AddonsAreReadWithReadPermission()
        {
            // With the create and update flags cleared on this access-list row, a GET still
            // answers 200, so listing needs only read permission.
            Sql("UPDATE API_ACCESS_LIST SET SET_CREATE = 0, SET_UPDATE = 0 WHERE RESOURCE_CODE = '029'");
            Assert.Equal(HttpStatusCode.OK, Get("SpectacleLensAddons").Status);
        }
    }
}
