/*
 * Reference enums for stock ids and quantity-audit ids, plus fixed code/name lists. Several enum
 * names share one value, so each spelling parses to the same id. Each ReferenceData method builds
 * a new list on every call. GetPersonGender filters its list by code.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common.ReferenceData
{
    /// <summary>The stock types of StaticReferenceId StockTypes; the names of one value are aliases.</summary>
    public enum StockType
    {
        ConsultationItem = 1,
        /// <summary>
        /// For a value with several names, Enum.ToString may return any of them, so compare values
        /// rather than names.
        /// </summary>
        SpecFrame = 2, frame = SpecFrame,
        SunGlass = 3, Sunglass = SunGlass, SUNGLASSES = SunGlass, sunglass = SunGlass,
        SpecLens = 4, SpectacleLens = SpecLens, specLens = SpecLens,
        ContactLens = 5, Contactlens = ContactLens, contactLens = ContactLens,
        Solution = 6, StockSolution = Solution, solution = Solution,
        /// <summary>
        /// Lens is an alias of Item (7), not of SpecLens or ContactLens.
        /// </summary>
        Item = 7, Other = Item, accessory = Item, Lens = Item,
        /// <summary>
        /// OpticalConsumable shares 8 with SpecLensAddon.
        /// </summary>
        SpecLensAddon = 8, SpectacleLensAddon = SpecLensAddon, OpticalConsumable = SpecLensAddon,
        SpecLensTint = 9, SpectacleLensTint = SpecLensTint,
        /// <summary>
        /// ContactLenseTint, spelled as it stands, is an alias of 10.
        /// </summary>
        ContactLensTint = 10, ContactLenseTint = ContactLensTint
    }

    /// <summary>QOH_AUDIT.INVENTORY_TYPE: the stock type ids.</summary>
    public enum InventoryType
    {
        /// <summary>
        /// The ids 2 to 7 match the StockType values SpecFrame through Item.
        /// </summary>
        Spectacle_Frame = 2, frames = Spectacle_Frame,
        sunglasses = 3,
        specLens = 4,
        contactLens = 5,
        solutions = 6,
        accessories = 7
    }

    /// <summary>QOH_AUDIT.TYPE: the ids of StaticReferenceId InventoryMovementTypes.</summary>
    public enum QOHType
    {
        TransferIN = 10
    }

    /// <summary>A quantity set through this API (movement type 16, "Lanlazo Touch API").</summary>
    public enum QOHAuditType
    {
        StockTakeAmended = 16
    }

    public enum QtyAdjustType
    {
        Contactlens = 16
    }

    public enum AdjustmentType
    {
        UserAdjustment = 16
    }

    public enum AdjustmentCode
    {
        UserAdjustmentPlusMinus = 16
    }

    public class ReferenceItem
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public static class ReferenceData
    {
        public static IEnumerable<ReferenceItem> ContactLensMono()
        {
            // A new list on each call, so changes a caller makes do not reach other callers.
            return new List<ReferenceItem>
            {
                new ReferenceItem { Code = "D", Name = "Distance" },
                new ReferenceItem { Code = "N", Name = "Near" }
            };
        }

        public static IEnumerable<ReferenceItem> ContactLensOrderTypes()
        {
            // D and N match ContactLensMono; H, M and L add the three add levels.
            return new List<ReferenceItem>
            {
                new ReferenceItem { Code = "D", Name = "Distance" },
                new ReferenceItem { Code = "N", Name = "Near" },
                new ReferenceItem { Code = "H", Name = "High Add" },
                new ReferenceItem { Code = "M", Name = "Medium Add" },
                new ReferenceItem { Code = "L", Name = "Low Add" }
            };
        }

        /// <summary>The person genders, all of them for an empty key or "*", else the one with that code.</summary>
        public static IQueryable<ReferenceItem> GetPersonGender(string key)
        {
            var genders = new List<ReferenceItem>
            {
                new ReferenceItem { Code = "M", Name = "Male" },
                new ReferenceItem { Code = "F", Name = "Female" },
                new ReferenceItem { Code = "X", Name = "Indeterminate / Intersex / Unspecified" }
            }.AsQueryable();

            // The code match is case-sensitive: "M" gives Male, "m" gives nothing, and null,
            // whitespace or "*" give all three.
            return string.IsNullOrWhiteSpace(key) || key.Equals("*") ? genders : genders.Where(g => g.Code.Equals(key));
        }
    }
}
