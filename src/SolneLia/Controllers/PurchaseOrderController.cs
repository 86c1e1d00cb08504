/*
 * Handles OData create and patch requests for purchase orders. Post first validates the incoming
 * model. Validation also fills SupplierName and Items, which Transfer then reads to build the
 * PURCHASE_ORDER entity, its line items and its total, so validation must run before Transfer on
 * the same controller instance. The insert is saved inside a transaction, and the database ID
 * becomes the identifier when none was supplied. Patch changes only the status, after checking the
 * record exists, is not locked and carries a known status code.
 */
using Common.Utils;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using ErrorMessage = SolneLia.Utils.ErrorMessageLocal;

namespace SolneLia.Controllers
{
	public class PurchaseOrderController : StockItemBaseODataController
	{
		/// <summary>
		/// Set by ModelIsValidAsync from the supplier lookup and copied by Transfer into
		/// SUPPLIER_NAME.
		/// </summary>
		private string SupplierName { get; set; }
		/// <summary>
		/// Rebuilt by ModelIsValidAsync with one entry per request item; Transfer turns each entry
		/// into a PURCHASE_ORDER_ITEMS row.
		/// </summary>
		private List<StockItem> Items { get; set; }

        #region HTTP Requests
        // POST: odata/PurchaseOrder
        public async Task<IHttpActionResult> Post(PurchaseOrderModel model)
		{
			// Authentication happens before any validation or database work.
			AuthenticateUser("025", HttpMethodType.Post);

			if (!await ModelIsValidAsync(model).ConfigureAwait(false))
				throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            // Transfer relies on SupplierName and Items, which the validation call above has just
            // filled.
            var purchaseOrder = new PURCHASE_ORDER();
			Transfer(model, purchaseOrder);

			using (var dbTransaction = db.Database.BeginTransaction())
			{
				try
				{
					db.PURCHASE_ORDER.Add(purchaseOrder);
					// This first save is needed so the database assigns ID before it can be copied
					// into IDENTIFIER.
					await db.SaveChangesAsync().ConfigureAwait(false);

                    // Validation trims the identifier, so a request with "   " arrives here as ""
                    // and an order saved with ID 42 gets IDENTIFIER "42".
                    if (string.IsNullOrEmpty(purchaseOrder.IDENTIFIER))
                    {
                        purchaseOrder.IDENTIFIER = purchaseOrder.ID.ToString();
                        await db.SaveChangesAsync().ConfigureAwait(false);
                    }

                    // Both saves commit together; if the second save fails, the insert is rolled
                    // back as well.
                    dbTransaction.Commit();
				}
				catch (DbEntityValidationException e)
				{
					// The exception is not rethrown: the error is stored and control falls through
					// to GetActionResult after the rollback.
					error = SolneLia.Utils.ErrorGeneratorLocal.AppendDbValidationException(e);
					dbTransaction.Rollback();
				}
				catch (Exception e)
				{
					error = SolneLia.Utils.ErrorGeneratorLocal.AppendDbSaveException(e);
					dbTransaction.Rollback();
				}
			}

			return GetActionResult(purchaseOrder.ID, HttpMethodType.Post);
		}
		// PATCH: odata/PurchaseOrder(5)
		public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<PurchaseOrderModel> delta)
		{
			AuthenticateUser("025", HttpMethodType.Patch);

			if (RequestIsInvalid(delta))
				throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

			// Looks the order up by primary key; a missing order returns 404 before the lock check
			// runs.
			var purchaseOrder = await db.PURCHASE_ORDER.FindAsync(key).ConfigureAwait(false);
            if (purchaseOrder == null)
                return NotFound();
            
            // The lock check runs before any field is touched.
            await CheckRecordIsLockedAsync("PURCHASE_ORDER", key).ConfigureAwait(false);

            var model = new PurchaseOrderModel();
			// The delta is applied to a fresh model, so fields not sent stay at their defaults;
			// only PURCHASE_ORDER_STATUS is used afterwards.
			delta.Patch(model);

			// With no status in the request nothing is changed, but SaveChangesAsync below is
			// still called.
			if (!string.IsNullOrWhiteSpace(model.PURCHASE_ORDER_STATUS))
			{
				using (var sController = new StaticReferenceCodeController { RequestContext = RequestContext })
				{
					var statuses = sController.GetPurchaseOrderStatuses(model.PURCHASE_ORDER_STATUS);
					if (ValueIsNotFound("PURCHASE_ORDER_STATUS", model.PURCHASE_ORDER_STATUS, statuses.Any()))
						throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

					// Edit audit fields change only when a valid status is applied.
					purchaseOrder.DATE_EDITED = GetLanlazoAddEditDate();
					purchaseOrder.USER_EDITED = Username;
					purchaseOrder.PURCHASE_ORDER_STATUS = model.PURCHASE_ORDER_STATUS;
				}
			}

			return await SaveChangesAsync(key, purchaseOrder, HttpMethodType.Patch).ConfigureAwait(false);
		}
        #endregion

