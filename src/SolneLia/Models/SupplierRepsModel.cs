/*
 * Holds one supplier rep together with its audit stamps and a reference to its SuppliersModel.
 * SUPPLIER_ID and Supplier describe the same link.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace SolneLia.Models
{
    public class SupplierRepsModel
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string FIRST_NAME { get; set; }
        public string SURNAME { get; set; }
        public string PHONE { get; set; }
        public string EMAIL { get; set; }
        public int RATING { get; set; }
        /// <summary>
        /// The ForeignKey attribute marks SUPPLIER_ID as the key column for a supplier link.
        /// Because the key is nullable, the link is optional.
        /// </summary>
        [ForeignKey("SuppliersModel")]
        public Nullable<long> SUPPLIER_ID { get; set; }
        /// <summary>
        /// Virtual, so a subclass can override it. This is the other side of
        /// SuppliersModel.SupplierReps.
        /// </summary>
        public virtual SuppliersModel Supplier { get; set; }
    }
}
