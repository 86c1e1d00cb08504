using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Controllers are classes that respond to external requests, perform operations on the data model, select views to render to the browser, and return responses to the client
    /// </summary>
    /// <remarks><see href="https://docs.microsoft.com/en-us/aspnet/mvc/overview/older-versions-1/controllers-and-routing/aspnet-mvc-controllers-overview-cs">In-Depth Information</see></remarks>
    public partial class PatientInvoicesController : BaseODataController
    {
        /// <summary>
        /// Get a specific patient invoice by ID
        /// </summary>
        /// <route>/ODataRoutePrefix/GetPatientInvoices(id)</route>
        /// <response code="200">OK - Request has succeeded.</response>
        public SingleResult<PatientInvoicesModel> Get([FromODataUri] long key)
        {
            // Filtering on top of GetPatientInvoices keeps whatever checks and filters that query
            // applies. An unknown key gives an empty SingleResult.
            return SingleResult.Create(GetPatientInvoices().Where(pi => pi.ID.Equals(key)));
        }
    }
}
