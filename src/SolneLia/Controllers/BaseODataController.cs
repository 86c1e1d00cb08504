/*
 * Provides the shared base for the OData controllers: one database context per controller
 * instance, user authentication against stored access records, record-lock checks, tax arithmetic,
 * field validators, and a list of column-level changes for modified entities. Validators and the
 * save helper do not throw; they store an error in the shared `error` field and return a flag, and
 * `GetActionResult` turns that stored error into a 400 response. A typical write action first
 * calls `AuthenticateUser`, then the validators, then `SaveChangesAsync`. Subclasses override
 * `ResourceExists` and `GetRecordId` so the save path can report a missing record and return the
 * saved ID.
 */
#region

using Common.ErrorHandling;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.OData;
using Common.Utils;
using Common.Utils.Http;
#endregion

namespace SolneLia.Controllers
{
    public class BaseODataController : ODataController
    {
        /// <summary>
        /// Spaces are removed from this title before it is used to find the API_INFO row. The three
        /// version parts below are written to that row and compared with it.
        /// </summary>
        private const string InformationTitle = "Lanlazo Touch API";
        private const short ApiVersionMajor = 2;
        private const short ApiVersionMinor = 12;
        private const short ApiVersionPatch = 19;

        /// <summary>
        /// Holds the latest validation or save error. Each validator overwrites it, and
        /// GetActionResult throws it as a 400 response if it is set.
        /// </summary>
        internal ErrorMessageLocal error;
        internal string Username { get; set; }
        internal string Password { get; set; }
        /// <summary>
        /// Each controller instance opens its own context through GetNewConnection when it is
        /// constructed, so every helper in this class works on the same change tracker.
        /// </summary>
        internal readonly LanlazoTouchEntities db = GetNewConnection();
        /// <summary>
        /// Cached fraction (10% is stored as 0.10), loaded once per controller instance by the tax
        /// helpers.
        /// </summary>
        internal decimal? TaxRate { get; set; }

        #region Long running operations

        /// <summary>
        /// Fetch a new database connection
        /// </summary>
        /// <returns></returns>
        public static LanlazoTouchEntities GetNewConnection()
        {
            LanlazoTouchEntities db;

            string connString = ConfigurationManager.ConnectionStrings["LanlazoTouchEntities"].ConnectionString;

            // When the configured string carries the masked service-account password, the masked
            // part is replaced before the context is created.
            if (connString.Contains("user id=LanlazoApiService;password=******"))
            {
                connString = connString.Replace("password=******",
                    "password=<API_SERVICE_PASSWORD>");
            }

            db = new LanlazoTouchEntities(connString);

            // Dirty reads become the session default. CheckRecordIsLockedAsync switches away from
            // this level temporarily and then restores it.
            db.Database.ExecuteSqlCommand(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;");

            // The command timeout is changed only when the ExecutionTimeout setting parses as an
            // integer; otherwise the provider default stays.
            if (int.TryParse(ConfigurationManager.AppSettings["ExecutionTimeout"], out int executionTimeout))
            {
                db.Database.CommandTimeout = executionTimeout;
            }

            return db;
        }


        /// <summary>
        /// Fills Username, upper-cased, from the identity's NameClaimType, and Password from its
        /// RoleClaimType. AuthenticateUser compares these two values against the API_ACCESS row.
        /// </summary>
        internal void GetUserPrincipal()
        {
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)User.Identity;

            Username = claimsIdentity.NameClaimType.ToUpper();

            Password = claimsIdentity.RoleClaimType;
        }

        /// <summary>
        /// Only a null model counts as invalid. The error is stored and the caller is expected to
        /// throw it.
        /// </summary>
        internal bool RequestIsInvalid(object model)
        {
            if (model == null)
            {
                error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.InvalidRequest());
                return true;
            }

