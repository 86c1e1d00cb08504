/*
 * Defines shapes for fixed reference data: a publisher and version descriptor keyed by NAME, and
 * two container models that group named lookup lists. The lists are IQueryable sequences of small
 * code-and-name or id-and-name records, some of which add boolean flags. StaticReferenceCodeModel
 * lists mostly use string codes, while StaticReferenceIdModel lists use integer ids. The classes
 * hold data only and contain no logic.
 */
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace SolneLia.Models
{
    public class StaticReferenceModel
    {
        /// <summary>
        /// The DataAnnotations Key attribute marks NAME as the identifying property for consumers
        /// that read it, so the version strings below are not part of the identity.
        /// </summary>
        [Key]
        public string NAME { get; set; }
        public string PUBLISHER { get; set; }
        public string API_VERSION { get; set; }
        /// <summary>
        /// Version values are plain strings with no format or comparison applied here, so ordering
        /// MIN_OT_VERSION against OT_VERSION is left to callers.
        /// </summary>
        public string MIN_OT_VERSION { get; set; }
        public string OT_VERSION { get; set; }
    }

    public class StaticReferenceCodeModel
    {
        public string ID { get; set; }

        /// <summary>
        /// Unlike the other lists in this class, this one holds StaticReferenceId items with
        /// integer ids, the same element type as AppointmentStatuses in StaticReferenceIdModel.
        /// </summary>
        public IQueryable<StaticReferenceId> AppointmentStatuses { get; set; }
        /// <summary>
        /// Each list is an IQueryable, so its items come from its query provider when it is
        /// enumerated rather than being stored here. A null property and an empty sequence are
        /// distinct states.
        /// </summary>
        public IQueryable<StaticReferenceCode> ContactLensFrequencies { get; set; }
        public IQueryable<StaticReferenceCode> ContactLensMono { get; set; }
        public IQueryable<StaticReferenceCode> ContactLensOrderTypes { get; set; }
        public IQueryable<StaticReferenceContactMethod> ContactMethods { get; set; }
        public IQueryable<StaticReferenceCode> EyeSelections { get; set; }
        public IQueryable<StaticReferenceCode> HPrismTypes { get; set; }
        public IQueryable<StaticReferenceCode> MeasureHml { get; set; }
        public IQueryable<StaticReferenceCode> InvoiceLinkedTypes { get; set; }
        public IQueryable<StaticReferenceCode> OptilinkLensGroups { get; set; }
        public IQueryable<StaticReferencePaymentType> PaymentTypes { get; set; }
        public IQueryable<StaticReferenceCode> PersonGender { get; set; }
        public IQueryable<StaticReferenceCode> PurchaseOrderStatuses { get; set; }
        public IQueryable<StaticReferenceCode> ResourceOperations { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensDab { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensFitUncut { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensJobTypes { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensLabInhouse { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensMaterials { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensOrderTypes { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensStockGrind { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensTintTypes { get; set; }
        public IQueryable<StaticReferenceCode> SpectacleLensTypes { get; set; }
        public IQueryable<StaticReferenceCode> StockItemGender { get; set; }
        public IQueryable<StaticReferenceCode> StockItemStatuses { get; set; }
        public IQueryable<StaticReferenceCode> VPrismTypes { get; set; }
        public IQueryable<StaticReferenceCode> WarrantyTypes { get; set; }
        public IQueryable<StaticReferenceCode> WhenReadyNotificationTypes { get; set; }
    }

    public class StaticReferenceIdModel
    {
        public int ID { get; set; }

        public IQueryable<StaticReferenceId> AppointmentStatuses { get; set; }
        public IQueryable<StaticReferenceId> ArrivalTypes { get; set; }
        public IQueryable<StaticReferenceId> InventoryMovementTypes { get; set; }
        public IQueryable<StaticReferenceId> InvoiceTypes { get; set; }
        public IQueryable<StaticReferenceId> OrderTypes { get; set; }
        public IQueryable<StaticReferenceId> ReceiptTypes { get; set; }
        public IQueryable<StaticReferenceId> ReturnTypes { get; set; }
        public IQueryable<StaticReferenceId> SmsTypes { get; set; }
        public IQueryable<StaticReferenceId> SoftwareTypes { get; set; }
        /// <summary>
        /// This is the only list in its class with a richer element type; StaticReferenceStockType
        /// adds a BARCODE_QUEUE flag to the id and name.
        /// </summary>
        public IQueryable<StaticReferenceStockType> StockTypes { get; set; }
        public IQueryable<StaticReferenceId> SunglassesUvRating { get; set; }
        public IQueryable<StaticReferenceId> UserTypes { get; set; }
    }

    /// <summary>
    /// Basic lookup entry keyed by a string CODE, used by most lists in StaticReferenceCodeModel.
    /// </summary>
    public class StaticReferenceCode
    {
        public string CODE { get; set; }
        public string NAME { get; set; }
    }

    /// <summary>
    /// Basic lookup entry keyed by an integer ID; the default 0 cannot be told apart from a real
    /// zero id.
    /// </summary>
    public class StaticReferenceId
    {
        public int ID { get; set; }
        public string NAME { get; set; }
    }

    /// <summary>
    /// Extends the code-and-name pair with independent usage flags. Several can be true at once,
    /// and because they are non-nullable bools they read false when never set.
    /// </summary>
    public class StaticReferenceContactMethod
    {
        public string CODE { get; set; }
        public string NAME { get; set; }
        public bool IS_RECALLINT { get; set; }
        public bool IS_RECALLSUB { get; set; }
        public bool IS_ORDERCOLL { get; set; }
        public bool IS_APPOINTMENTS { get; set; }
        public bool IS_MARKETING { get; set; }
        public bool IS_TELEPHONE { get; set; }
    }

    /// <summary>
    /// Code-and-name pair plus one flag; the flag is a plain bool, so an unset value reads false.
    /// </summary>
    public class StaticReferencePaymentType
    {
        public string CODE { get; set; }
        public string NAME { get; set; }
        public bool IS_INSTITUTION_PAYMENT { get; set; }
    }

    public class StaticReferenceStockType
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public bool BARCODE_QUEUE { get; set; }
    }
}
