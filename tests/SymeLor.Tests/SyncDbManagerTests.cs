using System.Linq;
using DbCashManager;
using SymeLor.Db;
using Xunit;

namespace SymeLor.Tests
{
    public class SyncDbManagerTests
    {
        [Fact]
        public void CategoriesComeInCashOrderThenByNameWithUnorderedOnesLast()
        {
            TestDatabase.Create();
            TestDatabase.Add(
                new VAT { ID = 1, VatCode = "22", VatValue = 22 },
                new CashCategories { ID = 1, Name = "Bevande", VatID = 1 },
                new CashCategories { ID = 2, Name = "Pane", CashOrder = 2, VatID = 1 },
                new CashCategories { ID = 3, Name = "Frutta", CashOrder = 1, VatID = 1 },
                new CashCategories { ID = 4, Name = "Latte", CashOrder = 2, VatID = 1 });

            // The categories are read once, at the first use of SyncDbManager.
            var categories = SyncDbManager.CashCategories;

            // Frutta (order 1) comes first, then Latte and Pane, which share order 2, by name,
            // then Bevande, which has no order.
            Assert.Equal(new long[] { 3, 4, 2, 1 }, categories.Keys.ToArray());
            // A category with no CashOrder is given 1000.
            Assert.Equal(1000, categories[1].CashOrder);
            // VatCode comes from the category's VAT row.
            Assert.Equal("22", categories[2].VatCode);
        }
    }
}