            return false;
        }
        /// <summary>
        /// Base default for the save path. Because it returns false, a concurrency failure in
        /// SaveChangesAsync becomes 404 unless a subclass overrides this.
        /// </summary>
        internal virtual bool ResourceExists(long key)
        {
            return false;
        }

        internal virtual long GetRecordId(object record)
        {
            return 0;
        }

        #region Return custom Odata Error Response

        /// <summary>
        /// Builds the exception but does not throw it; every caller writes "throw" itself.
        /// </summary>
        internal HttpResponseException ODataErrorException(HttpStatusCode httpStatus, ErrorMessage error)
        {
            return ODataErrorException(httpStatus, error.Code, error.Message);
        }
        internal HttpResponseException ODataErrorException(HttpStatusCode httpStatus, string code, string message)
        {
            return new HttpResponseException(Request.CreateErrorResponse(httpStatus, new ODataError { ErrorCode = code, Message = message }));
        }

        #endregion

        #endregion

        #region Authentication and Authorization
        /// <summary>
        /// Checks run in this order: no user, unknown username (case-insensitive match), password
        /// mismatch after decrypting the stored value, then disabled account. Each failure throws
        /// 401. Module code "000" skips the per-resource permission check, and the method then
        /// returns null instead of an access-list row.
        /// </summary>
        internal API_ACCESS_LIST AuthenticateUser(string ModuleCode, HttpMethodType Method)
        {
            if (User == null)
            {
                throw ODataErrorException(HttpStatusCode.Unauthorized, ErrorGenerator.MissingCredentials().Code, ErrorGenerator.MissingCredentials().Message);
            }

            GetUserPrincipal();

            API_ACCESS access = db.API_ACCESS.FirstOrDefault(p => p.USERNAME.Equals(Username, StringComparison.InvariantCultureIgnoreCase));

            #region Credential check

            if (access == null)
            {
                throw ODataErrorException(HttpStatusCode.Unauthorized, ErrorGenerator.InvalidCredentials((byte)ApiType.Security).Code, ErrorGenerator.InvalidCredentials((byte)ApiType.Security).Message);
            }

            string key = new Encryption("<ENCRYPTION_PASSWORD>", "<ENCRYPTION_SALT>").Decrypt(access.PASSWORD);

            if (key != Password)
            {
                throw ODataErrorException(HttpStatusCode.Unauthorized, ErrorGenerator.InvalidCredentials((byte)ApiType.Security).Code, ErrorGenerator.InvalidCredentials((byte)ApiType.Security).Message);
            }

            if (access.ENABLED == false)
            {
                throw ODataErrorException(HttpStatusCode.Unauthorized, ErrorGenerator.UserDisabled().Code, ErrorGenerator.UserDisabled().Message);
            }

            #endregion

            API_ACCESS_LIST access_list = null;

            if (!ModuleCode.Equals("000"))
            {
                #region User permission check

                // A null USERNAME_ID is treated as 0, so such rows never match a real access ID.
                access_list = db.API_ACCESS_LIST.FirstOrDefault(al => (al.USERNAME_ID ?? 0).Equals(access.ID) && al.RESOURCE_CODE.Equals(ModuleCode));

                // The row for this resource must allow the requested method: Read needs SET_READ,
                // Create needs SET_CREATE, and Update needs SET_UPDATE. A missing row fails in the
                // same way.
                if (access_list == null || !(Method == HttpMethodType.Read && access_list.SET_READ
                    || (Method == HttpMethodType.Create && access_list.SET_CREATE)
                    || (Method == HttpMethodType.Delete && access_list.SET_UPDATE)
                    || (Method == HttpMethodType.Update && access_list.SET_UPDATE))
                    )
                {
                    error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.UserPermissions());

                    throw ODataErrorException(HttpStatusCode.Unauthorized, error.Code, error.Message);
                }

                #endregion
            }

            #region Update VersionInfo

