/*
 * Plain data classes describe a spectacle lens order, one property per prescription, frame, tint,
 * dispensing or status value, with right and left eye values kept as parallel properties rather
 * than a per-eye object. There are two order shapes. SpectacleLensOrdersModel has a [Key], audit
 * fields and a queryable add-on set. SpectacleLensOrderModel drops those and a few status fields,
 * and holds its add-ons in a List. Both add-on item types inherit SpectacleLensOrderAddon, so code
 * that needs only the add-on id can treat them alike. None of the classes contain logic or
 * validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace SolneLia.Models
{
    /// <summary>
    /// This is the full order record. The non-nullable PATIENT_ID, IS_SUNGLASS_FRAME and OWN_FRAME
    /// default to 0 or false when a source leaves them out, so a missing patient appears as id 0
    /// rather than null.
    /// </summary>
    public class SpectacleLensOrdersModel
    {
        #region SPECTACLE_LENS_ORDER Properties

        /// <summary>
        /// The DataAnnotations [Key] attribute marks this property as the entity identity that
        /// frameworks such as Entity Framework use for lookups and change tracking.
        /// </summary>
        [Key]
        public long ID { get; set; }

        /// <summary>
        /// Only this class has audit stamps, and nothing here fills them, so they stay null until
        /// whatever saves the order sets them.
        /// </summary>
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public long PATIENT_ID { get; set; }
        public DateTime? ORDER_DATE { get; set; }
        public DateTime? REQUIRED_DATE { get; set; }
        public DateTime? ORDERED_DATE { get; set; }
        public DateTime? RECEIVED_DATE { get; set; }
        public DateTime? COLLECTED_DATE { get; set; }
        public DateTime? FOLLOWED_UP_DATE { get; set; }
        public string INVOICE_NUMBER { get; set; }
        public string REFERENCE { get; set; }
        public string WHEN_READY { get; set; }
        public string WHEN_READY_TEXT { get; set; }
        public string WARRANTY { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        /// <summary>
        /// Each right-side lens field from here on has a left-side twin with the same suffix. A
        /// change to one side's type or nullability should be mirrored on the other, or per-eye
        /// mapping will stop lining up.
        /// </summary>
        public string RIGHT_LENS_BARCODE { get; set; }
        public double? RIGHT_OPTCENTRE { get; set; }
        public double? RIGHT_SEGHEIGHT { get; set; }
        public string RIGHT_DAB { get; set; }
        public string RIGHT_LENSTYPE { get; set; }
        public string RIGHT_STOCKGRIND { get; set; }
        public string RIGHT_FITORUNCUT { get; set; }
        public string LEFT_LENS_BARCODE { get; set; }
        public double? LEFT_OPTCENTRE { get; set; }
        public double? LEFT_SEGHEIGHT { get; set; }
        public string LEFT_DAB { get; set; }
        public string LEFT_LENSTYPE { get; set; }
        public string LEFT_STOCKGRIND { get; set; }
        public string LEFT_FITORUNCUT { get; set; }
        public string SPECFRAME_BARCODE { get; set; }
        public bool IS_SUNGLASS_FRAME { get; set; }
        public bool OWN_FRAME { get; set; }
        public double? RIGHT_BVD { get; set; }
        public double? LEFT_BVD { get; set; }
        public double? RIGHT_PANTO { get; set; }
        public double? LEFT_PANTO { get; set; }
        public double? WRAP { get; set; }
        public DateTime? RXDATE { get; set; }
        public DateTime? EXPIRY_DATE { get; set; }
        public double? DBL { get; set; }
        public string COMMENT { get; set; }
        /// <summary>
        /// Prescription values are stored as strings, so signs, padding and blanks pass through
        /// unparsed. For example, "+1.25" and "1.25" are different values here, and any comparison
        /// or arithmetic must parse them first.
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
        public string ORDER_COMMENTS { get; set; }
        public string PRACTICE_COMMENTS { get; set; }
        public string LENSCOMMENT { get; set; }
        public string CORRIDOR_LENGTH { get; set; }
        public string FOCAL_RANGE { get; set; }
        public string BASE_CURVE { get; set; }
        public double? READING_DISTANCE { get; set; }
        public string DOMINANT_EYE { get; set; }
        public double? HEADEYE_COEFFICIENT { get; set; }
        public double? STABILITY_COEFFICIENT { get; set; }
        /// <summary>
        /// A bool? has three states. PRINT_ON_CARD == true treats null as false, while reading
        /// PRINT_ON_CARD.Value throws when it is null.
        /// </summary>
        public bool? PRINT_ON_CARD { get; set; }
        public bool? PRINT_ON_ORDER { get; set; }
        public string SPECLENS_TINT_BARCODE { get; set; }
        public string TINT_LAB_INHOUSE { get; set; }
        public string TINT_GRAD_UNIFORM { get; set; }
        /// <summary>
        /// TOP_PERCENT and BOTTOM_PERCENT are not checked against any range or against each other.
        /// </summary>
        public double? TOP_PERCENT { get; set; }
        public double? BOTTOM_PERCENT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string DELIVERY_BRANCH { get; set; }
        public string DISPENSER_IDENTIFIER { get; set; }
        public bool? ON_HOLD { get; set; }
        public string NVB { get; set; }
        public string LITERALITY { get; set; }
        public string RIGHT_VA { get; set; }
        public string LEFT_VA { get; set; }
        public string RIGHT_NVA { get; set; }
        public string LEFT_NVA { get; set; }
        public double? RIGHT_FITTING_HEIGHT { get; set; }
        public double? LEFT_FITTING_HEIGHT { get; set; }
        public DateTime? ETA_DATE { get; set; }
        public string API_STATUS { get; set; }
        /// <summary>
        /// CANCELLED and CANCELLED_REASON_ID are independent, so a reason id can be set while
        /// CANCELLED is false or null.
        /// </summary>
        public bool? CANCELLED { get; set; }
        public long? CANCELLED_REASON_ID { get; set; }
        public long? PATIENT_INVOICE_ID { get; set; }
        public string FRAME_SUPPLIER_IDENTIFIER { get; set; }

        /// <summary>
        /// The add-ons are an IQueryable rather than an in-memory collection, so when a query
        /// provider backs it, each enumeration can run the query again. It is also null until
        /// assigned, so check it before iterating.
        /// </summary>
        public IQueryable<SpectacleLensOrderAddonInputsModel> ADDONS { get; set; }

        #endregion

    }

    /// <summary>
    /// This is the slimmer order shape. Compared with the class above, it lacks the [Key]
    /// attribute, the four audit fields, COLLECTED_DATE, FOLLOWED_UP_DATE, OWN_FRAME, EXPIRY_DATE,
    /// ON_HOLD and PATIENT_INVOICE_ID. Copying from it into the full class by matching names leaves
    /// those fields at null, false or 0.
    /// </summary>
    public class SpectacleLensOrderModel
    {

        #region SPECTACLE_LENS_ORDER Properties

        public long ID { get; set; }
        public long PATIENT_ID { get; set; }
        public DateTime? ORDER_DATE { get; set; }
        public DateTime? REQUIRED_DATE { get; set; }
        public DateTime? RECEIVED_DATE { get; set; }
        public string INVOICE_NUMBER { get; set; }
        public string REFERENCE { get; set; }
        public string WHEN_READY { get; set; }
        public string WHEN_READY_TEXT { get; set; }
        public string WARRANTY { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string RIGHT_LENS_BARCODE { get; set; }
        public double? RIGHT_OPTCENTRE { get; set; }
        public double? RIGHT_SEGHEIGHT { get; set; }
        public string RIGHT_DAB { get; set; }
        public string RIGHT_LENSTYPE { get; set; }
        public string RIGHT_STOCKGRIND { get; set; }
        public string RIGHT_FITORUNCUT { get; set; }
        public string LEFT_LENS_BARCODE { get; set; }
        public double? LEFT_OPTCENTRE { get; set; }
        public double? LEFT_SEGHEIGHT { get; set; }
        public string LEFT_DAB { get; set; }
        public string LEFT_LENSTYPE { get; set; }
        public string LEFT_STOCKGRIND { get; set; }
        public string LEFT_FITORUNCUT { get; set; }
        public string SPECFRAME_BARCODE { get; set; }
        public bool IS_SUNGLASS_FRAME { get; set; }
        public double? RIGHT_BVD { get; set; }
        public double? LEFT_BVD { get; set; }
        public double? RIGHT_PANTO { get; set; }
        public double? LEFT_PANTO { get; set; }
        public double? WRAP { get; set; }
        public DateTime? RXDATE { get; set; }
        public double? DBL { get; set; }
        public string COMMENT { get; set; }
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
        public string ORDER_COMMENTS { get; set; }
        public string PRACTICE_COMMENTS { get; set; }
        public string LENSCOMMENT { get; set; }
        public string CORRIDOR_LENGTH { get; set; }
        public string FOCAL_RANGE { get; set; }
        public string BASE_CURVE { get; set; }
        public double? READING_DISTANCE { get; set; }
        public string DOMINANT_EYE { get; set; }
        public double? HEADEYE_COEFFICIENT { get; set; }
        public double? STABILITY_COEFFICIENT { get; set; }
        public bool? PRINT_ON_CARD { get; set; }
        public bool? PRINT_ON_ORDER { get; set; }
        public string SPECLENS_TINT_BARCODE { get; set; }
        public string TINT_LAB_INHOUSE { get; set; }
        public string TINT_GRAD_UNIFORM { get; set; }
        public double? TOP_PERCENT { get; set; }
        public double? BOTTOM_PERCENT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string DELIVERY_BRANCH { get; set; }
        public string DISPENSER_IDENTIFIER { get; set; }
        public string NVB { get; set; }
        public string LITERALITY { get; set; }
        public string RIGHT_VA { get; set; }
        public string LEFT_VA { get; set; }
        public string RIGHT_NVA { get; set; }
        public string LEFT_NVA { get; set; }
        public double? RIGHT_FITTING_HEIGHT { get; set; }
        public double? LEFT_FITTING_HEIGHT { get; set; }
        public DateTime? ETA_DATE { get; set; }
        public DateTime? ORDERED_DATE { get; set; }
        public string API_STATUS { get; set; }
        public bool? CANCELLED { get; set; }
        public long? CANCELLED_REASON_ID { get; set; }
        public string FRAME_SUPPLIER_IDENTIFIER { get; set; }

        /// <summary>
        /// A List holds its items in memory, so counting or enumerating it again does not re-query
        /// anything. It is null until assigned.
        /// </summary>
        public List<SpectacleLensOrderAddonInput> ADDONS { get; set; }

        #endregion

    }

    /// <summary>
    /// This add-on item has its own keyed row id on top of the inherited add-on id, and it is the
    /// element type of the full order's queryable ADDONS.
    /// </summary>
    public class SpectacleLensOrderAddonInputsModel : SpectacleLensOrderAddon
    {

        [Key]
        public long ID { get; set; }
    }

    /// <summary>
    /// It adds no members, so an instance carries only the inherited add-on id and no row key. It
    /// is the element type of the slimmer order's ADDONS list.
    /// </summary>
    public class SpectacleLensOrderAddonInput : SpectacleLensOrderAddon
    {
    }

    /// <summary>
    /// The shared base holds a single add-on id. Because the id is a plain long, an omitted value
    /// arrives as 0 rather than null.
    /// </summary>
    public class SpectacleLensOrderAddon
    {
        public long SPECLENS_ADDON_ID { get; set; }
    }
}