        #region Custom Implementation Methods
        /// <summary>
        /// Returns false as soon as one check fails, leaving the reason in error. As side effects
        /// it normalises model.IDENTIFIER, sets SupplierName and builds Items. Post calls it
        /// without changedPropertyNames, so that argument is null there.
        /// </summary>
        private async Task<bool> ModelIsValidAsync(PurchaseOrderModel model, IEnumerable<string> changedPropertyNames = null)
		{
			if (RequestIsInvalid(model))
				return false;

			// For example, " po12 " becomes "PO12" before the uniqueness check and before Transfer
			// copies it.
			model.IDENTIFIER = model.IDENTIFIER?.Trim().ToUpper();
			if (!string.IsNullOrWhiteSpace(model.IDENTIFIER))
			{
				// Uniqueness is checked against every existing purchase order.
				if (ValueExists("IDENTIFIER", db.PURCHASE_ORDER.Any(p => p.IDENTIFIER.Equals(model.IDENTIFIER)), changedPropertyNames))
					return false;
			}

			if (ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER))
				return false;
			if (ValueIsNotFound("BRANCH_IDENTIFIER", db.BRANCHes.Any(p => p.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
				return false;

			if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER))
				return false;
			// The supplier's NAME doubles as the existence test, so a supplier whose name is null
			// or empty is reported as not found.
			SupplierName = db.SUPPLIERs.Where(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)).FirstOrDefault()?.NAME;
			if (ValueIsNotFound("SUPPLIER_IDENTIFIER", !string.IsNullOrEmpty(SupplierName), changedPropertyNames))
				return false;

			if (!string.IsNullOrWhiteSpace(model.PURCHASE_ORDER_STATUS))
			{
				using (var sController = new StaticReferenceCodeController { RequestContext = RequestContext })
				{
					var statuses = sController.GetPurchaseOrderStatuses(model.PURCHASE_ORDER_STATUS);
					if (ValueIsNotFound("PURCHASE_ORDER_STATUS", model.PURCHASE_ORDER_STATUS, statuses.Any()))
						return false;
				}
			}

			// A null or -1 order ID skips the lookup; any other value must match an existing
			// spectacle order.
			if (model.SPECTACLE_LENS_ORDER_ID != null && !model.SPECTACLE_LENS_ORDER_ID.Equals(-1) &&
                ValueIsNotFound("SPECTACLE_LENS_ORDER_ID", await db.SPECTACLE_ORDERS.FindAsync(model.SPECTACLE_LENS_ORDER_ID).ConfigureAwait(false) != null, changedPropertyNames))
				return false;

			// A null item list and an empty one are both rejected with code 820.
			if (model.ITEMS == null || !model.ITEMS.Any())
            {
                error = new ErrorMessage
                {
                    Code = "820",
                    Message = "At least one ITEM needs to be included in the Purchase Order!"
                };
                return false;
            }

