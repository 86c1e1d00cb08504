/*
 * Two shapes of a frame brand. FrameBrandsModel carries audit fields, a nullable supplier key and
 * a supplier navigation property. FrameBrandModel keeps only four settable fields, with no audit
 * data and no supplier object.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
namespace SolneLia.Models
{
    public class FrameBrandsModel
    {
        public long ID { get; set; }
        public Nullable<DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }

        public string IDENTIFIER { get; set; }

        public bool DOWNLOAD { get; set; }
        [ForeignKey("SuppliersModel")]
        public Nullable<long> SUPPLIER_ID { get; set; }
        /// <summary>
        /// Declared virtual, so an Entity Framework proxy can load the supplier on first access
        /// when lazy loading is enabled.
        /// </summary>
        public virtual SuppliersModel  Supplier { get; set; }
    }

    public class FrameBrandModel
    {
        public long ID { get; set; }        
        public string IDENTIFIER { get; set; }
        public bool DOWNLOAD { get; set; }        
        public Nullable<long> SUPPLIER_ID { get; set; }
    }
}
