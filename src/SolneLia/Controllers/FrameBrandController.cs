/*
 * Handles OData create and update requests for frame brand records, each tied to a supplier. Post
 * authenticates, validates the incoming model, checks the related supplier's lock, copies the
 * model onto a new entity and saves it. Put loads the stored entity, rebuilds a model from it,
 * applies the delta and re-validates, then writes back only the DOWNLOAD flag and the edit stamps.
 * ModelIsValidAsync normalises IDENTIFIER in place, so it must run before TransferAsync copies
 * that value. The two overrides at the end let the base controller find records by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.OData;

namespace SolneLia.Controllers
{
    using Models;
    using Common.Utils.Http;

    public class FrameBrandController : BaseODataController
    {
        public async Task<IHttpActionResult> Post(FrameBrandModel model)
        {
            AuthenticateUser("020", HttpMethodType.Post);

            if (RequestIsInvalid(model))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            if (!await ModelIsValidAsync(model).ConfigureAwait(false))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            // check related supplier record
            var supplierId = (await db.SUPPLIERs.FindAsync(model.SUPPLIER_ID).ConfigureAwait(false))?.ID ?? 0;
            if (!supplierId.Equals(0))
                await CheckRecordIsLockedAsync("SUPPLIER", supplierId, "related Supplier").ConfigureAwait(false);

            var frameBrand = new FRAMEBRAND();
            // Also resolves SUPPLIER_ID to the supplier's IDENTIFIER, which the entity stores in
            // place of the numeric id.
            await TransferAsync(model, frameBrand, HttpMethodType.Post).ConfigureAwait(false);

            db.FRAMEBRANDS.Add(frameBrand);
            // The new entity has no assigned key yet, so 0 is passed.
            return await SaveChangesAsync(0, frameBrand, HttpMethodType.Post).ConfigureAwait(false);
        }

        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<FrameBrandModel> delta)
        {
            AuthenticateUser("020", HttpMethodType.Put);

            if (RequestIsInvalid(delta))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            var frameBrand = await db.FRAMEBRANDS.FindAsync(key).ConfigureAwait(false);
            if (frameBrand == null) return NotFound();
            // Existence is checked first, so an unknown key returns NotFound before any lock
            // lookup.
            await CheckRecordIsLockedAsync("FRAMEBRANDS", key).ConfigureAwait(false);

            // check related supplier record lock
            var supplierId = db.SUPPLIERs.Where(s =>
                s.IDENTIFIER.Equals(frameBrand.SUPPLIER_IDENTIFIER)).FirstOrDefault()?.ID ?? 0;
            if (!supplierId.Equals(0))
                await CheckRecordIsLockedAsync("SUPPLIER", supplierId, "related Supplier").ConfigureAwait(false);

            var frameBrandModel = Transfer(frameBrand);
            // Delta.Put copies the request's values onto the model built from the stored row, and
            // properties the request leaves out are reset to their defaults.
            delta.Put(frameBrandModel);
         
            // validate the model
            if (!await ModelIsValidAsync(frameBrandModel, null, key).ConfigureAwait(false))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            // For Put, only DOWNLOAD and the edit stamps are written back, so changes to
            // IDENTIFIER or SUPPLIER_ID in the delta never reach the entity.
            await TransferAsync(frameBrandModel, frameBrand, HttpMethodType.Put).ConfigureAwait(false);

            return await SaveChangesAsync(key, frameBrand, HttpMethodType.Put).ConfigureAwait(false);
        }

        private async Task<bool> ModelIsValidAsync(FrameBrandModel model,
            IEnumerable<string> changedPropertyNames = null, long key = 0)
        {
            string identifier = null;

            // All checks run only on creation, when key is 0.
            if (key.Equals(0))
            {
                if (ValueIsMissing("SUPPLIER_ID", model.SUPPLIER_ID, changedPropertyNames))
                    return false;
                
                // for this relation SUPPLIER_ID must be valid
                identifier = (await db.SUPPLIERs.FindAsync((long)model.SUPPLIER_ID).ConfigureAwait(false))?.IDENTIFIER;
                if (ValueIsNotFound("SUPPLIER_ID",identifier != null, changedPropertyNames))
                    return false;
            
                if (ValueIsMissing("IDENTIFIER", model.IDENTIFIER, changedPropertyNames))
                    return false;
                
                // force upper case
                model.IDENTIFIER = model.IDENTIFIER.Trim().ToUpper();
             
                // Uniqueness is per supplier, so the same identifier under another supplier is
                // allowed. A row with a null SUPPLIER_IDENTIFIER compares as empty text, so it
                // never matches a found supplier's identifier.
                if (ValueExists("IDENTIFIER", (db.FRAMEBRANDS.Any(u => u.IDENTIFIER.Equals(model.IDENTIFIER)
                    && (u.SUPPLIER_IDENTIFIER ?? "").Equals(identifier))), changedPropertyNames))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds a model from a stored entity by finding the supplier whose IDENTIFIER matches.
        /// SUPPLIER_ID is null when no supplier matches, and a null DOWNLOAD becomes its type's
        /// default.
        /// </summary>
        private FrameBrandModel Transfer(FRAMEBRAND frameBrand)
        {
            var frameBrandModel = new FrameBrandModel
            {
                IDENTIFIER = frameBrand.IDENTIFIER,
                SUPPLIER_ID = db.SUPPLIERs.Where(s => 
                    s.IDENTIFIER.Equals(frameBrand.SUPPLIER_IDENTIFIER))?.FirstOrDefault()?.ID,
                DOWNLOAD = frameBrand.DOWNLOAD.GetValueOrDefault()
            };
        
            return frameBrandModel;
        }
        
        private async Task TransferAsync(FrameBrandModel frameBrandModel, FRAMEBRAND frameBrand, HttpMethodType method)
        {
            // Creation sets the added stamps, clears the edited ones, starts CATALOGUE as false
            // and sets IDENTIFIER and supplier; none of these are written on update.
            if (method.Equals(HttpMethodType.Post))
            {
                frameBrand.DATE_ADDED = BaseODataController.GetLanlazoAddEditDate(); 
                frameBrand.USER_ADDED = Username;

                frameBrand.USER_EDITED = null;
                frameBrand.DATE_EDITED = null;

                frameBrand.CATALOGUE = false;

                frameBrand.IDENTIFIER = frameBrandModel.IDENTIFIER;
                frameBrand.SUPPLIER_IDENTIFIER = (await db.SUPPLIERs.FindAsync((long)frameBrandModel.SUPPLIER_ID).ConfigureAwait(false))?.IDENTIFIER;
            }
            else
            {
                // The edited date is taken from the local clock and formatted with milliseconds.
                frameBrand.DATE_EDITED = Common.Utils.Formats.FormatDate(DateTime.Now, Common.Utils.Formats.DateWithMilliseconds);
                frameBrand.USER_EDITED = Username;
            }
        
            frameBrand.DOWNLOAD = frameBrandModel.DOWNLOAD;
        }
        
        /// <summary>
        /// Override for the base controller that reports whether a frame brand row has the given
        /// key.
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            return db.FRAMEBRANDS.Any(e => e.ID == key);
        }

        /// <summary>
        /// The record must be a FRAMEBRAND; any other type throws an InvalidCastException.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            return ((FRAMEBRAND)record).ID;
        }
    }
}
