using Microsoft.AspNet.OData.Routing;
using SolneLia.Models;
using SolneLia.Utils;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Controllers are classes that respond to external requests, perform operations on the data model, select views to render to the browser, and return responses to the client
    /// </summary>
    /// <remarks><see href="https://docs.microsoft.com/en-us/aspnet/mvc/overview/older-versions-1/controllers-and-routing/aspnet-mvc-controllers-overview-cs">In-Depth Information</see></remarks>
    public class PatientDocumentsController : Microsoft.AspNet.OData.ODataController
    {
        public async Task<IHttpActionResult> Post(PatientDocumentModel model)
        {

            return Ok();
        }
    }
}
