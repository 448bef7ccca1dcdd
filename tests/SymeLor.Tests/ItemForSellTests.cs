using System;
using System.Data.Entity;
using System.Linq;
using Common.Model;
using DbCashManager;
using SymeLor.Db;
using StandardHelper.Enum;
using Xunit;

namespace SymeLor.Tests
{
    public class ItemForSellTests
    {
        private const long DefaultGroup = 1, CustomerGroup = 2, SpecificGroup = 3;
        private static readonly long Today = DateTime.Now.Date.Ticks;

        public ItemForSellTests()
        {
            TestDatabase.Create();
            TestDatabase.Add(
                new VAT { ID = 1, VatCode = "22", VatValue = 22 },
                new Items { ID = 10, ItemCode = "A10", Description = "Acqua", VatID = 1, SellType = (int)SellType.Normal },
                new Barcodes { ID = 1, ItemId = 10, Barcode = "8001234567890" },
                new PriceTable { ID = 1, ItemID = 10, PriceGroupID = DefaultGroup, Price = 2.5 },
                new PriceTable { ID = 2, ItemID = 10, PriceGroupID = CustomerGroup, Price = 2 },
                new PriceTable { ID = 3, ItemID = 10, PriceGroupID = SpecificGroup, Price = 1.5 });
        }

        private static ItemCashModel find(string barcode = null, long? itemId = null, string itemCode = null,
            long? custPriceGroup = null, long? specificPriceGroup = null, DocumentsModel doc = null)
        {
            // With no document given, the search gets an empty DocumentsModel, not null.
            return Queries.GetItemForSell(barcode, itemId, itemCode, DefaultGroup, custPriceGroup, doc ?? new DocumentsModel(), specificPriceGroup);
        }

        private static void addPromo(long id, long item, DateTime from, DateTime to, int? onlyFidelity = null)
        {
            TestDatabase.Add(
                new SellPromo { ID = id, FromDateTime = from.Ticks, ToDateTime = to.Ticks, CashOnlyFidelity = onlyFidelity },
                new SellPromoLines { ID = id, ID_SellPromo = id, ID_Item = item, PricePromo = 1.99 });
        }

        [Fact]
        public void FindsTheItemByBarcodeIdOrCode()
        {
            Assert.Equal("A10", find(barcode: "8001234567890").ItemCode);
            Assert.Equal("A10", find(itemId: 10).ItemCode);
            Assert.Equal(10, find(itemCode: "A10").ID);
            // The number pad passes what was typed as both barcode and code.
            Assert.Equal(10, find(barcode: "A10", itemCode: "A10").ID);
            // A barcode that matches nothing gives null.
            Assert.Null(find(barcode: "0000"));
        }

        [Fact]
        public void PriceComesFromTheCustomerThenTheSpecificThenTheDefaultGroup()
        {
            // Prices: 2.5 in the default group, 1.5 in the specific one and 2 in the customer's,
            // which wins over the specific and is reported as the item's PriceGroupID.
            Assert.Equal(2.5, find(itemId: 10).DefaultPrice);
            Assert.Equal(1.5, find(itemId: 10, specificPriceGroup: SpecificGroup).DefaultPrice);
            var customer = find(itemId: 10, custPriceGroup: CustomerGroup, specificPriceGroup: SpecificGroup);
            Assert.Equal(2, customer.DefaultPrice);
            Assert.Equal(CustomerGroup, customer.PriceGroupID);
            // The customer's group when it is the current one, or a group with no price for the
            // item, gives way to the next one.
            Assert.Equal(1.5, find(itemId: 10, custPriceGroup: DefaultGroup, specificPriceGroup: SpecificGroup).DefaultPrice);
            // Group 99 has no price row for the item, so the default 2.5 applies.
            Assert.Equal(2.5, find(itemId: 10, custPriceGroup: 99).DefaultPrice);
        }

