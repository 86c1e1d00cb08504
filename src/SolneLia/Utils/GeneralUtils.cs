/*
 * Holds shared constants: numbered return kinds, plus string and numeric transaction markers.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace SolneLia.Utils
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 names no member.
    /// </summary>
    public enum ReturnType
    {
        InventoryReturn = 1,
        FloorPlanConsignment = 2,
        SupplierCredit = 3,
    }

    public static class TransactionType
    {
        public const string Added = "Added";
        public const string Modified = "Modified";
        public const long AdjustmentSet = 16;
    }
}
