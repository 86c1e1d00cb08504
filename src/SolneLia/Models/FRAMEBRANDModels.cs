/*
 * A property-only frame brand row with audit fields and a string IDENTIFIER. It links to its
 * supplier by the SUPPLIER_IDENTIFIER string, not by a numeric key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace SolneLia.Models
{
    public class FRAMEBRAND
    {
        public long ID { get; set; }
        public System.Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public System.Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public System.Nullable<System.DateTime> TIMESTMP { get; set; }        
        public string IDENTIFIER { get; set; }        
        public string SUPPLIER_IDENTIFIER { get; set; }        
        /// <summary>
        /// DOWNLOAD and CATALOGUE are nullable here, while FrameBrandsModel has a plain bool
        /// DOWNLOAD, so copying across needs a default for null.
        /// </summary>
        public Nullable<bool> DOWNLOAD { get; set; }
        
        public Nullable<bool> CATALOGUE { get; set; }        
        
    }
}
