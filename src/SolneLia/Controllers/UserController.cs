using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// <remarks>
    /// Controller for the User table.
    /// </remarks>
    /// </summary>
    public class UserController : BaseODataController
    {
        /// <summary>
        /// <remarks>
        /// Adds a new user to the USERS table.
        /// <para>
        /// Assumptions:
        /// </para>
        /// <para>
        ///   WHERE NOT EXISTS (SELECT * FROM AUTH_CONFIG WHERE PARM_NAME =
        ///   'ENFORCE_TREATMENT_AUTHORISATION' AND
        ///   UPPER(PARM_VALUE):: TEXT LIKE 'Y%' ::TEXT);
        /// </para>
        /// </remarks>
        /// </summary>
        /// <param name="model">
        /// <remarks>
        /// <para>
        /// Contains all the values of a new operator:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Property</term>
        ///     <description>Description</description>
        ///   </listheader>
        ///   <item>
        ///     <term>IDENTIFIER</term>
        ///     <description>Identity code for the user</description>
        ///   </item>
        ///   <item>
        ///     <term>USERNAME</term>
        ///     <description>(UNIQUE) The User's log in name for the
        ///     Lanlazo Touch software</description>
        ///   </item>
        ///   <item>
        ///     <term>PASSWORD</term>
        ///     <description>The users password, this is encrypted before
        ///     storing in the database</description>
        ///   </item>
        ///   <item>
        ///     <term>GIVEN_NAME</term>
        ///     <description>The User's first name</description>
        ///   </item>
        ///   <item>
        ///     <term>SURNAME</term>
        ///     <description>The User's last name</description>
        ///   </item>
        ///   <item>
        ///     <term>EMAILADDRESS</term>
        ///     <description>Operator's email address</description>
        ///   </item>
        ///   <item>
        ///     <term>EXTERNAL_USER_ID</term>
        ///     <description>Operator's external user id that links back to
        ///     the Partner Api if applicable</description>
        ///   </item>
        ///   <item>
        ///     <term>INACTIVE</term>
        ///     <description>1 : User inactive | 0 : User active</description>
        ///   </item>
        ///   <item>
        ///     <term>IS_ADMINISTRATOR</term>
        ///     <description>1 : User is an administrator | 0 : User is a
        ///     user</description>
        ///   </item>
        ///   <item>
        ///     <term>USEAPPBOOK</term>
        ///     <description>1 : True | 0 : False</description>
        ///   </item>
        ///   <item>
        ///     <term>USER_TYPE</term>
        ///     <description>1 : Optometrist | 2 : Optical Dispenser | 3 :
        ///     Director | 4 : Practice Manager | 5 : Manager | 6 :
        ///     Admin</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </param>
        /// <returns>
        /// Returns the new User's id and a Created status code if
        /// successful,
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns a Bad Request status code if there are
        ///     missing fields in the body</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns a Conflict status code if the 'IDENTIFIER'
        ///     or 'USERNAME', exists in the USERS table</description>
        ///   </item>
        /// </list>
        /// <para>
        /// This controller will work with any client that can send an HTTP
        /// request and receive an HTTP response. Some examples are HTTP
        /// Client, cURL, RESTed, Postman for Google, Visual Studio Code,
        /// Postman for Firefox, and many more.
        /// </para>
        /// </returns>
        public async Task<IHttpActionResult> Post(UserModel model)
        {
            return (await ProcessRequest(0, null, model, HttpMethodType.Post)
                .ConfigureAwait(false));
        }
        #region Endpoint

        /// <summary>
        /// <remarks>
        /// Endpoint: BaseUrl + /User
        /// </remarks>
        /// </summary>
        #endregion
        #region Request

        /// <summary>
        /// <remarks>
        /// Request Type: POST
        /// <para>
        /// Headers:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>Content-Type</term>
        ///     <description>Application/Json</description>
        ///   </item>
        ///   <item>
        ///     <term>Accept</term>
        ///     <description>Application/Json</description>
        ///   </item>
        ///   <item>
        ///     <term>Authorization</term>
        ///     <description>Basic 'User's Long Term Key'</description>
        ///   </item>
        /// </list>
        /// <para>
        /// Form-Data:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>IDENTIFIER</term>
        ///     <description>Identity code for the operator</description>
        ///   </item>
        ///   <item>
        ///     <term>USERNAME</term>
        ///     <description>(UNIQUE) The operator's log in name for the
        ///     Lanlazo Touch software</description>
        ///   </item>
        ///   <item>
        ///     <term>PASSWORD</term>
        ///     <description>The operator's password, this is encrypted
        ///     before storing in the database</description>
        ///   </item>
        ///   <item>
        ///     <term>GIVEN_NAME</term>
        ///     <description>The operator's first name</description>
        ///   </item>
        ///   <item>
        ///     <term>SURNAME</term>
        ///     <description>The operator's last name</description>
        ///   </item>
        ///   <item>
        ///     <term>EMAILADDRESS</term>
        ///     <description>Operator's email address</description>
        ///   </item>
        ///   <item>
        ///     <term>EXTERNAL_USER_ID</term>
        ///     <description>Operator's external user id that links back to
        ///     the Partner Api if applicable</description>
        ///   </item>
        ///   <item>
        ///     <term>INACTIVE</term>
        ///     <description>1 : User inactive | 0 : User active</description>
        ///   </item>
        ///   <item>
        ///     <term>IS_ADMINISTRATOR</term>
        ///     <description>1 : User is an administrator | 0 : User is a
        ///     user</description>
        ///   </item>
        ///   <item>
        ///     <term>USEAPPBOOK</term>
        ///     <description>1 : True | 0 : False</description>
        ///   </item>
        ///   <item>
        ///     <term>USER_TYPE</term>
        ///     1 :Optometrist
        ///     <para>
        ///       2 : Optical Dispenser
        ///     </para>
        ///     <para>
        ///       3 : Director
        ///     </para>
        ///     <para>
        ///       4 : Practice Manager
        ///     </para>
        ///     <para>
        ///       5 : Manager
        ///     </para>
        ///     <para>
        ///       6 : Admin
        ///     </para>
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
        /// - Created (201)
        /// </para>
        /// <para>
        /// - BadRequest (400)
        /// </para>
        /// <para>
        /// - Conflict (409)
        /// </para>
        /// </remarks>
        /// </summary>
        #endregion
        #region Example

        /// <summary>
        /// <remarks>
        /// Example URL: https://www.mywebapisite.example/api/User
        /// <para>
        /// Content-Type: application/x-www-form-urlencoded
        /// </para>
        /// <para>
        /// Body:
        /// </para>
        /// <para>
        ///   IDENTIFIER=AM1
        /// </para>
        /// <para>
        ///   USERNAME=A.Manager
        /// </para>
        /// <para>
        ///   PASSWORD=amanager
        /// </para>
        /// <para>
        ///   GIVEN_NAME=A
        /// </para>
        /// <para>
        ///   SURNAME=Manager
        /// </para>
        /// <para>
        ///   EMAILADDRESS=
        /// </para>
        /// <para>
        ///   EXTERNAL_USER_ID=
        /// </para>
        /// <para>
        ///   INACTIVE=0
        /// </para>
        /// <para>
        ///   IS_ADMINISTRATOR=0
        /// </para>
        /// <para>
        ///   USEAPPBOOK=0
        /// </para>
        /// <para>
        ///   USER_TYPE=5
        /// </para>
        /// <para>
        /// Response:
        /// </para>
        /// <para>
        /// - Created (201)
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>ID</term>
        ///     <description>The new row ID (primary key) of the newly added
        ///     patient</description>
        ///     </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        /// <summary>
        /// <remarks>
        /// Updates an existing user in the USERS table. Will authenticate with
        /// basic authentication, using the access token provided as login
        /// details.
        /// <para>
        /// Assumptions:
        /// </para>
        /// <para>
        ///   WHERE NOT EXISTS (SELECT * FROM AUTH_CONFIG WHERE PARM_NAME =
        ///   'ENFORCE_TREATMENT_AUTHORISATION' AND
        ///   UPPER(PARM_VALUE) :: TEXT LIKE 'Y%' :: TEXT);
        /// </para>
        /// </remarks>
        /// </summary>
        /// <param name="key">
        /// The primary key ID of the user selected for modification.
        /// </param>
        /// <param name="delta">
        /// <remarks>
        /// <para>
        /// Contains all the values of a the modified operator for the
        /// following properties, all Other properties will be ignored:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>PASSWORD</term>
        ///     <description>The operator's password, this is encrypted
        ///     before storing in the database</description>
        ///   </item>
        ///   <item>
        ///     <term>GIVEN_NAME</term>
        ///     <description>The operator's first name</description>
        ///   </item>
        ///   <item>
        ///     <term>SURNAME</term>
        ///     <description>The operator's last name</description>
        ///   </item>
        ///   <item>
        ///     <term>EMAILADDRESS</term>
        ///     <description>Operator's email address</description>
        ///   </item>
        ///   <item>
        ///     <term>EXTERNAL_USER_ID</term>
        ///     <description>Operator's external user id that links back to
        ///     the Partner Api if applicable</description>
        ///   </item>
        ///   <item>
        ///     <term>INACTIVE</term>
        ///     <description>1 : User inactive | 0 : User active</description>
        ///   </item>
        ///   <item>
        ///     <term>IS_ADMINISTRATOR</term>
        ///     <description>1 : User is an administrator | 0 : User is a
        ///     user</description>
        ///   </item>
        ///   <item>
        ///     <term>USEAPPBOOK</term>
        ///     <description>1 : True | 0 : False</description>
        ///   </item>
        ///   <item>
        ///     <term>USER_TYPE</term>
        ///     <description>1 : Optometrist | 2 : Optical Dispenser | 3 :
        ///     Director | 4 : Practice Manager | 5 : Manager | 6 :
        ///     Admin</description>
        ///   </item>
        /// </list>
        /// </remarks>
        /// </param>
        /// <returns>
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns a NoContent status code if updated
        ///     successfully</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns a BadRequest status code if
        ///     the Request contains invalid or missing values, or an empty
        ///     body</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns a Unauthorized status code if
        ///     the Request does not contain any Authorization, if the email
        ///     and password are incorrect, if the long term access key is
        ///     'Disabled, the 'UserType' has not been set'</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns a NotFound status code if the 'key' is
        ///     not found</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns a Locked status code if the record is
        ///     locked under 'USER_EDITED'</description>
        ///     </item>
        /// </list>
        /// </returns>
        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<UserModel> delta)
        {
            return (await ProcessRequest(key, delta, null, HttpMethodType.Patch)
                .ConfigureAwait(false));
        }
        #region Endpoint

        /// <summary>
        /// <remarks>
        /// Endpoint: BaseUrl + /User/{key}
        /// </remarks>
        /// </summary>
        #endregion
        #region Request

        /// <summary>
        /// <remarks>
        /// Request Type: PATCH
        /// <para>
        /// Headers:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>Content-Type</term>
        ///     <description>Application/Json</description>
        ///   </item>
        ///   <item>
        ///     <term>OData-Version</term>
        ///     <description>4.0</description>
        ///   </item>
        ///   <item>
        ///     <term>Accept</term>
        ///     <description>Application/Json</description>
        ///   </item>
        ///   <item>
        ///     <term>Authorization</term>
        ///     <description>Basic 'User's Long Term Key'</description>
        ///     </item>
        /// </list>
        /// <para>
        /// JSON:
        /// </para>
        /// <list type="table">
        ///   <listheader>
        ///     <term>Key</term>
        ///     <description>Value</description>
        ///   </listheader>
        ///   <item>
        ///     <term>GIVEN_NAME</term>
        ///     <description>The operator's first name</description>
        ///   </item>
        ///   <item>
        ///     <term>SURNAME</term>
        ///     <description>The operator's last name</description>
        ///   </item>
        ///   <item>
        ///     <term>EMAILADDRESS</term>
        ///     <description>Operator's email address</description>
        ///   </item>
        ///   <item>
        ///     <term>EXTERNAL_USER_ID</term>
        ///     <description>Operator's external user id that links back to
        ///     the Partner Api if applicable</description>
        ///   </item>
        ///   <item>
        ///     <term>INACTIVE</term>
        ///     <description>1 : User inactive | 0 : User active</description>
        ///   </item>
        ///   <item>
        ///     <term>IS_ADMINISTRATOR</term>
        ///     <description>1 : User is an administrator | 0 : User is a
        ///     user</description>
        ///   </item>
        ///   <item>
        ///     <term>PASSWORD</term>
        ///     <description>The operator's password, this is encrypted
        ///     before storing in the database</description>
        ///   </item>
        ///   <item>
        ///     <term>USEAPPBOOK</term>
        ///     <description>1 : True | 0 : False</description>
        ///   </item>
        ///   <item>
        ///     <term>USER_TYPE</term>
        ///     <description>1 : Optometrist | 2 : Optical Dispenser | 3 :
        ///     Director | 4 : Practice Manager | 5 : Manager | 6 :
        ///     Admin</description>
        /// </item>
        /// </list>
        /// </remarks>
        /// </summary>
        #endregion
        #region Response

        /// <summary>
        /// <remarks>
        /// Response: HTTP status code
        /// <para>
        /// - NoContent (204)
        /// </para>
        /// <para>
        /// - BadRequest (400)
        /// </para>
        /// <para>
        /// - NotFound (404)
        /// </para>
        /// <para>
        /// - Locked (423)
        /// </para>
        /// </remarks>
        /// </summary>
        #endregion
        #region Example

        /// <summary>
        /// <remarks>
        /// Example URL:
        /// https://www.mywebapisite.example/api/User/81
        /// <para>
        /// Content-Type: application/json
        /// </para>
        /// <para>
        /// OData-Version: 4.0
        /// </para>
        /// <para>
        ///  {
        /// </para>
        /// <para>
        ///    "GIVEN_NAME": "Alan",
        /// </para>
        /// <para>
        ///    "SURNAME": "Operatives",
        /// </para>
        /// <para>
        ///    "EMAILADDRESS": "",
        /// </para>
        /// <para>
        ///    "EXTERNAL_USER_ID": "13",
        /// </para>
        /// <para>
        ///    "INACTIVE": 0,
        /// </para>
        /// <para>
        ///    "IS_ADMINISTRATOR": 0,
        /// </para>
        /// <para>
        ///    "PASSWORD": "newpassword",
        /// </para>
        /// <para>
        ///    "USEAPPBOOK": 0,
        /// </para>
        /// <para>
        ///    "USER_TYPE": 6
        /// </para>
        /// <para>
        ///  }
        /// </para>
        /// <para>
        /// Response:
        /// </para>
        /// <para>
        /// - NoContent (204)
        /// </para>
        /// </remarks>
        /// </summary>
        #endregion
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<UserModel> delta,
            UserModel model, HttpMethodType method)
        {
            AuthenticateUser(ModuleCode: "055", Method: method); // Module 055 : User
            // Used as-is for POST. PATCH replaces it with the tracked row from FindAsync.
            USER user = new USER();
            switch (method)
            {
                case HttpMethodType.Post:
                    if (RequestIsInvalid(model))
                    {
                        throw (ODataErrorException(HttpStatusCode.BadRequest,
                            error.Code, error.Message));
                    }
                    if (!ModelIsValid((model), null, method: method))
                    {
                        throw (ODataErrorException(HttpStatusCode.BadRequest,
                            error.Code, error.Message));
                    }
                    // Password encryption and the default flags are applied before the transaction
                    // opens. Only the database work runs inside it.
                    Transfer(model, user, Method: method);
                    // POST saves inside its own transaction because the user needs its ID before
                    // its access rows can be updated. Both saves commit together or roll back
                    // together.
                    using (var dbTransaction = db.Database.BeginTransaction())
                    {
                        try
                        {
                            db.USERS.Add(user);
                            // This first save assigns user.ID, and the USERACCESS query below
                            // filters by that ID, so it must come after this save. The code adds
                            // no USERACCESS rows itself; the loop only updates rows already
                            // present for the new ID.
                            await db
                                .SaveChangesAsync()
                                .ConfigureAwait(false);

                            // The templates for this USER_TYPE are loaded into memory once and
                            // matched by SCREENCODE inside the loop, not queried once per row.
                            var templates = db.USER_ACCESS_TEMPLATES
                                .Where(uat => uat.USER_TYPE == model.USER_TYPE)
                                .ToList();

                            // ToList reads all the rows before any are changed, so the loop never
                            // changes rows of a query it is still reading.
                            foreach (USERACCESS access in db.USERACCESSes.Where(ua => ua.USERID == user.ID).ToList())
                            {
                                var template = templates.FirstOrDefault(uat => uat.SCREENCODE == access.SCREENCODE);

                                access.DATE_ADDED = GetLanlazoAddEditDate();
                                access.USER_ADDED = Username;
                                access.ACCESS = template.ACCESS;
                            }

                            db.SaveChanges();
                            dbTransaction.Commit();
                        }
                        catch (DbEntityValidationException ex)
                        {
                            // Exceptions are not rethrown. The message is kept in error, the
                            // transaction rolls back, and the result below is built from that
                            // state.
                            error = ErrorGeneratorLocal
                            .AppendDbValidationException(ex);
                            dbTransaction.Rollback();
                        }
                        catch (Exception ex)
                        {
                            error = ErrorGeneratorLocal
                            .AppendDbSaveException(ex);
                            dbTransaction.Rollback();
                        }
                    }
                    // POST returns here. The shared SaveChangesAsync at the end is reached only by
                    // PATCH.
                    return (GetActionResult(user.ID, method));
                // This controller has no PUT action, so PATCH is the only update path.
                case HttpMethodType.Patch:
                    if (RequestIsInvalid(delta))
                    {
                        throw (ODataErrorException(HttpStatusCode.BadRequest,
                            error.Code, error.Message));
                    }
                    db.Configuration.LazyLoadingEnabled = true;
                    user = await db.USERS.FindAsync(key)
                        .ConfigureAwait(false);
                    if (user == null)
                    {
                        return NotFound();
                    }
                    // A locked user record stops the update before any change is applied.
                    await CheckRecordIsLockedAsync(TableName: "USERS",
                        TableKey: key).ConfigureAwait(false);
                    // Transform fills PASSWORD with the stored encrypted value. When PASSWORD
                    // isn't sent, the required-field check still passes, and Transfer leaves the
                    // stored value alone instead of encrypting it a second time.
                    model = Transform(user);
                    delta.Patch(model);
                    if (!ModelIsValid((model), delta?.GetChangedPropertyNames(),
                        method))
                    {
                        throw (ODataErrorException(HttpStatusCode.BadRequest,
                            error.Code, error.Message));
                    }
                    // The changed-property list is passed so the password is re-encrypted only
                    // when the request actually sent one.
                    Transfer(model, user, method,
                        delta?.GetChangedPropertyNames());
                    break;
            }
            return (await SaveChangesAsync(key, user, method)
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Uniqueness of IDENTIFIER and USERNAME is checked only on POST, because PATCH never
        /// writes either field. Each group short-circuits, so error holds the first problem found.
        /// </summary>
        private bool ModelIsValid(UserModel model,
            IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            if (method.Equals(HttpMethodType.Post))
            {
                if (ValueIsMissing("IDENTIFIER", model.IDENTIFIER,
                    changedPropertyNames)
                    || ValueExists("IDENTIFIER", db.USERS.Any(u
                    => u.IDENTIFIER.Equals(model.IDENTIFIER.Trim())),
                    changedPropertyNames)
                    || ValueIsMissing("USERNAME", model.USERNAME,
                    changedPropertyNames)
                    || ValueExists("USERNAME", db.USERS.Any(u
                    => u.USERNAME.Equals(model.USERNAME.Trim())),
                    changedPropertyNames))
                {
                    return (false);
                }
            }
            if (ValueIsMissing("GIVEN_NAME", model.GIVEN_NAME, changedPropertyNames)
                || ValueIsMissing("SURNAME", model.SURNAME, changedPropertyNames)
                || ValueIsMissing("USER_TYPE", (long?)model.USER_TYPE, changedPropertyNames)
                || ValueIsMissing("SURNAME", model.SURNAME, changedPropertyNames)
                || ValueIsMissing("PASSWORD", model.PASSWORD, changedPropertyNames))
            {
                return (false);
            }
            // USER_TYPE must be a type that GetUserTypes returns. An unknown value gives an empty
            // result and fails.
            using (var controller = new StaticReferenceIdController { RequestContext = RequestContext })
            {
                if (ValueIsNotAllowed("USER_TYPE",
                    controller
                    .GetUserTypes(model.USER_TYPE).Any(), changedPropertyNames))
                {
                    return (false);
                }
            }
            return (true);
        }

        private UserModel Transform(USER user)
        {
            // Null INACTIVE, ROAMING_USER and USEAPPBOOK become their type's default in the model.
            // EMAILADDRESS maps to EMAIL_ADDRESS, and ROAMING_USER to IS_ROAMING_USER.
            var model = new UserModel
            {
                ID = user.ID,
                IDENTIFIER = user.IDENTIFIER,
                EMAIL_ADDRESS = user.EMAILADDRESS,
                EXTERNAL_USER_ID = user.EXTERNAL_USER_ID,
                GIVEN_NAME = user.GIVEN_NAME,
                INACTIVE = user.INACTIVE.GetValueOrDefault(),
                IS_ADMINISTRATOR = user.IS_ADMINISTRATOR,
                IS_ROAMING_USER = user.ROAMING_USER.GetValueOrDefault(),
                PASSWORD = user.PASSWORD,
                SURNAME = user.SURNAME,
                USER_TYPE = (int)user.USER_TYPE,
                USE_APPBOOK = user.USEAPPBOOK.GetValueOrDefault()
            };
            return (model);
        }

        /// <summary>
        /// ChangedPropertyNames may be left null only for POST. The PATCH branch calls Contains on
        /// it.
        /// </summary>
        private void Transfer(UserModel model, USER user, HttpMethodType Method,
            IEnumerable<string> ChangedPropertyNames = null)
        {
            // Changing this key or salt affects only passwords written from then on. Stored
            // passwords keep the encryption they were saved with.
            Common.Utils.Encryption Encryption =
                new Common.Utils.Encryption("<encryption-key>", "<encryption-salt>");
            if (Method.Equals(HttpMethodType.Post))
            {
                user.DATE_ADDED = GetLanlazoAddEditDate();
                user.USER_ADDED = Username;
                user.USER_EDITED = null;
                user.DATE_EDITED = null;
                user.IDENTIFIER = model.IDENTIFIER;
                user.USERNAME = model.USERNAME;
                // UserModel has none of these preferences. New users start with template 0 and
                // every flag off, and PATCH leaves them as stored.
                user.DEFAULT_EXAM_TEMPLATE = 0;
                user.EMAILSMTPAUTH = false;
                user.EMAILNOSSL = false;
                user.EMAILSTARTTLS = false;
                user.SUP_UPD_PAT_OPTOM = false;
                user.PATIENT_SEARCH_ALL_BRANCH = false;
                user.PATIENT_SEARCH_SUPPRESS_INACTIVE_PATIENTS = false;
                user.USER_DISPLAY_FAVOURITES = false;
                user.USER_SUPPRESS_INACTIVE_STOCK = false;
                user.USER_INCLUDE_ZERO_LEVEL_ITEMS = false;
                user.PROMPT_CONSULT_INVOICE = false;
                user.NOAPPDUPS = false;
                user.BUPA_LAB_USER = false;
                user.ROAMING_USER = false;
                user.SUPPRESS_OBSOLETE_FRAMES = false;
                user.SUPPRESS_ZERO_LEVEL_FRAMES = false;
                user.SHOW_FAVOURITE_FRAMES_ONLY = false;
                user.SUPPRESS_OBSOLETE_SUNGLASSES = false;
                user.SUPPRESS_ZERO_LEVEL_SUNGLASSES = false;
                user.SHOW_FAVOURITE_SUNGLASSES_ONLY = false;
                user.SUPPRESS_INACTIVE_SPECLENS = false;
                user.SHOW_FAVOURITE_SPECLENS_ONLY = false;
                user.SUPPRESS_INACTIVE_CONTACTLENS = false;
                user.SHOW_FAVOURITE_CONTACTLENS_ONLY = false;
                user.SUPPRESS_INACTIVE_SOLUTIONS = false;
                user.SHOW_FAVOURITE_SOLUTIONS_ONLY = false;
                user.SUPPRESS_INACTIVE_ITEMS = false;
                user.SHOW_FAVOURITE_ITEMS_ONLY = false;
                user.SUPPRESS_INACTIVE_CTINTS = false;
                user.SUPPRESS_INACTIVE_STINTS = false;
                user.SUPPRESS_INACTIVE_ADDONS = false;
                user.SHOW_FAVOURITE_SPEC_TINT_ONLY = false;
                user.SHOW_FAVOURITE_SPEC_ADDON_ONLY = false;
                user.SHOW_FAVOURITE_CONT_TINT_ONLY = false;
                // POST always encrypts the password it was given. PATCH does so only when PASSWORD
                // was sent.
                user.PASSWORD = Encryption.Encrypt(model.PASSWORD);
            }
            else // PATCH
            {
                // PATCH stamps DATE_EDITED from local DateTime.Now formatted with milliseconds,
                // not from GetLanlazoAddEditDate as POST does.
                user.DATE_EDITED = Common.Utils.Formats.FormatDate(DateTime.Now,
                    Common.Utils.Formats.DateWithMilliseconds);
                user.USER_EDITED = Username;
                if (ChangedPropertyNames.Contains("PASSWORD"))
                {
                    user.PASSWORD = Encryption.Encrypt(model.PASSWORD);
                }
            }
            user.GIVEN_NAME = model.GIVEN_NAME.Trim();
            user.SURNAME = model.SURNAME.Trim();
            // Must follow the two trims, so " Alan " and "Operatives" give "Alan Operatives".
            user.FULL_NAME = user.GIVEN_NAME + " " + user.SURNAME;
            user.EMAILADDRESS = model.EMAIL_ADDRESS;
            user.EXTERNAL_USER_ID = model.EXTERNAL_USER_ID;
            user.INACTIVE = model.INACTIVE;
            user.IS_ADMINISTRATOR = model.IS_ADMINISTRATOR;
            user.USEAPPBOOK = model.USE_APPBOOK;
            // USER_TYPE can change on PATCH, but access rows are set from the templates only on
            // POST. Changing the type later leaves USERACCESS as it was.
            user.USER_TYPE = model.USER_TYPE;
        }

        internal override bool ResourceExists(long key)
        {
            return (db.USERS.Any(e => e.ID == key));
        }

        /// <summary>
        /// Casts to USER, so any other record type throws InvalidCastException.
        /// </summary>
        internal override long GetRecordId(object record)
        {
            return (((USER)record).ID);
        }
    }
}
