/*
 * Returns the examinations list as a queryable, but only after the caller is checked for a GET
 * request.
 */
namespace SolneLia.Controllers
{
    public partial class ExaminationsController : BaseODataController
    {
        public System.Linq.IQueryable<SolneLia.Models.ExaminationsModel> GetExaminations()
        {
            // Runs before any data is requested.
            AuthenticateUser("002", Common.Utils.Http.HttpMethodType.GET);

            return GetExaminationsData();
        }
    }
}
