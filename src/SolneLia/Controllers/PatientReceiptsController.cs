/*
 * Adds a keyed lookup that narrows GetPatientReceipts to the row whose ID equals the key and wraps
 * it as a single OData result.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    public partial class PatientReceiptsController : BaseODataController
    {
        public SingleResult<PatientReceiptsModel> Get([FromODataUri] long key)
        {
            var patientReceipts = this.GetPatientReceipts().Where(e => e.ID.Equals(key));
            return SingleResult.Create(patientReceipts);
        }
    }
}
