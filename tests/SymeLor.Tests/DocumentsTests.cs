using System;
using System.Data.Entity;
using System.Linq;
using Common.Enum;
using Common.Model;
using DbCashManager;
using DbCashManager.Download.DBCashManagerTableDefs;
using SymeLor.Db;
using Xunit;

namespace SymeLor.Tests
{
    public class DocumentsTests
    {
        public DocumentsTests()
        {
            TestDatabase.Create();
        }

        private static Documents document(long id, DateTime date, int? openBill = null)
        {
            return new Documents { ID = id, Code = "T" + id, Date = date.Ticks, OpenBill = openBill };
        }

        [Fact]
        public void TicketsOfADayLeaveOutOpenBillsAndOtherDays()
        {
            var day = new DateTime(2026, 3, 10);
            TestDatabase.Add(
                document(1, day),
                document(2, day.AddHours(23.5)),
                document(3, day.AddHours(12), openBill: 4),
                document(4, day.AddTicks(-1)),
                document(5, day.AddDays(1)));

            var tickets = Queries.GetTicketsFromDatetime(day.AddHours(15));

            Assert.Equal(new[] { "T1", "T2" }, tickets.Select(t => t.Display).OrderBy(d => d).ToArray());
            Assert.Equal(new long[] { 1, 2 }, tickets.Select(t => t.Value).OrderBy(v => v).ToArray());
        }

        [Fact]
        public void ClosingASaleRecordsItsReceiptAndPutsItInTheDrawer()
        {
            // The open bill and its line, as the till keeps them while selling.
            var open = new Documents { Date = DateTime.Today.Ticks, OpenBill = 1, Type = (int)DocumentType.OpenBill };
            TestDatabase.Add(open);
            TestDatabase.Add(new DocumentLines { DocumentId = open.ID, Description = "Pane", Quantity = 1, TotalLine = 12.5 });
            var bill = new DocumentsModel { ID = open.ID, Total = 12.5, PaymentCash = 20, Rest = 7.5 };

            using (var db = new SymeLorEntities(true, 60))
            {
                db.ExecuteTransaction(() =>
                {
                    db.UpdateCashContent(false, 0, "mario", 20, 0, 12.5);
                    db.UpdateDocuments(bill, "0001-0042", false, false, new double[0], "42", DateTime.Now, "mario", null, null);
                });
            }

            Assert.Equal("0001-0042", Queries.GetTicketsFromDatetime(DateTime.Today).Single().Display);
            Assert.Equal(12.5, Queries.GetCashContent().Cash);
            using (var db = new SymeLorEntities())
            {
                var document = db.Documents.Single();
                Assert.True(document.Closed);
                Assert.Equal((int)DocumentType.Fiscal, document.Type);
                Assert.Equal("0001-0042", db.DocumentLines.Single().TicketNo);
                Assert.Equal((int)StandardHelper.Enum.CashOperationType.Sell, db.CashOperations.Single().OperationType);
            }
        }

        [Fact]
        public void AReturnIsWrittenWithItsLineUnderTheNewDocument()
        {
            var document = new Documents { Code = "R1", Date = DateTime.Today.Ticks, Type = (int)DocumentType.Fiscal };
            var line = new DocumentLines { Description = "Pane", Quantity = -1, TotalLine = -1.2 };

            using (var db = new SymeLorEntities(true, 60))
            {
                db.ExecuteTransaction(() => db.ActionStatements_.Execute(
                    new StatementDefinition(StatementCodes.InsertOrUpdateCashOperationDocuments).Set(document),
                    new StatementDefinition(StatementCodes.InsertCashOperationDocumentLines).Set(line)));
            }

            using (var db = new SymeLorEntities())
            {
                Assert.Equal("R1", db.DocumentLines.Include(l => l.Documents).Single().Documents.Code);
            }
        }

        [Fact]
        public void MarksOnlyTheGivenDocumentPaidInTheGivenWay()
        {
            TestDatabase.Add(document(1, DateTime.Today), document(2, DateTime.Today));

            Queries.SetPaiedPos(new DocumentsModel { ID = 1 }, true);

            using (var db = new SymeLorEntities())
            {
                var paid = db.Documents.OrderBy(d => d.ID).ToArray();
                Assert.True(paid[0].PaiedPos);
                Assert.False(paid[0].PaiedCash || paid[0].PaiedTicket || paid[1].PaiedPos);
            }
        }

        [Fact]
        public void AddClientStoresTheCustomerAndUpdatesItByItsID()
        {
            var customer = new CustomerModel
            {
                ID = 42,
                Customer = "Rossi Mario",
                CodeSdi = "ABC1234",
                CodeToShow = " 2900000000017",
                BirthDate = new DateTime(1980, 5, 1),
                Gender = Genders.Female,
                _PriceGroupidLocal = 2,
                CreationDate = new DateTime(2026, 1, 2),
                UpdateDate = new DateTime(2026, 1, 2)
            };

            Assert.True(Queries.AddClient(customer));
            customer.City = "Lucca";
            Assert.True(Queries.AddClient(customer));

            using (var db = new SymeLorEntities())
            {
                var stored = db.Customers.Single();
                Assert.Equal(42, stored.ID);
                Assert.Equal("Lucca", stored.City);
                Assert.Equal("ABC1234", stored.SdiCode);
                Assert.Equal(new DateTime(1980, 5, 1).Ticks, stored.BirthDate);
                Assert.Equal((int)Genders.Female, stored.Genders);
                Assert.Equal(2, stored.PriceGroup);
            }
        }

        [Fact]
        public void ACardGivesItsCustomersGroupOnlyWithACardDiscount()
        {
            TestDatabase.Add(
                new PriceGroups { ID = 2, PriceGroup = "Card", CardDiscountPercent = 5 },
                new PriceGroups { ID = 3, PriceGroup = "Staff" },
                new Customers { ID = 1, CodeToShow = "2900000000017", PriceGroup = 2 },
                new Customers { ID = 2, CodeToShow = "2900000000024", PriceGroup = 3 });

            Assert.Equal(2, Queries.GetCardPriceGroupByCustomerCode(" 2900000000017 ").ID);
            Assert.Null(Queries.GetCardPriceGroupByCustomerCode("2900000000024"));
            Assert.Null(Queries.GetCardPriceGroupByCustomerCode("2900000000031"));
        }

        [Fact]
        public void ItemCodeAndVariantsAreFoundFromTheirKeys()
        {
            TestDatabase.Add(
                new VAT { ID = 1, VatValue = 22 },
                new Items { ID = 10, ItemCode = "A10", VatID = 1 },
                new Barcodes { ID = 1, ItemId = 10, Barcode = "8001234567890" },
                new ItemVariantLine { ID = 1, ItemVariantID = 5, Description = "S" },
                new ItemVariantLine { ID = 2, ItemVariantID = 5, Description = "M" },
                new ItemVariantLine { ID = 3, ItemVariantID = 6, Description = "Rosso" });

            Assert.Equal("A10", Queries.GetItemCode("8001234567890"));
            var (sizes, colours) = Queries.GetItemVariantLines(5, 6);
            Assert.Equal(new[] { "S", "M" }, sizes.Select(v => v.Description));
            Assert.Equal("Rosso", colours.Single().Description);
        }
    }
}
