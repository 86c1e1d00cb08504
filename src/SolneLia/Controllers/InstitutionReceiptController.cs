/*
 * Records an institution's payment of its whole outstanding rebate balance on one invoice as a
 * receipt. Post first runs the request and model checks; ModelIsValid loads the invoice,
 * institution, optometrist user, payment type, patient and the invoice's unpaid items into private
 * properties, which Post then reads. If validation passes, Post writes an INSTITUTION_PAYMENTS
 * row, a RECEIPT, one RECEIPTS_ITEMS row and updates each unpaid item and one of its rebate
 * payment rows, all inside one database transaction. ResourceExists and GetRecordId override base
 * members and work on RECEIPTS by ID.
 */
namespace SolneLia.Controllers
{
    using System.Threading.Tasks;
    using System.Web.Http;
    using SolneLia.Models;
    using System;
    using System.Net;
    using System.Data.Entity;
    using System.Data.Entity.Validation;
    using System.Linq;
    using Common.Utils;
    using SolneLia.Utils;
    using Common.Utils.Http;

	/// <summary>
	/// Post relies on the private properties below being filled by a successful ModelIsValid call,
	/// so that call must come before any receipt work.
	/// </summary>
	public class InstitutionReceiptController : BaseODataController
	{
        private INVOICE Invoice { get; set; }

        /// <summary>
        /// Holds only the invoice items charged to the institution whose REBATE_PAID is still below
        /// REBATE; the receipt totals and the update loop both walk this list.
        /// </summary>
        private System.Collections.Generic.List<INVOICE_ITEMS> InstitutionInvoiceItems { get; set; }

        /// <summary>
        /// Sum of REBATE minus sum of REBATE_PAID over InstitutionInvoiceItems; the paid amount
        /// must equal it exactly.
        /// </summary>
        private decimal InstitutionInvoiceBalance { get; set; }

        private INSTITUTION Institution { get; set; }

        private PATIENT Patient { get; set; }

        private StaticReferencePaymentType paymentType { get; set; }

        private USER Optometrist { get; set; }

