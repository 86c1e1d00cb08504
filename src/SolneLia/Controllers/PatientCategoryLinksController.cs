/*
 * Lists patient–category links under access code "048". It joins each link to its category on
 * IDENTIFIER so the result carries the category's ID instead of the identifier. Because the join
 * is inner, a link whose IDENTIFIER matches no category is left out.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    public class PatientCategoryLinksController : BaseODataController
    {
        public IQueryable<PatientCategoryLinksModel> GetPatientCategoryLinks()
        {
            this.AuthenticateUser("048", HttpMethodType.Get);

            return db.PATIENT_CATEGORIES_LINK.Join(db.PATIENT_CATEGORIES,
                p => p.IDENTIFIER,
                pc => pc.IDENTIFIER,
                (p, pc) => new PatientCategoryLinksModel
                {
                    ID = p.ID,
                    DATE_ADDED = p.DATE_ADDED,
                    DATE_EDITED = p.DATE_EDITED,
                    PATIENT_ID = p.PATIENT_ID ?? 0,
                    PATIENT_CATEGORY_ID = pc.ID,
                    USER_ADDED = p.USER_ADDED,
                    USER_EDITED = p.USER_EDITED
                });
        }

        public IQueryable<PatientCategoryLinksModel> Get([FromODataUri] long key)
        {
            // The key is matched against PATIENT_ID, not the link ID, so this returns every link
            // of one patient rather than a single link.
            return GetPatientCategoryLinks().Where(pi => pi.PATIENT_ID.Equals(key));
        }
    }
}
