/*
 * Answers GET with a fixed description of the API, adding the program version read from the first
 * database settings row. Authentication runs first, and a failed version lookup leaves "?" in
 * place.
 */
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Newtonsoft.Json;
using SolneLia.Utils;
using SolneLia.Models;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Common.Utils.Http;

namespace SolneLia.Controllers
{
    public class StaticReferenceController : BaseODataController
    {
        public StaticReferenceModel Get()
        {
            this.AuthenticateUser("000", HttpMethodType.GET);

            string programVersion = "?";
            try
            {
                // An empty settings table makes FirstOrDefault return null, so reading
                // PROGRAM_VERSION throws and the catch keeps "?".
                programVersion = db.DBSETTINGS.FirstOrDefault().PROGRAM_VERSION;
            }
            catch
            {
                //  ignore
            }


            // API_VERSION formats to "2.12.19"; the other fields besides OT_VERSION are constants.
            return new StaticReferenceModel()
            {
                NAME = "Lanlazo Touch API",
                API_VERSION = string.Format("{0}.{1}.{2}", (short)2, (short)12, (short)19),
                OT_VERSION = programVersion,
                MIN_OT_VERSION = "4.0.0",
                PUBLISHER = "Example Vendor Co"
            };
        }
        
    }
}
