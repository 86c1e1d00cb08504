/*
 * Runs once at application start to set up Web API and OData, MVC areas, routes and global
 * filters, and to stop MVC and Web Pages from sending their version headers.
 */
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace SolneLia
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            // Web API is set up before MVC routes, so its routes sit first in the shared route
            // table and are tried first.
            GlobalConfiguration.Configure(WebApiConfig.Register);

            AreaRegistration.RegisterAllAreas();
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            MvcHandler.DisableMvcResponseHeader = true;
            System.Web.WebPages.WebPageHttpHandler.DisableWebPagesResponseHeader = true;
        }
    }
}
