using System;
using System.Linq;
using Common.Model.Filter;
using DbCashManager;
using SymeLor.Windows.Discovery;
using Xunit;

namespace SymeLor.Tests
{
    /// <summary>The data behind the search windows: the count and the page each list shows.</summary>
    public class SearchProvidersTests
    {
        public SearchProvidersTests()
        {
            // xUnit builds a new instance for each test, so each test starts from a fresh
            // database.
            TestDatabase.Create();
        }

        [Fact]
        public void ItemSearchPagesTheItemsMatchingDescriptionOrCodeWithThePriceOfTheGroup()
        {
            TestDatabase.Add(
                new VAT { ID = 1, VatValue = 22 },
                new Items { ID = 1, ItemCode = "A1", Description = "Acqua frizzante", VatID = 1 },
                new Items { ID = 2, ItemCode = "A2", Description = "ACQUA naturale", VatID = 1 },
                new Items { ID = 3, ItemCode = "B3", Description = "Birra", VatID = 1 },
                new PriceTable { ID = 1, ItemID = 2, PriceGroupID = 1, Price = 0.5 },
                new PriceTable { ID = 2, ItemID = 2, PriceGroupID = 2, Price = 0.4 });
            // "acqua" matches both descriptions whatever their case; "Birra" is left out.
            var provider = new ItemsProvider(() => new ItemsCashFilter(true, false) { Description = "acqua", PriceGroupID = 1 });

            Assert.Equal(2, provider.FetchCount());
            // FetchRange takes a start and a count: (0, 1) is the first item and (1, 1) the
            // second.
            var page = provider.FetchRange(0, 1);

            Assert.Equal("A2", page.Single().ItemCode);
            // 0.5 is item 2's price in group 1; its group 2 price of 0.4 is not used.
            Assert.Equal(0.5, page.Single().DefaultPrice);
            Assert.Equal("A1", provider.FetchRange(1, 1).Single().ItemCode);

            // The window searches what was typed as both the description and the code.
            var byCode = new ItemsProvider(() => new ItemsCashFilter(true, false) { Description = "b3", ItemCode = "b3", PriceGroupID = 1 });
            // Only the code matches here: "b3" finds "B3", and no description contains it.
            Assert.Equal(1, byCode.FetchCount());
            Assert.Equal("Birra", byCode.FetchRange(0, 50).Single().Description);
        }

        [Fact]
        public void TicketSearchListsOnlyTheLinesStillToReturnOfAClosedTicket()
        {
            // Only Pane and Mele still have quantity to return. Latte is fully returned (3 and
            // -3), Reso is itself a return with a negative quantity, and Uova is flagged Returned.
            TestDatabase.Add(
                new Documents { ID = 1, Code = "T1", Date = DateTime.Today.Ticks },
                new Documents { ID = 2, Code = "T2", Date = DateTime.Today.Ticks, OpenBill = 1 },
                new DocumentLines { ID = 1, DocumentId = 1, Description = "Pane", Quantity = 2 },
                new DocumentLines { ID = 2, DocumentId = 1, Description = "Latte", Quantity = 3, ReturnedQuantity = -3 },
                new DocumentLines { ID = 3, DocumentId = 1, Description = "Reso", Quantity = -1 },
                new DocumentLines { ID = 4, DocumentId = 1, Description = "Uova", Quantity = 1, Returned = true },
                new DocumentLines { ID = 5, DocumentId = 1, Description = "Mele", Quantity = 3, ReturnedQuantity = -1 },
                new DocumentLines { ID = 6, DocumentId = 2, Description = "Conto aperto", Quantity = 1 });

            var provider = new TicketProvider(() => new DocumentLinesFilter(1));
            Assert.Equal(2, provider.FetchCount());
            Assert.Equal(new[] { "Pane", "Mele" }, provider.FetchRange(0, 50).Select(l => l.Description));

            // Ticket 2 is an open bill, so none of its lines are listed.
            Assert.Equal(0, new TicketProvider(() => new DocumentLinesFilter(2)).FetchCount());
        }

        [Fact]
        public void CustomerSearchMatchesThePartOfANameAndBringsThePriceGroup()
        {
            TestDatabase.Add(
                new PriceGroups { ID = 2, PriceGroup = "Soci" },
                new Customers { ID = 1, Customer = "Rossi Mario", PriceGroup = 2 },
                new Customers { ID = 2, Customer = "Bianchi Anna" });
            var provider = new CustomersProvider(() => new CustomersFilter("ROSSI", null, true, true));

            Assert.Equal(1, provider.FetchCount());
            var customer = provider.FetchRange(0, 100).Single();

            Assert.Equal(1, customer.ID);
            // _PriceGroupLocal holds the name of the customer's group, taken from PriceGroups.
            Assert.Equal("Soci", customer._PriceGroupLocal);
        }
    }
}
