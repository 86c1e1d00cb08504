/*
 * Resource codes as three-character strings, one per resource, running from "000" to "058" with no
 * gaps or repeats. The optometrist actions pass Optometrists, "011", to AuthenticateUser along
 * with the HTTP method. Because the codes are strings, the leading zeros are part of the value, so
 * "011" and "11" are different codes.
 */
namespace SolneLia.Utils
{
    public static class ApiResource
    {
        /// <summary>
        /// Codes follow the order of this list, not the alphabet: Appointments is "015" while
        /// Branches is "001".
        /// </summary>
        public const string StaticReferenceData = "000";
        public const string Branches = "001";
        public const string Examinations = "002";
        public const string FrameConstructions = "003";
        public const string FrameMaterials = "004";
        public const string Institutions = "005";
        public const string Interests = "006";
        public const string SalesSummary = "007";
        public const string ItemCategories = "008";
        public const string Occupations = "009";
        public const string OnlineAppointmentTypes = "010";
        /// <summary>
        /// The code both actions in OptometristController authenticate against.
        /// </summary>
        public const string Optometrists = "011";
        public const string ReceiptSummary = "012";
        public const string Sources = "013";
        public const string SpectacleLensAddonsDescriptions = "014";
        public const string Appointments = "015";
        public const string BarcodeQueueItems = "016";
        public const string ContactLenses = "017";
        public const string ContactLensBrands = "018";
        public const string ContactLensTints = "019";
        public const string FrameBrands = "020";
        public const string InventoryArrivals = "021";
        public const string OtherItems = "022";
        public const string PatientInterests = "023";
        public const string Patients = "024";
        public const string PurchaseOrders = "025";
        public const string Solutions = "026";
        public const string SpectacleFrames = "027";
        public const string SpectacleLenses = "028";
        public const string SpectacleLensAddons = "029";
        public const string SpectacleLensTints = "030";
        public const string SpectacleLensOrders = "031";
        public const string Sunglasses = "032";
        public const string Suppliers = "033";
        public const string SupplierReps = "034";
        public const string PatientRecalls = "035";
        public const string PatientInvoices = "036";
        public const string OrderCancelledReasons = "037";
        public const string RecallTypes = "038";
        public const string Dispensers = "039";
        public const string ContactLensOrders = "040";
        public const string ContactLensRxs = "041";
        public const string SpectacleLensRxs = "042";
        public const string ConsultationItems = "043";
        public const string InventoryReturns = "044";
        public const string InstitutionReceipts = "045";
        public const string PatientReceipts = "046";
        public const string PatientCategories = "047";
        public const string PatientCategoriesLink = "048";
        public const string AppointmentTransactions = "049";
        public const string BusinessDetails = "050";
        public const string Regions = "051";
        public const string HealthFunds = "052";
        public const string PatientNotes = "053";
        public const string SmsMessages = "054";
        public const string Users = "055";
        public const string InventoryMovements = "056";
        public const string InventoryTransfers = "057";
        /// <summary>
        /// Highest code in use; each value from "000" up to here belongs to exactly one name above.
        /// </summary>
        public const string InventoryWriteOffs = "058";
    }
}
