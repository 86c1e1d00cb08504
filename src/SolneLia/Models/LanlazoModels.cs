/*
 * Declares plain data classes for spectacle frames, lenses, lens tints, lens add-ons and lens
 * prescriptions; they hold values and have no behaviour beyond auto-properties. Lenses, tints and
 * add-ons each come in two shapes: a plural-named class with audit fields and a queryable set of
 * per-branch rows, and a singular class with the same product fields, no audit fields and one
 * per-branch record whose numbers and flags are nullable. Lens records reach add-on amounts
 * through SPECLENS_ADDON_DESCRIPTION_ID. Nothing here validates values. Every reference property
 * starts null, and every value property starts at 0 or false until set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneLia.Models
{
    #region SpectacleFrame
    
    /// <summary>
    /// Frame product record with a single per-branch record attached; unlike the lens, tint and
    /// add-on classes below, it has no audit fields and no collection of branch rows.
    /// </summary>
    public class SpectacleFrameModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string HEALTH_FUND { get; set; }
        public string MODEL { get; set; }
        public string COLOUR_CODE { get; set; }
        public string COLOUR_DESCRIPTION { get; set; }
        /// <summary>
        /// SIZE, DEPTH, DIAG and TEMPLE are doubles, while prices elsewhere are decimal, so
        /// measurements are binary floating point and can show rounding such as 0.1 + 0.2 giving
        /// 0.30000000000000004.
        /// </summary>
        public double SIZE { get; set; }
        public string DESCRIPTION { get; set; }
        public double DEPTH { get; set; }
        public double DIAG { get; set; }
        public double TEMPLE { get; set; }
        public string NOTES { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public string GENDER_CODE { get; set; }
        public string STATUS { get; set; }
        public bool IS_GST { get; set; }
        public string SERIALNUMBER { get; set; }
        public string BRAND_IDENTIFIER { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string MATERIAL_IDENTIFIER { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string CONSTRUCTION_IDENTIFIER { get; set; }
        /// <summary>
        /// Nullable, so an unset discount stays null and is distinct from an explicit 0; code that
        /// reads it must handle null before doing arithmetic.
        /// </summary>
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// Uses the nullable SpectacleFrameBranch shape, so a frame can carry a branch record in
        /// which only some prices or counts are filled in.
        /// </summary>
        public SpectacleFrameBranch BRANCH_INFO { get; set; }
    }


    /// <summary>
    /// Per-branch frame row with non-nullable fields and its own ID; an unset price reads as 0 and
    /// an unset flag as false, so "not given" cannot be told apart from a real zero or false.
    /// </summary>
    public class SpectacleFrameBranchesModel
    {
        public long ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// Prices are decimal, which stores base-10 values exactly, so 0.1m + 0.2m equals 0.3m with
        /// no rounding drift.
        /// </summary>
        public decimal COSTINC { get; set; }
        public decimal COSTEX { get; set; }
        public decimal SELLINC { get; set; }
        public decimal MEMBER_SELLINC { get; set; }
        public decimal LISTPRICEEX { get; set; }
        public decimal RRPINC { get; set; }
        /// <summary>
        /// Stock counts are long; nothing here stops a negative QOH or a REORDER_LEVEL above
        /// REORDER_QUANTITY.
        /// </summary>
        public long QOH { get; set; }
        public long REORDER_LEVEL { get; set; }
        public long REORDER_QUANTITY { get; set; }
        public bool CONSIGNMENT { get; set; }
        public bool DISPLAY { get; set; }
        public bool INVENTORY { get; set; }
        public bool FAVOURITE { get; set; }
    }

    /// <summary>
    /// Nullable mirror of SpectacleFrameBranchesModel without the ID; each price, count and flag
    /// can be null, so a record can say "unchanged or unknown" separately from 0 or false.
    /// </summary>
    public class SpectacleFrameBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal? COSTINC { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? SELLINC { get; set; }
        public decimal? MEMBER_SELLINC { get; set; }
        public decimal? LISTPRICEEX { get; set; }
        public decimal? RRPINC { get; set; }
        public long? QOH { get; set; }
        public long? REORDER_LEVEL { get; set; }
        public long? REORDER_QUANTITY { get; set; }
        public bool? CONSIGNMENT { get; set; }
        public bool? DISPLAY { get; set; }
        public bool? INVENTORY { get; set; }
        public bool? FAVOURITE { get; set; }
    }
    #endregion

    #region SpectacleLens

    /// <summary>
    /// Lens product row with audit fields, a set of per-branch rows and a set of add-on amounts;
    /// the product fields match SpectacleLensModel one for one.
    /// </summary>
    public class SpectacleLensesModel
    {
        public long ID { get; set; }
        /// <summary>
        /// Audit timestamps are nullable DateTime, so a row with no recorded add or edit date holds
        /// null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public bool IS_GST { get; set; }
        public string STOCKGRIND { get; set; }
        public string MATERIAL { get; set; }
        /// <summary>
        /// Optical values such as REFACTIVE_INDEX, DIAMETER, BASE_CURVE and the sphere and cylinder
        /// limits are doubles and default to 0 when unset.
        /// </summary>
        public double REFACTIVE_INDEX { get; set; }
        public double DIAMETER { get; set; }
        public double BASE_CURVE { get; set; }
        public double SEG_SIZE { get; set; }
        public bool POLARISED { get; set; }
        public bool TRANSITIONS { get; set; }
        public double HIGHEST_SPH { get; set; }
        public double LOWEST_SPH { get; set; }
        public double MAX_CYL { get; set; }
        public double NODAYSATLAB { get; set; }
        public string LENSTYPE { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string NOTES { get; set; }
        public string WINLINX_CODE { get; set; }
        public string WINLINX_ADD_CODE { get; set; }
        public string OPTILINKCODE { get; set; }
        public string OPTILINKGROUP { get; set; }
        public string WINFITCODE { get; set; }
        public string RXOFFICECODE { get; set; }
        public string HOYACODE { get; set; }
        public string HOYATINT { get; set; }
        public string HOYACOAT { get; set; }
        public string SHAMIRCODE { get; set; }
        public string SWISSCOAT_LENSCODE { get; set; }
        public string SWISSCOAT_TINTCODE { get; set; }
        public string SWISSCOAT_COAT1CODE { get; set; }
        public string SWISSCOAT_COAT2CODE { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public string CR_SURFACING_TINTCODE { get; set; }
        public string CR_SURFACING_COAT1CODE { get; set; }
        public string CR_SURFACING_COAT2CODE { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// IQueryable describes a query rather than holding results, so its elements are produced
        /// only when enumerated, and each enumeration may run the query again; it is null until
        /// assigned.
        /// </summary>
        public IQueryable<SpectacleLensBranchesModel> BRANCH_INFOS { get; set; }
        /// <summary>
        /// Add-on amounts here use SpectacleLensAddonInputsModel, which adds nothing to
        /// SpectacleLensAddon and so has no OPERATION value.
        /// </summary>
        public IQueryable<SpectacleLensAddonInputsModel> ADDONS { get; set; }
    }

    /// <summary>
    /// Single-lens shape without audit fields; it pairs one nullable branch record with a concrete
    /// list of add-on inputs.
    /// </summary>
    public class SpectacleLensModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string WEB_ADDRESS { get; set; }
        public bool IS_GST { get; set; }
        public string STOCKGRIND { get; set; }
        public string MATERIAL { get; set; }
        public double REFACTIVE_INDEX { get; set; }
        public double DIAMETER { get; set; }
        public double BASE_CURVE { get; set; }
        public double SEG_SIZE { get; set; }
        public bool POLARISED { get; set; }
        public bool TRANSITIONS { get; set; }
        public double HIGHEST_SPH { get; set; }
        public double LOWEST_SPH { get; set; }
        public double MAX_CYL { get; set; }
        public double NODAYSATLAB { get; set; }
        public string LENSTYPE { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string NOTES { get; set; }
        public string WINLINX_CODE { get; set; }
        public string WINLINX_ADD_CODE { get; set; }
        public string OPTILINKCODE { get; set; }
        public string OPTILINKGROUP { get; set; }
        public string WINFITCODE { get; set; }
        public string RXOFFICECODE { get; set; }
        public string HOYACODE { get; set; }
        public string HOYATINT { get; set; }
        public string HOYACOAT { get; set; }
        public string SHAMIRCODE { get; set; }
        public string SWISSCOAT_LENSCODE { get; set; }
        public string SWISSCOAT_TINTCODE { get; set; }
        public string SWISSCOAT_COAT1CODE { get; set; }
        public string SWISSCOAT_COAT2CODE { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public string CR_SURFACING_TINTCODE { get; set; }
        public string CR_SURFACING_COAT1CODE { get; set; }
        public string CR_SURFACING_COAT2CODE { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// Uses the nullable SpectacleLensesBranch, so prices, counts and flags may be left null
        /// individually.
        /// </summary>
        public SpectacleLensesBranch BRANCH_INFO { get; set; }
        /// <summary>
        /// Unlike the IQueryable on SpectacleLensesModel, this is an in-memory List, so it can be
        /// changed directly and holds its items without re-querying; each item also carries an
        /// OPERATION string.
        /// </summary>
        public List<SpectacleLensAddonInput> ADDONS { get; set; }
    }

    /// <summary>
    /// Per-branch lens row; it has DEFAULT_SELLQTY and INACTIVE where the frame row has CONSIGNMENT
    /// and DISPLAY, and all fields are non-nullable, so unset values read as 0 or false.
    /// </summary>
    public class SpectacleLensBranchesModel
    {
        public long ID { get; set; }
        public string BRANCH_IDENTIFIER { get;set; }
        public decimal COSTINC { get; set; }
        public decimal COSTEX { get; set; }
        public decimal SELLINC { get; set; }
        public decimal MEMBER_SELLINC { get; set; }
        public decimal LISTPRICEEX { get; set; }
        public decimal RRPINC { get; set; }
        public long DEFAULT_SELLQTY { get; set; }
        public long QOH { get; set; }
        public long REORDER_LEVEL { get; set; }
        public long REORDER_QUANTITY { get; set; }
        public bool INVENTORY { get; set; }
        public bool INACTIVE { get; set; }
        public bool FAVOURITE { get; set; }
    }


    /// <summary>
    /// Nullable counterpart of SpectacleLensBranchesModel with no ID; null in any field is distinct
    /// from 0 or false.
    /// </summary>
    public class SpectacleLensesBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal? COSTINC { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? SELLINC { get; set; }
        public decimal? MEMBER_SELLINC { get; set; }
        public decimal? LISTPRICEEX { get; set; }
        public decimal? RRPINC { get; set; }
        public long? DEFAULT_SELLQTY { get; set; }
        public long? QOH { get; set; }
        public long? REORDER_LEVEL { get; set; }
        public long? REORDER_QUANTITY { get; set; }
        public bool? INVENTORY { get; set; }
        public bool? INACTIVE { get; set; }
        public bool? FAVOURITE { get; set; }
    }

    /// <summary>
    /// Empty subclass: it carries exactly the ID, SPECLENS_ADDON_DESCRIPTION_ID and AMOUNT
    /// inherited from SpectacleLensAddon.
    /// </summary>
    public class SpectacleLensAddonInputsModel : SpectacleLensAddon
    {

    }

    /// <summary>
    /// Extends the base add-on with an OPERATION string; no set of allowed values is enforced here,
    /// so any string or null is accepted.
    /// </summary>
    public class SpectacleLensAddonInput : SpectacleLensAddon
    {
        public string OPERATION { get; set; }
    }

    /// <summary>
    /// Shared base for add-on entries on a lens: an ID, the ID of an add-on description and an
    /// optional amount.
    /// </summary>
    public class SpectacleLensAddon
    {
        public long ID { get; set; }
        public long SPECLENS_ADDON_DESCRIPTION_ID { get; set; }
        /// <summary>
        /// Nullable, so an entry can exist with no amount; null is distinct from 0m.
        /// </summary>
        public decimal? AMOUNT { get; set; }
    }

    /// <summary>
    /// Prescription row with audit fields; besides the fields in SpectacleLensRxModel it also
    /// carries a description next to each lens barcode.
    /// </summary>
    public class SpectacleLensRxsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public long PATIENT_ID { get; set; }
        public DateTime? RXDATE { get; set; }
        public DateTime? EXPIRY_DATE { get; set; }
        public string COMMENT { get; set; }
        public long OPTOMETRIST_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// Sphere, cylinder, axis, add, PD and prism values are strings, so no numeric range or
        /// format is enforced at this level; null, an empty string and malformed text all fit.
        /// </summary>
        public string RIGHT_SPHERE { get; set; }
        public string LEFT_SPHERE { get; set; }
        public string RIGHT_CYLINDER { get; set; }
        public string LEFT_CYLINDER { get; set; }
        public string RIGHT_AXIS { get; set; }
        public string LEFT_AXIS { get; set; }
        public string RIGHT_ADD { get; set; }
        public string LEFT_ADD { get; set; }
        public string RIGHT_INTADD { get; set; }
        public string LEFT_INTADD { get; set; }
        public string RIGHT_PD { get; set; }
        public string LEFT_PD { get; set; }
        public string RIGHT_NEARPD { get; set; }
        public string LEFT_NEARPD { get; set; }
        public string RIGHT_HPRISM { get; set; }
        public string LEFT_HPRISM { get; set; }
        public string RIGHT_HPRISM_TYPE { get; set; }
        public string LEFT_HPRISM_TYPE { get; set; }
        public string RIGHT_VPRISM { get; set; }
        public string LEFT_VPRISM { get; set; }
        public string RIGHT_VPRISM_TYPE { get; set; }
        public string LEFT_VPRISM_TYPE { get; set; }
        /// <summary>
        /// Each eye has a lens barcode and a description as separate strings; nothing here keeps
        /// the description in step with the barcode.
        /// </summary>
        public string RIGHT_LENS_BARCODE { get; set; }
        public string RIGHT_LENS_DESCRIPTION { get; set; }
        public string LEFT_LENS_BARCODE { get; set; }
        public string LEFT_LENS_DESCRIPTION { get; set; }
        /// <summary>
        /// Two independent flags; nothing in the type links one to the other.
        /// </summary>
        public bool RIGHT_EYE_ONLY { get; set; }
        public bool LEFT_EYE_ONLY { get; set; }
        public string PRACTICE_COMMENT { get; set; }
    }

    /// <summary>
    /// Prescription shape without audit fields or lens descriptions; all other prescription fields
    /// match SpectacleLensRxsModel.
    /// </summary>
    public class SpectacleLensRxModel
    {
        public long ID { get; set; }
        public long PATIENT_ID { get; set; }
        public DateTime? RXDATE { get; set; }
        public DateTime? EXPIRY_DATE { get; set; }
        public string COMMENT { get; set; }
        public long OPTOMETRIST_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string RIGHT_SPHERE { get; set; }
        public string LEFT_SPHERE { get; set; }
        public string RIGHT_CYLINDER { get; set; }
        public string LEFT_CYLINDER { get; set; }
        public string RIGHT_AXIS { get; set; }
        public string LEFT_AXIS { get; set; }
        public string RIGHT_ADD { get; set; }
        public string LEFT_ADD { get; set; }
        public string RIGHT_INTADD { get; set; }
        public string LEFT_INTADD { get; set; }
        public string RIGHT_PD { get; set; }
        public string LEFT_PD { get; set; }
        public string RIGHT_NEARPD { get; set; }
        public string LEFT_NEARPD { get; set; }
        public string RIGHT_HPRISM { get; set; }
        public string LEFT_HPRISM { get; set; }
        public string RIGHT_HPRISM_TYPE { get; set; }
        public string LEFT_HPRISM_TYPE { get; set; }
        public string RIGHT_VPRISM { get; set; }
        public string LEFT_VPRISM { get; set; }
        public string RIGHT_VPRISM_TYPE { get; set; }
        public string LEFT_VPRISM_TYPE { get; set; }
        /// <summary>
        /// Only barcodes are held for the lenses here, with no descriptions.
        /// </summary>
        public string RIGHT_LENS_BARCODE { get; set; }
        public string LEFT_LENS_BARCODE { get; set; }
        public bool RIGHT_EYE_ONLY { get; set; }
        public bool LEFT_EYE_ONLY { get; set; }
        public string PRACTICE_COMMENT { get; set; }
    }
    #endregion

    #region SpectacleLensTints

    /// <summary>
    /// Tint product row with audit fields and a queryable set of per-branch rows; its product
    /// fields match SpectacleLensTintModel.
    /// </summary>
    public class SpectacleLensTintsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public bool IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string TYPE { get; set; }
        public string NOTES { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public string WINLINX_CODE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        /// <summary>
        /// A deferred query like the lens BRANCH_INFOS: enumerating it produces the rows, and it is
        /// null until assigned.
        /// </summary>
        public IQueryable<SpectacleLensTintBranchesModel> BRANCH_INFOS { get; set; }
    }

    /// <summary>
    /// Single-tint shape without audit fields, paired with one nullable branch record.
    /// </summary>
    public class SpectacleLensTintModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public bool IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string TYPE { get; set; }
        public string NOTES { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public string WINLINX_CODE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        public SpectacleLensTintBranch BRANCH_INFO { get; set; }
    }

    /// <summary>
    /// Per-branch tint row with cost and sell prices and two flags only; it has no stock counts or
    /// reorder fields, unlike frame and lens rows.
    /// </summary>
    public class SpectacleLensTintBranchesModel
    {
        public long ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal COSTINC { get; set; }
        public decimal COSTEX { get; set; }
        public decimal SELLINC { get; set; }
        public decimal MEMBER_SELLINC { get; set; }
        public bool INACTIVE { get; set; }
        public bool FAVOURITE { get; set; }
    }

    /// <summary>
    /// Nullable counterpart of SpectacleLensTintBranchesModel without ID; each price or flag may be
    /// null on its own.
    /// </summary>
    public class SpectacleLensTintBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal? COSTINC { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? SELLINC { get; set; }
        public decimal? MEMBER_SELLINC { get; set; }
        public bool? INACTIVE { get; set; }
        public bool? FAVOURITE { get; set; }
    }
    #endregion

    #region SpectacleLensAddons

    /// <summary>
    /// Add-on product row with audit fields and a queryable set of per-branch rows; it adds
    /// ACCOUNT_BENEFITS and VISUSTORE_COATING_TYPE to the fields a tint has, but has no TYPE.
    /// </summary>
    public class SpectacleLensAddonsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string ACCOUNT_BENEFITS { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public bool IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string NOTES { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public string VISUSTORE_COATING_TYPE { get; set; }
        public string WINLINX_CODE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        public IQueryable<SpectacleLensAddonBranchesModel> BRANCH_INFOS { get; set; }
    }

    /// <summary>
    /// Single add-on shape without audit fields, paired with one nullable branch record; product
    /// fields match SpectacleLensAddonsModel.
    /// </summary>
    public class SpectacleLensAddonModel
    {
        public long ID { get; set; }
        public string BARCODE { get; set; }
        public string SINGLE_HEALTH_FUND { get; set; }
        public string MULTI_HEALTH_FUND { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCOUNT_DESCRIPTION { get; set; }
        public string ACCOUNT_BENEFITS { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public bool IS_GST { get; set; }
        public string CATEGORY_IDENTIFIER { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string INSTITUTION_IDENTIFIER { get; set; }
        public string NOTES { get; set; }
        public string VISUSTORE_COMMERCIAL_CODE { get; set; }
        public string VISUSTORE_COATING_TYPE { get; set; }
        public string WINLINX_CODE { get; set; }
        public string CR_SURFACING_PRODUCTCODE { get; set; }
        public double? NPO_MEMBER_DISCOUNT { get; set; }
        public SpectacleLensAddonBranch BRANCH_INFO { get; set; }
    }

    /// <summary>
    /// Per-branch add-on row with the same fields as the tint branch row: prices plus INACTIVE and
    /// FAVOURITE, all non-nullable.
    /// </summary>
    public class SpectacleLensAddonBranchesModel
    {
        public long ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal COSTINC { get; set; }
        public decimal COSTEX { get; set; }
        public decimal SELLINC { get; set; }
        public decimal MEMBER_SELLINC { get; set; }
        public bool INACTIVE { get; set; }
        public bool FAVOURITE { get; set; }
    }

    /// <summary>
    /// Nullable counterpart of SpectacleLensAddonBranchesModel without ID; null in a price or flag
    /// is distinct from 0 or false.
    /// </summary>
    public class SpectacleLensAddonBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public decimal? COSTINC { get; set; }
        public decimal? COSTEX { get; set; }
        public decimal? SELLINC { get; set; }
        public decimal? MEMBER_SELLINC { get; set; }
        public bool? INACTIVE { get; set; }
        public bool? FAVOURITE { get; set; }
    }
    #endregion
}
