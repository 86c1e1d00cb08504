/*
 * Exposes patient categories as a read-only OData source. The collection query checks the caller's
 * access under code "047" and projects each category row to a model. The keyed lookup filters that
 * same query, so it runs the same check and projection.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    public class PatientCategoriesController : BaseODataController
    {
        public IQueryable<PatientCategoriesModel> GetPatientCategories()
        {
            this.AuthenticateUser("047", HttpMethodType.Get);

            return db.PATIENT_CATEGORIES.Select(pc => new PatientCategoriesModel
            {
                ID = pc.ID,
                IDENTIFIER = pc.IDENTIFIER,
                NAME = pc.NAME
            });
        }

        public SingleResult<PatientCategoriesModel> Get([FromODataUri] long key)
        {
            var category = this.GetPatientCategories().Where(pc => pc.ID.Equals(key));
            // The filter stays part of the query, so only the row whose ID equals the key is
            // fetched.
            return SingleResult.Create(category);
        }
    }
}
