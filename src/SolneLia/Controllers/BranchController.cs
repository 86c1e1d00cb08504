/*
 * Handles PATCH/MERGE on one branch. The user is authenticated for module "001" with update
 * rights, then the request is rejected if the body is missing or the row is locked. Next, the
 * entity is copied into a BranchModel, the delta is applied, only the changed fields are
 * validated, and the result is copied back and saved through the base save path.
 */
#region

using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

#endregion

namespace SolneLia.Controllers
{
    public class BranchController : BaseODataController
    {
        // PATCH single
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<BranchModel> delta)
        {
            AuthenticateUser("001", HttpMethodType.Update);

            #region Validation

            if (RequestIsInvalid(delta))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            // Runs before the entity is loaded, so a locked row returns 409 without being read.
            await CheckRecordIsLockedAsync("BRANCH", key).ConfigureAwait(false);

            #endregion

            #region Get Entity

            BRANCH entity = await db.BRANCHes.FindAsync(new object[] { key }).ConfigureAwait(false);

            if (entity == null)
            {
                return NotFound();
            }

            #endregion

            #region Model Mapping

            // The model starts as a copy of the stored values, so fields absent from the delta
            // keep their current values when copied back.
            BranchModel model = new BranchModel
            {
                ABN = entity.ABN,

                ADDRESS = entity.ADDRESS,

                BUSINESS_PROVIDER_NUMBER = entity.BUSINESS_PROVIDER_NUMBER,

                EMAIL = entity.EMAIL,

                FAX = entity.FAX,

                NAME = entity.NAME,

                PHONE = entity.PHONE,

                POSTCODE = entity.POSTCODE,

                STATE = entity.STATE,

                SUBURB = entity.SUBURB,

                WEBSITE = entity.WEBSITE
            };

            #endregion

            #region Model Updates

            delta.Patch(model);

            // Passing the changed names means NAME is validated only when the patch touches it.
            if (!ModelIsValid(model, delta?.GetChangedPropertyNames()))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            entity.ABN = model.ABN;

            entity.ADDRESS = model.ADDRESS;

            entity.BUSINESS_PROVIDER_NUMBER = model.BUSINESS_PROVIDER_NUMBER;

            entity.EMAIL = model.EMAIL;

            entity.FAX = model.FAX;

            entity.NAME = model.NAME;

            entity.PHONE = model.PHONE;

            entity.POSTCODE = model.POSTCODE;

            entity.STATE = model.STATE;

            entity.SUBURB = model.SUBURB;

            entity.WEBSITE = model.WEBSITE;

            #endregion

            #region Finish up
            // Save errors come back as 400, and a concurrency failure on a deleted branch comes
            // back as 404.
            return await SaveChangesAsync(key, entity, HttpMethodType.Update).ConfigureAwait(false);

            #endregion
        }

        #region Private Methods
        private bool ModelIsValid(BranchModel model, IEnumerable<string> changedPropertyNames)
        {
            #region Name
            if (ValueIsMissing("NAME", model.NAME, changedPropertyNames)) { return false; };
            #endregion

            return true;
        }
        #endregion

        #region Check record exists
        /// <summary>
        /// Lets the base save path return 404 when the branch has disappeared.
        /// </summary>
        internal override bool ResourceExists(long key)
        { 
            return db.BRANCHes.Any(e => e.ID == key);
        }
        #endregion

        #region Get record id for return method
        internal override long GetRecordId(object record) 
        { 
            return (record as BRANCH).ID; 
        }
        #endregion
    }
}
