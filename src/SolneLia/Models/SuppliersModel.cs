/*
 * Holds the same identity and contact fields as SupplierModel plus audit stamps, and three
 * collections for reps, frame brands and contact lens brands. None of the collections is created
 * here, so each stays null until a caller assigns it. Code that adds to them or enumerates them
 * must check for null first.
 */
using System;
using System.Collections.Generic;

namespace SolneLia.Models
{
    public class SuppliersModel
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string IDENTIFIER { get; set; }
        public string NAME { get; set; }
        public string ADDRESS { get; set; }
        public string SUBURB { get; set; }
        public string STATE { get; set; }
        public string POSTCODE { get; set; }
        public string CONTACT { get; set; }
        public string TELEPHONE1 { get; set; }
        public string TELEPHONE2 { get; set; }
        public string FAX { get; set; }
        public string GENERAL_EMAIL { get; set; }
        public string ORDER_EMAIL { get; set; }
        public string ABN { get; set; }
        public string GENERAL_WEB { get; set; }
        public string ORDER_WEB { get; set; }
        /// <summary>
        /// This is the other side of SupplierRepsModel.Supplier. Unlike SUPPLIER.SUPPLIER_REP, it
        /// is not virtual and is not set up in a constructor.
        /// </summary>
        public ICollection<SupplierRepsModel> SupplierReps { get; set; }
        public ICollection<FrameBrandsModel> FrameBrands { get; set; }
        public ICollection<ContactLensBrandsModel> ContactLensBrands { get; set; }
    }
}
