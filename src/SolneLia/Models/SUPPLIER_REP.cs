/*
 * Holds one representative for a supplier: name, phone, email, a rating and audit stamps. It
 * points back to its supplier through both the SUPPLIER_ID key and the SUPPLIER reference.
 */
using System;

namespace SolneLia.Models
{
    public  class SUPPLIER_REP
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        /// <summary>
        /// Null means the rep is not tied to any supplier.
        /// </summary>
        public Nullable<long> SUPPLIER_ID { get; set; }
        public string FIRST_NAME { get; set; }
        public string SURNAME { get; set; }
        public string PHONE { get; set; }
        public string EMAIL { get; set; }
        public Nullable<long> RATING { get; set; }
        public string PREMIER_REFERNCE { get; set; }
        public virtual SUPPLIER SUPPLIER { get; set; }

        public SUPPLIER_REP()
        {
        }
    }
}
