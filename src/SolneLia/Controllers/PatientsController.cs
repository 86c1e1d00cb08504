/*
 * Serves patient records over OData: a collection read, a single read by key, and a POST action
 * that turns a search tree from the request body into one LINQ filter on the patient query.
 * SensitiveSearch walks the tree, which is a top-level AND list or OR list whose items are either
 * leaf predicates or one nested group of the opposite kind, and passes each leaf to one of six
 * builders chosen by operator and predicate type. Each builder takes the expression built so far
 * and returns it combined with one more condition through LinqKit's PredicateBuilder, so the whole
 * tree reaches the query as a single Where. ShowAllProperties decides which fields a caller may
 * filter on; when it is false only GIVEN, SURNAME and BIRTHDATE are accepted. Standard OData query
 * options are applied after the search filter.
 */
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using SolneLia.Models;
using LinqKit;
using SolneLia.Utils;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public partial class PatientsController : BaseODataController
    {
        /// <summary>
        /// Decides which fields can be filtered. The string builders accept fields beyond GIVEN and
        /// SURNAME only when this is true, and SensitiveSearch sends DoublePredicate leaves to the
        /// numeric builders only when it is true. As a bool it starts false on each controller
        /// instance until something sets it.
        /// </summary>
        private bool ShowAllProperties { get; set; }

        /// <summary>
        /// Returns the patient query without running it, so OData query options and the key filter
        /// in Get compose onto it before it is enumerated.
        /// </summary>
        public IQueryable<PatientsModel> GetPatients()
        {
            return GetPatientsData();
        }

        /// <summary>
        /// Reads one patient by the key in the OData URI, for example Patients(42).
        /// </summary>
        public SingleResult<PatientsModel> Get([Microsoft.AspNet.OData.FromODataUri] long key)
        {
            // Goes through GetPatients so a single read starts from the same base rows as the
            // collection read. SingleResult wraps the filtered query without enumerating it, so
            // the match is resolved when the response is written.
            return SingleResult.Create(GetPatients().Where(p => p.ID.Equals(key)));
        }

        /// <summary>
        /// POST action whose body carries an action parameter named Search. The URL's query options
        /// are bound to options and applied only after the search filter has narrowed the rows.
        /// </summary>
        [System.Web.Http.HttpPost]
        public HttpResponseMessage SensitiveSearch(ODataActionParameters parameters, ODataQueryOptions<PatientsModel> options)
        {
            // Base query that the finished filter is added to. Nothing is read from it until the
            // response is serialized.
            var items = GetPatientsData();

            // A null parameters dictionary and a dictionary without the Search key both get the
            // same 400 error.
            if (parameters == null || !parameters.TryGetValue("Search", out object value))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingSearchParameter());
            }

            // This is a direct cast, so a value of some other type throws InvalidCastException
            // instead of returning the 400 below. A null value passes the cast and is caught by
            // the next check.
            var sensitiveSearch = (SensitiveSearchModel)value;

            if (sensitiveSearch == null)
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingSearchParameter());
            }

            // The And list takes precedence. When it has items, any top-level Or list in the same
            // request is ignored, so {And:[A], Or:[B]} filters by A alone. A null or empty And
            // list falls through to the Or branch.
            if (sensitiveSearch.And?.Any() == true)
            {
                // Seeding with true means the first AND-ed leaf becomes the whole condition, and
                // every later item can only narrow the result.
                var andFilter = PredicateBuilder.True<PatientsModel>();
                foreach (var andPred in sensitiveSearch.And)
                {
                    // Each item is read as exactly one thing, checked in this order: string leaf,
                    // numeric leaf, date leaf, nested Or group. An item that carries both a
                    // StringPredicate and a DatePredicate applies only the string one. An item
                    // with none of them throws InvalidPredicate.
                    if (andPred.StringPredicate != null)
                    {
                        // ShowAllProperties is passed through so the builder itself decides which
                        // string fields are open to this caller.
                        andFilter = AddAndPredicate(andFilter, andPred.PropertyName, andPred.StringPredicate, ShowAllProperties);
                    }
                    else if (andPred.DoublePredicate != null && ShowAllProperties)
                    {
                        // Reached only when ShowAllProperties is true. Otherwise a numeric leaf
                        // falls through the later checks and ends in InvalidPredicate, unless it
                        // also carries a date predicate or an Or group.
                        andFilter = AddAndPredicate(andFilter, andPred.PropertyName, andPred.DoublePredicate);
                    }
                    else if (andPred.DatePredicate != null)
                    {
                        // Date leaves are not gated by ShowAllProperties; the builder accepts only
                        // BIRTHDATE.
                        andFilter = AddAndPredicate(andFilter, andPred.PropertyName, andPred.DatePredicate);
                    }
                    else if (andPred.Or?.Any() == true)
                    {
                        // A nested group starts from false so that each member widens it. If every
                        // member adds nothing, for example a StringPredicate with no value set,
                        // the group stays false and the whole AND returns no rows.
                        var orFilter = PredicateBuilder.False<PatientsModel>();
                        // Members of a nested group must be leaves. A member holding its own And
                        // list is never read and lands in the InvalidPredicate throw, so nesting
                        // stops at two levels.
                        foreach (var orPred in andPred.Or)
                        {
                            if (orPred.StringPredicate != null)
                            {
                                orFilter = AddOrPredicate(orFilter, orPred.PropertyName, orPred.StringPredicate, ShowAllProperties);
                            }
                            else if (orPred.DoublePredicate != null && ShowAllProperties)
                            {
                                orFilter = AddOrPredicate(orFilter, orPred.PropertyName, orPred.DoublePredicate);
                            }
                            else if (orPred.DatePredicate != null)
                            {
                                orFilter = AddOrPredicate(orFilter, orPred.PropertyName, orPred.DatePredicate);
                            }
                            else
                            {
                                // Raised for a group member with no usable leaf, including a
                                // numeric-only member when ShowAllProperties is false.
                                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidPredicate());
                            }
                        }

                        // The finished OR group joins the outer AND as one term, giving A AND (B
                        // OR C) rather than mixing the operators item by item.
                        andFilter = PredicateBuilder.And(andFilter, orFilter);
                    }
                    else
                    {
                        // Raised for an item with no leaf and no non-empty Or list. A numeric-only
                        // item also ends here when ShowAllProperties is false.
                        throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidPredicate());
                    }
                }

                // The filter reaches the query only here, so an exception thrown while building
                // leaves the base query untouched.
                items = items.Where(andFilter);
            }
            else if (sensitiveSearch.Or?.Any() == true)
            {

                // Mirrors the And branch with the roles swapped: the top level is an OR seeded
                // with false, and each item is a leaf or one nested And group.
                var orFilter = PredicateBuilder.False<PatientsModel>();
                foreach (var orPred in sensitiveSearch.Or)
                {
                    if (orPred.StringPredicate != null)
                    {
                        orFilter = AddOrPredicate(orFilter, orPred.PropertyName, orPred.StringPredicate, ShowAllProperties);
                    }
                    else if (orPred.DoublePredicate != null && ShowAllProperties)
                    {
                        // As in the And branch, numeric leaves are built only when
                        // ShowAllProperties is true.
                        orFilter = AddOrPredicate(orFilter, orPred.PropertyName, orPred.DoublePredicate);
                    }
                    else if (orPred.DatePredicate != null)
                    {
                        orFilter = AddOrPredicate(orFilter, orPred.PropertyName, orPred.DatePredicate);
                    }
                    else if (orPred.And?.Any() == true)
                    {
                        // A nested And group is seeded with true. If none of its members adds a
                        // condition it stays true, and OR-ing true into the top level makes the
                        // search match every row.
                        var andFilter = PredicateBuilder.True<PatientsModel>();
                        // Members must be leaves. An Or list placed here is never read and ends in
                        // InvalidPredicate.
                        foreach (var andPred in orPred.And)
                        {
                            if (andPred.StringPredicate != null)
                            {
                                andFilter = AddAndPredicate(andFilter, andPred.PropertyName, andPred.StringPredicate, ShowAllProperties);
                            }
                            else if (andPred.DoublePredicate != null && ShowAllProperties)
                            {
                                andFilter = AddAndPredicate(andFilter, andPred.PropertyName, andPred.DoublePredicate);
                            }
                            else if (andPred.DatePredicate != null)
                            {
                                andFilter = AddAndPredicate(andFilter, andPred.PropertyName, andPred.DatePredicate);
                            }
                            else
                            {
                                // Raised for a member of the nested And group that has no usable
                                // leaf.
                                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidPredicate());
                            }
                        }

                        // The AND group enters the OR as a single term, giving A OR (B AND C).
                        orFilter = PredicateBuilder.Or(orFilter, andFilter);
                    }
                    else
                    {
                        // Raised for a top-level Or item with no leaf and no non-empty And list.
                        throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidPredicate());
                    }
                }

                // Applied once after the loop so the Where carries the finished tree.
                items = items.Where(orFilter);
            }
            else
            {
                // Reached when both And and Or are null or empty, as with a Search of {} or
                // {And:[]}.
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingAndOrConstruct());
            }

            // With $select or $expand the applied query holds wrappers, not PatientsModel, so the response is made for
            // the patients and then given the applied query, as EnableQuery does
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK, items);
            ((ObjectContent)response.Content).Value = options.ApplyTo(items);
            // The content now holds the applied query. It is enumerated when the ObjectContent is
            // serialized after this method returns, so data-access errors surface there rather
            // than here.
            return response;
        }

        /// <summary>
        /// Adds one string-field condition to an AND chain. GIVEN and SURNAME are always accepted.
        /// Ten more fields are accepted only when showAllProperties is true, and any other name
        /// throws InvalidProperty.
        /// </summary>
        private Expression<Func<PatientsModel, bool>> AddAndPredicate(Expression<Func<PatientsModel, bool>> andFilter, string propertyName, StringPredicate predicate, bool showAllProperties)
        {
            // Null, empty and whitespace names are rejected before ToUpper, which would throw on
            // null.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingPropertyName());
            }

            // ToUpper makes the name match case-insensitive: "surname", "Surname" and "SURNAME"
            // all select the SURNAME case.
            switch (propertyName.ToUpper())
            {
                case "GIVEN":
                    // Only one operator per leaf is used, checked in the order EqualsVal,
                    // ContainsVal, InVals, so a leaf that sets both EqualsVal and ContainsVal is
                    // an exact match only. A leaf with none of them set leaves andFilter unchanged
                    // and adds no condition.
                    if (predicate.EqualsVal != null)
                    {
                        // The null guard keeps rows without a given name out and stops the
                        // in-memory form of the lambda from calling Equals on null. The lambda
                        // captures predicate, so the value is read from it when the query is
                        // translated.
                        andFilter = PredicateBuilder.And(andFilter, p => p.GIVEN != null && p.GIVEN.Equals(predicate.EqualsVal));
                    }
                    else if (predicate.ContainsVal != null)
                    {
                        // Substring match, so ContainsVal "ar" keeps a GIVEN of "Clara". Case
                        // handling in a database depends on its collation, while .NET's
                        // String.Contains compares ordinally.
                        andFilter = PredicateBuilder.And(andFilter, p => p.GIVEN != null && p.GIVEN.Contains(predicate.ContainsVal));
                    }
                    else if (predicate.InVals != null)
                    {
                        // The test is reversed here: the list is checked for the field's value.
                        // InVals ["A","B"] keeps rows whose GIVEN is exactly "A" or "B", and an
                        // empty list matches no row.
                        andFilter = PredicateBuilder.And(andFilter, p => p.GIVEN != null && predicate.InVals.Contains(p.GIVEN));
                    }
                    break;
                // Same three operators as GIVEN, applied to SURNAME.
                case "SURNAME":
                    if (predicate.EqualsVal != null)
                    {
                        andFilter = PredicateBuilder.And(andFilter, p => p.SURNAME != null && p.SURNAME.Equals(predicate.EqualsVal));
                    }
                    else if (predicate.ContainsVal != null)
                    {
                        andFilter = PredicateBuilder.And(andFilter, p => p.SURNAME != null && p.SURNAME.Contains(predicate.ContainsVal));
                    }
                    else if (predicate.InVals != null)
                    {
                        andFilter = PredicateBuilder.And(andFilter, p => p.SURNAME != null && predicate.InVals.Contains(p.SURNAME));
                    }
                    break;
                // Any name other than GIVEN or SURNAME lands here. The nested switch on the same
                // upper-cased name runs only for callers allowed the full field set.
                default:
                    if (showAllProperties)
                    {
                        switch (propertyName.ToUpper())
                        {
                            // Every field case below repeats the same three-operator pattern with
                            // its own null guard. A new field has to be added both here and in the
                            // string overload of AddOrPredicate.
                            case "NICKNAME":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.NICKNAME != null && p.NICKNAME.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.NICKNAME != null && p.NICKNAME.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.NICKNAME != null && predicate.InVals.Contains(p.NICKNAME));
                                }

                                break;
                            case "MOBILE_PHONE":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MOBILE_PHONE != null && p.MOBILE_PHONE.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MOBILE_PHONE != null && p.MOBILE_PHONE.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MOBILE_PHONE != null && predicate.InVals.Contains(p.MOBILE_PHONE));
                                }

                                break;
                            case "EMAIL":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.EMAIL != null && p.EMAIL.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.EMAIL != null && p.EMAIL.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.EMAIL != null && predicate.InVals.Contains(p.EMAIL));
                                }

                                break;
                            case "MEMBER_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MEMBER_NUMBER != null && p.MEMBER_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MEMBER_NUMBER != null && p.MEMBER_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MEMBER_NUMBER != null && predicate.InVals.Contains(p.MEMBER_NUMBER));
                                }

                                break;
                            case "MEDICARE_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MEDICARE_NUMBER != null && p.MEDICARE_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MEDICARE_NUMBER != null && p.MEDICARE_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.MEDICARE_NUMBER != null && predicate.InVals.Contains(p.MEDICARE_NUMBER));
                                }

                                break;
                            case "DVA_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.DVA_NUMBER != null && p.DVA_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.DVA_NUMBER != null && p.DVA_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.DVA_NUMBER != null && predicate.InVals.Contains(p.DVA_NUMBER));
                                }

                                break;
                            case "SOURCE":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.SOURCE != null && p.SOURCE.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.SOURCE != null && p.SOURCE.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.SOURCE != null && predicate.InVals.Contains(p.SOURCE));
                                }

                                break;
                            case "HEALTHFUND_IDENTIFIER":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.HEALTHFUND_IDENTIFIER != null && p.HEALTHFUND_IDENTIFIER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.HEALTHFUND_IDENTIFIER != null && p.HEALTHFUND_IDENTIFIER.Contains(predicate.ContainsVal));

                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.HEALTHFUND_IDENTIFIER != null && predicate.InVals.Contains(p.HEALTHFUND_IDENTIFIER));
                                }

                                break;
                            case "REFERENCE":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.REFERENCE != null && p.REFERENCE.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.REFERENCE != null && p.REFERENCE.Contains(predicate.ContainsVal));

                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.REFERENCE != null && predicate.InVals.Contains(p.REFERENCE));
                                }

                                break;
                            case "NHI_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.NHI_NUMBER != null && p.NHI_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.NHI_NUMBER != null && p.NHI_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    andFilter = PredicateBuilder.And(andFilter, p => p.NHI_NUMBER != null && predicate.InVals.Contains(p.NHI_NUMBER));
                                }

                                break;
                            default:
                                // Unknown name while the full field set is enabled.
                                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("StringPredicate", propertyName));
                        }
                    }
                    else
                    {
                        // A caller without the full set gets the same InvalidProperty error for a
                        // restricted field as for a name that does not exist.
                        throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("StringPredicate", propertyName));
                    }
                    // Ends the outer default after the inner switch has either added a condition
                    // or thrown.
                    break;
            }
            // Returned unchanged when the chosen field's leaf set no operator.
            return andFilter;
        }

        /// <summary>
        /// Adds a numeric-field condition to an AND chain. Only MEDICARE_REFNO and HEALTHFUND_REFNO
        /// are recognized, and there is no substring operator, so EqualsVal is checked first and
        /// then InVals. SensitiveSearch calls this only when ShowAllProperties is true.
        /// </summary>
        private Expression<Func<PatientsModel, bool>> AddAndPredicate(Expression<Func<PatientsModel, bool>> andFilter, string propertyName, DoublePredicate predicate)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingPropertyName());
            }

            switch (propertyName.ToUpper())
            {
                case "MEDICARE_REFNO":
                    if (predicate.EqualsVal != null)
                    {
                        // EqualsVal is captured, so EqualsVal.Value is read when the query is
                        // translated. The != null test above ensures it has a value at build time.
                        andFilter = PredicateBuilder.And(andFilter, p => p.MEDICARE_REFNO != null && p.MEDICARE_REFNO.Value.Equals(predicate.EqualsVal.Value));
                    }
                    else if (predicate.InVals != null)
                    {
                        // The cast turns the nullable field into a plain double so the list of
                        // doubles can be searched. Rows with no value are excluded by the first
                        // condition. For example, InVals [3, 5] keeps rows whose MEDICARE_REFNO is
                        // 3 or 5.
                        andFilter = PredicateBuilder.And(andFilter, p => p.MEDICARE_REFNO != null && predicate.InVals.Contains((double)p.MEDICARE_REFNO));
                    }

                    break;
                case "HEALTHFUND_REFNO":
                    if (predicate.EqualsVal != null)
                    {
                        andFilter = PredicateBuilder.And(andFilter, p => p.HEALTHFUND_REFNO != null && p.HEALTHFUND_REFNO.Value.Equals(predicate.EqualsVal.Value));
                    }
                    else if (predicate.InVals != null)
                    {
                        // Same membership test as MEDICARE_REFNO, applied to HEALTHFUND_REFNO.
                        andFilter = PredicateBuilder.And(andFilter, p => p.HEALTHFUND_REFNO != null && predicate.InVals.Contains((double)p.HEALTHFUND_REFNO));
                    }

                    break;
                default:
                    // Any other name, including the string fields and BIRTHDATE, is rejected with
                    // the DoublePredicate label.
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("DoublePredicate", propertyName));
            }

            // Returned unchanged when neither EqualsVal nor InVals is set.
            return andFilter;
        }

        /// <summary>
        /// Adds a BIRTHDATE condition to an AND chain. BIRTHDATE is the only date field accepted.
        /// </summary>
        private Expression<Func<PatientsModel, bool>> AddAndPredicate(Expression<Func<PatientsModel, bool>> andFilter, string propertyName, DatePredicate predicate)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingPropertyName());
            }

            if (propertyName.ToUpper().Equals("BIRTHDATE"))
            {
                // An exact value wins, and any bounds in the same leaf are then ignored.
                if (predicate.EqualsVal != null)
                {
                    andFilter = PredicateBuilder.And(andFilter, p => p.BIRTHDATE != null && p.BIRTHDATE.Value == predicate.EqualsVal.Value);
                }
                else
                {
                    // Each bound is AND-ed on its own, which inside an AND chain acts as one
                    // inclusive range: with lower L and upper U a row passes only when L <=
                    // BIRTHDATE <= U. A single bound gives an open range, and no bound leaves the
                    // filter unchanged.
                    if (predicate.GreaterOrEqualVal != null)
                    {
                        andFilter = PredicateBuilder.And(andFilter, p => p.BIRTHDATE != null && p.BIRTHDATE.Value >= predicate.GreaterOrEqualVal.Value);
                    }

                    if (predicate.LessOrEqualVal != null)
                    {
                        andFilter = PredicateBuilder.And(andFilter, p => p.BIRTHDATE != null && p.BIRTHDATE.Value <= predicate.LessOrEqualVal.Value);
                    }
                }
            }
            else
            {
                // Any name other than BIRTHDATE is rejected with the DatePredicate label.
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("DatePredicate", propertyName));
            }

            return andFilter;
        }

        /// <summary>
        /// OR-chain counterpart of the string AND builder, with the same field gate, operator order
        /// and errors, except that each condition is OR-ed in and widens the match. A leaf that
        /// sets no operator leaves orFilter as it was, so it contributes no rows to its group.
        /// </summary>
        private Expression<Func<PatientsModel, bool>> AddOrPredicate(Expression<Func<PatientsModel, bool>> orFilter, string propertyName, StringPredicate predicate, bool showAllProperties)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingPropertyName());
            }

            // Case-insensitive name match, as in the AND builder.
            switch (propertyName.ToUpper())
            {
                case "GIVEN":
                    // Checked in the order EqualsVal, ContainsVal, InVals; only the first one set
                    // is used.
                    if (predicate.EqualsVal != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.GIVEN != null && p.GIVEN.Equals(predicate.EqualsVal));
                    }
                    else if (predicate.ContainsVal != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.GIVEN != null && p.GIVEN.Contains(predicate.ContainsVal));
                    }
                    else if (predicate.InVals != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.GIVEN != null && predicate.InVals.Contains(p.GIVEN));
                    }
                    break;
                case "SURNAME":
                    if (predicate.EqualsVal != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.SURNAME != null && p.SURNAME.Equals(predicate.EqualsVal));
                    }
                    else if (predicate.ContainsVal != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.SURNAME != null && p.SURNAME.Contains(predicate.ContainsVal));
                    }
                    else if (predicate.InVals != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.SURNAME != null && predicate.InVals.Contains(p.SURNAME));
                    }
                    break;
                default:
                    // Fields beyond GIVEN and SURNAME again require showAllProperties. Without it,
                    // any other name throws before anything is OR-ed in.
                    if (showAllProperties)
                    {
                        switch (propertyName.ToUpper())
                        {
                            // These cases need to match the AND builder's list so that a field
                            // usable with one operator is usable with the other.
                            case "NICKNAME":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.NICKNAME != null && p.NICKNAME.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.NICKNAME != null && p.NICKNAME.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.NICKNAME != null && predicate.InVals.Contains(p.NICKNAME));
                                }

                                break;
                            case "MOBILE_PHONE":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MOBILE_PHONE != null && p.MOBILE_PHONE.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MOBILE_PHONE != null && p.MOBILE_PHONE.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MOBILE_PHONE != null && predicate.InVals.Contains(p.MOBILE_PHONE));
                                }

                                break;
                            case "EMAIL":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.EMAIL != null && p.EMAIL.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.EMAIL != null && p.EMAIL.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.EMAIL != null && predicate.InVals.Contains(p.EMAIL));
                                }

                                break;
                            case "MEMBER_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MEMBER_NUMBER != null && p.MEMBER_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MEMBER_NUMBER != null && p.MEMBER_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MEMBER_NUMBER != null && predicate.InVals.Contains(p.MEMBER_NUMBER));
                                }

                                break;
                            case "MEDICARE_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MEDICARE_NUMBER != null && p.MEDICARE_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MEDICARE_NUMBER != null && p.MEDICARE_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.MEDICARE_NUMBER != null && predicate.InVals.Contains(p.MEDICARE_NUMBER));
                                }

                                break;
                            case "DVA_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.DVA_NUMBER != null && p.DVA_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.DVA_NUMBER != null && p.DVA_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.DVA_NUMBER != null && predicate.InVals.Contains(p.DVA_NUMBER));
                                }

                                break;
                            case "SOURCE":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.SOURCE != null && p.SOURCE.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.SOURCE != null && p.SOURCE.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.SOURCE != null && predicate.InVals.Contains(p.SOURCE));
                                }

                                break;
                            case "HEALTHFUND_IDENTIFIER":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.HEALTHFUND_IDENTIFIER != null && p.HEALTHFUND_IDENTIFIER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.HEALTHFUND_IDENTIFIER != null && p.HEALTHFUND_IDENTIFIER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.HEALTHFUND_IDENTIFIER != null && predicate.InVals.Contains(p.HEALTHFUND_IDENTIFIER));
                                }

                                break;
                            case "REFERENCE":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.REFERENCE != null && p.REFERENCE.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.REFERENCE != null && p.REFERENCE.Contains(predicate.ContainsVal));

                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.REFERENCE != null && predicate.InVals.Contains(p.REFERENCE));
                                }

                                break;
                            case "NHI_NUMBER":
                                if (predicate.EqualsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.NHI_NUMBER != null && p.NHI_NUMBER.Equals(predicate.EqualsVal));
                                }
                                else if (predicate.ContainsVal != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.NHI_NUMBER != null && p.NHI_NUMBER.Contains(predicate.ContainsVal));
                                }
                                else if (predicate.InVals != null)
                                {
                                    orFilter = PredicateBuilder.Or(orFilter, p => p.NHI_NUMBER != null && predicate.InVals.Contains(p.NHI_NUMBER));
                                }

                                break;
                            default:
                                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("StringPredicate", propertyName));
                        }
                    }
                    else
                    {
                        // Restricted and unknown names get the same InvalidProperty error here as
                        // in the AND builder.
                        throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("StringPredicate", propertyName));
                    }
                    break;
            }
            // Returned unchanged when the leaf set no operator.
            return orFilter;
        }

        /// <summary>
        /// OR counterpart of the numeric builder, covering the same two fields with EqualsVal
        /// checked before InVals.
        /// </summary>
        private Expression<Func<PatientsModel, bool>> AddOrPredicate(Expression<Func<PatientsModel, bool>> orFilter, string propertyName, DoublePredicate predicate)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingPropertyName());
            }

            switch (propertyName.ToUpper())
            {
                case "MEDICARE_REFNO":
                    if (predicate.EqualsVal != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.MEDICARE_REFNO != null && p.MEDICARE_REFNO.Value.Equals(predicate.EqualsVal.Value));
                    }
                    else if (predicate.InVals != null)
                    {
                        // Cast as in the AND form; rows with no MEDICARE_REFNO never satisfy this
                        // term.
                        orFilter = PredicateBuilder.Or(orFilter, p => p.MEDICARE_REFNO != null && predicate.InVals.Contains((double)p.MEDICARE_REFNO));
                    }

                    break;
                case "HEALTHFUND_REFNO":
                    if (predicate.EqualsVal != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.HEALTHFUND_REFNO != null && p.HEALTHFUND_REFNO.Value.Equals(predicate.EqualsVal.Value));
                    }
                    else if (predicate.InVals != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, p => p.HEALTHFUND_REFNO != null && predicate.InVals.Contains((double)p.HEALTHFUND_REFNO));
                    }

                    break;
                default:
                    // Any other name is rejected with the DoublePredicate label.
                    throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("DoublePredicate", propertyName));
            }

            return orFilter;
        }

        /// <summary>
        /// OR counterpart of the BIRTHDATE builder.
        /// </summary>
        private Expression<Func<PatientsModel, bool>> AddOrPredicate(Expression<Func<PatientsModel, bool>> orFilter, string propertyName, DatePredicate predicate)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.MissingPropertyName());
            }

            if (propertyName.ToUpper().Equals("BIRTHDATE"))
            {
                if (predicate.EqualsVal != null)
                {
                    // An exact value is OR-ed in directly, and any bounds are ignored.
                    orFilter = PredicateBuilder.Or(orFilter, p => p.BIRTHDATE != null && p.BIRTHDATE.Value == predicate.EqualsVal.Value);
                }
                else
                {
                    // The bounds are first AND-ed into their own expression so the range stays a
                    // single term. OR-ing each bound separately would let in every date at or
                    // after L and every date at or before U. Built this way, the range L <=
                    // BIRTHDATE <= U becomes one alternative of the OR.
                    var rangeFilter = PredicateBuilder.True<PatientsModel>();
                    if (predicate.GreaterOrEqualVal != null)
                    {
                        rangeFilter = PredicateBuilder.And(rangeFilter, p => p.BIRTHDATE != null && p.BIRTHDATE.Value >= predicate.GreaterOrEqualVal.Value);
                    }

                    if (predicate.LessOrEqualVal != null)
                    {
                        rangeFilter = PredicateBuilder.And(rangeFilter, p => p.BIRTHDATE != null && p.BIRTHDATE.Value <= predicate.LessOrEqualVal.Value);
                    }

                    // With neither bound set, rangeFilter is still the bare true seed. OR-ing it
                    // in would make the group match every row, so it is added only when at least
                    // one bound exists.
                    if (predicate.GreaterOrEqualVal != null || predicate.LessOrEqualVal != null)
                    {
                        orFilter = PredicateBuilder.Or(orFilter, rangeFilter);
                    }
                }
            }
            else
            {
                // Any name other than BIRTHDATE is rejected with the DatePredicate label.
                throw ODataErrorException(HttpStatusCode.BadRequest, ErrorGeneratorLocal.InvalidProperty("DatePredicate", propertyName));
            }

            // Returned unchanged when the leaf has no exact value and no bound.
            return orFilter;
        }
    }
}
