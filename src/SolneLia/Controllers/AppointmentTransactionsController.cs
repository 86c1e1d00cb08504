/*
 * Serves appointment transactions over OData, both as a queryable collection and by key, with each
 * row projected into a model that carries the linked optometrist's user ID.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;
using System;

namespace SolneLia.Controllers
{
    public class AppointmentTransactionsController : BaseODataController
    {
        public IQueryable<AppointmentTransactionsModel> GetAppointmentTransactions()
        {
            // The access check runs before the deferred query is composed, and OData's query
            // options narrow that query later.
            AuthenticateUser("049",HttpMethodType.Get);
            // A left join keeps transactions with no matching user, and the cast to long? below
            // makes their OPTOMETRIST_ID null.
            return from at in db.APPOINTMENT_TRANSACTIONS
                   join u in db.USERS on at.OPTOM_IDENTIFIER equals u.IDENTIFIER into optomsLJ
                   from oLJ in optomsLJ.DefaultIfEmpty()
                   select new AppointmentTransactionsModel
                   {
                       ID = at.ID,
                       APPOINTMENT_COMMENTS = at.APPOINTMENT_COMMENTS,
                       APPOINTMENT_ID = at.APPOINTMENT_ID,
                       BRANCH_IDENTIFIER = at.BRANCH_IDENTIFIER,
                       DESCRIPTION = at.DESCRIPTION,
                       DURATION = at.DURATION,
                       FINISH_TIME = at.FINISH_TIME,
                       OPTOMETRIST_ID = (long?)oLJ.ID,
                       START_TIME = at.START_TIME,
                       STATUS_ID = at.APP_PROGRESS,
                       TRANSACTION = at.TRANSACTION,
                   };
        }

        public SingleResult<AppointmentTransactionsModel> Get([FromODataUri] long key)
        {
            // Reuses the collection query, so the same access check and join apply; SingleResult
            // lets OData answer not found when no ID matches.
            return SingleResult.Create(GetAppointmentTransactions().Where(e => e.ID.Equals(key)));
        }
    }
}
