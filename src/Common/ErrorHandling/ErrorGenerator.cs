/*
 * Static factories for the API's ErrorMessage values. Each call returns a new object with a fixed
 * code string and a message ending in "!". Codes 100–103 cover credentials and permissions;
 * 200–205 cover request content. The bool overload of ValueIsNotFound decides whether a missing
 * referenced value counts as an error, and can append extra text to the message.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common.ErrorHandling
{
    /// <summary>
    /// The shared API errors; each message names the field and what is wrong with it.
    /// </summary>
    public static class ErrorGenerator
    {
        public static ErrorMessage MissingCredentials()
        {
            return new ErrorMessage { Code = "100", Message = "Missing credentials: send a user name and password with Basic authentication!" };
        }

        public static ErrorMessage InvalidCredentials(byte apiType)
        {
            // The byte is cast to ApiType, so 1 gives "… for the security API!". A byte with no
            // enum name gives its number as text.
            return new ErrorMessage { Code = "101", Message = "Invalid user name or password for the " + ((ApiType)apiType).ToString().ToLower() + " API!" };
        }

        public static ErrorMessage UserDisabled()
        {
            return new ErrorMessage { Code = "102", Message = "The user is disabled!" };
        }

        public static ErrorMessage UserPermissions()
        {
            return new ErrorMessage { Code = "103", Message = "The user has no permission for this operation on this resource!" };
        }

        public static ErrorMessage InvalidRequest()
        {
            return new ErrorMessage { Code = "200", Message = "Invalid request: the request body is missing or cannot be read!" };
        }

        public static ErrorMessage ValueIsMissing(string field, string item)
        {
            return new ErrorMessage { Code = "201", Message = field + " is missing" + (string.IsNullOrWhiteSpace(item) ? "" : " for " + item) + "!" };
        }

        public static ErrorMessage ValueIsNotAllowed(string field)
        {
            return ValueIsNotAllowed(field, null);
        }

        public static ErrorMessage ValueIsNotAllowed(string field, object value)
        {
            // A null value gives "The value is not allowed for FIELD!".
            return new ErrorMessage { Code = "202", Message = (value == null ? "The value" : "The value '" + value + "'") + " is not allowed for " + field + "!" };
        }

        public static ErrorMessage ValueIsNotFound(string field, object value)
        {
            // For example, ("BRANCH_ID", 5) gives "BRANCH_ID '5' was not found!".
            return new ErrorMessage { Code = "203", Message = field + (value == null ? "" : " '" + value + "'") + " was not found!" };
        }

        public static bool ValueIsNotFound(string field, object value, bool exists, string expand, IEnumerable<string> changedPropertyNames, out ErrorMessage error)
        {
            error = null;

            // There is no error when the value exists, or when a list of changed properties is
            // given and does not hold field. A null list means the field is always checked.
            if (exists || (changedPropertyNames != null && !changedPropertyNames.Contains(field))) { return false; }

            error = ValueIsNotFound(field, value);

            // The trailing "!" is trimmed before expand is appended. For example, "X '5' was not
            // found!" plus "for branch 3" gives "X '5' was not found for branch 3!".
            if (!string.IsNullOrWhiteSpace(expand)) { error.Message = error.Message.TrimEnd('!') + " " + expand + "!"; }

            return true;
        }

        public static ErrorMessage ValueExists(string field, string entityText)
        {
            return new ErrorMessage { Code = "204", Message = field + " already exists" + (string.IsNullOrWhiteSpace(entityText) ? "" : " " + entityText) + "!" };
        }

        public static ErrorMessage ValueIsTooLong(string field, int length)
        {
            // For example, ("NAME", 50) gives "NAME is longer than 50 characters!".
            return new ErrorMessage { Code = "205", Message = field + " is longer than " + length + " characters!" };
        }
    }
}
