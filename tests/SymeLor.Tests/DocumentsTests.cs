using System;
using System.Data.Entity;
using System.Linq;
using Common.Enum;
using Common.Model;
using DbCashManager;
using DbCashManager.Download.DBCashManagerTableDefs;
using Common.Model.Filter;
using SymeLor.Db;
using SymeLor.Windows.Discovery;
using StandardHelper.Models;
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

            // Any time of the day selects the whole day: from midnight itself to 23:30. One tick
            // before midnight, the next day and an open bill are all left out.
            var tickets = Queries.GetTicketsFromDatetime(day.AddHours(15));

            // Display carries the document code and Value its ID.
            Assert.Equal(new[] { "T1", "T2" }, tickets.Select(t => t.Display).OrderBy(d => d).ToArray());
            Assert.Equal(new long[] { 1, 2 }, tickets.Select(t => t.Value).OrderBy(v => v).ToArray());
        }

        // What closeDocument does with a bill and the payments GetPayments makes of it.
        private static void close(DocumentsModel bill, string ticketNo, bool isVoid)
        {
            // Payment fields left null count as 0.
            var payments = new Payments { Total = bill.Total, TotalCash = bill.PaymentCash ?? 0, TotalCard = bill.PaymentPos ?? 0, Rest = bill.Rest ?? 0 };
            using (var db = new SymeLorEntities(true, 60))
            {
                // The drawer update and the document update run in one transaction.
                db.ExecuteTransaction(() =>
                {
                    db.UpdateCashContent(isVoid, 0, "mario", payments.TotalCollected, 0, payments.TotalCalc);
                    db.UpdateDocuments(bill, ticketNo, false, false, new double[0], "42", DateTime.Now, "mario", null, null);
                });
            }
        }

        [Fact]
        public void ASalePaidInCashAndByCardGoesInEachPartOfTheDrawerAndItsVoidTakesItOut()
        {
            // The open bill and its line, as the till keeps them while selling.
            var open = new Documents { Date = DateTime.Today.Ticks, OpenBill = 1, Type = (int)DocumentType.OpenBill };
            TestDatabase.Add(open);
            TestDatabase.Add(new DocumentLines { DocumentId = open.ID, Description = "Pane", Quantity = 1, TotalLine = 30 });

            // 30 paid with 20 by card and 20 in cash, 10 given back.
            close(new DocumentsModel { ID = open.ID, Total = 30, PaymentPos = 20, PaymentCash = 20, Rest = 10, CashOut = 10 }, "0001-0042", false);

            var content = Queries.GetCashContent();
            // 20 paid in cash less the 10 given back leaves 10 in cash; with 20 by card the total
            // is 30.
            Assert.Equal(new[] { 10.0, 20, 30 }, new[] { content.Cash, content.Pos, content.Total });
            using (var db = new SymeLorEntities())
            {
                // Closing updates the open bill in place, so there is still one document, now
                // closed and Fiscal.
                var document = db.Documents.Single();
                Assert.True(document.Closed);
                Assert.Equal((int)DocumentType.Fiscal, document.Type);
                // The ticket number is also written on the document's lines.
                Assert.Equal("0001-0042", db.DocumentLines.Single().TicketNo);
                Assert.Equal(30, db.CashOperations.Single().TotalVariation);
            }

            // The receipt as the till reads it back to void it: no Rest.
            var receipt = new DocumentsModel { ID = open.ID, Total = 30, PaymentPos = 20, PaymentCash = 20, CashOut = 10 };
            // Even with no Rest, the void takes out only the net 10 in cash, so every part of the
            // drawer goes back to 0.
            close(receipt, "0001-0043", true);

            content = Queries.GetCashContent();
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { content.Cash, content.Pos, content.Total });
            using (var db = new SymeLorEntities())
            {
                var voided = db.Documents.Single();
                // The voided document keeps its first ticket number; the void's number only goes
                // into Info.
                Assert.Equal("0001-0042", voided.Code);
                Assert.True(voided.IsVoid == true && voided.Reverted == true);
                Assert.Contains("0001-0043", voided.Info);
            }
        }

        [Fact]
        public void BothWaysOfReturningALineMarkItSoTheTicketSearchNoLongerOffersIt()
        {
            TestDatabase.Add(document(1, DateTime.Today), document(2, DateTime.Today, openBill: 1));
            TestDatabase.Add(
                new DocumentLines { ID = 1, DocumentId = 1, Description = "Pane", Quantity = 2 },
                new DocumentLines { ID = 2, DocumentId = 1, Description = "Latte", Quantity = 1 },
                new DocumentLines { ID = 3, DocumentId = 2, Description = "Pane", Quantity = -2, ReturnedOfLineID = 1 });

            // The return from a ticket is closed as a sale; the Remove button writes its own.
            close(new DocumentsModel { ID = 2, Total = -2, PaymentCash = -2 }, "R1", false);
            using (var db = new SymeLorEntities(true, 60))
            {
                // The Remove button writes the return document and its line through statements,
                // with no open bill.
                db.ExecuteTransaction(() => db.ActionStatements_.Execute(
                    new StatementDefinition(StatementCodes.InsertOrUpdateCashOperationDocuments).Set(new Documents { Code = "R2", Type = (int)DocumentType.Fiscal }),
                    new StatementDefinition(StatementCodes.InsertCashOperationDocumentLines).Set(new DocumentLines { Quantity = -1, ReturnedOfLineID = 2 })));
            }

            using (var db = new SymeLorEntities())
            {
                Assert.True(db.DocumentLines.Where(l => l.DocumentId == 1).All(l => l.Returned == true));
                // The inserted line is tied to the document inserted with it.
                Assert.Equal("R2", db.DocumentLines.Include(l => l.Documents).Single(l => l.ReturnedOfLineID == 2).Documents.Code);
            }
            Assert.Equal(0, new TicketProvider(() => new DocumentLinesFilter(1)).FetchCount());
        }

        [Fact]
        public void MarksOnlyTheGivenDocumentPaidInTheGivenWay()
        {
            TestDatabase.Add(document(1, DateTime.Today), document(2, DateTime.Today));

            // Only PaiedPos of document 1 is set; its other flags and document 2 stay false.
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

            // The second call with the same ID updates the stored row instead of adding another,
            // as Single below requires.
            Assert.True(Queries.AddClient(customer));
            customer.City = "Lucca";
            Assert.True(Queries.AddClient(customer));

            using (var db = new SymeLorEntities())
            {
                // Model fields are stored under other names: CodeSdi in SdiCode, BirthDate as
                // ticks, the gender as an int, _PriceGroupidLocal in PriceGroup.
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

            // Spaces around the code are ignored. A customer whose group has no card discount
            // gives null, as does an unknown code.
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
            // The first ID gives the first list and the second the second, each keeping its lines'
            // order.
            var (sizes, colours) = Queries.GetItemVariantLines(5, 6);
            Assert.Equal(new[] { "S", "M" }, sizes.Select(v => v.Description));
            Assert.Equal("Rosso", colours.Single().Description);
        }
    }
}
