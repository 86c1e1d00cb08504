/*
 * Data shapes for stock write-offs, branch-to-branch transfers, supplier arrivals, returns and
 * single stock movements. The write-off, transfer, arrival and return headers each pair audit
 * fields with an ITEMS collection of their own line class. The full headers expose ITEMS as a
 * deferred IQueryable, while the arrival and return edit shapes hold a List and drop the audit
 * fields and stored totals. No class computes or validates anything, so totals, GST amounts and
 * quantity-on-hand figures are carried exactly as given by whatever fills them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Web;

namespace SolneLia.Models
{
    public class InventoryWriteOffsModel
    {
        public long ID { get; set; }
        public System.Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public System.Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }

        public System.Nullable<System.DateTime> WRITEOFF_DATE { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string COMMENT { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public string WRITEOFF_REASON { get; set; }
        /// <summary>
        /// IQueryable is deferred: the items are fetched when it is enumerated, not when it is
        /// assigned, and each enumeration can run the query again. Its source therefore has to
        /// still be usable at that point.
        /// </summary>
        public IQueryable<InventoryWriteOffItemsModel> ITEMS { get; set; }

    }


    /// <summary>
    /// One written-off line. QTY is a double, so fractional quantities fit. STOCK_TYPE_ID is also a
    /// double here, while the transfer, arrival and return lines use long or int for the same name.
    /// </summary>
    public class InventoryWriteOffItemsModel
    {
        public long ID { get; set; }

        public string ITEM_BARCODE { get; set; }

        public string DESCRIPTION { get; set; }

        public double QTY { get; set; }

        /// <summary>
        /// COSTEXTAX is decimal, so a sum such as 3 x 19.95 comes out as exactly 59.85, where
        /// double arithmetic can drift.
        /// </summary>
        public decimal COSTEXTAX { get; set; }

        public double STOCK_TYPE_ID { get; set; }
    }
    public class InventoryTransfersModel
    {
        public long ID { get; set; }
        public System.Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public System.Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public System.Nullable<System.DateTime> TRANSFER_DATE { get; set; }
        public string FROM_BRANCH_IDENTIFIER { get; set; }
        public string TO_BRANCH_IDENTIFIER { get; set; }
        public string COMMENT { get; set; }
        public string USER_IDENTIFIER { get; set; }
        /// <summary>
        /// IS_RECEIVED is a plain bool that defaults to false, while RECEIVED_USER_IDENTIFIER and
        /// RECEIVED_DATE may be null. The class does not force the three to agree.
        /// </summary>
        public bool IS_RECEIVED { get; set; }
        public string RECEIVED_USER_IDENTIFIER { get; set; }
        public Nullable<DateTime> RECEIVED_DATE { get; set; }
        public string TRANSFER_REASON { get; set; }
        public Nullable<long> INVOICE_ID { get; set; }
        public IQueryable<InventoryTransferItemsModel> ITEMS { get; set; }

    }
    /// <summary>
    /// One transferred line. Unlike the write-off line, it carries a COLOUR_DESCRIPTION and a long
    /// STOCK_TYPE_ID.
    /// </summary>
    public class InventoryTransferItemsModel
    {
        public long ID { get; set; }
       
        public string ITEM_BARCODE { get; set; }

        public string DESCRIPTION { get; set; }

        public double QTY { get; set; }

        public decimal COSTEXTAX { get; set; }

        public string COLOUR_DESCRIPTION { get; set; }

        public long STOCK_TYPE_ID { get; set; }
      }

    //ARRIVALS

    public class InventoryArrivalsModel
    {
        /// <summary>
        /// The arrival header as stored, with audit fields, charges, stored totals and purchase
        /// order and order links.
        /// </summary>
        public long ID { get; set; }
        public System.Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public System.Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string INVOICE_NUMBER { get; set; }
        public string REFERENCE { get; set; }
        public Nullable<DateTime> ARRIVAL_DATE { get; set; }
        public Nullable<DateTime> INVOICE_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string OTHERITEM_DETAILS { get; set; }
        /// <summary>
        /// The other-item and freight charges each have an ex-GST amount, an inc-GST amount and an
        /// is-GST flag as three separate settable values. Nothing here derives the inc amount from
        /// the ex amount or the flag.
        /// </summary>
        public Nullable<bool> OTHERITEM_IS_GST { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTEX { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTINC { get; set; }
        public Nullable<bool> FREIGHT_IS_GST { get; set; }
        public Nullable<decimal> FREIGHT_EXGST { get; set; }
        public Nullable<decimal> FREIGHT_INCGST { get; set; }
        public Nullable<decimal> DISCOUNT { get; set; }
        /// <summary>
        /// SUB_TOTAL, TOTAL_GST and TOTAL are plain stored values, not computed properties, so
        /// changing a line or a charge does not update them.
        /// </summary>
        public Nullable<decimal> TOTAL_GST { get; set; }
        public Nullable<int> ARRIVAL_TYPE { get; set; }
        public Nullable<bool> FROM_PURCH_ORDER { get; set; }
        /// <summary>
        /// PURCH_ORDER_ID is a string here but a nullable long in InventoryArrivalModel, so a value
        /// copied between the two needs a conversion.
        /// </summary>
        public string PURCH_ORDER_ID { get; set; }
        public Nullable<decimal> SUB_TOTAL { get; set; }
        public Nullable<decimal> TOTAL { get; set; }
        public Nullable<long> ORDER_ID { get; set; }
        public Nullable<int> ORDER_TYPE { get; set; }
        public IQueryable<InventoryArrivalItemsModel> ITEMS { get; set; }
    }

    /// <summary>
    /// The editable arrival shape: it has no audit fields, no inc-GST amounts and no totals, and
    /// holds its lines in an in-memory List rather than a query.
    /// </summary>
    public class InventoryArrivalModel
    {
        public long ID { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string INVOICE_NUMBER { get; set; }
        public string REFERENCE { get; set; }
        public Nullable<DateTime> ARRIVAL_DATE { get; set; }
        public Nullable<DateTime> INVOICE_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string OTHERITEM_DETAILS { get; set; }
        public Nullable<bool> OTHERITEM_IS_GST { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTEX { get; set; }
        public Nullable<bool> FREIGHT_IS_GST { get; set; }
        public Nullable<decimal> FREIGHT_EXGST { get; set; }
        /// <summary>
        /// ARRIVAL_TYPE is a non-nullable int here but nullable on InventoryArrivalsModel. Copying
        /// a null across needs a chosen default, and if left unset the value is 0.
        /// </summary>
        public int ARRIVAL_TYPE { get; set; }
        public Nullable<bool> FROM_PURCH_ORDER { get; set; }
        public Nullable<long> PURCH_ORDER_ID { get; set; }
        public List<InventoryArrivalItemsModel> ITEMS { get; set; }
    }

    /// <summary>
    /// One arrival line, used by both arrival shapes. QTY, LIST_PRICEEX and EXTENDED_PRICEEX are
    /// independent settable values; the class does not compute the extended price from quantity,
    /// list price and DISCOUNT_PERCENT.
    /// </summary>
    public class InventoryArrivalItemsModel
    {
        public long ID { get; set; }
        public long UNIQUE_ITEM_ID { get; set; }
        public int STOCK_TYPE_ID { get; set; }
        public Nullable<int> QTY { get; set; }
        public string ITEM_COMMENT { get; set; }
         public Nullable<double> DISCOUNT_PERCENT { get; set; }
        public Nullable<decimal> LIST_PRICEEX { get; set; }
        public Nullable<bool> IS_TAXABLE { get; set; }
        public Nullable<decimal> EXTENDED_PRICEEX { get; set; }
    }

    /// <summary>
    /// A single stock movement row with no collection of lines. It carries barcode, supplier stock
    /// code and description text directly instead of an item key.
    /// </summary>
    public class InventoryMovementsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public long? TYPE { get; set; }
        public long? QTY { get; set; }
        /// <summary>
        /// PRE_QOH and POST_QOH sit beside QTY, but no rule here ties them together, so a row with
        /// PRE_QOH 5, QTY 2 and any POST_QOH is accepted as it is.
        /// </summary>
        public long? PRE_QOH { get; set; }
        public long? POST_QOH { get; set; }
        public string BARCODE { get; set; }
        public string SUPPLIER_STOCK_CODE { get; set; }
        public string INVENTORY_DESCRIPTION { get; set; }
        public long? INVENTORY_TYPE { get; set; }
        public bool? DISPLAY { get; set; }
        public bool? CONSIGNMENT { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string TRANSFER_BRANCH_IDENTIFIER { get; set; }
        public string ADJUSTMENT_REASON { get; set; }
    }

    /// <summary>
    /// The return header as stored. It mirrors the arrival header's charge and total fields and
    /// adds a credit note number and credit dates.
    /// </summary>
    public class InventoryReturnsModel
    {
        public long ID { get; set; }
        public System.Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public System.Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string REFERENCE { get; set; }
        public System.Nullable<System.DateTime> RETURN_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string CREDITNOTE_NO { get; set; }
        public Nullable<DateTime> CREDIT_ENT_DATE { get; set; }
        public Nullable<DateTime> CREDIT_DATE { get; set; }
        public string OTHERITEM_DETAILS { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTEX { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTINC { get; set; }
        public Nullable<bool> OTHERITEM_IS_GST { get; set; }
        public Nullable<decimal> FREIGHT_EXGST { get; set; }
        public Nullable<decimal> FREIGHT_INCGST { get; set; }
        public Nullable<bool> FREIGHT_IS_GST { get; set; }
        public Nullable<decimal> TOTAL_GST { get; set; }
        /// <summary>
        /// RETURN_TYPE_ID is nullable here but a plain int on InventoryReturnModel, where an unset
        /// value reads as 0.
        /// </summary>
        public Nullable<int> RETURN_TYPE_ID { get; set; }
        public Nullable<decimal> SUB_TOTAL { get; set; }
        public Nullable<decimal> TOTAL { get; set; }
        public IQueryable<InventoryReturnItemsModel> ITEMS { get; set; }
    }

    /// <summary>
    /// The editable return shape, without audit fields, inc-GST amounts, a GST total or totals,
    /// holding its lines in a List.
    /// </summary>
    public class InventoryReturnModel
    {
        public long ID { get; set; }
        public string SUPPLIER_IDENTIFIER { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string REFERENCE { get; set; }
        public Nullable<DateTime> RETURN_DATE { get; set; }
        public string COMMENTS { get; set; }
        public string CREDITNOTE_NO { get; set; }
        public Nullable<DateTime> CREDIT_ENT_DATE { get; set; }
        public Nullable<DateTime> CREDIT_DATE { get; set; }
        public string OTHERITEM_DETAILS { get; set; }
        public Nullable<decimal> OTHERITEM_AMOUNTEX { get; set; }
        public Nullable<bool> OTHERITEM_IS_GST { get; set; }
        public Nullable<decimal> FREIGHT_EXGST { get; set; }
        public Nullable<bool> FREIGHT_IS_GST { get; set; }
        public int RETURN_TYPE_ID { get; set; }
        public List<InventoryReturnItemsModel> ITEMS { get; set; }
    }

    /// <summary>
    /// One returned line, used by both return shapes. It matches the arrival line but has no item
    /// comment or discount percent.
    /// </summary>
    public class InventoryReturnItemsModel
    {
        public long ID { get; set; }
        public long UNIQUE_ITEM_ID { get; set; }
        public int STOCK_TYPE_ID { get; set; }
        public Nullable<int> QTY { get; set; }
        public Nullable<decimal> LIST_PRICEEX { get; set; }
        public Nullable<bool> IS_TAXABLE { get; set; }
        public Nullable<decimal> EXTENDED_PRICEEX { get; set; }
    }
}