			// Reset on every call so items from an earlier validation do not carry over.
			Items = new List<StockItem>();
			foreach (var item in model.ITEMS)
			{
				if (ValueIsMissing("ITEMS.STOCK_TYPE_ID", item.STOCK_TYPE_ID, changedPropertyNames))
					return false;

				using (var sController = new StaticReferenceIdController { RequestContext = RequestContext })
				{
					var stockTypes = sController.GetStockTypes(item.STOCK_TYPE_ID);
					if (ValueIsNotFound("ITEMS.STOCK_TYPE_ID", item.STOCK_TYPE_ID, stockTypes.Any()))
						return false;
				}

				if (ValueIsMissing("ITEMS.STOCK_ITEM_ID", item.STOCK_ITEM_ID, changedPropertyNames))
					return false;

				// Returns null when the stock item does not match the given type, supplier and
				// branch, which is reported below as not found for the supplier.
				var stockItem = GetStockItem(item.STOCK_ITEM_ID, item.STOCK_TYPE_ID, model.SUPPLIER_IDENTIFIER, model.BRANCH_IDENTIFIER);
				if (ValueIsNotFound("ITEMS.STOCK_ITEM_ID", item.STOCK_ITEM_ID, stockItem != null, "for the given supplier", null))
					return false;

				if (ValueIsMissing("ITEMS.QTY", item.QTY, changedPropertyNames))
					return false;

				// Zero and negative quantities are rejected.
				if (ValueIsNotAllowed("ITEMS.QTY", item.QTY, item.QTY > 0))
					return false;

				if (item.LIST_PRICEEX != null)
				{
					// A price of zero is accepted; only negative prices fail.
					if (ValueIsNotAllowed("ITEMS.LIST_PRICEEX", item.LIST_PRICEEX, item.LIST_PRICEEX >= 0))
						return false;
				}

				if (item.DISCOUNT_PERCENT != null)
				{
					// Only negative discounts are rejected; no upper limit is checked here.
					if (ValueIsNotAllowed("ITEMS.DISCOUNT_PERCENT", item.DISCOUNT_PERCENT, item.DISCOUNT_PERCENT >= 0.0f))
						return false;
				}

				// The request's values overwrite the fetched stock item, which Transfer later
				// reads.
				stockItem.ItemComment = item.ITEM_COMMENT;
				stockItem.DateRequired = item.DATE_REQUIRED;
				stockItem.Qty = item.QTY.GetValueOrDefault();
				// When no price is sent, the stock item's own ListPriceEx is kept.
				stockItem.ListPriceEx = item.LIST_PRICEEX != null ? item.LIST_PRICEEX.GetValueOrDefault() : stockItem.ListPriceEx;
				// A missing discount becomes 0; any other value is rounded to two decimals.
				stockItem.DiscountPercent = Math.Round(item.DISCOUNT_PERCENT.GetValueOrDefault(), 2);

				Items.Add(stockItem);
			}

