/*
 * Creates a contact-lens brand record from a POST after a permission check for area 018.
 * ModelIsValidAsync validates the model and normalizes its IDENTIFIER, then Post checks whether
 * the related supplier is locked. TransferAsync copies the model onto a new entity, which is added
 * to db and saved. The brand is linked to its supplier by the supplier's IDENTIFIER, not its ID.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Provides POST services for CONTACTLENSBRAND (contact-lens brands) entity query.
    /// </summary>
    public class ContactLensBrandController : BaseODataController
    {
        /// <summary>
        /// Creates a new record of CONTACTLENSBRAND (contact-lens brands) into your LanlazoTouch account.
        /// </summary>
        public async Task<IHttpActionResult> Post(ContactLensBrandModel model)
        {
            // Check permissions for Area 018-Inventory/Contact Lens Brands.
            AuthenticateUser("018", HttpMethodType.Post);

            if (!(await ModelIsValidAsync(model).ConfigureAwait(false)))
            {
                // The status is BadRequest, with the code and message held in error.
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            // If no supplier matches, supplierId falls back to 0 and the lock check is skipped.
            long supplierId = (await db.SUPPLIERs.FindAsync(model.SUPPLIER_ID).ConfigureAwait(false))?.ID ?? default;
            if (!supplierId.Equals(default))
            {
                await CheckRecordIsLockedAsync("SUPPLIER", supplierId, "related Supplier").ConfigureAwait(false);
            }

            var contactLensBrand = new CONTACTLENSBRAND();
            await TransferAsync(model, contactLensBrand).ConfigureAwait(false);
            db.CONTACTLENSBRANDS.Add(contactLensBrand);
            return await SaveChangesAsync(0, contactLensBrand, HttpMethodType.Post).ConfigureAwait(false);
        }

        private async Task<bool> ModelIsValidAsync(ContactLensBrandModel model)
        {
            if (RequestIsInvalid(model))
            {
                return false;
            }

            // The supplier checks run before IDENTIFIER is examined, because the duplicate test
            // needs supplierIdentifier.
            if (ValueIsMissing("SUPPLIER_ID", model.SUPPLIER_ID))
            {
                return false;
            }

            string supplierIdentifier = (await db.SUPPLIERs.FindAsync(model.SUPPLIER_ID.Value).ConfigureAwait(false))?.IDENTIFIER;
            if (ValueIsNotFound("SUPPLIER_ID", supplierIdentifier != null))
            {
                return false;
            }

            if (ValueIsMissing("IDENTIFIER", model.IDENTIFIER))
            {
                return false;
            }

            // Trimming and upper-casing first means " acme " is stored and compared as "ACME".
            model.IDENTIFIER = model.IDENTIFIER.Trim().ToUpper();
            // Identifiers must be unique per supplier. A stored null SUPPLIER_IDENTIFIER compares
            // as an empty string.
            if (ValueExists("IDENTIFIER", db.CONTACTLENSBRANDS.Any(u => u.IDENTIFIER.Equals(model.IDENTIFIER) && (u.SUPPLIER_IDENTIFIER ?? "").Equals(supplierIdentifier))))
            {
                return false;
            }

            return true;
        }

        private async Task TransferAsync(ContactLensBrandModel contactLensBrandModel, CONTACTLENSBRAND contactLensBrand)
        {
            contactLensBrand.DATE_ADDED = GetLanlazoAddEditDate();
            contactLensBrand.USER_ADDED = Username;
            contactLensBrand.USER_EDITED = null;
            contactLensBrand.DATE_EDITED = null;
            contactLensBrand.IDENTIFIER = contactLensBrandModel.IDENTIFIER;

            // The supplier is found a second time here so its IDENTIFIER can be stored on the
            // brand.
            contactLensBrand.SUPPLIER_IDENTIFIER = (await db.SUPPLIERs.FindAsync(contactLensBrandModel.SUPPLIER_ID.Value).ConfigureAwait(false))?.IDENTIFIER;
        }

        /// <summary>
        /// Answers whether a brand with this ID exists.
        /// </summary>
        internal override bool ResourceExists(long key) => db.CONTACTLENSBRANDS.Any(e => e.ID.Equals(key));

        internal override long GetRecordId(object record) => ((CONTACTLENSBRAND)record).ID;
    }
}
