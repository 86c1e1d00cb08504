/*
 * Serves suppliers over OData. SuppliersController reads suppliers and lists the reps, frame
 * brands and contact lens brands tied to one by borrowing each related controller's query, while
 * SupplierController creates and updates suppliers. Reads hide suppliers with a null or empty
 * IDENTIFIER. Writes follow the same ProcessRequest flow as the rep controller: authenticate,
 * validate into error, check locks, map through Transform and Transfer, then SaveChangesAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;

namespace SolneLia.Controllers
{
	public class SuppliersController : BaseODataController
    {
        public IQueryable<SuppliersModel> GetSuppliers()
        {
            AuthenticateUser("033", HttpMethodType.Get);
            return GetSuppliersData();
        }

        internal IQueryable<SuppliersModel> GetSuppliersData()
        {
            // Suppliers with a null or empty IDENTIFIER are filtered out here, so every read built
            // on this query, including the supplier lookup from a rep, leaves them out.
            return db.SUPPLIERs.Where(supplier => !string.IsNullOrEmpty(supplier.IDENTIFIER)).Select(supplier => new SuppliersModel
            {
                ID = supplier.ID,
                DATE_ADDED = supplier.DATE_ADDED,
                DATE_EDITED = supplier.DATE_EDITED,
                ABN = supplier.ABN,
                ADDRESS = supplier.ADDRESS,
                CONTACT = supplier.CONTACT,
                FAX = supplier.FAX,
                IDENTIFIER = supplier.IDENTIFIER,
                NAME = supplier.NAME,
                ORDER_EMAIL = supplier.ORDER_EMAIL,
                ORDER_WEB = supplier.ORDER_WEB,
                POSTCODE = supplier.POSTCODE,
                STATE = supplier.STATE,
                SUBURB = supplier.SUBURB,
                TELEPHONE1 = supplier.TELEPHONE1,
                TELEPHONE2 = supplier.TELEPHONE2,
                USER_ADDED = supplier.USER_ADDED,
                USER_EDITED = supplier.USER_EDITED,
                GENERAL_EMAIL = supplier.GENERAL_EMAIL,
                GENERAL_WEB = supplier.GENERAL_WEB
            });
        }

        public SingleResult<SuppliersModel> Get([FromODataUri] long key)
        {
            // Reuses GetSuppliers, so both its permission check and the IDENTIFIER filter apply.
            var results = GetSuppliers().Where(s => s.ID.Equals(key));
            return SingleResult.Create(results);
        }

        public IQueryable<SupplierRepsModel> GetSupplierReps([FromODataUri] long key)
        {
            AuthenticateUser("034", HttpMethodType.Get);
            using (var supplierRepsController = new SupplierRepsController { RequestContext = RequestContext })
            {
                // Checks the rep permission code, then borrows the rep controller's projection
                // under this request's context; a null SUPPLIER_ID counts as 0 and matches only
                // key 0.
                var supplierReps = supplierRepsController.GetSupplierRepsData().Where(e => (e.SUPPLIER_ID ?? 0).Equals(key));
                return supplierReps;
            }
        }

        public IQueryable<FrameBrandsModel> GetFrameBrands([FromODataUri] long key)
        {
            AuthenticateUser("020", HttpMethodType.Get);
            using (var frameBrandsController = new FrameBrandsController { RequestContext = RequestContext })
            {
                // Same pattern for frame brands under their own permission code, with a null
                // SUPPLIER_ID treated as 0.
                var frameBrands = frameBrandsController.GetFrameBrandsData().Where(e => (e.SUPPLIER_ID ?? 0).Equals(key));
                return frameBrands;
            }
        }

        public IQueryable<ContactLensBrandsModel> GetContactLensBrands([FromODataUri] long key)
        {
            AuthenticateUser("018", HttpMethodType.Get);
            using (var contactLensBrandsController = new ContactLensBrandsController { RequestContext = RequestContext })
            {
                // Calls the contact lens controller's public GetContactLensBrands rather than a
                // data method, then filters by SUPPLIER_ID with null treated as 0.
                var contactLensBrands = contactLensBrandsController.GetContactLensBrands().Where(e => (e.SUPPLIER_ID ?? 0).Equals(key));
                return contactLensBrands;
            }
        }
    }

    public class SupplierController : BaseODataController
    {
        public async Task<IHttpActionResult> Post(SupplierModel model)
        {
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }

        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<SupplierModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SupplierModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }
        
        /// <summary>
        /// IDENTIFIER rules apply only on Post; updates skip them, and Transfer never rewrites
        /// IDENTIFIER, so it is fixed after creation. NAME is required for every method.
        /// </summary>
        private bool ModelIsValid(SupplierModel model, IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            if(method == HttpMethodType.Post)
            {
                if (ValueIsMissing("IDENTIFIER", model.IDENTIFIER, changedPropertyNames)) return false;
                // Normalised before the uniqueness and length checks, and the normalised value is
                // what gets stored: " ab12 " is checked and saved as "AB12".
                model.IDENTIFIER = model.IDENTIFIER.Trim().ToUpper();

                if (ValueExists("IDENTIFIER", db.SUPPLIERs.Any(u => u.IDENTIFIER.Equals(model.IDENTIFIER)), changedPropertyNames)) return false;
                // The limit is 10 characters after trimming: "ABCDEFGHIJ" passes, and one more
                // letter fails.
                if (ValueIsTooLong("IDENTIFIER", model.IDENTIFIER, 10, changedPropertyNames)) return false;
            }

            if (ValueIsMissing("NAME", model.NAME, changedPropertyNames)) return false;

            return true;
        }
        
        /// <summary>
        /// key is 0 for Post; supplier starts as a new entity and becomes the stored row on update.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<SupplierModel> delta, SupplierModel model, HttpMethodType method)
        {
            AuthenticateUser("033", method);

            SUPPLIER supplier = new SUPPLIER();

            switch (method)
            {
                case HttpMethodType.Post:
                    if (RequestIsInvalid(model)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    if (!ModelIsValid(model, null, method))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    Transfer(model, supplier, method);
                    db.SUPPLIERs.Add(supplier);

                    break;
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    // Lazy loading is switched on for this context before the supplier is loaded,
                    // so the found supplier's navigation properties can load when accessed.
                    db.Configuration.LazyLoadingEnabled = true;
                    supplier = await db.SUPPLIERs.FindAsync(key).ConfigureAwait(false);
                    // 404 is returned before the lock check.
                    if (supplier == null) return NotFound();

                    await CheckRecordIsLockedAsync("SUPPLIER", key).ConfigureAwait(false);

                    // The delta is laid over a model of the stored row: Patch keeps unsent values,
                    // while Delta.Put resets them to the model's defaults before validation and
                    // transfer.
                    model = Transform(supplier);

                    if (method == HttpMethodType.Put)
                        delta.Put(model);
                    else
                        delta.Patch(model);

                    // On Put or Patch only NAME is validated, and it is checked on the merged
                    // model.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), method))
                        throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

                    Transfer(model, supplier, method);

                    break;
            }

            return await SaveChangesAsync(key, supplier, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Editable fields only; ID, the audit stamps and the catalogue and display flags are not
        /// exposed, so no delta reaches them.
        /// </summary>
        private SupplierModel Transform(SUPPLIER supplier)
        {
            return new SupplierModel
            {
                ABN = supplier.ABN,
                ADDRESS = supplier.ADDRESS,
                CONTACT = supplier.CONTACT,
                FAX = supplier.FAX,
                IDENTIFIER = supplier.IDENTIFIER,
                NAME = supplier.NAME,
                ORDER_EMAIL = supplier.ORDER_EMAIL,
                ORDER_WEB = supplier.ORDER_WEB,
                POSTCODE = supplier.POSTCODE,
                STATE = supplier.STATE,
                SUBURB = supplier.SUBURB,
                TELEPHONE1 = supplier.TELEPHONE1,
                TELEPHONE2 = supplier.TELEPHONE2,
                GENERAL_WEB = supplier.GENERAL_WEB,
                GENERAL_EMAIL = supplier.GENERAL_EMAIL
            };
        }

        /// <summary>
        /// Create copies IDENTIFIER, stamps the add fields, clears the edit fields and sets fixed
        /// starting values; update stamps only the edit fields.
        /// </summary>
        private void Transfer(SupplierModel supplierServiceModel, SUPPLIER supplier, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                supplier.IDENTIFIER = supplierServiceModel.IDENTIFIER;

                supplier.DATE_ADDED = GetLanlazoAddEditDate();
                supplier.USER_ADDED = Username;
                supplier.USER_EDITED = null;
                supplier.DATE_EDITED = null;
                // These columns have no model field, so create gives them fixed starting values:
                // zero sell percent and amount, with every import and catalogue-update flag off.
                supplier.ECAT_SELL_PERCENT = 0;
                supplier.ECAT_SELL_AMOUNT = 0;
                supplier.IMPORT_FRAME_DISPLAY = false;
                supplier.IMPORT_SUN_DISPLAY = false;
                supplier.UPDATE_LENS_SELLINC_CATALOGUE = false;
                supplier.UPDATE_LENS_DESCRIPTION_CATALOGUE = false;

            }
            else
            {
                supplier.DATE_EDITED = GetLanlazoAddEditDate();
                supplier.USER_EDITED = Username;
            }

            supplier.NAME = supplierServiceModel.NAME;
            supplier.ABN = supplierServiceModel.ABN;
            supplier.ADDRESS = supplierServiceModel.ADDRESS;
            supplier.CONTACT = supplierServiceModel.CONTACT;
            supplier.FAX = supplierServiceModel.FAX;
            supplier.GENERAL_EMAIL = supplierServiceModel.GENERAL_EMAIL;
            supplier.GENERAL_WEB = supplierServiceModel.GENERAL_WEB;
            supplier.NAME = supplierServiceModel.NAME;
            supplier.ORDER_EMAIL = supplierServiceModel.ORDER_EMAIL;
            supplier.ORDER_WEB = supplierServiceModel.ORDER_WEB;
            supplier.POSTCODE = supplierServiceModel.POSTCODE;
            // STATE and SUBURB are trimmed and upper-cased, and null stays null: " nsw " becomes
            // "NSW".
            supplier.STATE = supplierServiceModel.STATE?.Trim().ToUpper();
            supplier.SUBURB = supplierServiceModel.SUBURB?.Trim().ToUpper();
            supplier.TELEPHONE1 = supplierServiceModel.TELEPHONE1;
            supplier.TELEPHONE2 = supplierServiceModel.TELEPHONE2;
        }
        
        /// <summary>
        /// Tells the base class whether a supplier with this key exists, without the IDENTIFIER
        /// filter used on reads.
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            return db.SUPPLIERs.Any(e => e.ID == key);
        }

        /// <summary>
        /// Reads ID through dynamic binding, so the member is resolved at run time from whatever
        /// record is passed.
        /// </summary>
        internal override long GetRecordId(dynamic record)
        {
            return record.ID;
        }
    }
}
