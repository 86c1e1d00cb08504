/*
 * A flat view of one supplier rep. RATING is an int here but a nullable long on SUPPLIER_REP, so
 * copying it needs both a null case and a range check.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace SolneLia.Models
{
    public class SupplierRepModel
    {
        public long ID { get; set; }
        public string FIRST_NAME { get; set; }
        public string SURNAME { get; set; }
        public string PHONE { get; set; }
        public string EMAIL { get; set; }
        public int RATING { get; set; }
        public Nullable<long> SUPPLIER_ID { get; set; }
    }
}
