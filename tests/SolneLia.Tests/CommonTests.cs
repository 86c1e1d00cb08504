/*
 * Checks two rules of the Common library that the API controllers depend on. The Encryption type
 * must round-trip a value only under its own password and salt. OData query options must be
 * validated before the query runs, so malformed or unsupported options come back as 400 with an
 * error code in the JSON body. The tests use the TestApi helpers Get and Sql.
 */
using Common.Utils;
using System.Net;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>The Common library's rules that the controllers rest on.</summary>
    public class CommonTests : TestApi
    {
        [Fact]
        public void EncryptionDecryptsWhatItEncryptsAndOnlyWithItsKey()
        {
            var encryption = new Encryption("<ENCRYPTION_PASSWORD>", "<ENCRYPTION_SALT>");
            string secret = encryption.Encrypt("Touch#2026");

            Assert.NotEqual("Touch#2026", secret);
            Assert.Equal("Touch#2026", encryption.Decrypt(secret));
            // A stored ciphertext must also decrypt to the same text. This shows that the key is
            // derived the same way from password and salt on every run, not only within this
            // instance.
            Assert.Equal("Touch#2026", encryption.Decrypt("7LDhyXpt+cc5wamit69Ruw=="));
            // Same salt but a different password: decryption must throw, not return other text.
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => new Encryption("other", "<ENCRYPTION_SALT>").Decrypt(secret));
        }

        /// <summary>
        /// Malformed values and unknown property names in the standard options answer code 200. An
        /// unknown option, or an option that an endpoint does not accept at all (such as paging on
        /// ReceiptSummary), answers 202.
        /// </summary>
        [Theory]
        [InlineData("OnlineAppointmentTypes?$skip=-1", "200")]
        [InlineData("OnlineAppointmentTypes?$top=x", "200")]
        [InlineData("OnlineAppointmentTypes?$select=NOPE", "200")]
        [InlineData("OnlineAppointmentTypes?$filter=NOPE eq 1", "200")]
        [InlineData("OnlineAppointmentTypes?$orderby=NOPE", "200")]
        [InlineData("OnlineAppointmentTypes?$bogus=1", "202")]
        [InlineData("ReceiptSummary?dateFrom=2020-01-01&dateTo=2030-01-01&$skip=0", "202")]
        public void QueryOptionsThatDoNotFitTheResultAre400(string url, string code)
        {
            var response = Get(url);

            Assert.Equal(HttpStatusCode.BadRequest, response.Status);
            Assert.Equal(code, (string)response.Body["error"]["code"]);
        }

        [Fact]
        public void ValidQueryOptionsReachTheResult()
        {
            Sql("INSERT INTO APPOINTMENT_TYPES (IDENTIFIER, DESCRIPTION, ONLINE_APP) VALUES ('A', 'Eye test', 1), ('B', 'Contacts', 1), ('C', 'Hidden', 0);");

            var response = Get("OnlineAppointmentTypes?$filter=IDENTIFIER ne 'A'&$orderby=IDENTIFIER desc&$select=IDENTIFIER&$skip=0&$top=5");

            Assert.Equal(HttpStatusCode.OK, response.Status);
            Assert.Equal("B", (string)Assert.Single(response.Body["value"])["IDENTIFIER"]);
        }
    }
}