        [Fact]
        public void PromotionAppliesOnlyInsideItsDates()
        {
            // A promotion that ended yesterday is ignored; one running from yesterday to tomorrow
            // gives 1.99.
            addPromo(1, 10, DateTime.Today.AddDays(-10), DateTime.Today.AddDays(-1));
            Assert.Null(find(itemId: 10).PricePromo);

            addPromo(2, 10, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
            var item = find(itemId: 10);
            Assert.True(item.Promo);
            Assert.Equal(1.99, item.PricePromo);
        }

        [Fact]
        public void PromotionForLoyaltyCardsNeedsACardOrACustomer()
        {
            // CashOnlyFidelity 1 limits the promotion to documents with a loyalty code or a
            // customer.
            addPromo(1, 10, DateTime.Today, DateTime.Today.AddDays(1), onlyFidelity: 1);

            Assert.Null(find(itemId: 10).PricePromo);
            // A null document gets no loyalty promotion either.
            Assert.Null(Queries.GetItemForSell(null, 10, null, DefaultGroup, null, null, null).PricePromo);
            Assert.Equal(1.99, find(itemId: 10, doc: new DocumentsModel { FidelityCode = "2900000000017" }).PricePromo);
            Assert.Equal(1.99, find(itemId: 10, doc: new DocumentsModel { Customer = new CustomerModel { ID = 5 } }).PricePromo);
        }

        [Fact]
        public void ZeroOrNoPriceIsSoldOnlyAtOpenPrice()
        {
            TestDatabase.Add(
                new Items { ID = 11, ItemCode = "B11", VatID = 1, SellType = (int)SellType.Normal },
                new PriceTable { ID = 11, ItemID = 11, PriceGroupID = DefaultGroup, Price = 0 },
                new Items { ID = 12, ItemCode = "C12", VatID = 1, SellType = (int)SellType.Open },
                new PriceTable { ID = 12, ItemID = 12, PriceGroupID = DefaultGroup, Price = 0 },
                new Items { ID = 13, ItemCode = "D13", VatID = 1, SellType = (int)SellType.Open });

            // A Normal item priced 0 is not found at all. An Open item is found at price 0 and
            // also with no price row, then at 0.
            Assert.Null(find(itemId: 11));
            Assert.Equal(SellType.Open, find(itemId: 12).SellType);
            Assert.Equal(0, find(itemId: 13).DefaultPrice);
        }

        [Fact]
        public void AShopBarcodeMissIsNoItemSoTheTillTriesSixDigits()
        {
            TestDatabase.Add(new Barcodes { ID = 2, ItemId = 10, Barcode = "200001", Type = 4 });
            var code = "2000012345678";

            using (var db = new SymeLorEntities())
            {
                // As the number pad reads a shop barcode, with 7 digits and then with 6.
                long? itemId = db.Barcodes.AsNoTracking().Where(w => (w.Type == 4 || w.Type == 5) && code.Substring(0, 7) == w.Barcode).Select(s => s.ItemId).FirstOrDefault();
                // The 7-digit prefix matches no barcode of type 4 or 5, so the nullable ItemId
                // comes back null. The 6-digit prefix then finds item 10.
                Assert.Null(itemId);
                Assert.Equal(10, db.Barcodes.AsNoTracking().Where(w => (w.Type == 4 || w.Type == 5) && code.Substring(0, 6) == w.Barcode).Select(s => s.ItemId).FirstOrDefault());
            }
        }

        [Fact]
        public void ShowcaseOfACategoryListsItsSellableItemsByDescription()
        {
            TestDatabase.Add(
                new CashCategories { ID = 5, Name = "Bevande" },
                new Items { ID = 11, ItemCode = "B11", Description = "Birra", VatID = 1, CashCategory = 5 },
                new PriceTable { ID = 11, ItemID = 11, PriceGroupID = DefaultGroup, Price = 1.2 },
                new Items { ID = 12, ItemCode = "V12", Description = "Vino", VatID = 1, CashCategory = 5 },
                new Items { ID = 13, ItemCode = "A13", Description = "Aranciata", VatID = 1, CashCategory = 5 },
                new PriceTable { ID = 13, ItemID = 13, PriceGroupID = DefaultGroup, Price = 1.5 },
                new PriceTable { ID = 14, ItemID = 13, PriceGroupID = CustomerGroup, Price = 1.3 });

            // Vino has no price and is left out. The rest are sorted by description, so Aranciata
            // comes before Birra. Aranciata takes its customer price of 1.3 over the default 1.5.
            var showcase = Queries.GetItemFromCashCategory(5, DefaultGroup, CustomerGroup);

            Assert.Equal(new[] { "A13", "B11" }, showcase.Select(i => i.ItemCode));
            Assert.Equal(new[] { 1.3, 1.2 }, showcase.Select(i => i.DefaultPrice));
        }

        [Fact]
        public void TriggersOfAGroupCarryTheGroupItems()
        {
            // A promotion whose start and end are both today's midnight still counts for today.
            TestDatabase.Add(
                new SellPromo { ID = 1, FromDateTime = Today, ToDateTime = Today },
                new SellPromoTrigger { ID = 1, ID_SellPromo = 1, ID_Item = 10, DiscountPrice = 1, TriggerItemID = 10, Quantity = 2 },
                new SellPromoTrigger { ID = 2, ID_SellPromo = 1, ID_Item = 10, DiscountPrice = 0.5, TriggerGroupID = 7, TriggerValue = 20 },
                new GroupLines { ID = 1, GroupsID = 7, ItemID = 20 },
                new GroupLines { ID = 2, GroupsID = 7, ItemID = 21 });

            var item = find(itemId: 10);

            // The item trigger becomes a pair trigger of quantity 2, and the group trigger carries
            // group 7's items 20 and 21.
            Assert.Equal(2, item.PairTriggerModel.Single().TriggerQuantity);
            Assert.Equal(new long?[] { 20, 21 }, item.SellPromoTriggerModel.Single(t => t.TriggerGroupId == null && t.GroupItemIDs != null).GroupItemIDs);
            // Keyed by the promoted item 10, the 20 here is the group trigger's TriggerValue, not
            // an item ID.
            Assert.Equal(20, Queries.GetItemTriggerValue()[10]);
        }
    }
}
