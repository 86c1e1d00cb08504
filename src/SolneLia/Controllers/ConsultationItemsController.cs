using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// <remarks>
    /// Consultation Items controller.
    /// Consultation items are used by practitioners for billing purposes.
    /// The Medicare Benefits Schedule, or MBS,
    /// outlines the medical services so that health professionals
    /// can claim reimbursement for the service
    /// <para>
    /// Web API controllers need the class suffix 'Controller',
    /// of which is dropped when in the url or requested.
    /// Example:
    /// <para>
    /// Controller class name = 'HealthFundsController'
    /// </para>
    /// <para>
    /// Requested endpoint = 'HealthFunds'. Note: The keyword
    /// 'Controller' has been dropped.
    /// </para>
    /// </para>
    /// </remarks>
    /// </summary>
    public class ConsultationItemsController : BaseODataController
    {
        /// <summary>
        /// <remarks>
        /// Get a list of all consultation items in the CONSULTATIONS table
        /// where the Input Code is available.
        /// </remarks>
        /// </summary>
        /// <returns>
        /// Returns a list of CONSULTATION properties based off the
        /// CONSULTATIONS table where the Input Code is available.
        /// </returns>
        public IQueryable<ConsultationItemsModel> GetConsultationItems()
        {
            // This check runs on every call to GetConsultationItems, and Get(key) also goes
            // through this method. Both the list route and the single-item route therefore use the
            // same module code and method. It runs when the method is called, before the returned
            // query is executed, so the deferred query does not delay it. Moving it after the
            // query is built, or into a helper that Get(key) does not call, would leave one route
            // without the check.
            AuthenticateUser(ModuleCode: "043", Method: HttpMethodType.Get);
            // Only rows whose BARCODE (the Input Code) is neither null nor empty are returned.
            // Get(key) shares this filter, so an item that is in CONSULTATIONS but has no Input
            // Code is left out of the list and cannot be fetched by its ID either; the single
            // lookup then yields no row. The projection also replaces nulls with defaults. A null
            // DIRECT_FEE or SCHUDULE_FEE becomes 0, and a null INCLUDE_MSG_ON_ACCREC,
            // INITIAL_CONSULT, IS_GST or PRINT_REF_ON_ACCREC becomes false. A caller therefore
            // cannot tell an unset fee from a zero fee, or an unset flag from one that is switched
            // off. Several columns are renamed on the way out: the ACCREC flags appear as INVREC,
            // INITIAL_CONSULT as INITIAL_CONSULTATION and DESCRIPTION2 as MESSAGE. Renaming a
            // property here changes the names clients see. The query is not run here. It is
            // returned unexecuted so that further conditions, such as the ID match in Get(key),
            // join the same query before it is executed.
            return db.CONSULTATIONS
                .Where(consultation => !string.IsNullOrEmpty(consultation.BARCODE))
                .Select(consultation => new ConsultationItemsModel
            {
                // Unique ID of the Consultation Item
                ID = consultation.ID,
                BARCODE = consultation.BARCODE,
                CATEGORY_IDENTIFIER = consultation.CATEGORY_IDENTIFIER,
                DESCRIPTION = consultation.DESCRIPTION,
                DIRECT_FEE = consultation.DIRECT_FEE ?? 0,
                INCLUDE_MSG_ON_INVREC = consultation.INCLUDE_MSG_ON_ACCREC ?? false,
                INITIAL_CONSULTATION = consultation.INITIAL_CONSULT ?? false,
                INSTITUTION_IDENTIFIER = consultation.INSTITUTION_IDENTIFIER,
                IS_GST = consultation.IS_GST ?? false,
                MBS_ITEM_NUMBER = consultation.MBS_ITEM_NUMBER,
                MESSAGE = consultation.DESCRIPTION2,
                PRINT_REF_ON_INVREC = consultation.PRINT_REF_ON_ACCREC ?? false,
                SCHUDULE_FEE = consultation.SCHUDULE_FEE ?? 0
            });
        }
        #region Endpoint

        /// <summary>
        /// <remarks>
        /// Endpoint: BaseUrl + /ConsultationItems
        /// </remarks>
        /// </summary>
        #endregion
        #region Request

        /// <summary>
        /// <remarks>
        /// Request Type: GET
        /// <para>
        /// Headers:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>Authorization</term>
        ///     <description>Basic 'User's Long Term Key'</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Response

        /// <summary>
        /// <remarks>
        /// Response: HTTP status code
        /// <para>
        /// - OK (200)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>value</term>
        ///     <description>List of CONSULTATION properties based off the
        ///     CONSULTATIONS table</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Example

        /// <summary>
        /// <remarks>
        /// Example URL:
        /// https://www.mywebapisite.example/api/ConsultationItems?$format=json
        /// <para>
        /// Response:
        /// </para>
        /// <para>
        /// - OK (200)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>ID</term>
        ///     <description>Unique ID of the Consultation Item</description>
        ///
        ///   </listheader>
        ///   <item>
        ///     <term>DESCRIPTION</term>
        ///     <description>Description of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>SCHUDULE_FEE</term>
        ///     <description>Schedule fee of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>DIRECT_FEE</term>
        ///     <description>Direct fee of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>MBS_ITEM_NUMBER</term>
        ///     <description>MBS item number</description>
        ///   </item>
        ///   <item>
        ///     <term>BARCODE</term>
        ///     <description>Item's barcode or Input Code</description>
        ///   </item>
        ///   <item>
        ///     <term>CATEGORY_IDENTIFIER</term>
        ///     <description>Item's category</description>
        ///   </item>
        ///   <item>
        ///     <term>INITIAL_CONSULTATION</term>
        ///     <description>1 : Is a initial consultation | 0 : Is not an initial consultation</description>
        ///   </item>
        ///   <item>
        ///     <term>INSTITUTION_IDENTIFIER</term>
        ///     <description>Item's institution | ABF : Australian Bureau of Forestry | ATTO : ? | HOSPITA : Hospital | MEDICARE :	Medicare | RPBS : Pharmaceutical Benefits Scheme</description>
        ///   </item>
        ///   <item>
        ///     <term>PRINT_REF_ON_INVREC</term>
        ///     <description>1 :
        ///     Prints the Input Code along with the Consultation Item on the invoice.
        ///     | 0 :
        ///     Does not print the Input Code along with the Consultation Item on the invoice.</description>
        ///   </item>
        ///   <item>
        ///     <term>INCLUDE_MSG_ON_INVREC</term>
        ///     <description>1 :
        ///     Infludes the custom message on the invoice. | 0 :
        ///     Does not include the custom message on the invoice.</description>
        ///   </item>
        ///   <item>
        ///     <term>IS_GST</term>
        ///     <description>1 :
        ///     Adds the current GST rate to the calcuations of the
        ///     schedule fee and the direct fee | 0 : Does not add any
        ///     GST to the calcuations of the schedule fee and the direct fee</description>
        ///   </item>
        ///   <item>
        ///     <term>MESSAGE</term>
        ///     <description>Custom message attributed to the Consultation Item</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Example

        /// <summary>
        /// <remarks>
        /// Example URL:
        /// https://www.mywebapisite.example/api/ConsultationItems/{key}?$format=json
        /// <para>
        /// Response:
        /// </para>
        /// <para>
        /// - OK (200)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>ID</term>
        ///     <description>Unique ID of the Consultation Item</description>
        ///
        ///   </listheader>
        ///   <item>
        ///     <term>DESCRIPTION</term>
        ///     <description>Description of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>SCHUDULE_FEE</term>
        ///     <description>Schedule fee of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>DIRECT_FEE</term>
        ///     <description>Direct fee of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>MBS_ITEM_NUMBER</term>
        ///     <description>MBS item number</description>
        ///   </item>
        ///   <item>
        ///     <term>BARCODE</term>
        ///     <description>Item's barcode or Input Code</description>
        ///   </item>
        ///   <item>
        ///     <term>CATEGORY_IDENTIFIER</term>
        ///     <description>Item's category</description>
        ///   </item>
        ///   <item>
        ///     <term>INITIAL_CONSULTATION</term>
        ///     <description>1 : Is a initial consultation | 0 : Is not an initial consultation</description>
        ///   </item>
        ///   <item>
        ///     <term>INSTITUTION_IDENTIFIER</term>
        ///     <description>Item's institution | ABF : Australian Bureau of Forestry | ATTO : ? | HOSPITA : Hospital | MEDICARE :	Medicare | RPBS : Pharmaceutical Benefits Scheme</description>
        ///   </item>
        ///   <item>
        ///     <term>PRINT_REF_ON_INVREC</term>
        ///     <description>1 :
        ///     Prints the Input Code along with the Consultation Item on the invoice.
        ///     | 0 :
        ///     Does not print the Input Code along with the Consultation Item on the invoice.</description>
        ///   </item>
        ///   <item>
        ///     <term>INCLUDE_MSG_ON_INVREC</term>
        ///     <description>1 :
        ///     Infludes the custom message on the invoice. | 0 :
        ///     Does not include the custom message on the invoice.</description>
        ///   </item>
        ///   <item>
        ///     <term>IS_GST</term>
        ///     <description>1 :
        ///     Adds the current GST rate to the calcuations of the
        ///     schedule fee and the direct fee | 0 : Does not add any
        ///     GST to the calcuations of the schedule fee and the direct fee</description>
        ///   </item>
        ///   <item>
        ///     <term>MESSAGE</term>
        ///     <description>Custom message attributed to the Consultation Item</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion

        /// <summary>
        /// <remarks>
        /// Retrieves a Consultation Item retrieves the Consultation.
        /// </remarks>
        /// </summary>
        /// <param name="key">The primary key of the Consultation.
        /// This is the ID property of the Consultation.
        /// </param>
        /// <returns>
        /// Returns a CONSULTATION property based off the CONSULTATION
        /// table.
        /// </returns>
        #region Endpoint

        /// <summary>
        /// <remarks>
        /// Endpoint: BaseUrl + /ConsultationItems/{key}
        /// </remarks>
        /// </summary>
        #endregion
        #region Request

        /// <summary>
        /// <remarks>
        /// Request Type: GET
        /// <para>
        /// Headers:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>Authorization</term>
        ///     <description>Basic 'User's Long Term Key'</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Response

        /// <summary>
        /// <remarks>
        /// Response: HTTP status code
        /// <para>
        /// - OK (200)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>value</term>
        ///     <description>List of Consultation properties based off the
        ///     CONSULTATIONS table</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Example

        /// <summary>
        /// <remarks>
        /// Example URL:
        /// https://www.mywebapisite.example/api/ConsultationItems/{key}?$format=json
        /// <para>
        /// Response:
        /// </para>
        /// <para>
        /// - OK (200)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>ID</term>
        ///     <description>Unique ID of the Consultation Item</description>
        ///
        ///   </listheader>
        ///   <item>
        ///     <term>DESCRIPTION</term>
        ///     <description>Description of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>SCHUDULE_FEE</term>
        ///     <description>Schedule fee of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>DIRECT_FEE</term>
        ///     <description>Direct fee of the Consultation Item</description>
        ///   </item>
        ///   <item>
        ///     <term>MBS_ITEM_NUMBER</term>
        ///     <description>MBS item number</description>
        ///   </item>
        ///   <item>
        ///     <term>BARCODE</term>
        ///     <description>Item's barcode or Input Code</description>
        ///   </item>
        ///   <item>
        ///     <term>CATEGORY_IDENTIFIER</term>
        ///     <description>Item's category</description>
        ///   </item>
        ///   <item>
        ///     <term>INITIAL_CONSULTATION</term>
        ///     <description>1 : Is a initial consultation | 0 : Is not an initial consultation</description>
        ///   </item>
        ///   <item>
        ///     <term>INSTITUTION_IDENTIFIER</term>
        ///     <description>Item's institution | ABF : Australian Bureau of Forestry | ATTO : ? | HOSPITA : Hospital | MEDICARE :	Medicare | RPBS : Pharmaceutical Benefits Scheme</description>
        ///   </item>
        ///   <item>
        ///     <term>PRINT_REF_ON_INVREC</term>
        ///     <description>1 :
        ///     Prints the Input Code along with the Consultation Item on the invoice.
        ///     | 0 :
        ///     Does not print the Input Code along with the Consultation Item on the invoice.</description>
        ///   </item>
        ///   <item>
        ///     <term>INCLUDE_MSG_ON_INVREC</term>
        ///     <description>1 :
        ///     Infludes the custom message on the invoice. | 0 :
        ///     Does not include the custom message on the invoice.</description>
        ///   </item>
        ///   <item>
        ///     <term>IS_GST</term>
        ///     <description>1 :
        ///     Adds the current GST rate to the calcuations of the
        ///     schedule fee and the direct fee | 0 : Does not add any
        ///     GST to the calcuations of the schedule fee and the direct fee</description>
        ///   </item>
        ///   <item>
        ///     <term>MESSAGE</term>
        ///     <description>Custom message attributed to the Consultation Item</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        public SingleResult<ConsultationItemsModel> Get([FromODataUri] long key)
        {
            // Reusing GetConsultationItems means the single lookup applies the same user check and
            // the same non-empty BARCODE filter as the list. It also returns the same field names
            // and null defaults. The ID condition is added to the unexecuted query, so only the
            // matching row is read rather than the whole list being loaded and searched.
            // SingleResult.Create wraps the query without running it. The result holds no row when
            // no item has this ID, or when the item with this ID has no Input Code.
            return (SingleResult.Create(GetConsultationItems()
                .Where(e => e.ID.Equals(key))));
        }
    }
}
