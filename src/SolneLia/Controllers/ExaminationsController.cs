/*
 * Answers an OData read of one examination by filtering the examinations query on the key taken
 * from the URI.
 */
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public partial class ExaminationsController : BaseODataController
    {
        public SingleResult<ExaminationsModel> Get([FromODataUri] long key)
        {
            // The filtered query is passed on unexecuted, and SingleResult expects it to match at
            // most one row.
            return SingleResult.Create(
                GetExaminations().Where(p => p.ID.Equals(key))
                );
        }
    }
}
