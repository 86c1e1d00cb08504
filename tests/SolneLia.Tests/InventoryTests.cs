/*
 * Drives the inventory endpoints end to end: each test seeds rows with Sql, calls the API through
 * Send or Get, then checks the status, the body and the rows the server wrote. Stock seeds two
 * branches and one item of each of six stock types, all held at MAIN with inventory tracking on.
 * The Qoh query reads their six quantities on hand as one string, so an arrival or a return is
 * checked in one assertion. SixItems builds a request that touches every stock type at once.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace SolneLia.Tests
{
    /// <summary>Inventory arrivals, returns, movements, transfers, write-offs, purchase orders and the barcode queue.</summary>
    public class InventoryTests : TestApi
    {
        /// <summary>
        /// Every stock row has ID 1 and supplier LUX, so items in a request differ only by
        /// STOCK_TYPE_ID. The solution row alone has IS_GST 0, which the GST totals below rely on.
        /// Starting QOH is frame 2, spectacle lens 5, contact lens 10, sunglass 1, solution 4, item
        /// 3. NTH has no branch rows, which the barcode queue test relies on.
        /// </summary>
        private void Stock()
        {
            Sql("INSERT INTO BRANCH (IDENTIFIER, NAME) VALUES ('MAIN','Main'),('NTH','North');"
              + "INSERT INTO SUPPLIER (IDENTIFIER, NAME) VALUES ('LUX','Luxottica'),('BL','Bausch');"
              + "INSERT INTO SPECFRAME (ID, BARCODE, DESCRIPTION, SUPPLIER_IDENTIFIER, IS_GST) VALUES (1,'F001','Frame RB1','LUX',1);"
              + "INSERT INTO SPECFRAME_BRANCH (BRANCH_IDENTIFIER, SPECFRAMEID, COSTEX, COSTINC, LISTPRICEEX, QOH, INVENTORY, DISPLAY, CONSIGNMENT) VALUES ('MAIN',1,50,55,50,2,1,0,0);"
              + "INSERT INTO SPECLENSES (ID, BARCODE, DESCRIPTION, SUPPLIER_IDENTIFIER, IS_GST) VALUES (1,'L001','Lens SV','LUX',1);"
              + "INSERT INTO SPECLENSES_BRANCH (BRANCH_IDENTIFIER, SPECLENSESID, COSTEX, COSTINC, LISTPRICEEX, QOH, INVENTORY) VALUES ('MAIN',1,20,22,20,5,1);"
              + "INSERT INTO CONTACTLENSES (ID, BARCODE, DESCRIPTION, SUPPLIER_IDENTIFIER, IS_GST) VALUES (1,'C001','Daily CL','LUX',1);"
              + "INSERT INTO CONTACTLENSES_BRANCH (BRANCH_IDENTIFIER, CONTACTLENSESID, COSTEX, COSTINC, LISTPRICEEX, QOH, INVENTORY) VALUES ('MAIN',1,30,33,30,10,1);"
              + "INSERT INTO SUNGLASS (ID, BARCODE, DESCRIPTION, SUPPLIER_IDENTIFIER, IS_GST) VALUES (1,'S001','Sun RB','LUX',1);"
              + "INSERT INTO SUNGLASS_BRANCH (BRANCH_IDENTIFIER, SUNGLASSID, COSTEX, COSTINC, LISTPRICEEX, QOH, INVENTORY, DISPLAY, CONSIGNMENT) VALUES ('MAIN',1,40,44,40,1,1,0,0);"
              + "INSERT INTO SOLUTIONS (ID, BARCODE, DESCRIPTION, SUPPLIER_IDENTIFIER, IS_GST) VALUES (1,'SO01','Saline','LUX',0);"
              + "INSERT INTO SOLUTIONS_BRANCH (BRANCH_IDENTIFIER, SOLUTIONSID, COSTEX, COSTINC, LISTPRICEEX, QOH, INVENTORY, CONSIGNMENT) VALUES ('MAIN',1,5,5,5,4,1,0);"
              + "INSERT INTO ITEMS (ID, BARCODE, DESCRIPTION, SUPPLIER_IDENTIFIER, IS_GST) VALUES (1,'I001','Case','LUX',1);"
              + "INSERT INTO ITEMS_BRANCH (BRANCH_IDENTIFIER, ITEMSID, COSTEX, COSTINC, LISTPRICEEX, QOH, INVENTORY, CONSIGNMENT) VALUES ('MAIN',1,2,2.2,2,3,1,0);");
        }

        /// <summary>
        /// Order is frame, spectacle lens, contact lens, sunglass, solution, item. The results show
        /// these as stock types 2, 4, 5, 3, 6 and 7.
        /// </summary>
        private static string Qoh = "SELECT (SELECT QOH FROM SPECFRAME_BRANCH)||','||(SELECT QOH FROM SPECLENSES_BRANCH)||','||(SELECT QOH FROM CONTACTLENSES_BRANCH)||','"
            + "||(SELECT QOH FROM SUNGLASS_BRANCH)||','||(SELECT QOH FROM SOLUTIONS_BRANCH)||','||(SELECT QOH FROM ITEMS_BRANCH)";

        /// <summary>
        /// Only the frame line carries a price and a discount; the other lines are priced at their
        /// branch COSTEX. For example, type 4 is 4 x 20 = 80 and type 7 is 5 x 2 = 10, as the
        /// extended values below show.
        /// </summary>
        private static object[] SixItems(decimal framePrice) => new object[]
        {
            new { ID = 1, STOCK_TYPE_ID = 2, QTY = 2, LIST_PRICEEX = framePrice, DISCOUNT_PERCENT = 10 },
            new { ID = 1, STOCK_TYPE_ID = 4, QTY = 4 }, new { ID = 1, STOCK_TYPE_ID = 5, QTY = 3 }, new { ID = 1, STOCK_TYPE_ID = 3, QTY = 1 },
            new { ID = 1, STOCK_TYPE_ID = 6, QTY = 6 }, new { ID = 1, STOCK_TYPE_ID = 7, QTY = 5 }
        };

        [Fact]
        public void ArrivalAddsStockOfEveryTypeWithTotalsAndAudit()
        {
            Stock();
            var post = Send("POST", "InventoryArrival", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", INVOICE_NUMBER = "INV100", ARRIVAL_TYPE = 1, FREIGHT_EXGST = 10, ITEMS = SixItems(50) });

            Assert.Equal(HttpStatusCode.Created, post.Status);
            Assert.Equal(1L, (long)post.Body["ID"]);
            // 100-10 disc, 80, 90, 40, 30 (no tax), 10: GST 9+8+9+4+0+1 + freight 1; TOTAL = 350 - 10 + 10 + 32
            Assert.Equal("INV100|350|10|32|382", Sql("SELECT INVOICE_NUMBER||'|'||SUB_TOTAL||'|'||DISCOUNT||'|'||TOTAL_GST||'|'||TOTAL FROM STOCK_ARRIVAL"));
            // Each line is stock type, EXTENDEDEX and GST. The frame is 2 x 50 less 10% = 90, and
            // the solution line has GST 0 because its IS_GST is 0.
            Assert.Equal("2:90:9,3:40:4,4:80:8,5:90:9,6:30:0,7:10:1", Sql("SELECT group_concat(CAST(STOCK_TYPE AS int)||':'||EXTENDEDEX||':'||GST) FROM (SELECT * FROM STOCK_ARRIVAL_ITEMS ORDER BY STOCK_TYPE)"));
            // Each QOH rises by its line quantity: frame 2+2=4, spectacle lens 5+4=9, contact lens
            // 10+3=13, sunglass 1+1=2, solution 4+6=10, item 3+5=8.
            Assert.Equal("4,9,13,2,10,8", Sql(Qoh));
            // The arrival rewrites the branch cost to the discounted unit price, 50 less 10% = 45,
            // and COSTINC adds 10% GST to give 49.5.
            Assert.Equal("45|49.5", Sql("SELECT COSTEX||'|'||COSTINC FROM SPECFRAME_BRANCH"));
            // Arrivals audit as TYPE 9: one row per line, each with the quantity added to the
            // pre-arrival QOH.
            Assert.Equal(6L, Sql("SELECT COUNT(*) FROM QOH_AUDIT WHERE TYPE = 9 AND PRE_QOH + QTY = POST_QOH"));
            // The frame's transaction is found by its new quantity, 2 + 2 = 4.
            Assert.Equal("2 units arrived on Invoice INV100", Sql("SELECT DESCRIPTION FROM STOCK_TRANSACTIONS WHERE STOCK_TYPE = 2 AND CURRENT_QOH = 4"));
            var read = Get("InventoryArrivals(1)?$expand=ITEMS");
            Assert.Equal(1, (int)read.Body["ARRIVAL_TYPE"]);
            Assert.Equal(6, read.Body["ITEMS"].Count());
            Assert.Single(Get("InventoryArrivals?$filter=INVOICE_NUMBER eq 'INV100'").Body["value"]);
        }

        [Fact]
        public void ArrivalChecksItsRequiredFieldsAndItems()
        {
            Stock();
            var noInvoice = Send("POST", "InventoryArrival", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", ARRIVAL_TYPE = 1, ITEMS = SixItems(50) });
            var noItems = Send("POST", "InventoryArrival", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", INVOICE_NUMBER = "X", ARRIVAL_TYPE = 1 });
            var badType = Send("POST", "InventoryArrival", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", INVOICE_NUMBER = "X", ARRIVAL_TYPE = 4, ITEMS = SixItems(50) });

            Assert.Equal(HttpStatusCode.BadRequest, noInvoice.Status);
            Assert.Equal("INVOICE_NUMBER is missing!", (string)noInvoice.Body["error"]["message"]);
            // A post with no ITEMS answers code 815, apart from the field-level missing messages.
            Assert.Equal("815", (string)noItems.Body["error"]["code"]);
            Assert.Equal(HttpStatusCode.BadRequest, badType.Status);
            // None of the three rejected posts leaves an arrival header behind.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM STOCK_ARRIVAL"));
        }

        [Fact]
        public void ReturnTakesStockOffWithTotalsAndAudit()
        {
            Stock();
            var post = Send("POST", "InventoryReturn", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", REFERENCE = "RET1", RETURN_TYPE_ID = 1, FREIGHT_EXGST = 5,
                ITEMS = new object[] { new { ID = 1, STOCK_TYPE_ID = 2, QTY = 1, LIST_PRICEEX = 45 }, new { ID = 1, STOCK_TYPE_ID = 4, QTY = 2 }, new { ID = 1, STOCK_TYPE_ID = 5, QTY = 1 },
                    new { ID = 1, STOCK_TYPE_ID = 3, QTY = 1 }, new { ID = 1, STOCK_TYPE_ID = 6, QTY = 2 }, new { ID = 1, STOCK_TYPE_ID = 7, QTY = 3 } } });

            // A return answers 202 Accepted, where an arrival answers 201 Created.
            Assert.Equal(HttpStatusCode.Accepted, post.Status);
            // 45+40+30+40+10+6 = 171; GST 4.5+4+3+4+0+0.6; freight 5 without tax
            Assert.Equal("RET1|171|16.1|192.1", Sql("SELECT REFERENCE||'|'||SUB_TOTAL||'|'||TOTAL_GST||'|'||TOTAL FROM STOCK_RETURN"));
            Assert.Equal(6L, Sql("SELECT COUNT(*) FROM STOCK_RETURN_ITEMS WHERE STOCK_RETURN_ID = " + post.Body["ID"]));
            // Each QOH drops by its line quantity: frame 2-1=1, spectacle lens 5-2=3, contact lens
            // 10-1=9, sunglass 1-1=0, solution 4-2=2, item 3-3=0.
            Assert.Equal("1,3,9,0,2,0", Sql(Qoh));
            // Returns audit as TYPE 10, with each row's quantity taken off the pre-return QOH.
            Assert.Equal(6L, Sql("SELECT COUNT(*) FROM QOH_AUDIT WHERE TYPE = 10 AND PRE_QOH - QTY = POST_QOH"));
            // The description names the return by its ID, not by its REFERENCE.
            Assert.Equal("3 units returned on Inventory Return 1", Sql("SELECT DESCRIPTION FROM STOCK_TRANSACTIONS WHERE STOCK_TYPE = 7"));
            Assert.Equal(6, Get("InventoryReturns(1)?$expand=ITEMS").Body["ITEMS"].Count());
            Assert.Single(Get("InventoryReturns").Body["value"]);
        }

        [Fact]
        public void ReturnRejectsAnItemOfAnotherSupplierAndAnUnknownReturnType()
        {
            Stock();
            // The frame belongs to LUX, so returning it against BL must fail.
            var post = Send("POST", "InventoryReturn", new { SUPPLIER_IDENTIFIER = "BL", BRANCH_IDENTIFIER = "MAIN", RETURN_TYPE_ID = 1, ITEMS = new[] { new { ID = 1, STOCK_TYPE_ID = 2, QTY = 1 } } });

            Assert.Equal(HttpStatusCode.BadRequest, post.Status);
            Assert.Equal("ITEMS.ID '1' was not found for the given supplier!", (string)post.Body["error"]["message"]);
            // The rejected return left the frame's QOH at its seeded 2.
            Assert.Equal("2", Sql("SELECT QOH FROM SPECFRAME_BRANCH").ToString());
            var badType = Send("POST", "InventoryReturn", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", RETURN_TYPE_ID = 7, ITEMS = new[] { new { ID = 1, STOCK_TYPE_ID = 2, QTY = 1 } } });
            Assert.Equal("RETURN_TYPE_ID was not found!", (string)badType.Body["error"]["message"]);
        }

        [Fact]
        public void MovementsTransfersAndWriteOffsListFilterAndGetOne()
        {
            // Rows are written directly so that the read endpoints are tested apart from any
            // posting logic. The movements span both branches, and only transfer 1 has received
            // items.
            Sql("INSERT INTO QOH_AUDIT (ID, BRANCH_IDENTIFIER, TYPE, QTY, PRE_QOH, POST_QOH, BARCODE, INVENTORY_TYPE) VALUES (1,'MAIN',9,2,2,4,'F001',2),(2,'MAIN',10,1,4,3,'F001',2),(3,'NTH',9,5,0,5,'I001',7);"
              + "INSERT INTO STOCK_TRANSFERS (ID, FROM_BRANCH, TO_BRANCH, RECEIVED, TRANSFER_REASON) VALUES (1,'MAIN','NTH',1,'Restock'),(2,'NTH','MAIN',0,'Back');"
              + "INSERT INTO STOCK_TRANSFER_ITEMS (TRANSFERID, STOCKID, ITEM, QTY, COSTEXTAX, STOCKTYPE) VALUES (1,1,'F001',2,45,2),(2,1,'I001',1,2,7);"
              + "INSERT INTO STOCK_WRITEOFFS (ID, BRANCH_IDENTIFIER, WRITE_OFF_REASON) VALUES (1,'MAIN','Broken'),(2,'NTH','Lost');"
              + "INSERT INTO STOCK_WRITEOFF_ITEMS (WRITEOFF_ID, STOCKID, ITEM, QTY, STOCKTYPE) VALUES (2,1,'I001',1,7)");

            var moves = Get("InventoryMovements?$filter=TYPE eq 9&$orderby=ID");
            var move = Get("InventoryMovements(2)");
            var transfers = Get("InventoryTransfers?$top=1&$expand=ITEMS");
            var transfer = Get("InventoryTransfers(2)");

            // The TYPE filter spans branches: movements 1 at MAIN and 3 at NTH are both arrivals.
            Assert.Equal("1,3", string.Join(",", moves.Body["value"].Select(v => (string)v["ID"])));
            // Movement 2 took QOH from 4 to 3.
            Assert.Equal(3L, (long)move.Body["POST_QOH"]);
            Assert.Single(transfers.Body["value"]);
            // The transfer item's ITEM column is exposed as ITEM_BARCODE.
            Assert.Equal("F001", (string)transfers.Body["value"][0]["ITEMS"][0]["ITEM_BARCODE"]);
            // FROM_BRANCH is exposed as FROM_BRANCH_IDENTIFIER, and RECEIVED 0 reads back as
            // IS_RECEIVED False.
            Assert.Equal("NTH|False|Back", transfer.Body["FROM_BRANCH_IDENTIFIER"] + "|" + transfer.Body["IS_RECEIVED"] + "|" + transfer.Body["TRANSFER_REASON"]);
            Assert.Equal("Lost", (string)Assert.Single(Get("InventoryWriteOffs?$filter=BRANCH_IDENTIFIER eq 'NTH'").Body["value"])["WRITEOFF_REASON"]);
            // The write-off item was inserted without an ID and reads back as ID 1.
            Assert.Equal(1L, (long)Get("InventoryWriteOffs(2)?$expand=ITEMS").Body["ITEMS"][0]["ID"]);
        }

        [Fact]
        public void PurchaseOrderIsCreatedPatchedAndReadBack()
        {
            Stock();
            var post = Send("POST", "PurchaseOrder", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", REFERENCE = "PO-A",
                ITEMS = new object[] { new { STOCK_ITEM_ID = 1, STOCK_TYPE_ID = 2, QTY = 3, LIST_PRICEEX = 40, DISCOUNT_PERCENT = 25 }, new { STOCK_ITEM_ID = 1, STOCK_TYPE_ID = 5, QTY = 2 } } });
            // The second order sets its own IDENTIFIER in lower case, which is stored upper-cased
            // as PO-B.
            Send("POST", "PurchaseOrder", new { IDENTIFIER = "po-b", SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", ITEMS = new[] { new { STOCK_ITEM_ID = 1, STOCK_TYPE_ID = 7, QTY = 10 } } });
            var patch = Send("PATCH", "PurchaseOrder(1)", new { PURCHASE_ORDER_STATUS = "O" });
            var list = Get("PurchaseOrders?$filter=SUPPLIER_IDENTIFIER eq 'LUX'&$orderby=ID&$expand=ITEMS");
            var one = Get("PurchaseOrders(2)");

            Assert.Equal(HttpStatusCode.Created, post.Status);
            Assert.Equal(HttpStatusCode.Accepted, patch.Status);
            var first = list.Body["value"][0];
            // 3 x (40 - 25%) + 2 x 30 (the branch COSTEX)
            Assert.Equal("1|O|150|TOUCHAPI", first["IDENTIFIER"] + "|" + first["PURCHASE_ORDER_STATUS"] + "|" + first["TOTAL"] + "|" + first["USER_EDITED"]);
            // Extended prices are per line: 3 x 30 = 90, then 2 x 30 = 60.
            Assert.Equal("90,60", string.Join(",", first["ITEMS"].Select(i => (string)i["EXTENDED_PRICEEX"])));
            // An unpatched order keeps status P. Its total is 10 x the item's COSTEX of 2 = 20.
            Assert.Equal("PO-B|P|20", one.Body["IDENTIFIER"] + "|" + one.Body["PURCHASE_ORDER_STATUS"] + "|" + one.Body["TOTAL"]);
        }

        [Fact]
        public void PurchaseOrderChecksItemsAndStatus()
        {
            Stock();
            // An empty ITEMS array answers code 820.
            var noItems = Send("POST", "PurchaseOrder", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", ITEMS = new object[0] });
            Send("POST", "PurchaseOrder", new { SUPPLIER_IDENTIFIER = "LUX", BRANCH_IDENTIFIER = "MAIN", ITEMS = new[] { new { STOCK_ITEM_ID = 1, STOCK_TYPE_ID = 7, QTY = 1 } } });
            var badStatus = Send("PATCH", "PurchaseOrder(1)", new { PURCHASE_ORDER_STATUS = "ZZ" });
            var unknown = Send("PATCH", "PurchaseOrder(99)", new { PURCHASE_ORDER_STATUS = "O" });

            Assert.Equal("820", (string)noItems.Body["error"]["code"]);
            Assert.Equal("PURCHASE_ORDER_STATUS 'ZZ' was not found!", (string)badStatus.Body["error"]["message"]);
            Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
            // Neither failed patch changed the only order, which keeps its default status P.
            Assert.Equal("P", Sql("SELECT PURCHASE_ORDER_STATUS FROM PURCHASE_ORDER"));
        }

        [Fact]
        public void BarcodeQueueItemTakesBarcodeAndQuantityFromTheBranchStock()
        {
            Stock();
            // Only the stock type, the ID and the branch are sent; the server fills in the
            // barcode, the description and the quantity.
            var post = Send("POST", "BarcodeQueueItem", new { STOCK_TYPE = 2, STOCK_ID = 1, BRANCH_IDENTIFIER = "MAIN" });
            Send("POST", "BarcodeQueueItem", new { STOCK_TYPE = 7, STOCK_ID = 1, BRANCH_IDENTIFIER = "MAIN" });
            // The frame has no NTH branch row, so queueing it there answers code 810.
            var otherBranch = Send("POST", "BarcodeQueueItem", new { STOCK_TYPE = 2, STOCK_ID = 1, BRANCH_IDENTIFIER = "NTH" });
            var list = Get("BarcodeQueueItems?$filter=STOCK_TYPE eq 7");
            var one = Get("BarcodeQueueItems(" + post.Body["ID"] + ")");

            Assert.Equal(HttpStatusCode.Created, post.Status);
            Assert.Equal("810", (string)otherBranch.Body["error"]["code"]);
            // QTY is the item's QOH at MAIN, 3.
            Assert.Equal("I001|3", list.Body["value"].Single()["BARCODE"] + "|" + list.Body["value"].Single()["QTY"]);
            // The frame entry copies QOH 2, and INCLUDE is True without being sent.
            Assert.Equal("F001|Frame RB1|2|True", one.Body["BARCODE"] + "|" + one.Body["DESCRIPTION"] + "|" + one.Body["QTY"] + "|" + one.Body["INCLUDE"]);
        }
    }
}
