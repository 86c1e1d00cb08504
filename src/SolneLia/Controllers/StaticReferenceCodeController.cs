/*
 * Serves fixed code lists to OData clients as queryable sets of CODE and NAME pairs, some with
 * extra flags. Each public Get method first calls AuthenticateUser with the same two arguments,
 * then builds or fetches its list, turns it into an IQueryable and passes it with the route key to
 * a FilterResults overload. That overload either returns the whole set or keeps only entries whose
 * CODE equals the key. Most lists are written out in the method and rebuilt on every request, and
 * three come from Common.ReferenceData.ReferenceData. The gender list hands its key to that shared
 * call instead of to FilterResults, and the controller keeps no state between requests.
 */
using System.Linq;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using Common.Utils.Http;
using System.Collections.Generic;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Derives from BaseODataController and declares no fields, so every action works only on
    /// objects it creates during that call; AuthenticateUser is reached through this rather than
    /// being declared in this class.
    /// </summary>
    public class StaticReferenceCodeController : BaseODataController
    {
        /// <summary>
        /// Daily, Fortnightly, Monthly, Quarterly
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetContactLensFrequencies([FromODataUri]string key)
        {
            // The call comes before the list is built, so no list is created or filtered unless
            // this call returns; every action here passes the same code string and
            // HttpMethodType.Get.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // A new List is created on each request, so nothing a caller does with the returned
            // queryable can change what later requests see; AsQueryable wraps the in-memory list,
            // so any Where that FilterResults adds runs over these objects. For example, key F
            // returns only Fortnightly, key * or an empty key returns all four, and key f returns
            // nothing because the match is case-sensitive.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Codes in this list are single upper-case letters and each appears once, so a
                    // key can match at most one entry.
                    CODE = "D", NAME = "Daily"
                },
                new StaticReferenceCode()
                {
                    CODE = "F", NAME = "Fortnightly"
                },
                new StaticReferenceCode()
                {
                    CODE = "M", NAME = "Monthly"
                },
                new StaticReferenceCode()
                {
                    CODE = "Q", NAME = "Quarterly"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Contact lens mono codes from the shared reference data
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetContactLensMono([FromODataUri]string key)
        {
            // Authentication runs first here as well, before the shared reference data is read.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Each shared item is copied into a new StaticReferenceCode, with Code going to CODE
            // and Name going to NAME, and the result is then wrapped with AsQueryable. That lets
            // it use the same FilterResults overload as the hand-written lists, so the blank and *
            // rules apply here unchanged.
            return FilterResults(key, Common.ReferenceData.ReferenceData.ContactLensMono().Select(f => new StaticReferenceCode()
            {
                CODE = f.Code, NAME = f.Name
            }).AsQueryable());
        }

        /// <summary>
        /// Contact lens order types from the shared reference data
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetContactLensOrderTypes([FromODataUri]string key)
        {
            // Same order of steps as the other actions: authenticate, then read and map the list.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Mapped the same way as the contact lens mono list, with Code to CODE and Name to
            // NAME. The key filter is applied only after the mapping, so it compares against the
            // mapped CODE values.
            return FilterResults(key, Common.ReferenceData.ReferenceData.ContactLensOrderTypes().Select(r => new StaticReferenceCode
            {
                CODE = r.Code, NAME = r.Name
            }).AsQueryable());
        }

        /// <summary>
        /// Letter, Email, SMS, Home/Office/Mobile Phone, Do not contact
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceContactMethod> GetContactMethods([FromODataUri]string key)
        {
            // Authentication comes before the seven contact method entries are built.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // The element type here is StaticReferenceContactMethod, not StaticReferenceCode,
            // because each entry carries six flags. That element type is what makes the compiler
            // pick the second FilterResults overload.
            return FilterResults(key, new List<StaticReferenceContactMethod>()
            {
                new StaticReferenceContactMethod()
                {
                    // CODE values in this list are whole words, some with a space such as Mobile
                    // Phone, so a key must match the full text with the same case. Only the three
                    // phone entries set IS_TELEPHONE. Letter and Exclude are the only two with
                    // IS_APPOINTMENTS and IS_ORDERCOLL false, and Exclude is the only one with
                    // both recall flags false.
                    CODE = "Letter",
                    NAME = "Send Letter",
                    IS_APPOINTMENTS = false,
                    IS_MARKETING = true,
                    IS_ORDERCOLL = false,
                    IS_RECALLINT = true,
                    IS_RECALLSUB = true,
                    IS_TELEPHONE = false
                },
                new StaticReferenceContactMethod()
                {
                    CODE = "Email", NAME = "Send Email", IS_APPOINTMENTS = true, IS_MARKETING = true, IS_ORDERCOLL = true, IS_RECALLINT = true, IS_RECALLSUB = true, IS_TELEPHONE = false
                },
                new StaticReferenceContactMethod()
                {
                    CODE = "SMS", NAME = "Send SMS", IS_APPOINTMENTS = true, IS_MARKETING = true, IS_ORDERCOLL = true, IS_RECALLINT = true, IS_RECALLSUB = true, IS_TELEPHONE = false
                },
                new StaticReferenceContactMethod()
                {
                    CODE = "Home Phone", NAME = "Call Home Phone", IS_APPOINTMENTS = true, IS_MARKETING = true, IS_ORDERCOLL = true, IS_RECALLINT = true, IS_RECALLSUB = true, IS_TELEPHONE = true
                },
                new StaticReferenceContactMethod()
                {
                    CODE = "Office Phone", NAME = "Call Office Phone", IS_APPOINTMENTS = true, IS_MARKETING = true, IS_ORDERCOLL = true, IS_RECALLINT = true, IS_RECALLSUB = true, IS_TELEPHONE = true
                },
                new StaticReferenceContactMethod()
                {
                    CODE = "Mobile Phone", NAME = "Call Mobile Phone", IS_APPOINTMENTS = true, IS_MARKETING = true, IS_ORDERCOLL = true, IS_RECALLINT = true, IS_RECALLSUB = true, IS_TELEPHONE = true
                },
                new StaticReferenceContactMethod()
                {
                    CODE = "Exclude", NAME = "Do not contact", IS_APPOINTMENTS = false, IS_MARKETING = true, IS_ORDERCOLL = false, IS_RECALLINT = false, IS_RECALLSUB = false, IS_TELEPHONE = false
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Not Set (Q), None, Left, Right
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetEyeSelections([FromODataUri]string key)
        {
            // Authentication is checked before the eye selection list is built.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Returned in the order written, with Q first, whenever the key is blank or *.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Q means Not Set here, but the same letter means Quarterly, Quote and None in
                    // other lists of this controller. A code therefore has meaning only together
                    // with the action that returned it.
                    CODE = "Q", NAME = "Not Set"
                },
                new StaticReferenceCode()
                {
                    CODE = "N", NAME = "None"
                },
                new StaticReferenceCode()
                {
                    CODE = "L", NAME = "Left"
                },
                new StaticReferenceCode()
                {
                    CODE = "R", NAME = "Right"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// In, Out
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetHPrismTypes([FromODataUri]string key)
        {
            // Authentication comes first, as in every action of this controller.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Two entries only; an unmatched key yields an empty set rather than an error, since
            // the filter is a plain Where.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // These codes are the words IN and OUT, not single letters. A key of In
                    // matches nothing because string.Equals compares case-sensitively.
                    CODE = "IN", NAME = "In"
                },
                new StaticReferenceCode()
                {
                    CODE = "OUT", NAME = "Out"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// High (H), Medium (M), Low (L)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetMeasureHml([FromODataUri]string key)
        {
            // Authentication is done before the three-level list is created.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // For example, key M returns the single Medium entry, while key * returns High, Medium
            // and Low in that order.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // The letters H, M and L each appear once, so any non-blank key other than *
                    // gives zero or one result.
                    CODE = "H", NAME = "High"
                },
                new StaticReferenceCode()
                {
                    CODE = "M", NAME = "Medium"
                },
                new StaticReferenceCode()
                {
                    CODE = "L", NAME = "Low"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Return (R), Quote (Q), Discount (D), Write Off (W)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetInvoiceLinkedTypes([FromODataUri]string key)
        {
            // Authentication runs first here too.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Four linked invoice kinds, each with a one-letter code.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // D means Discount here but Distance in the spectacle lens order types, so
                    // callers must not mix codes across lists.
                    CODE = "R", NAME = "Return"
                },
                new StaticReferenceCode()
                {
                    CODE = "Q", NAME = "Quote"
                },
                new StaticReferenceCode()
                {
                    CODE = "D", NAME = "Discount"
                },
                new StaticReferenceCode()
                {
                    CODE = "W", NAME = "Write off"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Lab lens groups: Stock Fit, Free Form, Front Surface, Single Vision Grind, Bifocal, XRX and Speciality Rx ranges
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetOptilinkLensGroups([FromODataUri]string key)
        {
            // Authentication precedes building the twelve lens group entries.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // The list order is not alphabetical by code, and when no key is given the entries
            // come back in exactly this written order.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // All twelve codes are distinct single letters, so filtering by any one of
                    // them returns one group at most.
                    CODE = "N",
                    NAME = "Stock Fit - Single Vision"
                },
                new StaticReferenceCode()
                {
                    CODE = "P",
                    NAME = "Free Form Progressive"
                },
                new StaticReferenceCode()
                {
                    CODE = "M",
                    NAME = "Front Surface Progressive"
                },
                new StaticReferenceCode()
                {
                    CODE = "A",
                    NAME = "Single Vision Grind"
                },
                new StaticReferenceCode()
                {
                    CODE = "B",
                    NAME = "Bifocal"
                },
                new StaticReferenceCode()
                {
                    CODE = "X",
                    NAME = "XRX - Single Vision Grind"
                },
                new StaticReferenceCode()
                {
                    CODE = "W",
                    NAME = "XRX - Bifocal"
                },
                new StaticReferenceCode()
                {
                    CODE = "Y",
                    NAME = "XRX - Front Surface Progessive"
                },
                new StaticReferenceCode()
                {
                    CODE = "Z",
                    NAME = "XRX - Free Form Progressive"
                },
                new StaticReferenceCode()
                {
                    CODE = "E",
                    NAME = "Speciality Rx - Bifocal"
                },
                new StaticReferenceCode()
                {
                    CODE = "G",
                    NAME = "Speciality Rx- Single Vision"
                },
                new StaticReferenceCode()
                {
                    CODE = "Q",
                    NAME = "Free Form Slimlite Single Vision"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Cash, Cheque, EFTPOS, Voucher, Pay Later etc
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferencePaymentType> GetPaymentTypes([FromODataUri]string key)
        {
            // The arguments are split over two lines, but the call is the same as in the other
            // actions.
            this.AuthenticateUser("000",
                HttpMethodType.Get);
            // StaticReferencePaymentType is used so entries can carry IS_INSTITUTION_PAYMENT, and
            // that element type selects the third FilterResults overload.
            return FilterResults(key, new List<StaticReferencePaymentType>()
            {
                new StaticReferencePaymentType()
                {
                    // The list holds seventeen entries with distinct three-letter codes. Nine set
                    // IS_INSTITUTION_PAYMENT to true: the six EFTPOS kinds, cash, cheque and
                    // direct deposit. The other eight (voucher, health fund, subscription and the
                    // pay later kinds) leave it at the model's default.
                    CODE = "EFT",
                    NAME = "EFTPOS - Cheque/Savings",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "VIS",
                    NAME = "EFTPOS - Visa",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "MAS",
                    NAME = "EFTPOS - Master Card",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "AMX",
                    NAME = "EFTPOS - American Express",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "DIN",
                    NAME = "EFTPOS - Diners",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "OTH",
                    NAME = "EFTPOS - Other",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "CAS",
                    NAME = "Cash",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "CHQ",
                    NAME = "Cheque",
                    IS_INSTITUTION_PAYMENT = true
                },
                new StaticReferencePaymentType()
                {
                    CODE = "VOU",
                    NAME = "Voucher"
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "DDP",
                    NAME = "Direct Deposit",
                    IS_INSTITUTION_PAYMENT = true
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "HFD",
                    NAME = "Health Fund"
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "AFT",
                    NAME = "Pay Later - Afterpay"
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "ZIP",
                    NAME = "Pay Later - zipPay"
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "OPN",
                    NAME = "Pay Later - Openpay"
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "OTP",
                    NAME = "Pay Later - Other"
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "SUB",
                    NAME = "Subscription"
                }, 
                new StaticReferencePaymentType()
                {
                    CODE = "LAT",
                    NAME = "Pay Later - LatitudePay"
                }, 
            }.AsQueryable());
        }


        /// <summary>
        /// Person genders from the shared reference data
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetPersonGender([FromODataUri]string key)
        {
            // Authentication happens before the shared gender data is requested.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Unlike the other actions, the key goes straight to the shared GetPersonGender call
            // and FilterResults is not used, so handling of blank and * keys is whatever that call
            // does. The result of Select is returned without AsQueryable, so the shared call must
            // already yield a queryable for this to compile.
            return Common.ReferenceData.ReferenceData.GetPersonGender(key).Select(r => new StaticReferenceCode
            {
                CODE = r.Code, NAME = r.Name
            });
        }

        /// <summary>
        /// Pending (P), Outstanding (O), Back Order (B), Invoiced (I)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetPurchaseOrderStatuses([FromODataUri]string key)
        {
            // Authentication runs before the status list is created.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Key B returns Back Order alone; a blank key returns all four statuses.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // B means Back Order here, and the same letter with the same name appears in
                    // the stock item statuses.
                    CODE = "P", NAME = "Pending"
                },
                new StaticReferenceCode()
                {
                    CODE = "O", NAME = "Outstanding"
                },
                new StaticReferenceCode()
                {
                    CODE = "B", NAME = "Back Order"
                },
                new StaticReferenceCode()
                {
                    CODE = "I", NAME = "Invoiced"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Create, Update, Delete
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetResourceOperations([FromODataUri]string key)
        {
            // Authentication is checked first.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Three entries, one per letter C, U and D.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Note that D means Delete in this list.
                    CODE = "C", NAME = "Create"
                },
                new StaticReferenceCode()
                {
                    CODE = "U", NAME = "Update"
                },
                new StaticReferenceCode()
                {
                    CODE = "D", NAME = "Delete"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Not Set (Q), On Datum (D), Above (A), Below (B)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensDab([FromODataUri]string key)
        {
            // Authentication runs before this list is created.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Four positions, each keyed by one upper-case letter.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // As in the eye selections, Q stands for Not Set.
                    CODE = "Q", NAME = "Not Set"
                },
                new StaticReferenceCode()
                {
                    CODE = "D", NAME = "On Datum"
                },
                new StaticReferenceCode()
                {
                    CODE = "A", NAME = "Above"
                },
                new StaticReferenceCode()
                {
                    CODE = "B", NAME = "Below"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Fit (F), Uncut (U)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensFitUncut([FromODataUri]string key)
        {
            // Authentication comes first.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Only F and U exist, so any other non-blank key other than * returns an empty set.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Single-letter codes, matched exactly and case-sensitively.
                    CODE = "F", NAME = "Fit"
                },
                new StaticReferenceCode()
                {
                    CODE = "U", NAME = "Uncut"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// None (Q), Lab (L), In House (H)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensLabInhouse([FromODataUri]string key)
        {
            // Authentication precedes the list.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Three entries; a key of * returns all of them.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Q is the None entry in this list.
                    CODE = "Q", NAME = "None"
                },
                new StaticReferenceCode()
                {
                    CODE = "L", NAME = "Lab"
                },
                new StaticReferenceCode()
                {
                    CODE = "H", NAME = "In House"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Glass (G), Plastic (P), Poly (C), Trivex (T)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensMaterials([FromODataUri]string key)
        {
            // Authentication runs before the material list is built.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Four materials, each with a distinct one-letter code.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // The code for Poly is C, not P, because P is already taken by Plastic in this
                    // list.
                    CODE = "G", NAME = "Glass"
                },
                new StaticReferenceCode()
                {
                    CODE = "P", NAME = "Plastic"
                },
                new StaticReferenceCode()
                {
                    CODE = "C", NAME = "Poly"
                },
                new StaticReferenceCode()
                {
                    CODE = "T", NAME = "Trivex"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// What distance is the lens to be used. Either Distance (D), Near (N), Bifocal (B), Trifocal (T), Progressive (M), Progressive Near (P), Intermediate (I)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensOrderTypes([FromODataUri]string key)
        {
            // Authentication is checked first.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Seven entries are returned in this order when no key is given.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    CODE = "D", NAME = "Distance"
                },
                new StaticReferenceCode()
                {
                    CODE = "N", NAME = "Near"
                },
                new StaticReferenceCode()
                {
                    CODE = "B", NAME = "Bifocal"
                },
                new StaticReferenceCode()
                {
                    CODE = "T", NAME = "Trifocal"
                },
                new StaticReferenceCode()
                {
                    CODE = "M", NAME = "Progressive"
                },
                new StaticReferenceCode()
                {
                    CODE = "P", NAME = "Progressive Near"
                },
                new StaticReferenceCode()
                {
                    CODE = "I", NAME = "Intermediate"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Stock (S), Grind (G)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensStockGrind([FromODataUri]string key)
        {
            // Authentication comes first.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Two entries, S and G.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // A key of g returns nothing, since codes are matched with case.
                    CODE = "S", NAME = "Stock"
                },
                new StaticReferenceCode()
                {
                    CODE = "G", NAME = "Grind"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// None (Q), Gradient (G), Uniform (U)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensTintTypes([FromODataUri]string key)
        {
            // Authentication runs before the tint list is built.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Three tint options, with Q used for the empty choice.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // The NAME sent for code G is the short form Grad.
                    CODE = "Q", NAME = "None"
                },
                new StaticReferenceCode()
                {
                    CODE = "G", NAME = "Grad"
                },
                new StaticReferenceCode()
                {
                    CODE = "U", NAME = "Uniform"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Single Vision (S), Bifocal (B), Trifocal (T), Progressive (M), Progressive Near (P)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetSpectacleLensTypes([FromODataUri]string key)
        {
            // Authentication comes first.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Five lens types, a subset of the order-type codes with S added for Single Vision.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Codes are single letters, unique in this list.
                    CODE = "S", NAME = "Single Vision"
                },
                new StaticReferenceCode()
                {
                    CODE = "B", NAME = "Bifocal"
                },
                new StaticReferenceCode()
                {
                    CODE = "T", NAME = "Trifocal"
                },
                new StaticReferenceCode()
                {
                    CODE = "M", NAME = "Progressive"
                },
                new StaticReferenceCode()
                {
                    CODE = "P", NAME = "Progressive Near"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Male (M), Female (F), Unisex (U)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetStockItemGender([FromODataUri]string key)
        {
            // Authentication runs before this list is built.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // This list is written out here, unlike GetPersonGender, which reads shared data and
            // filters by key on its own.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Key U returns Unisex only.
                    CODE = "M", NAME = "Male"
                },
                new StaticReferenceCode()
                {
                    CODE = "F", NAME = "Female"
                },
                new StaticReferenceCode()
                {
                    CODE = "U", NAME = "Unisex"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Current Stock (C), Sale Stock (P), Special Order (S), Back Order (B), Obsolete (O)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetStockItemStatuses([FromODataUri]string key)
        {
            // Authentication comes first.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Five statuses are returned in written order when the key is blank or *.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // P stands for Sale Stock in this list, not for any word starting with P.
                    CODE = "C", NAME = "Current"
                },
                new StaticReferenceCode()
                {
                    CODE = "P", NAME = "Sale Stock"
                },
                new StaticReferenceCode()
                {
                    CODE = "S", NAME = "Special Order"
                },
                new StaticReferenceCode()
                {
                    CODE = "B", NAME = "Back Order"
                },
                new StaticReferenceCode()
                {
                    CODE = "O", NAME = "Obsolete"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Up, Down
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetVPrismTypes([FromODataUri]string key)
        {
            // Authentication runs before the list.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Two entries, paired with the horizontal In and Out list.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Codes are the full words UP and DOWN in capitals, so a key of Up matches
                    // nothing.
                    CODE = "UP", NAME = "Up"
                },
                new StaticReferenceCode()
                {
                    CODE = "DOWN", NAME = "Down"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// None (Q), Supplier (S), Patient Unhappy (M), Staff (P), Adaption Problem (A), Lab Lens Issue (L), 
        /// Lab Frame / Fitting Issue (F), Rx Input Error (R), Frame Warranty (W), Rx Change (X), 
        /// Lens Warranty (E), Dispensing Error (D), Other (O)
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetWarrantyTypes([FromODataUri]string key)
        {
            // Authentication comes first.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Thirteen warranty kinds, each with a distinct one-letter code, returned in this
            // order when unfiltered.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // Q is the None entry, consistent with other lists that use Q for an empty
                    // choice.
                    CODE = "Q", NAME = "None"
                },
                new StaticReferenceCode()
                {
                    CODE = "S", NAME = "Supplier"
                },
                new StaticReferenceCode()
                {
                    CODE = "M", NAME = "Patient Unhappy"
                },
                new StaticReferenceCode()
                {
                    CODE = "P", NAME = "Staff"
                },
                new StaticReferenceCode()
                {
                    CODE = "A", NAME = "Adaption Problem"
                },
                new StaticReferenceCode()
                {
                    CODE = "L", NAME = "Lab Lens Issue"
                },
                new StaticReferenceCode()
                {
                    CODE = "F", NAME = "Lab Frame / Fitting Issue"
                },
                new StaticReferenceCode()
                {
                    CODE = "R", NAME = "Rx Input Error"
                },
                new StaticReferenceCode()
                {
                    CODE = "W", NAME = "Frame Warranty"
                },
                new StaticReferenceCode()
                {
                    CODE = "X", NAME = "Rx Change"
                },
                new StaticReferenceCode()
                {
                    CODE = "E", NAME = "Lens Warranty"
                },
                new StaticReferenceCode()
                {
                    CODE = "D", NAME = "Dispensing Error"
                },
                new StaticReferenceCode()
                {
                    CODE = "O", NAME = "Other"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// How to notify the patient that the order is ready for collection. Either (Q) None, (S)MS, P(R)hone, (O)ther, (E)-mail, (P)ost, (D)irect to Customer
        /// </summary>
        /// <returns></returns>
        public IQueryable<StaticReferenceCode> GetWhenReadyNotificationTypes([FromODataUri]string key)
        {
            // Authentication runs before the notification list is built.
            this.AuthenticateUser("000", HttpMethodType.Get);
            // Seven notification kinds; key R, for example, returns the Phone entry.
            return FilterResults(key, new List<StaticReferenceCode>()
            {
                new StaticReferenceCode()
                {
                    // The NAME for Q here is (None) with parentheses, unlike the plain None used
                    // by Q in other lists.
                    CODE = "Q", NAME = "(None)"
                },
                new StaticReferenceCode()
                {
                    CODE = "S", NAME = "SMS"
                },
                new StaticReferenceCode()
                {
                    CODE = "R", NAME = "Phone"
                },
                new StaticReferenceCode()
                {
                    CODE = "O", NAME = "Other"
                },
                new StaticReferenceCode()
                {
                    CODE = "E", NAME = "E-mail"
                },
                new StaticReferenceCode()
                {
                    CODE = "P", NAME = "Post"
                },
                new StaticReferenceCode()
                {
                    CODE = "D", NAME = "Direct To Customer"
                },
            }.AsQueryable());
        }

        /// <summary>
        /// Shared filter for plain code lists. It receives the queryable built by an action and
        /// either returns it unchanged or adds a Where on CODE, so the caller's result depends only
        /// on the key.
        /// </summary>
        private static IQueryable<StaticReferenceCode> FilterResults(string key, IQueryable<StaticReferenceCode> res)
        {
            // A null, empty or whitespace key, or the literal *, means all entries. For example,
            // key " " and key * both leave the list whole, while key M narrows it.
            if (!string.IsNullOrWhiteSpace(key) && !key.Equals("*"))
            {
                // string.Equals compares ordinally with case, so key m does not match code M. The
                // Where is deferred and only runs when the returned queryable is enumerated.
                res = res.Where(r => r.CODE.Equals(key));
            }

            // An unmatched key yields an empty queryable, not null and not an exception.
            return res;
        }

        /// <summary>
        /// Same rule as the StaticReferenceCode overload, written for contact methods; the compiler
        /// chooses it from the element type of the queryable passed in.
        /// </summary>
        private static IQueryable<StaticReferenceContactMethod> FilterResults(string key,
            IQueryable<StaticReferenceContactMethod> res)
        {
            // A blank key or * returns all seven contact methods.
            if (!string.IsNullOrWhiteSpace(key) && !key.Equals("*"))
            {
                // Keys here must include spaces and case exactly, as in Home Phone.
                res = res.Where(r => r.CODE.Equals(key));
            }

            // Returns the filtered or unfiltered queryable without enumerating it.
            return res;
        }

        /// <summary>
        /// Same rule again for payment types, selected by the StaticReferencePaymentType element
        /// type.
        /// </summary>
        private static IQueryable<StaticReferencePaymentType> FilterResults(string key,
            IQueryable<StaticReferencePaymentType> res)
        {
            // A blank key or * returns all seventeen payment types.
            if (!string.IsNullOrWhiteSpace(key) && !key.Equals("*"))
            {
                // Matching is on the three-letter CODE only, so flags such as
                // IS_INSTITUTION_PAYMENT cannot be used as a key.
                res = res.Where(r => r.CODE.Equals(key));
            }

            // As in the other overloads, the result stays deferred until the caller enumerates it.
            return res;
        }
    }
}
