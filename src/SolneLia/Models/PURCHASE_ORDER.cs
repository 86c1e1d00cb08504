/*
 * Holds one purchase order header: the supplier, full invoice and delivery branch details kept as
 * text, dates, comments, status, a stored total and the EQ_ fields as named. Its lines are held in
 * PURCHASE_ORDER_ITEMS, and each line points back through its own PURCHASE_ORDER property and
 * PURCHASE_ORDER_ID. Nothing in these classes sets one side of that link when the other changes.
 */
using System;
using System.Collections.Generic;

namespace SolneLia.Models
{
    public class PURCHASE_ORDER
    {
        /// <summary>
        /// Starts every order with an empty item set, so callers can add lines without a null
        /// check. The public setter can still replace the set, or set it to null.
        /// </summary>
        public PURCHASE_ORDER()
        {
            this.PURCHASE_ORDER_ITEMS = new HashSet<PURCHASE_ORDER_ITEMS>();
        }

        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string REFERENCE { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string SUPPLIER_NAME { get; set; }
        /// <summary>
        /// The invoice branch's name, address, state, postcode and ABN sit beside its identifier as
        /// separate text fields, so the order carries its own copy of these details.
        /// </summary>
        public string BRANCH_IDENTIFIER_INVOICE { get; set; }
        public string BRANCH_NAME_INVOICE { get; set; }
        public string BRANCH_ADDRESS_INVOICE { get; set; }
        public string BRANCH_SUBURB_INVOICE { get; set; }
        public string BRANCH_STATE_INVOICE { get; set; }
        public string BRANCH_POSTCODE_INVOICE { get; set; }
        public string BRANCH_ABN_INVOICE { get; set; }
        /// <summary>
        /// The delivery branch has its own complete set of fields, so invoice and delivery can name
        /// different branches on the same order.
        /// </summary>
        public string BRANCH_IDENTIFIER_DELIVERY { get; set; }
        public string BRANCH_NAME_DELIVERY { get; set; }
        public string BRANCH_ADDRESS_DELIVERY { get; set; }
        public string BRANCH_SUBURB_DELIVERY { get; set; }
        public string BRANCH_STATE_DELIVERY { get; set; }
        public string BRANCH_POSTCODE_DELIVERY { get; set; }
        public string BRANCH_ABN_DELIVERY { get; set; }
        public Nullable<System.DateTime> PURCHASE_DATE { get; set; }
        public Nullable<System.DateTime> ORDERED_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string PURCHASE_ORDER_STATUS { get; set; }
        /// <summary>
        /// TOTAL is stored, not summed from the lines here. It matches the lines' EXTENDEDEX values
        /// only if the code that saves the order sets it that way.
        /// </summary>
        public Nullable<decimal> TOTAL { get; set; }
        public Nullable<long> ORDER_TYPE { get; set; }
        public Nullable<long> ORDERID { get; set; }
        public Nullable<long> PATIENT_ID { get; set; }
        public Nullable<long> EQ_JOBNUM { get; set; }
        public Nullable<bool> EQ_GENER { get; set; }
        public Nullable<long> EQ_JOBTYPE { get; set; }
        public Nullable<System.DateTime> EQ_JOBDATE { get; set; }
        public Nullable<bool> EQ_STAFF_JOB { get; set; }
        public Nullable<bool> EQ_EBP { get; set; }

        /// <summary>
        /// The class overrides neither Equals nor GetHashCode, so the HashSet compares lines by
        /// reference. Adding the same instance twice keeps one entry, while two separate instances
        /// with equal values are both kept.
        /// </summary>
        public virtual ICollection<PURCHASE_ORDER_ITEMS> PURCHASE_ORDER_ITEMS { get; set; }
    }
}
