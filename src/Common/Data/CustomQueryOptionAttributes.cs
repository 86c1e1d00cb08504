/*
 * Action filters that check a single OData query option before the action runs. OnActionExecuting
 * builds ODataQueryOptions from the request's EDM model, the element type of the action's return
 * type and the OData path, then calls the subclass's Validate. A non-null option name from
 * Validate, or an ODataException thrown while reading a parsed option, sets a 400 response, so the
 * action does not run. The subclasses check $skip, $top, $select, $filter or $orderby, except
 * CustomODataQueryOptionsAttribute, which checks every $ name in the query.
 */
using Common.ErrorHandling;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Query;
using Microsoft.OData;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Common.Data
{
    /// <summary>
    /// Checks one OData query option of the request before the action runs and answers 400 when it is not valid for
    /// the action's result type; applying the option is left to EnableQuery.
    /// </summary>
    public abstract class CustomQueryOptionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            HttpRequestMessage request = actionContext.Request;
            Type returnType = actionContext.ActionDescriptor.ReturnType;
            // For a generic type such as IQueryable<T>, the first type argument is the element
            // type. Any other type is used as it stands.
            Type elementType = returnType.IsGenericType ? returnType.GetGenericArguments()[0] : returnType;
            // Options are parsed against this element type, so property names in $select, $filter
            // or $orderby resolve against its properties.
            var options = new ODataQueryOptions(new ODataQueryContext(request.GetModel(), elementType, request.ODataProperties().Path), request);

            try
            {
                // Reading a parsed option inside Validate can throw ODataException, which the
                // catch below turns into a 400.
                string invalid = Validate(options);

                // Leaving Response unset lets the action run.
                if (invalid == null) { return; }

                // The value is found by exact key match. For example, "$skip=-1" gives "The value
                // '-1' is not allowed for $skip!". With no match, the message reads "The value is
                // not allowed for …".
                Refuse(actionContext, ErrorGenerator.ValueIsNotAllowed(invalid, request.GetQueryNameValuePairs().FirstOrDefault(p => p.Key == invalid).Value));
            }
            catch (ODataException ex)
            {
                // Parse errors keep InvalidRequest's code "200" but carry the exception's text in
                // place of its message.
                Refuse(actionContext, new ErrorMessage { Code = ErrorGenerator.InvalidRequest().Code, Message = ex.Message });
            }
        }

        /// <summary>The name of the option that is not valid, or null.</summary>
        protected abstract string Validate(ODataQueryOptions options);

        private static void Refuse(HttpActionContext actionContext, ErrorMessage error)
        {
            // Setting Response during OnActionExecuting short-circuits the action.
            actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, new ODataError { ErrorCode = error.Code, Message = error.Message });
        }
    }

    /// <summary>Only the OData system query options ($ names) that the service knows.</summary>
    public class CustomODataQueryOptionsAttribute : CustomQueryOptionAttribute
    {
        /// <summary>
        /// Names are lower-cased before this lookup, so "$TOP" counts as known.
        /// </summary>
        private static readonly string[] Known = { "$filter", "$orderby", "$select", "$expand", "$top", "$skip", "$count", "$format", "$skiptoken", "$deltatoken", "$apply", "$search", "$compute" };

        protected override string Validate(ODataQueryOptions options)
        {
            // Gives the first unknown $ name in query order. For example, "?$top=5&$foo=1" gives
            // "$foo". Names without a leading "$" are never refused.
            return options.Request.GetQueryNameValuePairs().Select(p => p.Key)
                .FirstOrDefault(name => name.StartsWith("$") && !Known.Contains(name.ToLowerInvariant()));
        }
    }

    public class CustomSkipAttribute : CustomQueryOptionAttribute
    {
        private readonly bool validateValueIsNonZero;

        /// <summary>
        /// With true, $skip=0 is refused as well as negative values.
        /// </summary>
        public CustomSkipAttribute(bool validateValueIsNonZero = false)
        {
            this.validateValueIsNonZero = validateValueIsNonZero;
        }

        protected override string Validate(ODataQueryOptions options)
        {
            // For example, $skip=-3 is always refused, $skip=0 only with the flag, and an absent
            // $skip passes.
            return options.Skip != null && (options.Skip.Value < 0 || (validateValueIsNonZero && options.Skip.Value == 0)) ? "$skip" : null;
        }
    }

    public class CustomTopAttribute : CustomQueryOptionAttribute
    {
        protected override string Validate(ODataQueryOptions options)
        {
            // $top=0 passes; only negative values are refused.
            return options.Top != null && options.Top.Value < 0 ? "$top" : null;
        }
    }

    /// <summary>$select names only properties of the result (parsing throws for any other).</summary>
    public class CustomSelectAttribute : CustomQueryOptionAttribute
    {
        protected override string Validate(ODataQueryOptions options)
        {
            // Refused when $select appears in the raw query but no select-expand clause came out
            // of it.
            return options.SelectExpand?.SelectExpandClause == null && options.RawValues.Select != null ? "$select" : null;
        }
    }

    /// <summary>$filter is an expression over the properties of the result.</summary>
    public class CustomFilterAttribute : CustomQueryOptionAttribute
    {
        protected override string Validate(ODataQueryOptions options)
        {
            // Refused when a $filter is present but yields no clause.
            return options.Filter != null && options.Filter.FilterClause == null ? "$filter" : null;
        }
    }

    /// <summary>$orderby names properties of the result.</summary>
    public class CustomOrderByAttribute : CustomQueryOptionAttribute
    {
        protected override string Validate(ODataQueryOptions options)
        {
            // Refused when an $orderby is present but yields no clause.
            return options.OrderBy != null && options.OrderBy.OrderByClause == null ? "$orderby" : null;
        }
    }
}
