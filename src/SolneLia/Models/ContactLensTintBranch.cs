/*
 * One branch's prices and flags for a tint: a subset of CONTACTLENS_TINT_BRANCH that keeps the
 * entity's nullable types.
 */
using System.ComponentModel.DataAnnotations;

namespace SolneLia.Models
{
    public class ContactLensTintBranch
    {
        public string BRANCH_IDENTIFIER { get; set; }

        public decimal? COSTINC { get; set; }

        public decimal? COSTEX { get; set; }

        public decimal? SELLINC { get; set; }

        public decimal? MEMBER_SELLINC { get; set; }

        public bool? INACTIVE { get; set; }

        public bool? FAVOURITE { get; set; }
    }
}
