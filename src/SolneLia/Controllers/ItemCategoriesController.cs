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
    public class ItemCategoriesController : BaseODataController
    {
        /// <summary>
        /// Get a list of item categories
        /// </summary>
        /// <route>/ODataRoutePrefix/GetItemCategories</route>
        /// <returns>Returns a list of ItemCategoriesModel</returns>
        /// <remarks>
        /// <see href="https://docs.microsoft.com/en-us/aspnet/web-api/overview/web-api-routing-and-actions/attribute-routing-in-web-api-2#configuring-route-constraints">Configuring route constraints</see>
        /// </remarks>
        /// <response code="200">OK - Request has succeeded.</response>
        public IQueryable<ItemCategoriesModel> GetItemCategories()
        {
            // This check runs before the query is built, so the IQueryable is only handed back
            // after the "008" Get check.
            AuthenticateUser("008", Common.Utils.Http.HttpMethodType.Get);

            // Categories with a null or empty IDENTIFIER are left out. Null flags become false so
            // the model always holds a plain bool. The query runs later, when the result is
            // enumerated.
            return db.ITEMCATEGORies
                .Where(ic => !string.IsNullOrEmpty(ic.IDENTIFIER))
                .Select(ic => new ItemCategoriesModel()
                {
                    ID = ic.ID,
                    IDENTIFIER = ic.IDENTIFIER,
                    NAME = ic.NAME,
                    IS_CONSULTATION = ic.IS_CONSULTATION ?? false,
                    IS_GST = ic.IS_GST ?? false
                });
        }

        /// <summary>
        /// Get a specific item category by ID
        /// </summary>
        /// <route>/ODataRoutePrefix/GetItemCategories(id)</route>
        /// <response code="200">OK - Request has succeeded.</response>
        public SingleResult<ItemCategoriesModel> Get([FromODataUri] long key)
        {
            // This builds on GetItemCategories, so it gets the same user check and IDENTIFIER
            // filter. An excluded or unknown key gives an empty SingleResult.
            return SingleResult.Create(GetItemCategories().Where(i => i.ID.Equals(key)));
        }
    }
}
