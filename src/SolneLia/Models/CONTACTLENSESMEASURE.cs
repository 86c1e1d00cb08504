/*
 * One measurement row for a lens: base curve and diameter as nullable doubles, an HML string,
 * audit columns, and both a nullable CONTACTLENSESID number and a CONTACTLENS object reference for
 * its lens.
 */
namespace SolneLia.Models
{
    using System;
    
    public partial class CONTACTLENSESMEASURE
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> CONTACTLENSESID { get; set; }
        public Nullable<double> BASECURVE { get; set; }
        public Nullable<double> DIAMETER { get; set; }
        public string HML { get; set; }
    
        public virtual CONTACTLENS CONTACTLENS { get; set; }
    }
}
