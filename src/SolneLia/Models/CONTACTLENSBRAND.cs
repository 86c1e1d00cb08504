/*
 * Holds one brand row: numeric ID, add and edit audit values, a timestamp, the brand's identifier,
 * and its supplier, which is referenced only by an identifier string with no navigation object.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class CONTACTLENSBRAND
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
    }
}
