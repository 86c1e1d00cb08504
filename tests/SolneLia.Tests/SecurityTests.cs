/*
 * Drives the in-memory service to check Basic authentication and per-resource rights. Each test
 * seeds rows with raw SQL, sets or clears credentials, sends requests, and then asserts status
 * codes, OData error codes and stored rows. The first test reads and creates frame brands as the
 * default user. The second refuses five sets of credentials, each with its own code. The third
 * sets the supplier access-list flags one at a time.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>BaseODataController.AuthenticateUser against API_ACCESS / API_ACCESS_LIST, and a read and a write through it.</summary>
    public class SecurityTests : TestApi
    {
        /// <summary>
        /// Frame brands refer to a supplier by identifier, so this supplier is inserted first;
        /// requests below address it as ID 1.
        /// </summary>
        private const string Supplier = "INSERT INTO SUPPLIER (IDENTIFIER, NAME) VALUES ('LUX', 'Luxottica');";

        [Fact]
        public void FrameBrandsAreReadAndWrittenByAnAllowedUser()
        {
            Sql(Supplier + "INSERT INTO FRAMEBRANDS (IDENTIFIER, SUPPLIER_IDENTIFIER) VALUES ('RB', 'LUX'), ('OK', 'LUX');");

            var list = Get("FrameBrands");
            var created = Send("POST", "FrameBrand", new { IDENTIFIER = "pr", DOWNLOAD = true, SUPPLIER_ID = 1 });

            Assert.Equal(HttpStatusCode.OK, list.Status);
            // The sequence comparison is order-sensitive, so RB must come back before OK, as
            // inserted.
            Assert.Equal(new[] { "RB", "OK" }, list.Body["value"].Select(b => (string)b["IDENTIFIER"]));
            Assert.Equal(HttpStatusCode.Created, created.Status);
            // The two brands inserted above hold IDs 1 and 2, so the created one is expected to
            // get 3.
            Assert.Equal(3, (int)created.Body["ID"]);
            // The stored identifier is uppercased ("pr" becomes "PR"), SUPPLIER_ID 1 is resolved
            // to the identifier LUX, true is stored as 1, and USER_ADDED records the logged-in
            // user.
            Assert.Equal("PR|LUX|1|TOUCHAPI", Sql("SELECT IDENTIFIER || '|' || SUPPLIER_IDENTIFIER || '|' || DOWNLOAD || '|' || USER_ADDED FROM FRAMEBRANDS WHERE ID = 3"));
        }

        [Theory]
        [InlineData(null, null, "100")]
        [InlineData("TOUCHAPI", "wrong", "101")]
        [InlineData("NOBODY", "Touch#2026", "101")]
        [InlineData("OFF", "Touch#2026", "102")]
        [InlineData("NARROW", "Touch#2026", "103")]
        public void RefusedUsersGet401WithTheReason(string user, string password, string code)
        {
            // OFF is disabled and NARROW enabled, and this test adds no access-list rows for
            // either; expected codes are 100 without a header, 101 for a wrong password or unknown
            // user, 102 when disabled and 103 without rights.
            Sql("INSERT INTO API_ACCESS (USERNAME, PASSWORD, ENABLED) VALUES ('OFF', '7LDhyXpt+cc5wamit69Ruw==', 0), ('NARROW', '7LDhyXpt+cc5wamit69Ruw==', 1);");
            // A null user removes the Authorization header entirely.
            LogIn(user, password);

            var response = Get("FrameBrands");

            Assert.Equal(HttpStatusCode.Unauthorized, response.Status);
            Assert.Equal(code, (string)response.Body["error"]["code"]);
        }

        [Theory]
        [InlineData("GET", "Suppliers", "SET_READ")]
        [InlineData("POST", "Supplier", "SET_CREATE")]
        [InlineData("PUT", "Supplier(1)", "SET_UPDATE")]
        [InlineData("PATCH", "Supplier(1)", "SET_UPDATE")]
        public void EachMethodIsAllowedByItsOwnFlagOnly(string method, string url, string flag)
        {
            Sql(Supplier);
            // Only the write methods carry a body.
            object body = method == "GET" ? null : new { IDENTIFIER = "LUX", NAME = "Luxottica" };

            // Every flag except the one under test is set, so the refusal can only come from that
            // flag.
            Sql($"UPDATE API_ACCESS_LIST SET SET_READ = 1, SET_CREATE = 1, SET_UPDATE = 1, {flag} = 0 WHERE RESOURCE_CODE = '033'");
            var refused = Send(method, url, body);
            // Now only the flag under test is set, which shows that it alone is enough.
            Sql($"UPDATE API_ACCESS_LIST SET SET_READ = 0, SET_CREATE = 0, SET_UPDATE = 0, {flag} = 1 WHERE RESOURCE_CODE = '033'");
            var allowed = Send(method, url, body);

            Assert.Equal(HttpStatusCode.Unauthorized, refused.Status);
            Assert.Equal("103", (string)refused.Body["error"]["code"]);
            // Only the absence of 401 is checked, because an authorized write may still fail for
            // other reasons.
            Assert.NotEqual(HttpStatusCode.Unauthorized, allowed.Status);
        }
    }
}