            // Stamps the running version into API_INFO when the stored one differs. Any failure
            // here is swallowed, so authentication still succeeds.
            try
            {
                string informationTitle = InformationTitle.RemoveSpaces();

                API_INFO apiInfo = db.API_INFO.FirstOrDefault(ai => ai.NAME.Equals(informationTitle));

                if (apiInfo != null && !IsCurrentVersion(apiInfo.API_VERSION))
                {
                    apiInfo.DATE_EDITED = GetLanlazoAddEditDate();
                    apiInfo.USER_EDITED = "...";
                    apiInfo.API_VERSION = string.Format("{0}.{1}.{2}", ApiVersionMajor,
                        ApiVersionMinor,
                        ApiVersionPatch);

                    // SaveChanges runs on the shared context, so anything already tracked at this
                    // point is saved along with the version row.
                    db.SaveChanges();
                }
            }
            catch
            {
                // If the above throws an error, proceed as normal and surface the error later
            }

            #endregion

            return access_list;
        }

        /// <summary>
        /// Packs major.minor.patch into one integer as major×1,000,000 + minor×1,000 + patch. For
        /// example, "2.12.19" becomes 2,012,019 and matches the constants. Blank text, a part count
        /// other than three, or any part that does not parse as a short returns false, which makes
        /// the caller rewrite the version.
        /// </summary>
        private static bool IsCurrentVersion(string version)
        {
            #region Validate

            if (string.IsNullOrWhiteSpace(version)) { return false; }

            string[] versionParts = version.Split('.');

            if (versionParts.Length != 3) { return false; }

            #endregion

            #region Calculate current version integer

            int currentVersionInteger = 0;

            if (short.TryParse(versionParts[0], out short versionPart))
            {
                currentVersionInteger += versionPart * 1000000;
            }
            else
            {
                return false;
            }

            if (short.TryParse(versionParts[1], out versionPart))
            {
                currentVersionInteger += versionPart * 1000;
            }
            else
            {
                return false;
            }

            if (short.TryParse(versionParts[2], out versionPart))
            {
                currentVersionInteger += versionPart;
            }
            else
            {
                return false;
            }
            #endregion

            #region Compare to current integer

            return currentVersionInteger.Equals((ApiVersionMajor * 1000000)
                        + (ApiVersionMinor * 1000)
                        + ApiVersionPatch);

            #endregion
        }

        internal static DateTime GetLanlazoAddEditDate()
        {
            // Takes local server time and passes it through the shared millisecond date format.
            return Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds tax on top of a net amount. With TAXRATE 10 the rate is 0.10, so a value of 100
        /// gives 10. A null TAXRATE gives a rate of 0. FirstAsync throws if SYSTEMSETTINGS is
        /// empty.
        /// </summary>
        internal async Task<decimal> CalculateTaxAmountWithRate(decimal value)
        {
            if (!TaxRate.HasValue)
            {
                SYSTEMSETTING systemSettings = await db.SYSTEMSETTINGS.FirstAsync().ConfigureAwait(false);

                TaxRate = (decimal)(systemSettings.TAXRATE ?? 0) * 0.01m;
            }

            return value * TaxRate.Value;
        }

        /// <summary>
        /// Extracts the tax already contained in a gross amount: value − value / (1 + rate). With a
        /// rate of 0.10, 110 − 110/1.1 gives 10. The rate is loaded and cached the same way as in
        /// CalculateTaxAmountWithRate.
        /// </summary>
        internal async Task<decimal> CalculateTaxAmountFromValue(decimal value)
        {
            if (!TaxRate.HasValue)
            {
                SYSTEMSETTING systemSettings = await db.SYSTEMSETTINGS.FirstAsync().ConfigureAwait(false);

                TaxRate = (decimal)(systemSettings.TAXRATE ?? 0) * 0.01m;
            }

            return value - value / (1 + TaxRate.Value);
        }

        /// <summary>
        /// A stored error takes precedence and throws 400. Otherwise Create returns 201 and every
        /// other method returns 202, each with the ID narrowed to int.
        /// </summary>
        internal IHttpActionResult GetActionResult(long id, HttpMethodType method)
        {
            if (error != null)
            {
                throw ODataErrorException(System.Net.HttpStatusCode.BadRequest, error.Code, error.Message);
            }
            else
            {
                if (method == HttpMethodType.Create)
                {
                    return Content(HttpStatusCode.Created, new Result { ID = (int)id });
                }
                else
                {
                    return Content(HttpStatusCode.Accepted, new Result { ID = (int)id });
                }
            }
        }

        /// <summary>
        /// Save failures are not rethrown. They are recorded in `error`, which GetActionResult then
        /// throws as 400. The one exception is a concurrency failure on a record that no longer
        /// exists, which returns 404.
        /// </summary>
        internal async Task<IHttpActionResult> SaveChangesAsync(long key, object record, HttpMethodType method)
        {
            try
            {
                await db.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (DbUpdateConcurrencyException ex)
            {
                if (!ResourceExists(key))
                {
                    return NotFound();
                }

                error = ErrorGeneratorLocal.AppendDbSaveException(ex);
            }
            catch (DbEntityValidationException ex)
            {
                error = ErrorGeneratorLocal.AppendDbValidationException(ex);
            }
            catch (Exception ex)
            {
                error = ErrorGeneratorLocal.AppendDbSaveException(ex);
            }

            return GetActionResult(GetRecordId(record), method);
        }
        internal async Task CheckRecordIsLockedAsync(string TableName, long TableKey)
        {
            await CheckRecordIsLockedAsync(TableName, TableKey, null).ConfigureAwait(false);
        }
        internal async Task CheckRecordIsLockedAsync(string TableName, long TableKey, string resourceName)
        {
            // A key of 0 skips the check entirely.
            if (!TableKey.Equals(0))
            {
                // First get the count of the unlocked rows
                int unlockedCount = await db.Database.SqlQuery<int>($@"SET TRANSACTION ISOLATION LEVEL READ COMMITTED; SELECT count(*) FROM {TableName} t1 WITH(NOLOCK) JOIN {TableName} t2 WITH(READPAST) on t1.ID = t2.ID AND t1.ID = @p0", TableKey).SingleAsync().ConfigureAwait(false);

                // Now reset the transaction isolation level
                await db.Database.ExecuteSqlCommandAsync(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;").ConfigureAwait(false);
                // If the count is zero then the row is locked, throw an error
                if (unlockedCount.Equals(0))
                {
                    // Returns 409 with code "300". When a resourceName is given, it is added to
                    // the message.
                    throw ODataErrorException(HttpStatusCode.Conflict, "300", $@"The {(string.IsNullOrWhiteSpace(resourceName) ? "" : resourceName + " ")}record is currently locked for editing!");
                }
            }
        }
        #endregion

        #region Validators

        /// <summary>
        /// A changedPropertyNames of null means every field is checked; otherwise only fields
        /// present in the patch are checked. Whitespace and the text "0" both count as missing.
        /// </summary>
        internal bool ValueIsMissing(string field, string value, string item, IEnumerable<string> changedPropertyNames)
        {
            if ((changedPropertyNames == null || changedPropertyNames.Contains(field)) && (string.IsNullOrWhiteSpace(value) || value.Equals("0")))
            {
                error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsMissing(field, item));
                return true;
            }

            return false;
        }
        internal bool ValueIsMissing(string field, string value, IEnumerable<string> changedPropertyNames)
        {
            return ValueIsMissing(field, value, null, changedPropertyNames);
        }
        internal bool ValueIsMissing(string field, long? value, string item, IEnumerable<string> changedPropertyNames)
        {
            // The number is converted to text, so a value of 0 becomes "0" and counts as missing,
            // the same as null.
            return ValueIsMissing(field, value.HasValue ? value.Value.ToString() : null, item, changedPropertyNames);
        }
        internal bool ValueIsMissing(string field, long? value, IEnumerable<string> changedPropertyNames)
        {
            return ValueIsMissing(field, value, null, changedPropertyNames);
        }
        internal bool ValueIsMissing(string attributeName, long? attributeValue)
        {
            return ValueIsMissing(attributeName, attributeValue, null, null);
        }
        internal bool ValueIsMissing(string attributeName, string attributeValue)
        {
            return ValueIsMissing(attributeName, attributeValue, null, null);
        }
        internal bool ValueIsMissing(string field, long? value, string item)
        {
            return ValueIsMissing(field, value, item, null);
        }

        internal bool ValueIsNotFound(string field, object value, bool exists, string expand, IEnumerable<string> changedPropertyNames)
        {
            #region Validate

            // ErrorGenerator makes the decision and supplies the error through the out variable.
            // That variable hides the field, so the assignment below uses this.error.
            if (!ErrorGenerator.ValueIsNotFound(field, value, exists, expand, changedPropertyNames, out ErrorMessage error)) { return false; }

            #endregion

            this.error = ErrorGeneratorLocal.GetErrorFromBase(error); return true;
        }

        internal bool ValueIsNotFound(string attributeName, bool attributeValueExists)
        {
            return ValueIsNotFound(attributeName, null, attributeValueExists, null);
        }
        internal bool ValueIsNotFound(string field, object value, bool exists)
        {
            return ValueIsNotFound(field, value, exists, null, null);
        }
        internal bool ValueIsNotFound(string field, bool exists, IEnumerable<string> changedPropertyNames)
        {
            return ValueIsNotFound(field, null, exists, changedPropertyNames);
        }
        internal bool ValueIsNotFound(string field, object value, bool exists, IEnumerable<string> changedPropertyNames)
        {
            return ValueIsNotFound(field, value, exists, null, changedPropertyNames);
        }

        internal bool ValueIsNotAllowed(string field, object value, bool condition, IEnumerable<string> changedPropertyNames)
        {
            // Fails when the condition is false for a field that is in scope.
            if ((changedPropertyNames == null || changedPropertyNames.Contains(field)) && !condition)
            {
                error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsNotAllowed(field, value));
                return true;
            }

            return false;
        }
        internal bool ValueIsNotAllowed(string field, bool condition, IEnumerable<string> changedPropertyNames)
        {
            return ValueIsNotAllowed(field, null, condition, changedPropertyNames);
        }
        internal bool ValueIsNotAllowed(string field, object value, bool condition)
        {
            return ValueIsNotAllowed(field, value, condition, null);
        }
        internal bool ValueIsNotAllowed(string field, bool condition)
        {
            return ValueIsNotAllowed(field, null, condition, null);
        }
        internal bool ValueIsTooLong(string field, string value, int length, IEnumerable<string> changedPropertyNames)
        {
            // A null value passes. Only text longer than the given length fails, so a 51-character
            // value against length 50 fails.
            if ((changedPropertyNames == null || changedPropertyNames.Contains(field)) && value != null && value.Length > length)
            {
                error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueIsTooLong(field, length));
                return true;
            }

            return false;
        }
        internal bool ValueExists(string field, bool exists)
        {
            return ValueExists(field, null, exists, null);
        }
        internal bool ValueExists(string field, bool exists, IEnumerable<string> changedPropertyNames)
        {
            return ValueExists(field, null, exists, changedPropertyNames);
        }
        internal bool ValueExists(string field, string entity, bool exists, IEnumerable<string> changedPropertyNames)
        {
            // Fails when a duplicate exists. An entity name, if given, is added to the error as
            // "in" plus that name.
            if ((changedPropertyNames == null || changedPropertyNames.Contains(field)) && exists)
            {
                error = ErrorGeneratorLocal.GetErrorFromBase(ErrorGenerator.ValueExists(field, string.IsNullOrWhiteSpace(entity) ? "" : "in " + entity));
                return true;
            }

            return false;
        }

        #endregion

        #region Property Changes

        internal List<PropertyChange> GetPropertyChanges()
        {
            // Only entries in the Modified state are examined; added and deleted entries are
            // ignored.
            List<DbEntityEntry> changes = db.ChangeTracker.Entries().Where(p => p.State.Equals(EntityState.Modified)).ToList();

            List<PropertyChange> propertyChanges = new List<PropertyChange>();

            foreach (DbEntityEntry change in changes)
            {
                string branchIdentifier = null;

                string itemJson = null;

                // The type test uses BaseType, so it matches only entities whose runtime type
                // derives directly from the listed class, such as EF change-tracking proxies.
                if (change.Entity.GetType().BaseType.Equals(typeof(SPECFRAME_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as SPECFRAME_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(CONTACTLENSES_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as CONTACTLENSES_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(SPECLENSES_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as SPECLENSES_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(CONTACTLENS_TINT_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as CONTACTLENS_TINT_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(SUNGLASS_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as SUNGLASS_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(SPECTACLELENS_ADDON_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as SPECTACLELENS_ADDON_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(SOLUTIONS_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as SOLUTIONS_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(ITEMS_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as ITEMS_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(SPECTACLELENS_TINT_BRANCH)))
                {
                    #region Branch identifier
                    branchIdentifier = (change.Entity as SPECTACLELENS_TINT_BRANCH).BRANCH_IDENTIFIER;
                    #endregion
                }
                else if (change.Entity.GetType().BaseType.Equals(typeof(SPECLENSADDON)))
                {
                    #region Health funds
                    // Info holds both health fund values, each in single quotes and separated by a
                    // comma, for example 'A','B'.
                    itemJson = "'" + (change.Entity as SPECLENSADDON).SINGLE_HEALTH_FUND + "','" + (change.Entity as SPECLENSADDON).MULTI_HEALTH_FUND + "'";
                    #endregion
                }

                #region Get Changed Properties

                foreach (string entry in change.OriginalValues.PropertyNames)
                {
                    // Audit and key columns are excluded from the change list.
                    if (!(new List<string> { "ID", "DATE_ADDED", "USER_ADDED", "DATE_EDITED", "USER_EDITED", "TIMESTMP" }).Contains(entry))
                    {
                        string originalValue = change.OriginalValues[entry]?.ToString();

                        string currentValue = change.CurrentValues[entry]?.ToString();

                        // Values are compared as strings, so two nulls count as unchanged, while
                        // null versus an empty string counts as a change.
                        if (originalValue != currentValue)
                        {
                            long? qoh = null;

                            // QOH is filled only for the QOH column and only when its new value
                            // parses as a long.
                            if (entry.Equals("QOH")
                                && long.TryParse(currentValue, out long longValue))
                            {
                                qoh = longValue;
                            }

                            propertyChanges.Add(new PropertyChange
                            {
                                ItemName = entry,

                                OriginalValue = originalValue,

                                CurrentValue = currentValue,

                                BranchIdentifier = branchIdentifier,

                                Info = itemJson,

                                QOH = qoh
                            });
                        }
                    }
                }

                #endregion
            }

            return propertyChanges;
        }

        #endregion
    }

    /// <summary>
    /// Describes one changed column of one modified entity, as produced by GetPropertyChanges.
    /// </summary>
    public class PropertyChange
    {
        public string ItemName { get; set; }

        public string OriginalValue { get; set; }

        public string CurrentValue { get; set; }

        public string BranchIdentifier { get; set; }

        public string Info { set; get; }

        public long? QOH { set; get; }
    }

    public class TransactionDescription
    {
        public string Description { get; set; }

        public string BranchIdentifier { set; get; }

        public long? QOH { set; get; }
    }
}
