/*
 * Creates and edits links between a patient and a patient category through OData POST, PUT and
 * PATCH. All three verbs go through ProcessRequest, which checks access under code "048",
 * validates a model, copies it onto a PATIENT_CATEGORIES_LINK entity and passes that to
 * SaveChangesAsync. ModelIsValidAsync stores the looked-up category in the category field and
 * Transfer reads its IDENTIFIER from there, so validation must run before Transfer within a
 * request. A link stores the category's IDENTIFIER rather than its ID, so Transform maps it back
 * to an ID before an existing link is edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using SolneLia.Models;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
    public class PatientCategoryLinkController : BaseODataController
    {
        /// <summary>
        /// Written by ModelIsValidAsync and read by Transfer, so it holds the category of the
        /// request being processed.
        /// </summary>
        private PATIENT_CATEGORIES category;

        public async Task<IHttpActionResult> Post(PatientCategoryLinkModel model)
        {
            // A new record has no key yet, so 0 and a null delta are passed and only the full
            // model is used.
            return await ProcessRequest(0, null, model, HttpMethodType.Post)
                .ConfigureAwait(false);
        }

        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<PatientCategoryLinkModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put)
                .ConfigureAwait(false);
        }

        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<PatientCategoryLinkModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch)
                .ConfigureAwait(false);
        }

        private async Task<IHttpActionResult> ProcessRequest(long key,
            Delta<PatientCategoryLinkModel> delta, PatientCategoryLinkModel model, HttpMethodType method)
        {
            this.AuthenticateUser("048", method);

            var patientCategoryLink = new PATIENT_CATEGORIES_LINK();

            switch (method)
            {
                case HttpMethodType.Post:
                    if (RequestIsInvalid(model))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    if (!await ModelIsValidAsync(model, null).ConfigureAwait(false))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    Transfer(model, patientCategoryLink, method);
                    db.PATIENT_CATEGORIES_LINK.Add(patientCategoryLink);
                    break;

                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    db.Configuration.LazyLoadingEnabled = true;

                    // The lock check comes before the lookup, so it runs even for a key that turns
                    // out not to exist.
                    await CheckRecordIsLockedAsync("PATIENT_CATEGORIES_LINK", key).ConfigureAwait(false);
                    patientCategoryLink = await db.PATIENT_CATEGORIES_LINK.FindAsync(key)
                        .ConfigureAwait(false);
                    if (patientCategoryLink == null)
                        return NotFound();

                    // The stored link is turned back into a model so the delta can be applied over
                    // its current values; Delta.Put resets properties the request did not send,
                    // while Delta.Patch changes only those it did.
                    model = Transform(patientCategoryLink);
                    if (method == HttpMethodType.Put)
                        delta.Put(model);
                    else
                        delta.Patch(model);

                    // The names of the properties the delta changed are handed on to the missing
                    // and not-found checks.
                    if (!await ModelIsValidAsync(model, delta?.GetChangedPropertyNames()).ConfigureAwait(false))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    Transfer(model, patientCategoryLink, method);
                    break;
            }

            // Both branches meet here; for POST the key passed on is still 0.
            return await SaveChangesAsync(key, patientCategoryLink, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Stops at the first failed check and returns false; the caller then throws a BadRequest
        /// built from the error field.
        /// </summary>
        private async Task<bool> ModelIsValidAsync(PatientCategoryLinkModel model,
            IEnumerable<string> changedPropertyNames)
        {
            if (RequestIsInvalid(model))
                return false;

            // PATIENT_ID is a number converted to text here, so a value of 0 reaches the check as
            // "0".
            if (ValueIsMissing("PATIENT_ID", model.PATIENT_ID.ToString(), changedPropertyNames))
                return false;
            if (ValueIsNotFound("PATIENT_ID", db.PATIENTs.Any(p => p.ID.Equals(model.PATIENT_ID)),
                changedPropertyNames))
                return false;

            if (ValueIsMissing("PATIENT_CATEGORY_ID", model.PATIENT_CATEGORY_ID, changedPropertyNames))
                return false;
            // Looked up by primary key and kept in the field, because Transfer later copies its
            // IDENTIFIER onto the link.
            category = await db.PATIENT_CATEGORIES.FindAsync(model.PATIENT_CATEGORY_ID).ConfigureAwait(false);
            if (ValueIsNotFound("PATIENT_CATEGORY_ID", category != null, changedPropertyNames))
                return false;

            // A stored link counts as a duplicate when its patient and IDENTIFIER both match; a
            // stored null PATIENT_ID is compared as 0.
            if (db.PATIENT_CATEGORIES_LINK.Any(pcl =>
                (pcl.PATIENT_ID ?? 0).Equals(model.PATIENT_ID) && pcl.IDENTIFIER.Equals(category.IDENTIFIER)))
            {
                error = new ErrorMessageLocal
                {
                    Code = "885",
                    Message = "The Patient is already linked to the Patient Category"
                };
                return false;
            }

            return true;
        }

        private PatientCategoryLinkModel Transform(PATIENT_CATEGORIES_LINK patientCategoryLink)
        {
            // The link holds only the category IDENTIFIER, so the ID is found by looking that up;
            // when no category has it the ID becomes 0, and a null PATIENT_ID also becomes 0.
            return new PatientCategoryLinkModel
            {
                PATIENT_CATEGORY_ID = db.PATIENT_CATEGORIES.FirstOrDefault(pc =>
                    pc.IDENTIFIER == patientCategoryLink.IDENTIFIER)?.ID ?? 0,
                PATIENT_ID = patientCategoryLink.PATIENT_ID ?? 0
            };
        }

        private void Transfer(PatientCategoryLinkModel patientCategoryLinkModel,
            PATIENT_CATEGORIES_LINK patientCategoryLink, HttpMethodType method)
        {
            // POST fills the creation fields and clears the edit fields; PUT and PATCH set only
            // the edit fields, so the creation values stay as stored.
            if (method.Equals(HttpMethodType.Post))
            {
                patientCategoryLink.DATE_ADDED = GetLanlazoAddEditDate();
                patientCategoryLink.USER_ADDED = Username;
                patientCategoryLink.USER_EDITED = null;
                patientCategoryLink.DATE_EDITED = null;
            }
            else
            {
                patientCategoryLink.DATE_EDITED = GetLanlazoAddEditDate();
                patientCategoryLink.USER_EDITED = Username;
            }

            patientCategoryLink.PATIENT_ID = patientCategoryLinkModel.PATIENT_ID;
            // Needs category to have been set by ModelIsValidAsync earlier in the same request.
            patientCategoryLink.IDENTIFIER = this.category.IDENTIFIER;
        }

        internal override bool ResourceExists(long key)
        {
            return db.PATIENT_CATEGORIES_LINK.Any(e => e.ID == key);
        }

        internal override long GetRecordId(object record)
        {
            // The cast is unchecked, so the record must be a PATIENT_CATEGORIES_LINK.
            return ((PATIENT_CATEGORIES_LINK) record).ID;
        }
    }
}
