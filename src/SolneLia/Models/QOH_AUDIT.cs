/*
 * Holds one stock-quantity change record: the branch, a numeric TYPE, the quantity, the QOH before
 * and after, a copy of the item's barcode, supplier code, description, type and display and
 * consignment flags, plus a transfer branch and an adjustment reason.
 */
using System;
using System.Web;

namespace SolneLia.Models
{
    public class QOH_AUDIT
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public Nullable<long> TYPE { get; set; }
        /// <summary>
        /// QTY, PRE_QOH and POST_QOH are stored separately. Nothing here ties POST_QOH to the other
        /// two, so they are consistent only if the code writing the record makes them so.
        /// </summary>
        public Nullable<long> QTY { get; set; }
        public Nullable<long> PRE_QOH { get; set; }
        public Nullable<long> POST_QOH { get; set; }
        /// <summary>
        /// The item's barcode, supplier code and description are copied as text into the record, so
        /// a later change to the item leaves these values as they were written.
        /// </summary>
        public string BARCODE { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string INVENTORY_DESCRIPTION { get; set; }
        public Nullable<long> INVENTORY_TYPE { get; set; }
        public Nullable<bool> DISPLAY { get; set; }
        public Nullable<bool> CONSIGNMENT { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string TRANSFER_BRANCH_IDENTIFIER { get; set; }
        public string ADJUSTMENT_REASON { get; set; }
    }
}
