/*
 * Turns an HTTP Basic Authorization header into a request principal for ASP.NET Web API. The
 * abstract base checks the header's scheme and parameter, passes the raw parameter to a subclass
 * hook, and sets the principal when the hook returns one. The derived attribute's hook decodes the
 * base64 parameter and splits the text into two strings at the first colon.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;


namespace SolneLia.Filters
{
    /// <summary>
    /// Subclasses supply only the parameter-to-principal hook, while the header checks and the
    /// principal assignment stay in the base.
    /// </summary>
    public abstract class BasicAuthenticationAttribute : Attribute, IAuthenticationFilter
    {
        public string Realm { get; set; }
        /// <summary>
        /// Despite the Task return, nothing here is awaited, so the method completes synchronously
        /// once the hook returns.
        /// </summary>
        public async Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {

            var authorization = context.Request.Headers.Authorization;

            // The scheme match ignores case, so "basic" and "BASIC" pass. A missing header,
            // another scheme or an empty parameter clears any principal set earlier and skips the
            // hook.
            if (authorization == null || !authorization.Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(authorization.Parameter))
            {
                context.Principal = null;

                return;
            }

            IPrincipal principal = AuthenticateAsync(authorization.Parameter, cancellationToken);

            // A null result leaves context.Principal as it was instead of clearing it, unlike the
            // early exit above.
            if (principal != null)
            {
                context.Principal = principal;
            }

        }

        /// <summary>
        /// Receives the text after the scheme name and returns null when it cannot be read.
        /// </summary>
        protected abstract IPrincipal AuthenticateAsync(string authorizationParameter, CancellationToken cancellationToken);

        /// <summary>
        /// Returns an already completed task, so the challenge step never yields.
        /// </summary>
        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            Challenge(context);
            return Task.FromResult(0);
        }

        private void Challenge(HttpAuthenticationChallengeContext context)
        {
            string parameter = null;

            if (!string.IsNullOrEmpty(Realm))
            {
                parameter = "realm=\"" + Realm + "\"";
            }

        }



        /// <summary>
        /// False tells Web API to apply a single instance of this filter per scope.
        /// </summary>
        public virtual bool AllowMultiple { get { return false; } }

    }

    public class IdentityBasicAuthenticationAttribute : BasicAuthenticationAttribute
    {
        protected override IPrincipal AuthenticateAsync(string authorizationParameter, CancellationToken cancellationToken)
        {

            Tuple<string, string> usernameAndPasswordTuple = ExtractBasicCredentials(authorizationParameter);
            if (usernameAndPasswordTuple != null)
            {
                ClaimsIdentity identity = new ClaimsIdentity("Basic", usernameAndPasswordTuple.Item1, usernameAndPasswordTuple.Item2);

                return new ClaimsPrincipal(identity);
            }

            return null;
        }


        private Tuple<string, string> ExtractBasicCredentials(string authorizationParameter)
        {
            try
            {
                // Splitting into at most two parts keeps later colons in the second item, so
                // "ann:a:b" gives "ann" and "a:b". With no colon the array has one element and
                // c[1] throws, and the catch turns that into null, as it does for bad base64.
                var c = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(Convert.FromBase64String(authorizationParameter)).Split(new[] { ':' }, 2);

                return new Tuple<string, string>(c[0], c[1]);

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Stricter parse that decodes as ASCII with an exception fallback. It returns null for bad
        /// base64, any non-ASCII byte, an empty result or a missing colon, and otherwise splits at
        /// the first colon.
        /// </summary>
        private Tuple<string, string> ExtractBasicUserNameAndPassword(string authorizationParameter)
        {
            byte[] credentialBytes;

            try
            {
                credentialBytes = Convert.FromBase64String(authorizationParameter);
            }
            catch (FormatException)
            {
                return null;
            }

            // The currently approved HTTP 1.1 specification says characters here are ISO-8859-1.
            // However, the current draft updated specification for HTTP 1.1 indicates this encoding is infrequently
            // used in practice and defines behavior only for ASCII.
            Encoding encoding = Encoding.ASCII;
            // Make a writable copy of the encoding to enable setting a decoder fallback.
            encoding = (Encoding)encoding.Clone();
            // Fail on invalid bytes rather than silently replacing and continuing.
            encoding.DecoderFallback = DecoderFallback.ExceptionFallback;
            string decodedCredentials;

            try
            {
                decodedCredentials = encoding.GetString(credentialBytes);
            }
            catch (DecoderFallbackException)
            {
                return null;
            }

            if (String.IsNullOrEmpty(decodedCredentials))
            {
                return null;
            }

            int colonIndex = decodedCredentials.IndexOf(':');

            if (colonIndex == -1)
            {
                return null;
            }

            // Text before the first colon. For "ann:a:b" this is "ann" and the password is "a:b",
            // while ":x" gives an empty user name.
            string userName = decodedCredentials.Substring(0, colonIndex);
            string password = decodedCredentials.Substring(colonIndex + 1);
            return new Tuple<string, string>(userName, password);
        }


    }



}
