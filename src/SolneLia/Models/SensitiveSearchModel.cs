/*
 * Describes a nested search filter. The top-level And and Or lists hold predicates, and each
 * AndPredicate can nest an Or list while each OrPredicate can nest an And list, so conditions can
 * alternate to any depth. Each node names a property and carries a string, double or date
 * predicate.
 */
using System.Collections.Generic;

namespace SolneLia.Models
{
    public class SensitiveSearchModel
    {
        public List<AndPredicate> And { get; set; }
        public List<OrPredicate> Or { get; set; }
    }

    public class AndPredicate : Predicate
    {
        public List<OrPredicate> Or { get; set; }
    }

    public class OrPredicate : Predicate
    {
        public List<AndPredicate> And { get; set; }
    }

    /// <summary>
    /// Nothing prevents setting all three typed predicates on one node, or none of them.
    /// </summary>
    public class Predicate
    {
        public string PropertyName { get; set; }
        public StringPredicate StringPredicate { get; set; }
        public DoublePredicate DoublePredicate { get; set; }
        public DatePredicate DatePredicate { get; set; }
    }

    public class StringPredicate
    {
        public string EqualsVal { get; set; }
        public List<string> InVals { get; set; }
        public string ContainsVal { get; set; }
    }

    public class DatePredicate
    {
        public System.DateTime? EqualsVal { get; set; }
        public System.DateTime? GreaterOrEqualVal { get; set; }
        public System.DateTime? LessOrEqualVal { get; set; }
    }

    public class DoublePredicate
    {
        public double? EqualsVal { get; set; }
        public List<double> InVals { get; set; }
    }
}
