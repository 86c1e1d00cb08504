/*
 * Serves fixed lookup tables as OData GET actions. Each action runs the base controller's user
 * check, builds a fresh in-memory list of ID/NAME pairs and hands it to FilterResults, which
 * returns the whole list for key -1 or only the rows whose ID equals the key. Nothing is cached or
 * shared between requests: every call rebuilds its list, so changing a table means editing its
 * literal here. Appointment statuses are also exposed as a static method so code outside a request
 * can read the same list. Return and stock types carry an extra BARCODE_QUEUE flag and go through
 * their own FilterResults overload.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Derives from BaseODataController, which supplies AuthenticateUser. Every Get action here
    /// calls it first, with the same arguments, before its table is built.
    /// </summary>
    public class StaticReferenceIdController : BaseODataController
    {
        /// <summary>
        /// Static and free of the user check, so callers can read the status table without a
        /// request, and GetAppointmentStatuses wraps it. IDs run 0 to 16 with no gaps, but NAME is
        /// not unique (9 and 14 both read N/A), so lookups should match on ID.
        /// </summary>
        public static IEnumerable<StaticReferenceId> AppointmentStatuses()
        {
            // A new list is built on each call, so a caller that changes the returned items does
            // not affect later calls.
            return new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 0, NAME = "None"},
                new StaticReferenceId() { ID = 1, NAME = "Confirmed"},
                new StaticReferenceId() { ID = 2, NAME = "Waiting"},
                new StaticReferenceId() { ID = 3, NAME = "Pre-Test"},
                new StaticReferenceId() { ID = 4, NAME = "Consulting"},
                new StaticReferenceId() { ID = 5, NAME = "Complete"},
                new StaticReferenceId() { ID = 6, NAME = "Cancelled"},
                new StaticReferenceId() { ID = 7, NAME = "No Show"},
                new StaticReferenceId() { ID = 8, NAME = "Cut/Moved"},
                new StaticReferenceId() { ID = 9, NAME = "N/A"},
                new StaticReferenceId() { ID = 10, NAME = "Dilating"},
                new StaticReferenceId() { ID = 11, NAME = "Appointment SMS Sent"},
                new StaticReferenceId() { ID = 12, NAME = "Confirmed Appointment SMS"},
                new StaticReferenceId() { ID = 13, NAME = "Declined Appointment SMS"},
                new StaticReferenceId() { ID = 14, NAME = "N/A"},
                new StaticReferenceId() { ID = 15, NAME = "Web Appointment"},
                new StaticReferenceId() { ID = 16, NAME = "Patient Registration Sent"}
            };
        }
        public IQueryable<StaticReferenceId> GetAppointmentStatuses([FromODataUri] int key)
        {
            // The check runs before the table is built and filtered, so it comes first in every
            // request to this action.
            AuthenticateUser("000", HttpMethodType.Get);
            // For example, key 7 yields the single No Show row, key -1 yields all seventeen rows,
            // and key 20 yields an empty result rather than an error.
            return FilterResults(key, AppointmentStatuses().AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetArrivalTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // The IDs are 1, 2, 3 and 5 with no 4, so a request for key 4 returns an empty set,
            // while -1 returns all four rows.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 1, NAME = "Invoice"},
                new StaticReferenceId() { ID = 2, NAME = "Consignment Invoice"},
                new StaticReferenceId() { ID = 3, NAME = "Consignment Note"},
                new StaticReferenceId() { ID = 5, NAME = "Display Invoice"}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetInventoryMovementTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // Sixteen rows with IDs 1 to 16. ID 13 is named Invoice, as are ArrivalTypes ID 1 and
            // InvoiceTypes ID 2, so the same label has a different number in each table.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 1, NAME = "Spectacle Frames"},
                new StaticReferenceId() { ID = 2, NAME = "Sunglasses"},
                new StaticReferenceId() { ID = 3, NAME = "Spectacle Lenses"},
                new StaticReferenceId() { ID = 4, NAME = "Contact Lenses"},
                new StaticReferenceId() { ID = 5, NAME = "Solutions"},
                new StaticReferenceId() { ID = 6, NAME = "Other Items"},
                new StaticReferenceId() { ID = 7, NAME = "Stocktake"},
                new StaticReferenceId() { ID = 8, NAME = "Spectacle Order"},
                new StaticReferenceId() { ID = 9, NAME = "Stock Arrival"},
                new StaticReferenceId() { ID = 10, NAME = "Stock Transfer"},
                new StaticReferenceId() { ID = 11, NAME = "Stock Return"},
                new StaticReferenceId() { ID = 12, NAME = "Stock Write-Off"},
                new StaticReferenceId() { ID = 13, NAME = "Invoice"},
                new StaticReferenceId() { ID = 14, NAME = "Inventory Importer"},
                new StaticReferenceId() { ID = 15, NAME = "Change Merge"},
                new StaticReferenceId() { ID = 16, NAME = "Lanlazo Touch API"}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetInvoiceTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // IDs are numbered separately in each table: Cash Sale is 1 here but 2 in
            // ReceiptTypes, so a number is only meaningful together with the table it came from.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 1, NAME = "Cash Sale"},
                new StaticReferenceId() { ID = 2, NAME = "Invoice"},
                new StaticReferenceId() { ID = 3, NAME = "Appro"},
                new StaticReferenceId() { ID = 4, NAME = "VTE"},
                new StaticReferenceId() { ID = 5, NAME = "Quote"},
                new StaticReferenceId() { ID = 6, NAME = "Return"},
                new StaticReferenceId() { ID = 7, NAME = "Appro Return"},
                new StaticReferenceId() { ID = 8, NAME = "VTE Return"},
                new StaticReferenceId() { ID = 9, NAME = "Cash Sale Return"},
                new StaticReferenceId() { ID = 10, NAME = "Discount"}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetOrderTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // Starts at 0, like AppointmentStatuses and SunglassesUvRating. Key 0 returns the
            // Nothing row, because only -1 turns filtering off.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 0, NAME = "Nothing"},
                new StaticReferenceId() { ID = 1, NAME = "Spectacle"},
                new StaticReferenceId() { ID = 2, NAME = "Contact"},
                new StaticReferenceId() { ID = 3, NAME = "Repair"}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetReceiptTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // Three rows. For example, key 2 returns Cash Sale and key 0 returns nothing.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 1, NAME = "Patient"},
                new StaticReferenceId() { ID = 2, NAME = "Cash Sale"},
                new StaticReferenceId() { ID = 3, NAME = "Refund"}
            }).AsQueryable());
        }
        /// <summary>
        /// Returns StaticReferenceStockType so callers also receive BARCODE_QUEUE. The list's
        /// element type selects the second FilterResults overload. Only ID 1 has the flag set to
        /// false.
        /// </summary>
        public IQueryable<StaticReferenceStockType> GetReturnTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            return FilterResults(key, (new List<StaticReferenceStockType>
            {
                new StaticReferenceStockType() { ID = 1, NAME = "Inventory Return", BARCODE_QUEUE = false},
                new StaticReferenceStockType() { ID = 2, NAME = "Floor Plan/Consignment", BARCODE_QUEUE = true},
                new StaticReferenceStockType() { ID = 3, NAME = "Supplier Credit", BARCODE_QUEUE = true}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetSmsTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // Fifteen rows with IDs 1 to 15. The collection and follow-up names appear both per
            // order kind (2 to 5, 8, 9) and in a general form (13, 14), each with its own ID.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 1, NAME = "App"},
                new StaticReferenceId() { ID = 2, NAME = "Order Spectacle Collection"},
                new StaticReferenceId() { ID = 3, NAME = "Order Contacts Collection"},
                new StaticReferenceId() { ID = 4, NAME = "Order Spectacle Follow-Up"},
                new StaticReferenceId() { ID = 5, NAME = "Order Contacts Follow-Up"},
                new StaticReferenceId() { ID = 6, NAME = "Marketing"},
                new StaticReferenceId() { ID = 7, NAME = "Patient"},
                new StaticReferenceId() { ID = 8, NAME = "Order Repair Collection"},
                new StaticReferenceId() { ID = 9, NAME = "Order Repair Follow-Up"},
                new StaticReferenceId() { ID = 10, NAME = "Rep"},
                new StaticReferenceId() { ID = 11, NAME = "Reorder"},
                new StaticReferenceId() { ID = 12, NAME = "Recall"},
                new StaticReferenceId() { ID = 13, NAME = "Order Collection"},
                new StaticReferenceId() { ID = 14, NAME = "Order Follow-Up"},
                new StaticReferenceId() { ID = 15, NAME = "Patient Registration"}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetSoftwareTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 1, NAME = "Consulting"},
                new StaticReferenceId() { ID = 2, NAME = "Dispensing"},
                new StaticReferenceId() { ID = 3, NAME = "Comprehensive"},
                new StaticReferenceId() { ID = 4, NAME = "Ophthalmologist"},
                new StaticReferenceId() { ID = 5, NAME = "Consulting + Contact Lenses"}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceStockType> GetStockTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // BARCODE_QUEUE is true for IDs 2 to 7 and false for 1 and 8 to 10. This list is
            // separate from ReturnTypes, and the same ID means a different row in each.
            return FilterResults(key, (new List<StaticReferenceStockType>
            {
                new StaticReferenceStockType() { ID = 1, NAME = "Consultation Item", BARCODE_QUEUE= false},
                new StaticReferenceStockType() { ID = 2, NAME = "Spectacle Frame", BARCODE_QUEUE= true},
                new StaticReferenceStockType() { ID = 3, NAME = "Sunglasses", BARCODE_QUEUE= true},
                new StaticReferenceStockType() { ID = 4, NAME = "Spectacle Lens", BARCODE_QUEUE= true},
                new StaticReferenceStockType() { ID = 5, NAME = "Contact Lens", BARCODE_QUEUE= true},
                new StaticReferenceStockType() { ID = 6, NAME = "Solution", BARCODE_QUEUE= true},
                new StaticReferenceStockType() { ID = 7, NAME = "Other Item", BARCODE_QUEUE= true},
                new StaticReferenceStockType() { ID = 8, NAME = "Spectacle Lens Addon", BARCODE_QUEUE= false},
                new StaticReferenceStockType() { ID = 9, NAME = "Spectacle Lens Tint", BARCODE_QUEUE= false},
                new StaticReferenceStockType() { ID = 10, NAME = "Contact Lens Tint", BARCODE_QUEUE= false}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetSunglassesUvRating([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // IDs 0 to 4. Key 0 selects the first row here and is not a request for everything.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 0, NAME = "Fashion spectacles: Some UV protection, no reduction in sunglare"},
                new StaticReferenceId() { ID = 1, NAME = "Fashion spectacles: UV protection, limited reduction of sunglare"},
                new StaticReferenceId() { ID = 2, NAME = "General use: Good UV protection and sunglare"},
                new StaticReferenceId() { ID = 3, NAME = "Extra protection from UV radiation and sunglare"},
                new StaticReferenceId() { ID = 4, NAME = "High level of UV protection and sunglare"}
            }).AsQueryable());
        }
        public IQueryable<StaticReferenceId> GetUserTypes([FromODataUri] int key)
        {
            AuthenticateUser("000", HttpMethodType.Get);
            // Five rows with IDs 1 to 5. Key -1 returns all of them.
            return FilterResults(key, (new List<StaticReferenceId>
            {
                new StaticReferenceId() { ID = 1, NAME = "Optometrist"},
                new StaticReferenceId() { ID = 2, NAME = "Dispenser"},
                new StaticReferenceId() { ID = 3, NAME = "Receptionist"},
                new StaticReferenceId() { ID = 4, NAME = "Manager"},
                new StaticReferenceId() { ID = 5, NAME = "Operations"}
            }).AsQueryable());
        }
        /// <summary>
        /// -1 is the only value that turns filtering off. Any other key, including 0 or another
        /// negative number, filters by ID equality. The Where is deferred, so the comparison runs
        /// only when the caller or the OData layer enumerates the result. A key with no match gives
        /// an empty sequence, not an exception.
        /// </summary>
        private static IQueryable<StaticReferenceId> FilterResults(int key, IQueryable<StaticReferenceId> res)
        {
            if (!key.Equals(-1))
            {
                res = res.Where(r => r.ID.Equals(key));
            }
            return res;
        }
        /// <summary>
        /// Same logic as the overload above, but for StaticReferenceStockType rows. The result
        /// stays typed as StaticReferenceStockType, so BARCODE_QUEUE remains reachable without a
        /// cast.
        /// </summary>
        private static IQueryable<StaticReferenceStockType> FilterResults(int key, IQueryable<StaticReferenceStockType> res)
        {
            if (!key.Equals(-1))
            {
                res = res.Where(r => r.ID.Equals(key));
            }
            return res;
        }
    }
}
