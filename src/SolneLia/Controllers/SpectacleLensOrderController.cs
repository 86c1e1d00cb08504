/*
 * Exposes create and partial-update endpoints for spectacle lens orders and keeps the stored order
 * rows consistent with the catalogue and reference data. A create request is validated first. That
 * validation loads the matching lens, frame or sunglass, dispenser and add-on records into
 * instance properties. Transfer then reads those properties to fill the new SPECTACLE_ORDERS row,
 * so validation must always run before Transfer within the same request. After the order is saved
 * and has an ID, any add-ons are linked to it in a second save. An update seeds a model from the
 * stored row, applies the delta and checks only the cancellation fields before copying the
 * editable values back.
 */
using Common.Utils;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
  /// <summary>
  /// Request-scoped state lives in the private properties below, so each property is only
  /// meaningful within the request that set it.
  /// </summary>
  public class SpectacleLensOrderController : BaseODataController
  {
    /// <summary>
    /// Catalogue lens found for LEFT_LENS_BARCODE during create validation; Transfer copies its
    /// description, diameter, segment size and fallback type and grind from it.
    /// </summary>
    private SPECLENS LeftLens { get; set; }
    /// <summary>
    /// Right-eye counterpart of LeftLens, filled and consumed in the same way.
    /// </summary>
    private SPECLENS RightLens { get; set; }
    /// <summary>
    /// Spectacle frame matched by SPECFRAME_BARCODE when IS_SUNGLASS_FRAME is false; Transfer
    /// prefers it over Sunglass when both are non-null.
    /// </summary>
    private SPECFRAME SpecFrame { get; set; }
    /// <summary>
    /// Sunglass matched by SPECFRAME_BARCODE when IS_SUNGLASS_FRAME is true; for a given request
    /// only one of SpecFrame and Sunglass is looked up.
    /// </summary>
    private SUNGLASS Sunglass { get; set; }
    /// <summary>
    /// Active user matched by DISPENSER_IDENTIFIER during create validation; it is only assigned
    /// there, and the order itself stores the identifier string.
    /// </summary>
    private USER Dispenser { get; set; }
    /// <summary>
    /// Add-on catalogue rows resolved from model.ADDONS; stays null when the request has no ADDONS,
    /// which makes Post skip the linking step.
    /// </summary>
    private List<SPECTACLELENS_ADDON> Addons { get; set; }

    /// <summary>
    /// Add a new single pair of spectacle lenses order in Lanlazo Touch.
    /// </summary>
    /// <remarks>
    /// <para>If the Spectacle Frame is not in stock, SPECFRAME_BARCODE can be omitted and further frame information is needed in the following fields:</para>
    /// <para>
    /// <ul>
    /// <li>BRAND_IDENTIFIER</li>
    /// <li>MODEL</li>
    /// <li>COLOUR_CODE</li>
    /// <li>SUPPLIER_IDENTIFIER</li>
    /// </ul>
    /// </para>
    /// <para>The approved end values of the following fields are retrievable from static reference code service:</para>
    /// <para>
    /// <ul>
    ///   <li>LITERALITY - SPECTACLE_LENS_EYE</li>
    ///   <li>WHEN_READY - SPECTACLE_LENS_WHEN_READY</li>
    ///   <li>WARRANTY - SPECTACLE_LENS_WARRANTY</li>
    ///   <li>LEFT_DAB - SPECTACLE_LENS_DAB</li>
    ///   <li>RIGHT_DAB - SPECTACLE_LENS_DAB</li>
    ///   <li>TINT_LAB_INHOUSE - SPECTACLE_LENS_LAB_INHOUSE</li>
    ///   <li>TINT_GRAD_UNIFORM - SPECTACLE_LENS_TINT_TYPE</li>
    ///   <li>DOMINANT_EYE - SPECTACLE_LENS_EYE</li>
    ///   <li>LEFT_LENSTYPE - SPECTACLE_LENS_ORDER_TYPE</li>
    ///   <li>RIGHT_LENSTYPE - SPECTACLE_LENS_ORDER_TYPE</li>
    ///   <li>LEFT_STOCKGRIND - SPECTACLE_LENS_STOCK_GRIND</li>
    ///   <li>RIGHT_STOCKGRIND - SPECTACLE_LENS_STOCK_GRIND</li>
    ///   <li>LEFT_FITORUNCUT - SPECTACLE_LENS_FIT_UNCUT</li>
    ///   <li>RIGHT_FITORUNCUT - SPECTACLE_LENS_FIT_UNCUT</li>
    ///   <li>LEFT_HPRISM_TYPE - SPECTACLE_LENS_H_PRISM_TYPE</li>
    ///   <li>LEFT_VPRISM_TYPE - SPECTACLE_LENS_V_PRISM_TYPE</li>
    ///   <li>RIGHT_HPRISM_TYPE - SPECTACLE_LENS_H_PRISM_TYPE</li>
    ///   <li>RIGHT_VPRISM_TYPE - SPECTACLE_LENS_V_PRISM_TYPE</li>
    /// </ul>
    /// </para>
    /// </remarks>
    /// <response code="201">Created.</response>
    /// <response code="400">Bad Request. Request contains Invalid properties and/or values. See ODataError.</response>
    /// <response code="401">Unauthorized. Invalid Api Key and/or client and/or user not linked to Lanlazo Touch.</response>
    /// <response code="403">Forbidden. User Account is either not granted access or account is locked.</response>
    /// <response code="412">Precondition Failed. Request contains another record that requires exclusive access, e.g. User, Doctors, Suppliers and etc.</response>
    /// <response code="500">Internal Server Error.</response>
    public async Task<IHttpActionResult> Post(SpectacleLensOrderModel model)
    {
      // Authentication runs before any validation or database read, so an unauthorised caller
      // never reaches the lookups below.
      AuthenticateUser("031", HttpMethodType.POST);
      // On failure the validator leaves the code and message in error, and they are rethrown here
      // as a 400.
      if (!await ModelIsValidAsync(model).ConfigureAwait(false)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

      // A fresh entity has ID 0 until it is saved, which is what the add-on check after the save
      // relies on.
      var spectacleOrder = new SPECTACLE_ORDERS();
      // Transfer must follow ModelIsValidAsync, because it reads the lens and frame properties
      // that validation populated.
      Transfer(model, spectacleOrder, HttpMethodType.POST);

      db.SPECTACLE_ORDERS.Add(spectacleOrder);

      // Key 0 is passed because the record is new; the base save returns the HTTP result that is
      // handed back unchanged at the end.
      var res = await SaveChangesAsync(0, spectacleOrder, HttpMethodType.POST).ConfigureAwait(false);

      // Add-ons are linked only when the order now has a database ID and the request carried an
      // ADDONS list, even an empty one.
      if (!spectacleOrder.ID.Equals(0) && Addons != null)
      {
        SPECTACLE_ORDERS_ADD_ONS conn = null;

        foreach (var sla in Addons)
        {
          // Skips a barcode already stored against this order in the database; the query does not
          // see rows added to the context in this loop.
          if (!db.SPECTACLE_ORDERS_ADD_ONS.Any(s =>
            s.BARCODE.Equals(sla.BARCODE) &&
            (s.SPECTACLE_ORDER_ID ?? 0).Equals(spectacleOrder.ID)))
          {
            conn = new SPECTACLE_ORDERS_ADD_ONS();
            // Add-on rows get their own timestamp from the current local time rather than the
            // Lanlazo add/edit date used for the order.
            conn.DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
            conn.USER_ADDED = Username;
            conn.SPECTACLE_ORDER_ID = spectacleOrder.ID;
            conn.BARCODE = sla.BARCODE;
            conn.DESCRIPTION = sla.DESCRIPTION;
            db.SPECTACLE_ORDERS_ADD_ONS.Add(conn);
          }
        }

        // Second save for the link rows only; the order itself was already committed by the first
        // save, so a failure here leaves an order without its add-ons.
        try
        {
          await db.SaveChangesAsync().ConfigureAwait(false);
        }
        catch (DbEntityValidationException dbx)
        {
          // Entity validation failures are turned into an error with the validation detail
          // appended and reported as 500, not 400, since the input already passed validation.
          error = ErrorGeneratorLocal.AppendDbValidationException(dbx);
          throw ODataErrorException(HttpStatusCode.InternalServerError, error.Code, error.Message);
        }
        catch (Exception ex)
        {
          // Any other save failure is also reported as 500, after appending the exception to the
          // error.
          error = ErrorGeneratorLocal.AppendDbSaveException(ex);
          throw ODataErrorException(HttpStatusCode.InternalServerError, error.Code, error.Message);
        }
      }

      // Returns the result of the order save, so the response is the same whether or not add-ons
      // were linked.
      return res;
    }

    /// <summary>
    /// Update existing spectacle lens order.
    /// </summary>
    /// <param name="key">The pre-assigned unique numeric ID of the existing spectacle lens order to be updated.</param>
    /// <param name="delta">A subset of the spectacle lens order object model containing the properties that can be updated.</param>
    /// <remarks>
    /// <para>
    /// <ul>
    /// <li>The other clinical fields such as ADDS, AXIS and etc. can only be updated thru Lanlazo Touch.</li>
    /// <li>If CANCELLED is true, reason needs to be provided by setting CANCELLED_REASON_ID with a Reason ID from CANCELLED_REASONS.</li>
    /// </ul>
    /// </para>
    /// </remarks>
    /// <response code="204">Updated</response>
    /// <response code="400">Bad Request. Request contains Invalid properties and/or values. See ODataError.</response>
    /// <response code="401">Unauthorized. Invalid Api Key and/or client and/or user not linked to Lanlazo Touch.</response>
    /// <response code="403">Forbidden. User Account is either not granted access or account is locked.</response>
    /// <response code="404">Not Found. Resource identified by key is not found.</response>
    /// <response code="412">Precondition Failed. Request or resource contains another record that requires exclusive access, e.g. User, Doctors, Suppliers and etc.</response>
    /// <response code="500">Internal Server Error.</response>
    public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<SpectacleLensOrderModel> delta)
    {
      // Uses the same permission code as Post, with the PATCH method type.
      AuthenticateUser("031", HttpMethodType.PATCH);
      // Rejects a malformed delta before any database access.
      if (RequestIsInvalid(delta)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

      var spectacleOrder = await db.SPECTACLE_ORDERS.FindAsync(key).ConfigureAwait(false);
      // A missing key yields 404 before the lock check, so locks are only consulted for existing
      // orders.
      if (spectacleOrder == null) return NotFound();

      // Runs before any change is applied, so a locked order is left untouched.
      await CheckRecordIsLockedAsync("SPECTACLE_ORDERS", key).ConfigureAwait(false);

      // The model is seeded only with the fields that Patch may change, taken from the stored row,
      // so properties absent from the delta return to Transfer with their current stored values.
      var model = new SpectacleLensOrderModel
      {
        ETA_DATE = spectacleOrder.ETA_DATE,
        ORDERED_DATE = spectacleOrder.ORDERED_DATE,
        RECEIVED_DATE = spectacleOrder.RECEIVED_DATE,
        INVOICE_NUMBER = spectacleOrder.INVOICE_NUMBER,
        API_STATUS = spectacleOrder.API_STATUS,
        CANCELLED = spectacleOrder.CANCELLED,
        CANCELLED_REASON_ID = spectacleOrder.CANCELLED_REASON,
        PRACTICE_COMMENTS = spectacleOrder.PRACTICE_COMMENTS,
        WHEN_READY_TEXT = spectacleOrder.WHEN_READY_TEXT,
        RIGHT_FITTING_HEIGHT = spectacleOrder.RIGHT_FITTING_HEIGHT,
        LEFT_FITTING_HEIGHT = spectacleOrder.LEFT_FITTING_HEIGHT,
        RIGHT_SEGHEIGHT = spectacleOrder.RIGHT_SEGHEIGHT,
        LEFT_SEGHEIGHT = spectacleOrder.LEFT_SEGHEIGHT,
        RIGHT_PANTO = spectacleOrder.RIGHT_PANTO,
        LEFT_PANTO = spectacleOrder.LEFT_PANTO,
        RIGHT_BVD = spectacleOrder.RIGHT_BVD,
        LEFT_BVD = spectacleOrder.LEFT_BVD,
        RIGHT_PD = spectacleOrder.RIGHT_PD,
        LEFT_PD = spectacleOrder.LEFT_PD,
        RIGHT_NEARPD = spectacleOrder.RIGHT_NEARPD,
        LEFT_NEARPD = spectacleOrder.LEFT_NEARPD,
        WRAP = spectacleOrder.WRAP
      };

      // Overwrites only the properties present in the request body; every other model property
      // keeps the value seeded above.
      delta.Patch(model);

      // Only the cancellation rules are checked here; the catalogue and reference checks used by
      // Post are not re-run on update.
      if (!ModelPatchIsValid(model)) throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

      // The PATCH branch of Transfer copies the shared fields plus the cancellation and received
      // date, and stamps the edit user and date.
      Transfer(model, spectacleOrder, HttpMethodType.PATCH);

      return await SaveChangesAsync(key, spectacleOrder, HttpMethodType.PATCH).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns false at the first failing rule, and the caller reports the error left in error; the
    /// explicit failures below set error themselves before returning. It also caches the looked-up
    /// records in instance properties for Transfer.
    /// </summary>
    private async Task<bool> ModelIsValidAsync(SpectacleLensOrderModel model, IEnumerable<string> changedPropertyNames = null)
    {
      // Basic request validity is checked before any of the field rules.
      if (RequestIsInvalid(model)) return false;

      //patient must be a valid patient
      if (ValueIsMissing(nameof(model.PATIENT_ID), model.PATIENT_ID, changedPropertyNames)) return false;
      // The Contains over the PATIENTs ID projection is evaluated as a database query, not against
      // a loaded list.
      if (ValueIsNotFound(nameof(model.PATIENT_ID), db.PATIENTs.Select(p => p.ID).Contains(model.PATIENT_ID), changedPropertyNames)) return false;
      // Branch identifiers are loaded into memory once and reused for both the ordering branch and
      // the delivery branch check.
      var branchIDs = db.BRANCHes.Select(s => s.IDENTIFIER).ToList();
      if (ValueIsMissing(nameof(model.BRANCH_IDENTIFIER), model.BRANCH_IDENTIFIER, changedPropertyNames)) return false;
      if (ValueIsNotFound(nameof(model.BRANCH_IDENTIFIER), branchIDs.Contains(model.BRANCH_IDENTIFIER), changedPropertyNames)) return false;
      if (ValueIsMissing(nameof(model.DELIVERY_BRANCH), model.DELIVERY_BRANCH, changedPropertyNames)) return false;
      if (ValueIsNotFound(nameof(model.DELIVERY_BRANCH), branchIDs.Contains(model.DELIVERY_BRANCH), changedPropertyNames)) return false;

      // RXDATE is optional; when present it must fall within the last two years, and Transfer
      // later derives EXPIRY_DATE from it.
      if (model.RXDATE.HasValue)
      {
        // Example: a date 23 months ago passes, while a date 25 months ago or any future time
        // fails. Both bounds use the current local time.
        if (model.RXDATE.Value > DateTime.Now || model.RXDATE.Value < DateTime.Now.AddYears(-2))
        {
          error = new ErrorMessageLocal
          {
            Code = "826",
            Message = "RXDATE must be a past date no older than 2 years."
          };
          return false;
        }
      }

      // Rejects an order naming no lens and no frame; supplying any one of the three barcodes is
      // enough to pass.
      if (string.IsNullOrEmpty(model.LEFT_LENS_BARCODE) &&
         string.IsNullOrEmpty(model.RIGHT_LENS_BARCODE) &&
         string.IsNullOrEmpty(model.SPECFRAME_BARCODE))
      {
        error = new ErrorMessageLocal
        {
          Code = "825",
          Message = $"At least one of {nameof(model.LEFT_LENS_BARCODE)}, {nameof(model.RIGHT_LENS_BARCODE)} and {nameof(model.SPECFRAME_BARCODE)} needs to be supplied!"
        };
        return false;
      }

      // A second controller sharing this request's context is used to validate codes against the
      // static reference lists; the using block disposes it once all the code checks are done.
      using (var ctrlStaticRef = new StaticReferenceCodeController { RequestContext = RequestContext })
      {
        // Each reference-coded field is validated only when non-empty. A value is accepted when
        // the reference lookup for it returns at least one entry.
        if (!string.IsNullOrEmpty(model.WHEN_READY))
        {
          if (ValueIsNotAllowed(nameof(model.WHEN_READY),
            ctrlStaticRef.GetWhenReadyNotificationTypes(model.WHEN_READY).Any(), changedPropertyNames)) return false;
        }

        if (!string.IsNullOrEmpty(model.WARRANTY))
        {
          if (ValueIsNotAllowed(nameof(model.WARRANTY),
            ctrlStaticRef.GetWarrantyTypes(model.WARRANTY).Any(), changedPropertyNames)) return false;
        }

        // validate that the supplier and frame vendor are known suppliers
        var supplierIDs = db.SUPPLIERs.Select(s => s.IDENTIFIER).ToList();
        if (!string.IsNullOrEmpty(model.SUPPLIER_IDENTIFIER))
          if (ValueIsNotFound(nameof(model.SUPPLIER_IDENTIFIER), supplierIDs.Contains(model.SUPPLIER_IDENTIFIER), changedPropertyNames)) return false;
        if (!string.IsNullOrEmpty(model.FRAME_SUPPLIER_IDENTIFIER))
          if (ValueIsNotFound(nameof(model.FRAME_SUPPLIER_IDENTIFIER), supplierIDs.Contains(model.FRAME_SUPPLIER_IDENTIFIER), changedPropertyNames)) return false;
        // Ordering either lens makes SUPPLIER_IDENTIFIER mandatory, even though it is optional
        // when only a frame is ordered.
        if (!string.IsNullOrEmpty(model.LEFT_LENS_BARCODE) || !string.IsNullOrEmpty(model.RIGHT_LENS_BARCODE))
        {
          if (ValueIsMissing(nameof(model.SUPPLIER_IDENTIFIER), model.SUPPLIER_IDENTIFIER)) return false;
        }
        if (!string.IsNullOrEmpty(model.LEFT_LENS_BARCODE))
        {
          // The first lens with the exact barcode is taken, and it is kept for Transfer as well as
          // for the existence check.
          LeftLens = db.SPECLENSES.Where(b => b.BARCODE.Equals(model.LEFT_LENS_BARCODE)).FirstOrDefault();
          if (ValueIsNotFound(nameof(model.LEFT_LENS_BARCODE), LeftLens != null, changedPropertyNames)) return false;
        }
        if (!string.IsNullOrEmpty(model.RIGHT_LENS_BARCODE))
        {
          RightLens = db.SPECLENSES.Where(b => b.BARCODE.Equals(model.RIGHT_LENS_BARCODE)).FirstOrDefault();
          if (ValueIsNotFound(nameof(model.RIGHT_LENS_BARCODE), RightLens != null, changedPropertyNames)) return false;
        }

        // The frame barcode is matched in one table only, chosen by IS_SUNGLASS_FRAME, and the
        // not-found message names that table.
        if (!string.IsNullOrEmpty(model.SPECFRAME_BARCODE))
        {
          if (model.IS_SUNGLASS_FRAME)
          {
            Sunglass = db.SUNGLASSes.Where(b => b.BARCODE.Equals(model.SPECFRAME_BARCODE)).FirstOrDefault();
          }
          else
          {
            SpecFrame = db.SPECFRAMEs.Where(b => b.BARCODE.Equals(model.SPECFRAME_BARCODE)).FirstOrDefault();
          }

          // Passes if either property is set, but only the one chosen above can have been assigned
          // in this call.
          if (ValueIsNotFound(nameof(model.SPECFRAME_BARCODE), null, SpecFrame != null || Sunglass != null, $"in {(model.IS_SUNGLASS_FRAME ? "Sunglasses" : "Spectacle Frames")}", changedPropertyNames)) return false;
        }

        // The dispenser must have USER_TYPE 1 or 2 and must not be inactive; a null INACTIVE
        // counts as active.
        if (!string.IsNullOrEmpty(model.DISPENSER_IDENTIFIER))
        {
          Dispenser =
            db.USERS
              .Where(u => u.IDENTIFIER.Equals(model.DISPENSER_IDENTIFIER) && (u.USER_TYPE == 2 || u.USER_TYPE == 1) && !(u.INACTIVE ?? false)).FirstOrDefault();
          if (Dispenser == null)
          {
            error = new ErrorMessageLocal
            {
              Code = "827",
              Message = $"{nameof(model.DISPENSER_IDENTIFIER)} is not an active Dispenser or Optometrist!"
            };
            return false;
          }
        }
        // A tint barcode, when given, must exist in the tint table; Transfer stores it as TINT.
        if (!string.IsNullOrEmpty(model.SPECLENS_TINT_BARCODE))
        {
          if (ValueIsNotFound(nameof(model.SPECLENS_TINT_BARCODE),
            db.SPECTACLELENS_TINT.Any(b => b.BARCODE.Equals(model.SPECLENS_TINT_BARCODE)), changedPropertyNames)) return false;
        }

        // These reference checks are made without changedPropertyNames.
        if (!string.IsNullOrEmpty(model.LEFT_DAB))
        {
          if (ValueIsNotAllowed(nameof(model.LEFT_DAB),
            ctrlStaticRef.GetSpectacleLensDab(model.LEFT_DAB).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.RIGHT_DAB))
        {
          if (ValueIsNotAllowed(nameof(model.RIGHT_DAB),
            ctrlStaticRef.GetSpectacleLensDab(model.RIGHT_DAB).Any())) return false;
        }

        // LITERALITY is checked against the eye selections, and Transfer maps the accepted codes
        // N, L and R to words.
        if (!string.IsNullOrEmpty(model.LITERALITY))
        {
          if (ValueIsNotAllowed(nameof(model.LITERALITY),
            ctrlStaticRef.GetEyeSelections(model.LITERALITY).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.TINT_LAB_INHOUSE))
        {
          if (ValueIsNotAllowed(nameof(model.TINT_LAB_INHOUSE),
            ctrlStaticRef.GetSpectacleLensLabInhouse(model.TINT_LAB_INHOUSE).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.TINT_GRAD_UNIFORM))
        {
          if (ValueIsNotAllowed(nameof(model.TINT_GRAD_UNIFORM),
            ctrlStaticRef.GetSpectacleLensTintTypes(model.TINT_GRAD_UNIFORM).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.DOMINANT_EYE))
        {
          if (ValueIsNotAllowed(nameof(model.DOMINANT_EYE),
            ctrlStaticRef.GetEyeSelections(model.DOMINANT_EYE).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.LEFT_LENSTYPE))
        {
          if (ValueIsNotAllowed(nameof(model.LEFT_LENSTYPE),
            ctrlStaticRef.GetSpectacleLensOrderTypes(model.LEFT_LENSTYPE).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.RIGHT_LENSTYPE))
        {
          if (ValueIsNotAllowed(nameof(model.RIGHT_LENSTYPE),
            ctrlStaticRef.GetSpectacleLensOrderTypes(model.RIGHT_LENSTYPE).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.LEFT_STOCKGRIND))
        {
          if (ValueIsNotAllowed(nameof(model.LEFT_STOCKGRIND),
            ctrlStaticRef.GetSpectacleLensStockGrind(model.LEFT_STOCKGRIND).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.RIGHT_STOCKGRIND))
        {
          if (ValueIsNotAllowed(nameof(model.RIGHT_STOCKGRIND),
            ctrlStaticRef.GetSpectacleLensStockGrind(model.RIGHT_STOCKGRIND).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.LEFT_FITORUNCUT))
        {
          if (ValueIsNotAllowed(nameof(model.LEFT_FITORUNCUT),
            ctrlStaticRef.GetSpectacleLensFitUncut(model.LEFT_FITORUNCUT).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.RIGHT_FITORUNCUT))
        {
          if (ValueIsNotAllowed(nameof(model.RIGHT_FITORUNCUT),
            ctrlStaticRef.GetSpectacleLensFitUncut(model.RIGHT_FITORUNCUT).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.LEFT_HPRISM_TYPE))
        {
          if (ValueIsNotAllowed(nameof(model.LEFT_HPRISM_TYPE),
            ctrlStaticRef.GetHPrismTypes(model.LEFT_HPRISM_TYPE).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.LEFT_VPRISM_TYPE))
        {
          if (ValueIsNotAllowed(nameof(model.LEFT_VPRISM_TYPE),
            ctrlStaticRef.GetVPrismTypes(model.LEFT_VPRISM_TYPE).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.RIGHT_HPRISM_TYPE))
        {
          if (ValueIsNotAllowed(nameof(model.RIGHT_HPRISM_TYPE),
            ctrlStaticRef.GetHPrismTypes(model.RIGHT_HPRISM_TYPE).Any())) return false;
        }

        if (!string.IsNullOrEmpty(model.RIGHT_VPRISM_TYPE))
        {
          if (ValueIsNotAllowed(nameof(model.RIGHT_VPRISM_TYPE),
            ctrlStaticRef.GetVPrismTypes(model.RIGHT_VPRISM_TYPE).Any())) return false;
        }
      }

      // A null ADDONS leaves Addons unset, whereas an empty list creates an empty Addons, which
      // Post then iterates without adding anything.
      if (model.ADDONS != null)
      {
        Addons = new List<SPECTACLELENS_ADDON>();
        SPECTACLELENS_ADDON addOn = null;

        foreach (var x in model.ADDONS)
        {
          // The lookup runs before the missing-ID check, so the missing-value check below is what
          // reports an absent ID.
          addOn = await db.SPECTACLELENS_ADDON.FindAsync(x.SPECLENS_ADDON_ID).ConfigureAwait(false);

          if (ValueIsMissing(
            $"{nameof(model.ADDONS)}_INPUT.SPECTACLELENS_ADDON_ID",
            x.SPECLENS_ADDON_ID)) return false;

          // The error names the field as ADDONS_INPUT.SPECTACLELENS_ADDON_ID so the caller can see
          // which nested value failed.
          if (ValueIsNotFound(
            $"{nameof(model.ADDONS)}_INPUT.SPECTACLELENS_ADDON_ID",
            x.SPECLENS_ADDON_ID, addOn != null)) return false;

          // Found catalogue rows are kept in request order; Post later links each of them by
          // barcode.
          Addons.Add(addOn);
        }
      }

      return true;
    }

    /// <summary>
    /// Update-only validation covering the cancellation fields; the other patchable fields pass
    /// through without checks.
    /// </summary>
    private bool ModelPatchIsValid(SpectacleLensOrderModel model)
    {
      if (RequestIsInvalid(model)) return false;

      //Data Integrity Verification
      if (model.CANCELLED.GetValueOrDefault() &&
        ValueIsMissing(nameof(model.CANCELLED_REASON_ID), model.CANCELLED_REASON_ID)) return false;

      // A supplied reason ID must exist even when CANCELLED is false; Transfer then discards it
      // because the order is not cancelled.
      if (model.CANCELLED_REASON_ID.HasValue)
      {
        if (ValueIsNotFound(nameof(model.CANCELLED_REASON_ID),
          db.CANCELLED_REASONS.Any(p => p.ID.Equals(model.CANCELLED_REASON_ID.Value)))) return false;
      }

      return true;
    }

    /// <summary>
    /// Copies model values onto the entity. The first block applies to both methods, the POST block
    /// fills every create-only column with defaults, and the PATCH block handles the cancellation,
    /// receipt and edit stamps.
    /// </summary>
    private void Transfer(SpectacleLensOrderModel spectacleOrderModel, SPECTACLE_ORDERS spectacleOrder, HttpMethodType method)
    {
      spectacleOrder.API_STATUS = spectacleOrderModel.API_STATUS;
      spectacleOrder.ETA_DATE = spectacleOrderModel.ETA_DATE;
      spectacleOrder.ORDERED_DATE = spectacleOrderModel.ORDERED_DATE;
      spectacleOrder.INVOICE_NUMBER = spectacleOrderModel.INVOICE_NUMBER;
      spectacleOrder.PRACTICE_COMMENTS = spectacleOrderModel.PRACTICE_COMMENTS;
      spectacleOrder.WHEN_READY_TEXT = spectacleOrderModel.WHEN_READY_TEXT;
      // Nullable measurements are stored as the type's default, such as zero, when absent; the PD
      // and near PD values below are copied without that conversion.
      spectacleOrder.LEFT_FITTING_HEIGHT = spectacleOrderModel.LEFT_FITTING_HEIGHT.GetValueOrDefault();
      spectacleOrder.RIGHT_FITTING_HEIGHT = spectacleOrderModel.RIGHT_FITTING_HEIGHT.GetValueOrDefault();
      spectacleOrder.LEFT_SEGHEIGHT = spectacleOrderModel.LEFT_SEGHEIGHT.GetValueOrDefault();
      spectacleOrder.RIGHT_SEGHEIGHT = spectacleOrderModel.RIGHT_SEGHEIGHT.GetValueOrDefault();
      spectacleOrder.LEFT_BVD = spectacleOrderModel.LEFT_BVD.GetValueOrDefault();
      spectacleOrder.RIGHT_BVD = spectacleOrderModel.RIGHT_BVD.GetValueOrDefault();
      spectacleOrder.LEFT_PANTO = spectacleOrderModel.LEFT_PANTO.GetValueOrDefault();
      spectacleOrder.RIGHT_PANTO = spectacleOrderModel.RIGHT_PANTO.GetValueOrDefault();
      spectacleOrder.LEFT_PD = spectacleOrderModel.LEFT_PD;
      spectacleOrder.RIGHT_PD = spectacleOrderModel.RIGHT_PD;
      spectacleOrder.LEFT_NEARPD = spectacleOrderModel.LEFT_NEARPD;
      spectacleOrder.RIGHT_NEARPD = spectacleOrderModel.RIGHT_NEARPD;
      spectacleOrder.WRAP = spectacleOrderModel.WRAP.GetValueOrDefault();

      if (method.Equals(HttpMethodType.POST))
      {
        // Creation stamps the adding user and date and clears the edit stamps, so a new order
        // never looks edited.
        spectacleOrder.DATE_ADDED = GetLanlazoAddEditDate();
        spectacleOrder.USER_ADDED = Username;
        spectacleOrder.USER_EDITED = null;
        spectacleOrder.DATE_EDITED = null;

        // These columns always start from fixed values on create: no add-on cost, not cancelled,
        // and no notifications sent.
        spectacleOrder.ADDON_COST = 0;
        spectacleOrder.BASE_CURVE = spectacleOrderModel.BASE_CURVE;
        spectacleOrder.BOTTOM_PERCENT = spectacleOrderModel.BOTTOM_PERCENT.GetValueOrDefault();
        spectacleOrder.BRANCH_IDENTIFIER = spectacleOrderModel.BRANCH_IDENTIFIER;
        spectacleOrder.CANCELLED = false;
        spectacleOrder.COMMENT = spectacleOrderModel.COMMENT;
        spectacleOrder.CORRIDOR_LENGTH = spectacleOrderModel.CORRIDOR_LENGTH;
        spectacleOrder.DBL = spectacleOrderModel.DBL.GetValueOrDefault();
        spectacleOrder.DELIVERY_BRANCH = spectacleOrderModel.DELIVERY_BRANCH;
        spectacleOrder.DISPENSER_IDENTIFIER = spectacleOrderModel.DISPENSER_IDENTIFIER;
        // Empty reference-coded fields fall back to the placeholder code Q.
        spectacleOrder.DOMINANT_EYE = string.IsNullOrEmpty(spectacleOrderModel.DOMINANT_EYE) ? "Q" : spectacleOrderModel.DOMINANT_EYE;
        spectacleOrder.EMAIL_SENT_COLLECTION = false;
        spectacleOrder.EMAIL_SENT_FOLLOWUP = false;
        spectacleOrder.FOCAL_RANGE = spectacleOrderModel.FOCAL_RANGE;
        spectacleOrder.FRAME_SUPPLIER_IDENTIFIER = spectacleOrderModel.FRAME_SUPPLIER_IDENTIFIER;
        // Unlike the neighbouring fields, this one uses ??, so only null becomes Q and an empty
        // string is stored as given.
        spectacleOrder.GRAD_UNIFORM = spectacleOrderModel.TINT_GRAD_UNIFORM ?? "Q";
        spectacleOrder.HEADEYE_COEFFCICIENT = spectacleOrderModel.HEADEYE_COEFFICIENT.GetValueOrDefault();
        spectacleOrder.LAB_INHOUSE = string.IsNullOrEmpty(spectacleOrderModel.TINT_LAB_INHOUSE) ? "Q" : spectacleOrderModel.TINT_LAB_INHOUSE;
        spectacleOrder.LEFT_ADD = spectacleOrderModel.LEFT_ADD;
        spectacleOrder.LEFT_AXIS = spectacleOrderModel.LEFT_AXIS;
        spectacleOrder.LEFT_CYLINDER = spectacleOrderModel.LEFT_CYLINDER;
        spectacleOrder.LEFT_DAB = string.IsNullOrEmpty(spectacleOrderModel.LEFT_DAB) ? "Q" : spectacleOrderModel.LEFT_DAB;
        // Eye rotation distances and insets are always zero on create; the model has no value for
        // them.
        spectacleOrder.LEFT_EYE_ROTATION_CEN_DIS = 0;
        spectacleOrder.LEFT_FITORUNCUT = spectacleOrderModel.LEFT_FITORUNCUT;
        spectacleOrder.LEFT_HPRISM = spectacleOrderModel.LEFT_HPRISM;
        spectacleOrder.LEFT_HPRISM_TYPE = spectacleOrderModel.LEFT_HPRISM_TYPE;
        spectacleOrder.LEFT_INTADD = spectacleOrderModel.LEFT_INTADD;
        spectacleOrder.LEFT_INSET = 0;
        spectacleOrder.LEFT_LENS_BARCODE = spectacleOrderModel.LEFT_LENS_BARCODE;
        spectacleOrder.LEFT_LENSTYPE = spectacleOrderModel.LEFT_LENSTYPE;
        spectacleOrder.LEFT_NVA = spectacleOrderModel.LEFT_NVA;
        spectacleOrder.LEFT_NV_INSET = 0;
        spectacleOrder.LEFT_OPTCENTRE = spectacleOrderModel.LEFT_OPTCENTRE.GetValueOrDefault();
        spectacleOrder.LEFT_SPHERE = spectacleOrderModel.LEFT_SPHERE;
        spectacleOrder.LEFT_STOCKGRIND = spectacleOrderModel.LEFT_STOCKGRIND;
        spectacleOrder.LEFT_VA = spectacleOrderModel.LEFT_VA;
        spectacleOrder.LEFT_VPRISM = spectacleOrderModel.LEFT_VPRISM;
        spectacleOrder.LEFT_VPRISM_TYPE = spectacleOrderModel.LEFT_VPRISM_TYPE;
        spectacleOrder.LENSCOMMENT = spectacleOrderModel.LENSCOMMENT;
        // Example: L becomes "left". Any other value, including null or empty, is stored as Q.
        switch (spectacleOrderModel.LITERALITY)
        {
          case "N": spectacleOrder.LITERALITY = "none"; break;
          case "L": spectacleOrder.LITERALITY = "left"; break;
          case "R": spectacleOrder.LITERALITY = "right"; break;
          default: spectacleOrder.LITERALITY = "Q"; break;
        }
        spectacleOrder.NVB = spectacleOrderModel.NVB;
        spectacleOrder.ORDER_COMMENTS = spectacleOrderModel.ORDER_COMMENTS;
        // A missing order date defaults to today's date with no time part.
        spectacleOrder.ORDER_DATE = spectacleOrderModel.ORDER_DATE ?? DateTime.Today;
        // Orders created through this endpoint always get ORDER_TYPE 1 and are never marked as own
        // frame.
        spectacleOrder.ORDER_TYPE = 1;
        spectacleOrder.OWN_FRAME = false;
        spectacleOrder.PATIENTID = spectacleOrderModel.PATIENT_ID;
        spectacleOrder.PRINT_ON_CARD = spectacleOrderModel.PRINT_ON_CARD.GetValueOrDefault();
        spectacleOrder.PRINT_ON_ORDER = spectacleOrderModel.PRINT_ON_ORDER.GetValueOrDefault();
        spectacleOrder.READING_DISTANCE = spectacleOrderModel.READING_DISTANCE.GetValueOrDefault();
        spectacleOrder.REFERENCE = spectacleOrderModel.REFERENCE;
        spectacleOrder.REQUIRED_DATE = spectacleOrderModel.REQUIRED_DATE;
        spectacleOrder.RIGHT_ADD = spectacleOrderModel.RIGHT_ADD;
        spectacleOrder.RIGHT_AXIS = spectacleOrderModel.RIGHT_AXIS;
        spectacleOrder.RIGHT_CYLINDER = spectacleOrderModel.RIGHT_CYLINDER;
        spectacleOrder.RIGHT_DAB = string.IsNullOrEmpty(spectacleOrderModel.RIGHT_DAB) ? "Q" : spectacleOrderModel.RIGHT_DAB;
        spectacleOrder.RIGHT_EYE_ROTATION_CEN_DIS = 0;
        spectacleOrder.RIGHT_FITORUNCUT = spectacleOrderModel.RIGHT_FITORUNCUT;
        spectacleOrder.RIGHT_HPRISM = spectacleOrderModel.RIGHT_HPRISM;
        spectacleOrder.RIGHT_HPRISM_TYPE = spectacleOrderModel.RIGHT_HPRISM_TYPE;
        spectacleOrder.RIGHT_INTADD = spectacleOrderModel.RIGHT_INTADD;
        spectacleOrder.RIGHT_INSET = 0;
        spectacleOrder.RIGHT_LENS_BARCODE = spectacleOrderModel.RIGHT_LENS_BARCODE;
        spectacleOrder.RIGHT_LENSTYPE = spectacleOrderModel.RIGHT_LENSTYPE;
        spectacleOrder.RIGHT_NVA = spectacleOrderModel.RIGHT_NVA;
        spectacleOrder.RIGHT_NV_INSET = 0;
        spectacleOrder.RIGHT_OPTCENTRE = spectacleOrderModel.RIGHT_OPTCENTRE.GetValueOrDefault();
        spectacleOrder.RIGHT_SPHERE = spectacleOrderModel.RIGHT_SPHERE;
        spectacleOrder.RIGHT_STOCKGRIND = spectacleOrderModel.RIGHT_STOCKGRIND;
        spectacleOrder.RIGHT_VA = spectacleOrderModel.RIGHT_VA;
        spectacleOrder.RIGHT_VPRISM = spectacleOrderModel.RIGHT_VPRISM;
        spectacleOrder.RIGHT_VPRISM_TYPE = spectacleOrderModel.RIGHT_VPRISM_TYPE;
        spectacleOrder.FRAME_BARCODE = spectacleOrderModel.SPECFRAME_BARCODE;
        spectacleOrder.SMS_SENT_COLLECTION = false;
        spectacleOrder.SMS_SENT_FOLLOWUP = false;
        spectacleOrder.STABILITY_COEFFCICIENT = spectacleOrderModel.STABILITY_COEFFICIENT.GetValueOrDefault();
        spectacleOrder.SUPPLIER_IDENTIFIER = spectacleOrderModel.SUPPLIER_IDENTIFIER;
        spectacleOrder.TINT = spectacleOrderModel.SPECLENS_TINT_BARCODE;
        spectacleOrder.TOP_PERCENT = spectacleOrderModel.TOP_PERCENT.GetValueOrDefault();
        spectacleOrder.WARRANTY = spectacleOrderModel.WARRANTY;
        spectacleOrder.WHEN_READY = spectacleOrderModel.WHEN_READY;
        spectacleOrder.RX_REFERENCE = 0;
        spectacleOrder.RXDATE = spectacleOrderModel.RXDATE;
        // The expiry is two years after RXDATE, matching the validation window, and stays null
        // when RXDATE is null.
        spectacleOrder.EXPIRY_DATE = spectacleOrder.RXDATE?.AddYears(2);

        // Catalogue lens data overrides the request for description, diameter and segment size,
        // but lens type and stock grind come from the catalogue only when the request left them
        // blank.
        if (LeftLens != null)
        {
          //left lens
          spectacleOrder.LEFT_LENS_DESCRIPTION = LeftLens.DESCRIPTION;
          spectacleOrder.LEFT_DIAMETER = LeftLens.DIAMETER.GetValueOrDefault();
          if (string.IsNullOrWhiteSpace(spectacleOrder.LEFT_LENSTYPE)) spectacleOrder.LEFT_LENSTYPE = LeftLens.LENSTYPE;
          spectacleOrder.LEFT_SEGSIZE = LeftLens.SEG_SIZE.GetValueOrDefault();
          if (string.IsNullOrWhiteSpace(spectacleOrder.LEFT_STOCKGRIND)) spectacleOrder.LEFT_STOCKGRIND = LeftLens.STOCKGRIND;
        }

        if (RightLens != null)
        {
          // right lens
          spectacleOrder.RIGHT_LENS_DESCRIPTION = RightLens.DESCRIPTION;
          spectacleOrder.RIGHT_DIAMETER = RightLens.DIAMETER.GetValueOrDefault();
          if (string.IsNullOrWhiteSpace(spectacleOrder.RIGHT_LENSTYPE)) spectacleOrder.RIGHT_LENSTYPE = RightLens.LENSTYPE;
          spectacleOrder.RIGHT_SEGSIZE = RightLens.SEG_SIZE.GetValueOrDefault();
          if (string.IsNullOrWhiteSpace(spectacleOrder.RIGHT_STOCKGRIND)) spectacleOrder.RIGHT_STOCKGRIND = RightLens.STOCKGRIND;
        }


        //Spectacle Frame
        if (SpecFrame != null)
        {
          // A catalogue frame sets FRAME_STOCK_TYPE to 2, and its supplier replaces any
          // FRAME_SUPPLIER_IDENTIFIER copied from the request above.
          spectacleOrder.FRAME_STOCK_TYPE = 2;
          spectacleOrder.BRAND_IDENTIFIER = SpecFrame.BRAND_IDENTIFIER;
          spectacleOrder.MODEL = SpecFrame.MODEL;
          spectacleOrder.COLOUR_CODE = SpecFrame.COLOUR_CODE;
          spectacleOrder.MATERIAL_IDENTIFIER = SpecFrame.MATERIAL_IDENTIFIER;
          spectacleOrder.CONSTRUCTION_IDENTIFIER = SpecFrame.CONSTRUCTION_IDENTIFIER;
          spectacleOrder.SIZE = SpecFrame.SIZE.GetValueOrDefault().ToString();
          spectacleOrder.DEPTH = SpecFrame.DEPTH.GetValueOrDefault();
          spectacleOrder.DIAG = SpecFrame.DIAG.GetValueOrDefault();
          spectacleOrder.FRAME_SUPPLIER_IDENTIFIER = SpecFrame.SUPPLIER_IDENTIFIER;
        }
        else if (Sunglass != null)
        {
          // A sunglass match uses FRAME_STOCK_TYPE 3 and likewise takes the supplier from the
          // catalogue row.
          spectacleOrder.FRAME_STOCK_TYPE = 3;
          spectacleOrder.BRAND_IDENTIFIER = Sunglass.BRAND_IDENTIFIER;
          spectacleOrder.MODEL = Sunglass.MODEL;
          spectacleOrder.COLOUR_CODE = Sunglass.COLOUR_CODE;
          spectacleOrder.MATERIAL_IDENTIFIER = Sunglass.MATERIAL_IDENTIFIER;
          spectacleOrder.CONSTRUCTION_IDENTIFIER = Sunglass.CONSTRUCTION_IDENTIFIER;
          spectacleOrder.SIZE = Sunglass.SIZE.GetValueOrDefault().ToString();
          spectacleOrder.DEPTH = Sunglass.DEPTH.GetValueOrDefault();
          spectacleOrder.DIAG = Sunglass.DIAG.GetValueOrDefault();
          spectacleOrder.FRAME_SUPPLIER_IDENTIFIER = Sunglass.SUPPLIER_IDENTIFIER;
        }
        else
        {
          // With no matched frame, the frame columns are blanked and zeroed, and only the
          // requested frame supplier is kept, with an empty string when it is null.
          spectacleOrder.FRAME_STOCK_TYPE = 0;
          spectacleOrder.BRAND_IDENTIFIER = "";
          spectacleOrder.MODEL = "";
          spectacleOrder.COLOUR_CODE = "";
          spectacleOrder.MATERIAL_IDENTIFIER = "";
          spectacleOrder.CONSTRUCTION_IDENTIFIER = "";
          spectacleOrder.SIZE = "0";
          spectacleOrder.DEPTH = 0;
          spectacleOrder.DIAG = 0;
          spectacleOrder.FRAME_SUPPLIER_IDENTIFIER = spectacleOrderModel.FRAME_SUPPLIER_IDENTIFIER ?? "";
        }
      }
      else
      {
        // An update stamps the editing user and date and leaves the creation stamps alone.
        spectacleOrder.DATE_EDITED = GetLanlazoAddEditDate();
        spectacleOrder.USER_EDITED = Username;
        // A null CANCELLED becomes false, and the reason is stored only while the order is
        // cancelled, so un-cancelling clears it.
        spectacleOrder.CANCELLED = spectacleOrderModel.CANCELLED.GetValueOrDefault();
        spectacleOrder.CANCELLED_REASON = spectacleOrder.CANCELLED.GetValueOrDefault() ? spectacleOrderModel.CANCELLED_REASON_ID : null;
        spectacleOrder.RECEIVED_DATE = spectacleOrderModel.RECEIVED_DATE;
      }
    }

    /// <summary>
    /// Base-class hook that reports whether an order with this ID exists.
    /// </summary>
    internal override bool ResourceExists(long key)
    {
      return db.SPECTACLE_ORDERS.Any(e => e.ID.Equals(key));
    }

    /// <summary>
    /// Base-class hook that reads the ID from a saved record; passing anything other than a
    /// SPECTACLE_ORDERS throws an InvalidCastException.
    /// </summary>
    internal override long GetRecordId(object record)
    {
      return ((SPECTACLE_ORDERS)record).ID;
    }
  }
}
