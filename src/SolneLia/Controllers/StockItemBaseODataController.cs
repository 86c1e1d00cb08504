/*
 * Builds a common StockItem view of a stock record, checks barcodes for clashes, and queues stock
 * transaction rows, all through the inherited db context. GetStockItem picks one of nine stock
 * tables by the numeric stock type and reads that row's branch-specific pricing. BarcodeIsInvalid
 * runs existence checks across the same nine tables. AddStockTransactionsAsync only adds entities
 * to the context and saves nothing, so whoever calls it must persist the changes. FormatItemValue
 * is a static helper for number formatting.
 */
using Common.Utils;
using SolneLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.ReferenceData;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Base controller for the stock OData controllers, which share its lookup, barcode check and
    /// transaction logging over the db context it inherits.
    /// </summary>
    public class StockItemBaseODataController : BaseODataController
    {
        /// <summary>
        /// Returns null when stockTypeId matches no handled StockType, or when no row has the given
        /// ID (and supplier, when one is given). Each case has the same shape: find the stock row,
        /// pick its branch row, then copy the common fields into a StockItem. A null
        /// supplierIdentifier turns the supplier filter off. A null or unmatched branchIdentifier
        /// still returns the item, but with no branch data.
        /// </summary>
        public StockItem GetStockItem(long stockItemId, int stockTypeId, string supplierIdentifier = null, string branchIdentifier = null)
        {
            // Stays null unless a case finds its row, so every failure path reaches the single
            // return with null.
            StockItem stockItem = null;
            // Typed as object because each case holds a different entity type, which is why every
            // field read below casts it back to that case's type.
            object stockDetail = null;

            // The int is compared with StockType values cast to int, so a caller can pass a raw
            // number. A number with no case falls through the switch and leaves stockItem null.
            switch (stockTypeId)
            {
                // Spectacle frames and sunglasses are the only cases that also set IsDisplay from
                // the branch row.
                case (int)StockType.SpecFrame:

                    // The supplier test sits inside the same predicate, so a row whose ID matches
                    // but whose supplier differs counts as not found, and the method returns null.
                    stockDetail = db.SPECFRAMEs.Where(u => u.ID.Equals(stockItemId)
                                && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        // Works on the loaded branch collection. A string's Equals against null is
                        // false, so a null branchIdentifier matches no branch row, and
                        // branchDetail becomes null.
                        var branchDetail = ((SPECFRAME)stockDetail).SPECFRAME_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        // With no branch row, ListPriceEx and SellPriceInc both fall back to 0 and
                        // IsDisplay to false. For example, a frame with IS_GST null and no row for
                        // the branch maps to IsTaxable true, ListPriceEx 0, SellPriceInc 0.
                        // ListPriceEx is filled from the branch COSTEX column.
                        stockItem = new StockItem
                        {
                            Barcode = ((SPECFRAME)stockDetail).BARCODE,
                            Description = ((SPECFRAME)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetail,
                            ListPriceEx = branchDetail?.COSTEX ?? 0,
                            SellPriceInc = branchDetail?.SELLINC ?? 0,
                            StockId = ((SPECFRAME)stockDetail).ID,
                            StockType = StockType.SpecFrame,
                            SupplierStockCode = ((SPECFRAME)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((SPECFRAME)stockDetail).IS_GST ?? true,
                            IsDisplay = branchDetail?.DISPLAY ?? false
                        };
                    }

                    break;

                // Same pattern as frames, but IsDisplay is left unassigned for this type.
                case (int)StockType.Contactlens:

                    stockDetail = db.CONTACTLENSES.Where(u => u.ID.Equals(stockItemId)
                                && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetails = ((CONTACTLENS)stockDetail).CONTACTLENSES_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((CONTACTLENS)stockDetail).BARCODE,
                            Description = ((CONTACTLENS)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetails,
                            ListPriceEx = branchDetails?.COSTEX ?? 0,
                            SellPriceInc = branchDetails?.SELLINC ?? 0,
                            StockId = ((CONTACTLENS)stockDetail).ID,
                            StockType = StockType.Contactlens,
                            SupplierStockCode = ((CONTACTLENS)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((CONTACTLENS)stockDetail).IS_GST ?? true
                        };
                    }

                    break;

                // Contact lens tints follow the same lookup and mapping, without IsDisplay.
                case (int)StockType.ContactLensTint:

                    stockDetail = db.CONTACTLENS_TINT.Where(u => u.ID.Equals(stockItemId)
                                && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetail = ((CONTACTLENS_TINT)stockDetail).CONTACTLENS_TINT_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((CONTACTLENS_TINT)stockDetail).BARCODE,
                            Description = ((CONTACTLENS_TINT)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetail,
                            ListPriceEx = branchDetail?.COSTEX ?? 0,
                            SellPriceInc = branchDetail?.SELLINC ?? 0,
                            StockId = ((CONTACTLENS_TINT)stockDetail).ID,
                            StockType = StockType.ContactLensTint,
                            SupplierStockCode = ((CONTACTLENS_TINT)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((CONTACTLENS_TINT)stockDetail).IS_GST ?? true
                        };
                    }

                    break;

                // Maps rows from the general ITEMS table, which BarcodeIsInvalid labels
                // "OTHER_ITEMS".
                case (int)StockType.Item:

                    stockDetail = db.ITEMS.Where(u => u.ID.Equals(stockItemId)
                                   && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetails = ((ITEM)stockDetail).ITEMS_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((ITEM)stockDetail).BARCODE,
                            Description = ((ITEM)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetails,
                            ListPriceEx = branchDetails?.COSTEX ?? 0,
                            SellPriceInc = branchDetails?.SELLINC ?? 0,
                            StockId = ((ITEM)stockDetail).ID,
                            StockType = StockType.Item,
                            SupplierStockCode = ((ITEM)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((ITEM)stockDetail).IS_GST ?? true
                        };
                    }

                    break;

                // Solutions follow the same lookup and mapping, without IsDisplay.
                case (int)StockType.Solution:

                    stockDetail = db.SOLUTIONS.Where(u => u.ID.Equals(stockItemId)
                                    && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetails = ((SOLUTION)stockDetail).SOLUTIONS_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((SOLUTION)stockDetail).BARCODE,
                            Description = ((SOLUTION)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetails,
                            ListPriceEx = branchDetails?.COSTEX ?? 0,
                            SellPriceInc = branchDetails?.SELLINC ?? 0,
                            StockId = ((SOLUTION)stockDetail).ID,
                            StockType = StockType.Solution,
                            SupplierStockCode = ((SOLUTION)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((SOLUTION)stockDetail).IS_GST ?? true
                        };
                    }

                    break;

                // Spectacle lenses follow the same lookup and mapping, without IsDisplay.
                case (int)StockType.SpecLens:

                    stockDetail = db.SPECLENSES.Where(u => u.ID.Equals(stockItemId)
                                   && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetails = ((SPECLENS)stockDetail).SPECLENSES_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((SPECLENS)stockDetail).BARCODE,
                            Description = ((SPECLENS)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetails,
                            ListPriceEx = branchDetails?.COSTEX ?? 0,
                            SellPriceInc = branchDetails?.SELLINC ?? 0,
                            StockId = ((SPECLENS)stockDetail).ID,
                            StockType = StockType.SpecLens,
                            SupplierStockCode = ((SPECLENS)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((SPECLENS)stockDetail).IS_GST ?? true
                        };
                    }

                    break;

                // Spectacle lens add-ons read from SPECTACLELENS_ADDON and its matching branch
                // collection.
                case (int)StockType.SpecLensAddon:

                    stockDetail = db.SPECTACLELENS_ADDON.Where(u => u.ID.Equals(stockItemId)
                                    && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetail = ((SPECTACLELENS_ADDON)stockDetail).SPECTACLELENS_ADDON_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((SPECTACLELENS_ADDON)stockDetail).BARCODE,
                            Description = ((SPECTACLELENS_ADDON)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetail,
                            ListPriceEx = branchDetail?.COSTEX ?? 0,
                            SellPriceInc = branchDetail?.SELLINC ?? 0,
                            StockId = ((SPECTACLELENS_ADDON)stockDetail).ID,
                            StockType = StockType.SpecLensAddon,
                            SupplierStockCode = ((SPECTACLELENS_ADDON)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((SPECTACLELENS_ADDON)stockDetail).IS_GST ?? true
                        };
                    }

                    break;

                // Spectacle lens tints read from SPECTACLELENS_TINT and its matching branch
                // collection.
                case (int)StockType.SpecLensTint:

                    stockDetail = db.SPECTACLELENS_TINT.Where(u => u.ID.Equals(stockItemId)
                                    && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetail = ((SPECTACLELENS_TINT)stockDetail).SPECTACLELENS_TINT_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((SPECTACLELENS_TINT)stockDetail).BARCODE,
                            Description = ((SPECTACLELENS_TINT)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetail,
                            ListPriceEx = branchDetail?.COSTEX ?? 0,
                            SellPriceInc = branchDetail?.SELLINC ?? 0,
                            StockId = ((SPECTACLELENS_TINT)stockDetail).ID,
                            StockType = StockType.SpecLensTint,
                            SupplierStockCode = ((SPECTACLELENS_TINT)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((SPECTACLELENS_TINT)stockDetail).IS_GST ?? true
                        };
                    }

                    break;

                // Sunglasses copy the branch DISPLAY flag, defaulting to false, as frames do.
                case (int)StockType.SunGlass:

                    stockDetail = db.SUNGLASSes.Where(u => u.ID.Equals(stockItemId)
                                   && (supplierIdentifier == null || u.SUPPLIER_IDENTIFIER.Equals(supplierIdentifier))).FirstOrDefault();

                    if (stockDetail != null)
                    {
                        var branchDetail = ((SUNGLASS)stockDetail).SUNGLASS_BRANCH.Where(b => b.BRANCH_IDENTIFIER.Equals(branchIdentifier)).FirstOrDefault();

                        stockItem = new StockItem
                        {
                            Barcode = ((SUNGLASS)stockDetail).BARCODE,
                            Description = ((SUNGLASS)stockDetail).DESCRIPTION,
                            ItemBranch = branchDetail,
                            ListPriceEx = branchDetail?.COSTEX ?? 0,
                            SellPriceInc = branchDetail?.SELLINC ?? 0,
                            StockId = ((SUNGLASS)stockDetail).ID,
                            StockType = StockType.SunGlass,
                            SupplierStockCode = ((SUNGLASS)stockDetail).SUPPLIER_STOCK_CODE,
                            IsTaxable = ((SUNGLASS)stockDetail).IS_GST ?? true,
                            IsDisplay = branchDetail?.DISPLAY ?? false
                        };
                    }
                    break;
            }

            // Null here means an unknown type, a missing row or a supplier mismatch; the caller
            // cannot tell which.
            return stockItem;
        }

        /// <summary>
        /// True when the barcode is missing or is already used in any of the nine stock tables. The
        /// changed property names go to every check, so the helpers can take into account which
        /// fields the request changed. Because || short-circuits, the checks run in the order
        /// written and stop at the first one that returns true. Each Any query sits in an argument
        /// position, so its database query only runs when its ValueExists call is reached. The
        /// extra parentheses around the first six checks do not change the result, since every
        /// operator is ||.
        /// </summary>
        internal bool BarcodeIsInvalid(string barcode, IEnumerable<string> changedPropertyNames)
        {
            // The missing-value check comes first, so the database is not queried for a barcode
            // that is absent. The table label string passed to each check differs from the DbSet
            // name in places, such as OTHER_ITEMS for ITEMS.
            return ValueIsMissing("BARCODE", barcode, changedPropertyNames) ||
                   (ValueExists("BARCODE", "SPECFRAMES", db.SPECFRAMEs.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames) ||
                    ValueExists("BARCODE", "SUNGLASSES", db.SUNGLASSes.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames) ||
                    ValueExists("BARCODE", "SPECLENSES", db.SPECLENSES.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames) ||
                    ValueExists("BARCODE", "SPECTACLELENS_ADDONS", db.SPECTACLELENS_ADDON.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames) ||
                    ValueExists("BARCODE", "SPECTACLELENS_TINTS", db.SPECTACLELENS_TINT.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames) ||
                    ValueExists("BARCODE", "CONTACTLENSES", db.CONTACTLENSES.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames)) ||
                    ValueExists("BARCODE", "CONTACTLENS_TINT", db.CONTACTLENS_TINT.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames) ||
                    ValueExists("BARCODE", "SOLUTIONS", db.SOLUTIONS.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames) ||
                    ValueExists("BARCODE", "OTHER_ITEMS", db.ITEMS.Any(u => u.BARCODE.Equals(barcode)), changedPropertyNames);
        }

        /// <summary>
        /// Runs synchronously and returns nothing; it only adds entities to the context. A null or
        /// empty list does nothing. Each transaction adds one STOCK_TRANSACTIONS row per entry in
        /// its Changes, so two transactions with three and one changes add four rows.
        /// </summary>
        internal void AddStockTransactionsAsync(List<StockItemTransaction> transactions)
        {
            if (transactions != null && transactions.Any())
            {
                foreach (var transaction in transactions)
                {
                    // Declared outside the inner loop but replaced for each change, so no row
                    // object is shared between changes.
                    STOCK_TRANSACTIONS stockTransaction = null;

                    foreach (var change in transaction.Changes)
                    {
                        // Fields common to the whole transaction (user, type, location, stock type
                        // and ID, barcode) are copied into every row. Branch, description and
                        // quantity on hand come from the individual change.
                        stockTransaction = new STOCK_TRANSACTIONS
                        {
                            DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds),
                            USER_ADDED = transaction.UserAdded,
                            BRANCH_IDENTIFIER = change.BranchIdentifier,
                            DESCRIPTION = change.Description,
                            TYPE = transaction.TransactionType,
                            LOCATION = transaction.Location ?? "API",
                            LOCATION_ID = transaction.LocationId,
                            STOCK_TYPE = (int)transaction.StockType,
                            STOCKID = transaction.StockId,
                            ITEM_CODE = transaction.Barcode,
                            CURRENT_QOH = change.QOH
                        };

                        // The row is only tracked by the context. A save on db is needed before it
                        // reaches the database.
                        db.STOCK_TRANSACTIONS.Add(stockTransaction);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the value through Formats.FormatDecimal twice, first with 2 and then with 4. The
        /// 4 step receives the output of the 2 step, not the original value.
        /// </summary>
        internal static decimal FormatItemValue(decimal value)
        {
            return Formats.FormatDecimal(Formats.FormatDecimal(value, 2), 4);
        }
    }
}
