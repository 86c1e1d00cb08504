/*
 * Exposes online-bookable appointment types over OData. The collection action keeps only
 * APPOINTMENT_TYPES rows whose ONLINE_APP flag is true and projects them to
 * OnlineAppointmentTypesModel. The single-key action reuses that action, so both paths share the
 * same authentication call and filter. Paging is capped at Limits.MAX_EXPORT_ROWS.
 */
using Common.Data;
using SolneLia.Models;
using SolneLia.Utils;
using SolneLia.Utils.Http;
using System;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;

namespace SolneLia.Controllers
{
    public class OnlineAppointmentTypesController : BaseODataController
    {
        [HttpGet]
        [ODataRoute]
        [CustomODataQueryOptions]
        [CustomSkip]
        [CustomTop]
        [CustomSelect]
        [CustomFilter]
        [CustomOrderBy]
        [EnableQuery(PageSize = Limits.MAX_EXPORT_ROWS)]
        public IQueryable<OnlineAppointmentTypesModel> GetOnlineAppointmentTypes()
        {
            AuthenticateUser("010", HttpMethodType.Get);

            // A null ONLINE_APP counts as false, so only rows explicitly flagged true appear. The
            // projection is returned unexecuted, so the OData options compose onto it.
            return db.APPOINTMENT_TYPES.Where(appointmentType => appointmentType.ONLINE_APP ?? false)
                                       .Select(appointmentType => new OnlineAppointmentTypesModel()
                                       {
                                           ID = appointmentType.ID,
                                           IDENTIFIER = appointmentType.IDENTIFIER,
                                           DESCRIPTION = appointmentType.DESCRIPTION,
                                           DEFAULT_DURATION = (int?)appointmentType.DEFAULT_DURATION
                                       });
        }

        [CustomSkip]
        [CustomTop]
        [CustomSelect]
        [CustomFilter]
        [CustomOrderBy]
        [EnableQuery(PageSize = Limits.MAX_EXPORT_ROWS)]
        public SingleResult<OnlineAppointmentTypesModel> Get([FromODataUri] long key)
        {
            // A key that exists but is not flagged online yields an empty SingleResult, because
            // the lookup goes through the filtered collection query.
            return SingleResult.Create(GetOnlineAppointmentTypes().Where(at => at.ID.Equals(key)));
        }
    }
}
