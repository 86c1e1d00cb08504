using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// <remarks>
    /// Health Funds controller.
    /// </remarks>
    /// </summary>
    public class HealthFundsController : BaseODataController
    {
        /// <summary>
        /// <remarks>
        /// Get a list of all health funds in the HEALTH_FUNDS table.
        /// </remarks>
        /// </summary>
        /// <returns>
        /// Returns a list of HEALTH_FUNDS properties based off the
        /// HEALTH_FUNDS table.
        /// </returns>
        public IQueryable<HealthFundsModel> GetHealthFunds()
        {
            // As with the consultation items, this check runs on each call to GetHealthFunds.
            // Get(key) goes through this method, so both routes use module code 052 with the GET
            // method. It runs at call time, before the returned query is executed.
            AuthenticateUser(ModuleCode: "052", Method: HttpMethodType.Get);
            // Unlike the consultation items, no rows are filtered out here, so every row in
            // HEALTH_FUNDS is returned. No null defaults are applied either. Each column, REBATE
            // included, is passed through as stored, and a null stays null in the response. Every
            // model field takes the column of the same name, so renaming a property here changes
            // what clients receive. The query is returned unexecuted so that Get(key) can add its
            // ID condition before it runs.
            return db.HEALTH_FUNDS
                .Select(b => new HealthFundsModel
                {
                    ID = b.ID,
                    ADDRESS = b.ADDRESS,
                    CONTACT = b.CONTACT,
                    EMAIL = b.EMAIL,
                    FAX = b.FAX,
                    IDENTIFIER = b.IDENTIFIER,
                    NAME = b.NAME,
                    NOTES = b.NOTES,
                    PHONE1 = b.PHONE1,
                    PHONE2 = b.PHONE2,
                    POSTCODE = b.POSTCODE,
                    REBATE = b.REBATE,
                    STATE = b.STATE,
                    SUBURB = b.SUBURB,
                    WEBSITE = b.WEBSITE
                });
        }
        #region Endpoint

        /// <summary>
        /// <remarks>
        /// Endpoint: BaseUrl + /HealthFunds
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
        ///     <description>List of HEALTH_FUNDS properties based off the
        ///     HEALTH_FUNDS table</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Example

        /// <summary>
        /// <remarks>
        /// Example URL:
        /// https://www.mywebapisite.example/api/HealthFunds
        /// <para>
        /// Response:
        /// </para>
        /// <para>
        /// - OK (200)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Value</term>
        ///     <description></description>
        ///   </listheader>
        ///   <item>
        ///     <term>{"ID":1, "ADDRESS": null, "CONTACT": null, "EMAIL":null, "FAX":null, "IDENTIFIER":"ACA", "NAME":"Australian Country Choice", "NOTES": null, "PHONE1":null, "PHONE2":null, "POSTCODE":null, "STATE":null, "SUBURB":null, "WEBSITE":null}, {"ID":2, "ADDRESS":null, "CONTACT":null, "EMAIL":null, "FAX":null, "IDENTIFIER":"AMA", "NAME":"AMA Health Benefit Fund (AMAHBF)", "NOTES":null, "PHONE1":null, "PHONE2":null, "POSTCODE":null, "STATE":null, "SUBURB":null, "WEBSITE":null} ...</term>
        ///     <description></description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion

        /// <summary>
        /// <remarks>
        /// Get an health fund using it's primary key and returns the required
        /// values. If not row is found using the 'key' then an empty value is
        /// returned.
        /// </remarks>
        /// </summary>
        /// <param name="key">
        /// The primary key of the Heath Fund. This is the ID property of the
        /// HEALTH_FUNDS table.
        /// </param>
        /// <returns>
        /// Returns a HEALTH_FUNDS property based off the HEALTH_FUNDS
        /// table.
        /// </returns>
        #region Endpoint

        /// <summary>
        /// <remarks>
        /// Endpoint: BaseUrl + /HealthFunds/{key}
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
        ///     <description>List of HEALTH_FUNDS properties based off the
        ///     HEALTH_FUNDS table</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Example

        /// <summary>
        /// <remarks>
        /// Example URL:
        /// https://www.mywebapisite.example/api/HealthFunds/{key}?$format=json
        /// <para>
        /// Response:
        /// </para>
        /// <para>
        /// - OK (200)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>ID</term>
        ///     <description>1</description>
        ///   </item>
        ///   <item>
        ///     <term>ADDRESS</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>CONTACT</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>EMAIL</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>FAX</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>IDENTIFIER</term>
        ///     <description>ACA</description>
        ///   </item>
        ///   <item>
        ///     <term>NAME</term>
        ///     <description>Australian Country Choice</description>
        ///   </item>
        ///   <item>
        ///     <term>NOTES</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>PHONE1</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>PHONE2</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>POSTCODE</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>REBATE</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>STATE</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>SUBURB</term>
        ///     <description></description>
        ///   </item>
        ///   <item>
        ///     <term>WEBSITE</term>
        ///     <description></description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        public SingleResult<HealthFundsModel> Get([FromODataUri] long key)
        {
            // Built on GetHealthFunds, so the single lookup shares its user check and its mapping.
            // The ID condition is added to the unexecuted query, so only the matching row is read.
            // SingleResult.Create wraps the query without running it. When no row has this ID, the
            // result holds no row.
            return (SingleResult.Create(GetHealthFunds()
                .Where(e => e.ID.Equals(key))));
        }
    }
}
