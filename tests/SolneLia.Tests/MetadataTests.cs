/*
 * Checks that $metadata lists every entity set registered in WebApiConfig.cs. It reads that file
 * from the test output folder, extracts each builder.EntitySet name with a regex, and looks for
 * each one in the reply.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SolneLia.Tests
{
    public class MetadataTests : TestApi
    {
        [Fact]
        public void MetadataListsEveryRegisteredEntitySet()
        {
            string config = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WebApiConfig.cs"));
            var registered = Regex.Matches(config, @"builder\.EntitySet<[\w.]+>\(""(\w+)""\)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

            var response = Client.GetAsync("$metadata").Result;
            string metadata = response.Content.ReadAsStringAsync().Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The fixed count guards the regex: if it stopped matching, Assert.All would pass on
            // an empty list.
            Assert.Equal(96, registered.Count);
            Assert.All(registered, set => Assert.Contains("<EntitySet Name=\"" + set + "\"", metadata));
        }
    }
}
