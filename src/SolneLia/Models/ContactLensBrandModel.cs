/*
 * Defines two shapes of a brand. ContactLensBrandsModel carries audit fields and a Supplier object
 * next to its SUPPLIER_ID, while ContactLensBrandModel keeps only ID, IDENTIFIER and SUPPLIER_ID.
 * Unlike CONTACTLENSBRAND, both refer to the supplier by a nullable numeric ID rather than an
 * identifier string.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using SolneLia.Models;

namespace SolneLia.Models
{
    public class ContactLensBrandsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string IDENTIFIER { get; set; }

        [ForeignKey("SuppliersModel")]
        public long? SUPPLIER_ID { get; set; }
        public virtual SuppliersModel Supplier { get; set; }
    }

    public class ContactLensBrandModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public long? SUPPLIER_ID { get; set; }
    }
}
