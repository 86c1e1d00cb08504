using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Common.Utils.Http;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Exposes SMS transactions as a read-only OData source guarded by access code "054". Each SMS
    /// row is projected to a model with its SMS_ITEMS nested as items. Null flags become false and
    /// a null patient becomes 0. The keyed lookup filters the same query by ID, so it shares the
    /// access check and the projection.
    /// </summary>
    public class SmsTransactionsController : BaseODataController
    {
        public IQueryable<SmsTransactionsModel> GetSmsTransactions()
        {
            this.AuthenticateUser("054", HttpMethodType.Get);

            // The projection is returned as an IQueryable, so filters and paging requested by the
            // client become part of the database query; the nested items are made queryable with
            // AsQueryable.
            return db.SMS.Select(s => new SmsTransactionsModel
            {
                ID = s.ID,
                BRANCH_IDENTIFIER = s.BRANCH_IDENTIFIER,
                DATE_ADDED = s.DATE_ADDED,
                DATE_EDITED = s.DATE_EDITED,
                DELIVERY_STATUS = s.DELIVERY_STATUS,
                FAILED_REASON = s.FAILED_REASON,
                HAS_REPLIES = s.HAS_REPLIES ?? false,
                IS_VIEWED = s.VIEWED ?? false,
                ITEMS = s.SMS_ITEMS.Select(si => new SmsTransactionItemsModel
                {
                    ID = si.ID,
                    IS_VIEWED = si.VIEWED ?? false,
                    PATIENT_RESPONSE_DATE = si.PATIENT_RESPONSE_DATE,
                    RECEIPT_ID = si.RECEIPTID,
                    SMS_RECEIVED_TEXT = si.SMS_RECEIVED,
                    SMS_RECEIVED_DATETIME = si.SMS_RECEIVED_DATETIME
                }).AsQueryable(),
                MOBILE_NUMBER = s.MOBILE_NUMBER,
                ORDER_ID = s.ORDER_ID,
                PATIENT_ID = s.PATIENTID ?? 0,
                REP_ID = s.REP_ID,
                SMS_SENT_TEXT = s.SMS_SENT,
                SMS_SENT_DATETIME = s.SMS_SENT_DATETIME,
                SMS_TYPE_ID = s.SMS_TYPE,
                SUCCESSFULLY_SENT = s.SUCCESS_SENT ?? false,
                SUPPLIER_ID = s.SUPPLIER_ID,
                USER_ADDED = s.USER_ADDED,
                USER_EDITED = s.USER_EDITED
            });
        }

        public SingleResult<SmsTransactionsModel> Get([FromODataUri] long key)
        {
            // Only the transaction whose ID equals the key is fetched, with its items attached.
            var sms = this.GetSmsTransactions().Where(sm => sm.ID.Equals(key));
            return SingleResult.Create(sms);
        }
    }
}
