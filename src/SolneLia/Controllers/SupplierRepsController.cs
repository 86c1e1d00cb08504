/*
 * Serves supplier representatives over OData. SupplierRepsController reads them as a list, by key
 * or through their supplier, while SupplierRepController creates and updates them. Every write
 * goes through ProcessRequest, which authenticates, validates into the shared error field, checks
 * record locks, maps between the SUPPLIER_REP entity and the model, and ends in SaveChangesAsync.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.ErrorHandling;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System.Net;
using System.Web.Http;

namespace SolneLia.Controllers
{
	public class SupplierRepsController : BaseODataController
    {
        public IQueryable<SupplierRepsModel> GetSupplierReps()
        {
            AuthenticateUser("034", HttpMethodType.Get);
            return GetSupplierRepsData();
        }

        /// <summary>
        /// Projection shared with SuppliersController; it checks no permission itself, so each
        /// caller shown runs AuthenticateUser first.
        /// </summary>
        internal IQueryable<SupplierRepsModel> GetSupplierRepsData()
        {
            // A null RATING becomes 0, so an unrated rep reads the same as one rated 0.
            return db.SUPPLIER_REP.Select(supplierRep => new SupplierRepsModel
            {
                ID = supplierRep.ID,
                DATE_ADDED = supplierRep.DATE_ADDED,
                DATE_EDITED = supplierRep.DATE_EDITED,
                EMAIL = supplierRep.EMAIL,
                FIRST_NAME = supplierRep.FIRST_NAME,
                PHONE = supplierRep.PHONE,
                RATING = (int)(supplierRep.RATING ?? 0),
                SUPPLIER_ID = supplierRep.SUPPLIER_ID,
                SURNAME = supplierRep.SURNAME,
                USER_ADDED = supplierRep.USER_ADDED,
                USER_EDITED = supplierRep.USER_EDITED
            });
        }

        public SingleResult<SupplierRepsModel> Get([FromODataUri] long key)
        {
            var results = GetSupplierReps().Where(sr => sr.ID.Equals(key));
            return SingleResult.Create(results);
        }

        public SingleResult<SuppliersModel> GetSupplier([FromODataUri] long key)
        {
            AuthenticateUser("033", HttpMethodType.Get);
            // An unknown rep key or a rep without a supplier gives 0, which matches no supplier
            // unless one has ID 0, so the result is empty. Only the supplier permission code is
            // checked here.
            var supplierId = db.SUPPLIER_REP.Where(sr => sr.ID.Equals(key)).Select(sr => sr.SUPPLIER_ID).FirstOrDefault() ?? 0;
            
            using (var suppliersController = new SuppliersController { RequestContext = RequestContext })
            {
                var supplier = suppliersController.GetSuppliersData().Where(s => s.ID.Equals(supplierId));
                return SingleResult.Create(supplier);
            }
        }
    }

    /// <summary>
    /// Post sends a full model and no delta, while Put and Patch send a delta and no model; all
    /// three share ProcessRequest.
    /// </summary>
    public class SupplierRepController : BaseODataController
    {
        public async Task<IHttpActionResult> Post(SupplierRepModel model)
        {
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }

        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SupplierRepModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SupplierRepModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Returns false at the first failed rule; ProcessRequest then throws a BadRequest built
        /// from the error field, which the RATING branch fills in directly.
        /// </summary>
        private bool ModelIsValid(SupplierRepModel model, IEnumerable<string> changedPropertyNames)
        {
            if (ValueIsMissing("SUPPLIER_ID", model.SUPPLIER_ID, changedPropertyNames)) return false;
            if (ValueIsNotFound("SUPPLIER_ID", db.SUPPLIERs.Any(b => b.ID.Equals(model.SUPPLIER_ID.Value)), changedPropertyNames)) return false;
            // FIRST_NAME is checked with null in place of the changed-property list that the
            // SUPPLIER_ID checks receive.
            if (ValueIsMissing("FIRST_NAME", model.FIRST_NAME, null)) return false;

            // Range is 0 to 10 inclusive: 10 passes, while 11 or -1 fails.
            if (model.RATING < 0 || model.RATING > 10)
            {
	            error = Utils.ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed("RATING", null));
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// key is 0 for Post. supplierRep starts as a new entity and is replaced by the stored row
        /// on update; whichever it ends as is passed to SaveChangesAsync.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<SupplierRepModel> delta, SupplierRepModel model, HttpMethodType method)
        {
            AuthenticateUser("034", method);

            SUPPLIER_REP supplierRep = new SUPPLIER_REP();

            switch (method)
            {
                case HttpMethodType.Post:
                    if (RequestIsInvalid(model)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    if (!ModelIsValid(model, null))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    // The parent supplier's lock is checked before a rep is added to it; a null or
                    // 0 SUPPLIER_ID skips the check.
                    if(!(model.SUPPLIER_ID ?? 0).Equals(0))
                        await CheckRecordIsLockedAsync("SUPPLIER", model.SUPPLIER_ID.Value, "related Supplier").ConfigureAwait(false);

                    Transfer(model, supplierRep, method);
                    db.SUPPLIER_REP.Add(supplierRep);

                    break;
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    supplierRep = await db.SUPPLIER_REP.FindAsync(key).ConfigureAwait(false);
                    // A missing key returns 404 before any lock check.
                    if (supplierRep == null) return NotFound();

                    await CheckRecordIsLockedAsync("SUPPLIER_REP", key).ConfigureAwait(false);

                    // The lock checked is that of the supplier currently stored on the rep, not
                    // one named in the delta.
                    if (supplierRep.SUPPLIER_ID != null)
                        await CheckRecordIsLockedAsync("SUPPLIER", supplierRep.SUPPLIER_ID.Value, "related Supplier").ConfigureAwait(false);

                    // The delta is laid over a model of the stored row: Patch changes only the
                    // sent properties, while Delta.Put also resets unsent ones to the model's
                    // defaults.
                    model = Transform(supplierRep);

                    if (method == HttpMethodType.Put)
                        delta.Put(model);
                    else
                        delta.Patch(model);

                    // Validation runs on the merged model, so stored values face the same
                    // SUPPLIER_ID, FIRST_NAME and RATING rules as sent ones.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames()))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    Transfer(model, supplierRep, method);

                    break;
            }

            return await SaveChangesAsync(key, supplierRep, method).ConfigureAwait(false);
        }

        /// <summary>
        /// ID and the audit columns are left out, so no delta can change them through this path.
        /// </summary>
        private SupplierRepModel Transform(SUPPLIER_REP supplierRep)
        {
            return new SupplierRepModel
            {
                EMAIL = supplierRep.EMAIL,
                FIRST_NAME = supplierRep.FIRST_NAME,
                PHONE = supplierRep.PHONE,
                RATING = (int)(supplierRep.RATING ?? 0),
                SUPPLIER_ID = supplierRep.SUPPLIER_ID,
                SURNAME = supplierRep.SURNAME
            };
        }

        /// <summary>
        /// Create stamps the add fields and clears the edit fields; update stamps only the edit
        /// fields.
        /// </summary>
        private void Transfer(SupplierRepModel supplierRepModel, SUPPLIER_REP supplierRep, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                supplierRep.DATE_ADDED = GetLanlazoAddEditDate();
                supplierRep.USER_ADDED = Username;
                supplierRep.USER_EDITED = null;
                supplierRep.DATE_EDITED = null;

                // SUPPLIER_ID is written only on create; on Put or Patch the stored link stays as
                // it was, whatever the delta holds.
                supplierRep.SUPPLIER_ID = supplierRepModel.SUPPLIER_ID;
            }
            else
            {
                supplierRep.DATE_EDITED = GetLanlazoAddEditDate();
                supplierRep.USER_EDITED = Username;
            }

            supplierRep.EMAIL = supplierRepModel.EMAIL;
            supplierRep.FIRST_NAME = supplierRepModel.FIRST_NAME;
            supplierRep.PHONE = supplierRepModel.PHONE;
            supplierRep.RATING = supplierRepModel.RATING;
            supplierRep.SURNAME = supplierRepModel.SURNAME;
        }

        internal override bool ResourceExists(long key)
        {
            return db.SUPPLIER_REP.Any(e => e.ID == key);
        }

        internal override long GetRecordId(dynamic record)
        {
            return record.ID;
        }
    }
}