        /// <summary>
        /// Returns the result of GetActionResult for the new receipt's ID; validation failures
        /// throw a BadRequest carrying this.error's code and message.
        /// </summary>
        public async Task<IHttpActionResult> Post(SolneLia.Models.InstitutionReceiptModel model)
        {
            // Runs before any validation or database work.
            AuthenticateUser("045", HttpMethodType.POST);

            if (RequestIsInvalid(model))
                throw ODataErrorException(HttpStatusCode.BadRequest, this.error.Code, this.error.Message);

            // Besides validating, this call loads every entity and total that the code below
            // dereferences.
            if (!await this.ModelIsValid(model).ConfigureAwait(false))
                throw ODataErrorException(HttpStatusCode.BadRequest, this.error.Code, this.error.Message);

            decimal zero = Formats.FormatDecimal(0);

            // Assigned up front so receipt.ID can still be read at the end when the try block
            // fails before the real receipt is built.
            RECEIPT receipt = new RECEIPT();

            // All four SaveChangesAsync calls run inside this transaction, so a failure at any
            // step rolls back the rows already saved.
            using (var dbTransaction = this.db.Database.BeginTransaction())
            {
                try
                {
                    // First create an INSTITUTION_PAYMENTS for the balance of the Invoice
                    INSTITUTION_PAYMENTS institutionPayment = new INSTITUTION_PAYMENTS
                    {
                        DATE_ADDED = BaseODataController.GetLanlazoAddEditDate(),
                        USER_ADDED = this.Username,
                        INSTITUTION_IDENTIFIER = this.Institution.IDENTIFIER,
                        PAYMENT_DATE = ((model.DATE_OF_PAYMENT ?? DateTime.Today).Date),
                        PAYMENT_FROM_DATE = this.Invoice.SALE_DATE,
                        PAYMENT_TO_DATE = this.Invoice.SALE_DATE,
                        PAID_AMOUNT = model.PAID_AMOUNT
                    };

                    // Saved before the receipt is built because the receipt's
                    // INSTITUTION_PAYMENT_ID and each rebate row's INSPAYCODE read
                    // institutionPayment.ID. Its PAYMENT_DATE keeps only the date part, while the
                    // receipt keeps DATE_OF_PAYMENT as given.
                    this.db.INSTITUTION_PAYMENTS.Add(institutionPayment);

                    await this.db.SaveChangesAsync().ConfigureAwait(false);

                    // Each TOT_ value sums the remaining rebate (REBATE minus REBATE_PAID, nulls
                    // as 0) of the items with one STOCK_TYPE; each _INCGST value does the same but
                    // only for items with IS_GST true. PAYABLE, PAID and DUE all equal the paid
                    // amount and CHANGE is 0, since the full balance is paid in one go.
                    receipt = new RECEIPT
                    {
                        DATE_ADDED = BaseODataController.GetLanlazoAddEditDate(),
                        USER_ADDED = this.Username,
                        RECEIPT_DATE = (model.DATE_OF_PAYMENT ?? DateTime.Today),
                        USER_IDENTIFIER = this.Optometrist.IDENTIFIER,
                        PAYABLE = model.PAID_AMOUNT,
                        CHANGE = 0,
                        PAID = model.PAID_AMOUNT,
                        DUE = model.PAID_AMOUNT,
                        GST_TOTAL = Formats.FormatDecimal(await this.CalculateTaxAmountFromValue(model.PAID_AMOUNT).ConfigureAwait(false)),
                        TOT_CON = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 1).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_FRM = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 2).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SUN = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 3).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SLE = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 4).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SLA = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 8).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SLT = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 9).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_CLE = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 5).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_CLT = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 10).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SOL = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 6).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_OTH = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 7).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_CON_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 1 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_FRM_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 2 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SUN_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 3 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SLE_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 4 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SLA_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 8 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SLT_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 9 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_CLE_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 5 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_CLT_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 10 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_SOL_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 6 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TOT_OTH_INCGST = Formats.FormatDecimal(InstitutionInvoiceItems.Where(ii => ii.STOCK_TYPE == 7 && ii.IS_GST == true).Sum(ii => ((ii.REBATE ?? 0) - (ii.REBATE_PAID ?? 0)))),
                        TYPE = 1,
                        BRANCH_IDENTIFIER = model.BRANCH_IDENTIFIER,
                        PREPAYMENT = false,
                        PREPAYMENT_USED = zero,
                        EXPORTED = false,
                        BANKED = false,
                        INSTITUTION_IDENTIFIER = this.Institution.IDENTIFIER,
                        INSTITUTION_PAYMENT_ID = institutionPayment.ID,
                        WAS_CASHSALE = false,
                        ROUNDING = zero,
                        AFTERPAY_REFUNDED = false,
                        EXPORTED_C = false,
                        EXPORTED_D = false
                    };

                    // Populate all the GST calculations
                    receipt.GST_CONS = Formats.FormatDecimal(await this.CalculateTaxAmountFromValue(receipt.TOT_CON ?? 0).ConfigureAwait(false));
                    // GST_TOTAL is taxed on the whole paid amount and GST_CONS only on TOT_CON, so
                    // GST_DISP is the tax on the rest.
                    receipt.GST_DISP = receipt.GST_TOTAL - receipt.GST_CONS;
                    // Each EXGST total is the part of a stock type's total from items not flagged
                    // IS_GST; for example, stock type 1 items with 40 outstanding on a GST item
                    // and 20 on a non-GST item give TOT_CON 60, TOT_CON_INCGST 40 and
                    // TOT_CON_EXGST 20.
                    receipt.TOT_CLE_EXGST = receipt.TOT_CLE - receipt.TOT_CLE_INCGST;
                    receipt.TOT_CLT_EXGST = receipt.TOT_CLT - receipt.TOT_CLT_INCGST;
                    receipt.TOT_CON_EXGST = receipt.TOT_CON - receipt.TOT_CON_INCGST;
                    receipt.TOT_FRM_EXGST = receipt.TOT_FRM - receipt.TOT_FRM_INCGST;
                    receipt.TOT_OTH_EXGST = receipt.TOT_OTH - receipt.TOT_OTH_INCGST;
                    receipt.TOT_SLA_EXGST = receipt.TOT_SLA - receipt.TOT_SLA_INCGST;
                    receipt.TOT_SLE_EXGST = receipt.TOT_SLE - receipt.TOT_SLE_INCGST;
                    receipt.TOT_SLT_EXGST = receipt.TOT_SLT - receipt.TOT_SLT_INCGST;
                    receipt.TOT_SOL_EXGST = receipt.TOT_SOL - receipt.TOT_SOL_INCGST;
                    receipt.TOT_SUN_EXGST = receipt.TOT_SUN - receipt.TOT_SUN_INCGST;

                    this.db.RECEIPTS.Add(receipt);

                    // Saved here so that receipt.ID is available for the receipt item and the
                    // rebate payment rows.
                    await this.db.SaveChangesAsync().ConfigureAwait(false);

                    // A single line covers the whole amount, split into a CONS part equal to
                    // TOT_CON and a DISP part holding the rest; paying 60 with TOT_CON 40 gives
                    // CONS_AMOUNT 40 and DISP_AMOUNT 20. The cheque and bank fields are left
                    // empty.
                    this.db.RECEIPTS_ITEMS.Add(
                        new RECEIPTS_ITEMS
                        {
                            DATE_ADDED = BaseODataController.GetLanlazoAddEditDate(),
                            USER_ADDED = this.Username,
                            RECEIPT_ID = receipt.ID,
                            PAYMENT_TYPE = model.PAYMENT_TYPE_CODE,
                            PAYMENT_DESCRIPTION = this.paymentType.NAME,
                            AMOUNT = model.PAID_AMOUNT,
                            CASHOUT = zero,
                            CONS_AMOUNT = receipt.TOT_CON,
                            DISP_AMOUNT = model.PAID_AMOUNT - (receipt.TOT_CON ?? 0),
                            CHEQUE_NO = "",
                            BSB = "",
                            ACCOUNT_NO = "",
                            DRAWER = "",
                            CONS_BANKED = false,
                            DISP_BANKED = false,
                            EXPORTED = false,
                            TYRO_PROCESSED = false,
                            CHANGE = zero,
                            ROUNDING = zero,
                            GST_CONS = receipt.GST_CONS,
                            GST_DISP = receipt.GST_DISP,
                            GST = receipt.GST_TOTAL,
                            EXPORTED_C = false,
                            EXPORTED_D = false
                        });

                    await this.db.SaveChangesAsync().ConfigureAwait(false);

                    // Begin update the INVOICE_REBATE_PAYMENTS
                    foreach (INVOICE_ITEMS item in this.InstitutionInvoiceItems)
                    {
                        // For each item, takes the first rebate payment row that has no receipt
                        // yet and ties it to this receipt and this institution payment.
                        INVOICE_REBATE_PAYMENTS irp = await this.db.INVOICE_REBATE_PAYMENTS
                            .FirstOrDefaultAsync(
                                rp => rp.INVOICE_ITEM_ID == item.ID
                                    && rp.RECEIPT_ID == null).ConfigureAwait(false);

                        irp.DATE_EDITED = BaseODataController.GetLanlazoAddEditDate();
                        irp.USER_EDITED = this.Username;
                        irp.RECEIPT_ID = receipt.ID;
                        irp.INSPAYCODE = institutionPayment.ID;
                        irp.PAYMENT_DATE = (model.DATE_OF_PAYMENT ?? DateTime.Today);
                        // Must be worked out before REBATE_PAID is set to REBATE below; in the
                        // other order the difference would always be 0.
                        irp.PAID_AMOUNT = ((item.REBATE ?? 0) - (item.REBATE_PAID ?? 0));
                        item.DATE_EDITED = BaseODataController.GetLanlazoAddEditDate();
                        item.USER_EDITED = this.Username;
                        // Marks the item as fully paid, which drops it from the unpaid-item query
                        // in ModelIsValid on any later request.
                        item.REBATE_PAID = item.REBATE;
                    }

                    await this.db.SaveChangesAsync().ConfigureAwait(false);

                    // Committed only after the receipt, its item and every rebate update have been
                    // saved.
                    dbTransaction.Commit();
                }
                catch (DbEntityValidationException deve)
                {
                    // Caught ahead of the general handler because it is the more specific type;
                    // the error text comes from the entity validation details.
                    this.error = ErrorGeneratorLocal.AppendDbValidationException(deve);
                    dbTransaction.Rollback();
                }
                catch (Exception e)
                {
                    // Any other failure, including one in the update loop, is stored in this.error
                    // and undoes everything saved in the transaction.
                    this.error = ErrorGeneratorLocal.AppendDbSaveException(e);
                    dbTransaction.Rollback();
                }
            }

            return this.GetActionResult(receipt.ID, HttpMethodType.POST);
        }

        /// <summary>
        /// Checks each field in turn and returns false at the first failure, with this.error left
        /// describing it; the codes 840 to 843 are set here directly.
        /// </summary>
        private async Task<bool> ModelIsValid(SolneLia.Models.InstitutionReceiptModel model)
        {
            #region Invoice

            if (this.ValueIsMissing("INVOICE_ID", model.INVOICE_ID))
                return false;

            // FindAsync looks up by primary key; a missing invoice stops validation before the
            // institution is checked.
            this.Invoice = await this.db.INVOICEs.FindAsync(model.INVOICE_ID).ConfigureAwait(false);

            if (this.ValueIsNotFound("INVOICE_ID", this.Invoice != null))
                return false;

            #endregion

            #region Institution

            if (this.ValueIsMissing("INSTITUTION_ID", model.INSTITUTION_ID))
                return false;

            this.Institution = await this.db.INSTITUTIONS.FindAsync(model.INSTITUTION_ID).ConfigureAwait(false);

            if (this.ValueIsNotFound("INSTITUTION_ID", this.Institution != null))
                return false;

            if (this.ValueIsMissing("BRANCH_IDENTIFIER", model.BRANCH_IDENTIFIER))
                return false;

            // The branch only has to exist; it is not checked against the institution or the
            // invoice.
            if (this.ValueIsNotFound("BRANCH_IDENTIFIER", this.db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
                return false;

            #endregion

            #region Optometrist

            if (this.ValueIsMissing("OPTOMETRIST_ID", model.OPTOMETRIST_ID))
                return false;

            // The user must both match OPTOMETRIST_ID and have USER_TYPE 1, otherwise it counts as
            // not found.
            this.Optometrist =
                await this.db.USERS
                    .Where(u => u.ID.Equals(model.OPTOMETRIST_ID) && u.USER_TYPE.Equals(1))
                    .FirstOrDefaultAsync().ConfigureAwait(false);

            if (this.ValueIsNotFound("OPTOMETRIST_ID", this.Optometrist != null))
                return false;

            #endregion

            #region Payment Type

            if (this.ValueIsMissing("PAYMENT_TYPE_CODE", model.PAYMENT_TYPE_CODE))
                return false;

            // Payment types come from the static reference controller, given this request's
            // context so it runs for the same caller.
            using (var staticCodeController = new StaticReferenceCodeController { RequestContext = RequestContext })
            {
                this.paymentType = staticCodeController.GetPaymentTypes(model.PAYMENT_TYPE_CODE).FirstOrDefault();
            }

            // An unknown code and a code not flagged IS_INSTITUTION_PAYMENT are both rejected as
            // not allowed.
            if (this.ValueIsNotAllowed("PAYMENT_TYPE_CODE", this.paymentType != null && this.paymentType.IS_INSTITUTION_PAYMENT))
                return false;

            #endregion

            #region Patient

            if (this.ValueIsMissing("PATIENT_ID", model.PATIENT_ID))
                return false;

            this.Patient = await this.db.PATIENTs.FindAsync(model.PATIENT_ID).ConfigureAwait(false);

            if (this.ValueIsNotFound("PATIENT_ID", this.Patient != null))
                return false;

            // A null PATIENTID on the invoice becomes 0 here, so it only matches a PATIENT_ID of
            // 0.
            if (!model.PATIENT_ID.Equals(this.Invoice.PATIENTID.GetValueOrDefault()))
            {
                this.error = new ErrorMessageLocal
                {
                    Code = "840",
                    Message = "The PATIENT_ID does not match the ID on the Invoice"
                };

                return false;
            }
            #endregion

            #region Date Received

            // Only the date parts are compared, so any time on today's date passes; a null date is
            // allowed and later means today.
            if (model.DATE_OF_PAYMENT != null && model.DATE_OF_PAYMENT.Value.Date > DateTime.Today)
            {
                this.error = new ErrorMessageLocal
                {
                    Code = "841",
                    Message = "The DATE_OF_PAYMENT cannot be a future date"
                };

                return false;
            }

            #endregion

            #region Amount Paid

            // Needs both Invoice and Institution loaded above. Items with null REBATE and
            // REBATE_PAID give 0 < 0 and are left out, as are items already fully paid.
            this.InstitutionInvoiceItems =
                this.db.INVOICE_ITEMS.Where(
                    ii => ii.INVOICEID == this.Invoice.ID 
                        && ii.CHARGETO.Equals(this.Institution.IDENTIFIER)
                        && (ii.REBATE_PAID ?? 0) < (ii.REBATE ?? 0)).ToList();

            // For example, items with REBATE 50 and REBATE_PAID 20, and REBATE 30 with REBATE_PAID
            // null, give a balance of 80 minus 20, which is 60.
            this.InstitutionInvoiceBalance = this.InstitutionInvoiceItems.Sum(ii => (ii.REBATE ?? 0)) - this.InstitutionInvoiceItems.Sum(ii => (ii.REBATE_PAID ?? 0));

            if (this.InstitutionInvoiceBalance <= 0)
            {
                this.error = new ErrorMessageLocal
                {
                    Code = "842",
                    Message = "There's no outstanding Invoice amount for the Institution"
                };

                return false;
            }
            // Checked after the balance, so an invoice with nothing outstanding reports 842 before
            // any amount problem.
            if (this.ValueIsMissing("AMOUNT_PAID", model.PAID_AMOUNT.ToString()))
                return false;

            // Partial payments and overpayments are both rejected; with the balance above only
            // exactly 60 passes.
            if (model.PAID_AMOUNT != this.InstitutionInvoiceBalance)
            {
                this.error = new ErrorMessageLocal
                {
                    Code = "843",
                    Message = "The AMOUNT_PAID does not match the outstanding invoice amount for the Institution"
                };

                return false;
            }

            if (this.ValueIsNotAllowed("AMOUNT_PAID", model.PAID_AMOUNT > 0))
                return false;

            #endregion

            return true;
        }
            
        /// <summary>
        /// Looks the key up in RECEIPTS, the table Post writes the new receipt to.
        /// </summary>
        internal override bool ResourceExists(long key)
        {
            return this.db.RECEIPTS.Any(e => e.ID == key);
        }

        /// <summary>
        /// The record is taken as a RECEIPT and its ID returned.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            return (record as RECEIPT).ID;
        }
    }
}
