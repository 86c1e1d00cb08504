/*
 * Plain data holder for one add-on line of a spectacle order, linked to its order through a
 * nullable SPECTACLE_ORDER_ID and carrying a barcode and description.
 */
using System;

namespace SolneLia.Models
{
    public class SPECTACLE_ORDERS_ADD_ONS
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public Nullable<long> SPECTACLE_ORDER_ID { get; set; }
        public string BARCODE { get; set; }
        public string DESCRIPTION { get; set; }
    }
}
