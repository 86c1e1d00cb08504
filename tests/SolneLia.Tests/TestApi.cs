/*
 * Builds a fresh fixture for each test: a temp folder holding a SQLite database built from the
 * schema and seed scripts, plus the service's real Web API configuration hosted in memory. An
 * HttpClient sending Basic credentials reaches that host. Tests use Sql to seed and inspect rows,
 * LogIn to switch credentials, Send and Get to call the API and parse JSON, and Error to check
 * OData error bodies. Tests run one at a time because DataDirectory is set for the whole
 * AppDomain. Dispose releases the client, server and pooled connections before deleting the
 * folder.
 */
using SolneLia;
using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolneLia.Tests
{
    /// <summary>
    /// Each test gets a fresh SQLite database from the schema script and the seed, and the service in memory:
    /// an HttpServer over the real WebApiConfig.Register, called as the seeded API user.
    /// </summary>
    public abstract class TestApi : IDisposable
    {
        /// <summary>
        /// Relative URLs passed to Send resolve against this base.
        /// </summary>
        protected const string Root = "http://localhost/LanlazoTouch/OData4/";
        /// <summary>
        /// A new GUID per instance gives every test its own folder and database file.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "lanlazo-test-" + Guid.NewGuid().ToString("N"));
        private readonly HttpServer server;
        protected readonly HttpClient Client;

        protected TestApi()
        {
            Directory.CreateDirectory(directory);
            // Connection strings that use |DataDirectory| resolve to this test's folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", directory);
            string here = AppDomain.CurrentDomain.BaseDirectory;
            // The schema and seed run as one batch, in that order; opening the connection creates
            // the database file.
            Sql(File.ReadAllText(Path.Combine(here, "LanlazoTouch.sql")) + File.ReadAllText(Path.Combine(here, "seed.sql")));
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // Error details are always included, so error bodies carry the messages that Error
            // checks.
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            server = new HttpServer(config);
            Client = new HttpClient(server) { BaseAddress = new Uri(Root) };
            // Every test starts logged in as the seeded API user.
            LogIn("TOUCHAPI", "Touch#2026");
        }

        protected void LogIn(string user, string password)
        {
            // Credentials are sent as Base64 of "user:password" in UTF-8.
            Client.DefaultRequestHeaders.Authorization = user == null ? null
                : new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
        }

        /// <summary>Runs SQL on the test database; answers the first column of the first row.</summary>
        protected object Sql(string sql)
        {
            // Each call opens its own connection, so Sql can run between requests.
            using (var connection = new SQLiteConnection("data source=" + Path.Combine(directory, "LanlazoTouch.db")))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection)) { return command.ExecuteScalar(); }
            }
        }

        protected (HttpStatusCode Status, JToken Body) Send(string method, string url, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                request.Content = new StringContent(body is string text ? text : Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            HttpResponseMessage response = Client.SendAsync(request).Result;
            // Content may be null, which leaves Body null.
            string content = response.Content?.ReadAsStringAsync().Result;
            JToken json = null;
            // An empty body yields null, and text that is not JSON is kept as a plain string
            // token.
            try { json = string.IsNullOrWhiteSpace(content) ? null : JToken.Parse(content); } catch (Newtonsoft.Json.JsonReaderException) { json = content; }
            return (response.StatusCode, json);
        }

        protected (HttpStatusCode Status, JToken Body) Get(string url) => Send("GET", url);

        /// <summary>Asserts an OData error answer: its status, its code and a part of its message.</summary>
        protected static void Error(HttpStatusCode status, string code, string message, (HttpStatusCode Status, JToken Body) response)
        {
            Assert.Equal(status, response.Status);
            Assert.Equal(code, (string)response.Body["error"]["code"]);
            Assert.Contains(message, (string)response.Body["error"]["message"]);
        }

        public void Dispose()
        {
            Client.Dispose();
            server.Dispose();
            // Pooled connections keep the database file open, so they are cleared before deleting;
            // a failed delete is ignored so it does not fail the test.
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(directory, true); } catch (IOException) { }
        }
    }
}