			return true;
		}

		/// <summary>
		/// Maps the validated model onto a new entity and builds its line items from Items, summing
		/// their extended values into TOTAL.
		/// </summary>
		private void Transfer(PurchaseOrderModel purchaseOrderModel, PURCHASE_ORDER purchaseOrder)
		{
			purchaseOrder.DATE_ADDED = GetLanlazoAddEditDate();
			purchaseOrder.USER_ADDED = Username;
			// A new record carries no edit information.
			purchaseOrder.USER_EDITED = null;
			purchaseOrder.DATE_EDITED = null;

			purchaseOrder.BRANCH_IDENTIFIER_INVOICE = purchaseOrderModel.BRANCH_IDENTIFIER;

			purchaseOrder.BRANCH_ABN_INVOICE = purchaseOrderModel.ABN_INVOICE;
			purchaseOrder.BRANCH_ADDRESS_DELIVERY = purchaseOrderModel.ADDRESS_DELIVERY;
			purchaseOrder.BRANCH_ADDRESS_INVOICE = purchaseOrderModel.ADDRESS_INVOICE;
			purchaseOrder.BRANCH_NAME_DELIVERY = purchaseOrderModel.NAME_DELIVERY;
			purchaseOrder.BRANCH_NAME_INVOICE = purchaseOrderModel.NAME_INVOICE;
			purchaseOrder.BRANCH_POSTCODE_DELIVERY = purchaseOrderModel.POSTCODE_DELIVERY;
			purchaseOrder.BRANCH_POSTCODE_INVOICE = purchaseOrderModel.POSTCODE_INVOICE;
			purchaseOrder.BRANCH_STATE_DELIVERY = purchaseOrderModel.STATE_DELIVERY;
			purchaseOrder.BRANCH_STATE_INVOICE = purchaseOrderModel.STATE_INVOICE;
			purchaseOrder.BRANCH_SUBURB_DELIVERY = purchaseOrderModel.SUBURB_DELIVERY;
			purchaseOrder.BRANCH_SUBURB_INVOICE = purchaseOrderModel.SUBURB_INVOICE;
			purchaseOrder.COMMENTS = purchaseOrderModel.COMMENTS;
			purchaseOrder.IDENTIFIER = purchaseOrderModel.IDENTIFIER;
			// Only the date part is kept; the time of day is dropped.
			purchaseOrder.ORDERED_DATE = purchaseOrderModel.ORDERED_DATE?.Date;
			purchaseOrder.ORDERID = purchaseOrderModel.SPECTACLE_LENS_ORDER_ID;
			if (purchaseOrderModel.SPECTACLE_LENS_ORDER_ID != null)
				purchaseOrder.ORDER_TYPE = 1;
			// Defaults to today when no purchase date is sent.
			purchaseOrder.PURCHASE_DATE = (purchaseOrderModel.PURCHASE_DATE ?? DateTime.Today).Date;
			// A blank status defaults to "P".
			purchaseOrder.PURCHASE_ORDER_STATUS = string.IsNullOrWhiteSpace(purchaseOrderModel.PURCHASE_ORDER_STATUS) ? "P" : purchaseOrderModel.PURCHASE_ORDER_STATUS;
			purchaseOrder.REFERENCE = purchaseOrderModel.REFERENCE;
			purchaseOrder.SUPPLIER_IDENTIFIER = purchaseOrderModel.SUPPLIER_IDENTIFIER;
			purchaseOrder.SUPPLIER_NAME = SupplierName;

			// TOTAL starts at zero and is accumulated from the line items below.
			purchaseOrder.TOTAL = 0;
			purchaseOrder.EQ_GENER = false;
			purchaseOrder.EQ_STAFF_JOB = false;
			purchaseOrder.EQ_EBP = false;
			if (Items != null)
			{
				decimal extendedExTotal;
				foreach (var item in Items)
				{
					// Example: price 100, discount 10 and quantity 3 give (100 - 10) × 3 = 270,
					// which then passes through FormatItemValue.
					extendedExTotal = FormatItemValue((item.ListPriceEx - (item.ListPriceEx * ((decimal)item.DiscountPercent / 100.0m))) * item.Qty);
					purchaseOrder.PURCHASE_ORDER_ITEMS.Add(new PURCHASE_ORDER_ITEMS
					{
						BARCODE = item.Barcode,
						DATE_ADDED = purchaseOrder.DATE_ADDED,
						DATE_EDITED = purchaseOrder.DATE_EDITED,
						DATE_REQUIRED = item.DateRequired,
						DESCRIPTION = item.Description,
						DISCOUNT_PERCENT = item.DiscountPercent,
						ITEM_COMMENT = item.ItemComment,
						LIST_PRICEEX = Formats.FormatDecimal(item.ListPriceEx, 2),
						EXTENDEDEX = extendedExTotal,
						QTY = item.Qty,
						STOCK_TYPE = (int)item.StockType,
						STOCK_ID = item.StockId,
						SUPPLIER_STOCK_CODE = item.SupplierStockCode
					});

					// The total sums the already formatted line values, so it matches the stored
					// EXTENDEDEX values.
					purchaseOrder.TOTAL += extendedExTotal;
				}
			}
		}
        #endregion

        #region Miscellaneous Methods
        internal override bool ResourceExists(long key)
        {
            // Checks existence by primary key only.
            return db.PURCHASE_ORDER.Any(e => e.ID.Equals(key));
        }

        internal override long GetRecordId(object record)
        {
            // Expects a PURCHASE_ORDER instance and returns its database ID.
            return (record as PURCHASE_ORDER).ID;
        }
        #endregion
    }
}
