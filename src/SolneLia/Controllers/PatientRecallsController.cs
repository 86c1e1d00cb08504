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
    public partial class PatientRecallsController : BaseODataController
    {
        /// <summary>
        ///  Gets a specific Patient Recall by ID
        /// </summary>
        public SingleResult<PatientRecallsModel> Get([FromODataUri] long key)
        {
            // This reuses the list query with DateTime.MaxValue as its date argument, then narrows
            // it to the one ID.
            return SingleResult.Create(GetPatientRecalls(DateTime.MaxValue).Where(e => e.ID.Equals(key)));
        }

        /// <summary>
        /// Get a list of patient recall records which have been sent
        /// </summary>
        /// <route>/ODataRoutePrefix/PatientRecalls/Sent</route>
        /// <returns> Returns a list of SentRecallsModel </returns>
        /// <response code="200">OK - Request has succeeded.</response>
        [HttpGet]
        public IQueryable<SentRecallsModel> Sent()
        {
            // The user check runs before the query is returned.
            AuthenticateUser("035", Common.Utils.Http.HttpMethodType.Get);

            // The inner join drops patient recalls with no RECALLS row matching RECALLIDENT. If
            // several RECALLS rows share that IDENTIFIER, the same patient recall appears once per
            // match. Only rows with DATE_SENT set are kept, ordered by ID.
            return from pr in db.PATIENT_RECALLS
                   join r in db.RECALLS on pr.RECALLIDENT equals r.IDENTIFIER
                   where pr.DATE_SENT.HasValue
                   orderby pr.ID ascending
                   select new SentRecallsModel()
                   {
                       // Every field comes from the patient recall except DESCRIPTION, which comes
                       // from the joined recall. NOMONTHS is cast to int? to fit NO_MONTHS.
                       ID = pr.ID,
                       DATE_ADDED = pr.DATE_ADDED,
                       DATE_EDITED = pr.DATE_EDITED,
                       USER_ADDED = pr.USER_ADDED,
                       USER_EDITED = pr.USER_EDITED,
                       BRANCH_IDENTIFIER = pr.BRANCH_IDENTIFIER,
                       DATE_RUN = pr.DATE_RUN,
                       DATE_SENT = pr.DATE_SENT,
                       DESCRIPTION = r.DESCRIPTION,
                       IDENTIFIER = pr.RECALLIDENT,
                       NO_MONTHS = (int?)pr.NOMONTHS,
                       PATIENT_ID = pr.PATIENTID,
                       RECALL_COMMENT = pr.RECALL_COMMENT,
                       RECALL_TYPE = pr.RECALL_TYPE,
                       SENT_VIA = pr.SENT_VIA,
                       SUB_RECALL_ID = pr.SUB_RECALL_ID
                   };
        }
    }
}
