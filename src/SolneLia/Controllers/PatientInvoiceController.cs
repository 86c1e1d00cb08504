using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Controllers are classes that respond to external requests, perform operations on the data model, select views to render to the browser, and return responses to the client
    /// </summary>
    /// <remarks><see href="https://docs.microsoft.com/en-us/aspnet/mvc/overview/older-versions-1/controllers-and-routing/aspnet-mvc-controllers-overview-cs">In-Depth Information</see></remarks>
    public class PatientInvoiceController : BaseODataController
    {
        /// <summary>
        /// Update an existing patient invoice
        /// </summary>
        /// <route>/ODataRoutePrefix/PatientInvoice(key)</route>
        /// <response code="200">OK - Request has succeeded.</response>
        /// <response code="404"><see href="https://httpstatuses.com/404">NotFound</see> – The origin server did not find a current representation for the target resource.</response>
        /// <response code="400"><see href="https://httpstatuses.com/400">BadRequest</see> – The server cannot or will not process the request due to an apparent client error.</response>
        /// <param name="key" example="2593227">The ID of the patient invoice to be updated</param>
        /// <param name="delta">Mapping object for updating the current patient invoice</param>
        /// <returns cref="NotFoundResult">
        /// IHttpActionResult NotFoundResult -
        /// A NotFoundResult object providing a 404 <see href="https://httpstatuses.com/404">NotFound</see> response.
        /// </returns>
        /// <returns cref="ODataErroResult">
        /// IHttpActionResult ODataErroResult -
        /// A ODataErroResult object providing a 400 <see href="https://httpstatuses.com/400">BadRequest</see> response.
        /// </returns>
        /// <returns cref="OkResult">
        /// IHttpActionResult OkResult -
        /// A OkResult object providing a 200 <see href="https://httpstatuses.com/200">OK</see> response which would indicates that the patient invoice has been updated.
        /// </returns>
        public async Task<IHttpActionResult> Put([FromODataUri] long key, PatientInvoiceModel delta)
        {
            // The user check comes first, before the model is validated or the database is
            // touched.
            AuthenticateUser("036", Common.Utils.Http.HttpMethodType.Put);

            // A rejected model ends the request with 400 before the invoice is read.
            if (RequestIsInvalid(delta))
            {
                throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
            }

            /* Get the patient invoice associated with the ID.
            * The Find method returns null if it doesn't find the invoice.
            */
            INVOICE patientInvoice = await db.INVOICEs.FindAsync(key).ConfigureAwait(false);
            // A missing key returns 404 here, so it never reaches the lock check.
            if (patientInvoice == null)
            {
                return NotFound();
            }

            // The lock check runs after the invoice is loaded but before any field on it is
            // changed.
            await CheckRecordIsLockedAsync("INVOICE", key).ConfigureAwait(false);

            // Only EXPORTED is taken from the incoming model; all its other fields are ignored.
            patientInvoice.EXPORTED = delta.EXPORTED;
            // Every item gets the same flag as its invoice, so the invoice and its items are never
            // saved with different EXPORTED values.
            foreach (var invoiceItem in patientInvoice.INVOICE_ITEMS)
            {
                invoiceItem.EXPORTED = delta.EXPORTED;
            }

            // The invoice and its changed items are saved together in this single call.
            return await SaveChangesAsync(key, patientInvoice, Common.Utils.Http.HttpMethodType.Put).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a bool indicating if a patient invoice exists
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            // This tests by primary key without loading the invoice row.
            return db.INVOICEs.Any(e => e.ID == key);
        }

        /// <summary>
        /// Gets the ID (Primary Key) of the invoice
        /// </summary>
        internal override long GetRecordId(object record)
        {
            // The record passed in is expected to be an INVOICE.
            return (record as INVOICE).ID;
        }
    }
}
