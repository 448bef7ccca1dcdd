using System;
using System.Linq;
using Common.GlobalProperties;
using DbCashManager;
using SymeLor.Db;
using StandardHelper.Enum;
using Xunit;

namespace SymeLor.Tests
{
    public class CashTests
    {
        /// <summary>
        /// xUnit builds a new CashTests for every fact, so Create runs again before each test.
        /// </summary>
        public CashTests()
        {
            TestDatabase.Create();
        }

        /// <summary>
        /// Every operation is recorded under the same operator name, which the first test reads
        /// back from each row.
        /// </summary>
        private static void operation(CashOperationType type, double cash, double pos = 0)
        {
            Queries.AddCashOperation(new CashOperations
            {
                OperationType = (int)type,
                CashVariation = cash,
                PosVariation = pos,
                CreationDate = DateTime.Now.Ticks
            }, "mario");
        }

        [Fact]
        public void CashOperationsChangeTheDrawerTotals()
        {
            Assert.Equal(0, Queries.GetCashContent().Total);

            operation(CashOperationType.Deposit, 100, pos: 20.05);
            operation(CashOperationType.Withdrawal, 30.1);

            var content = Queries.GetCashContent();
            // A deposit of 100 less a withdrawal of 30.1 leaves 69.9 in cash; the 20.05 card part
            // brings the total to 89.95.
            Assert.Equal(69.9, content.Cash);
            Assert.Equal(20.05, content.Pos);
            Assert.Equal(89.95, content.Total);
            using (var db = new SymeLorEntities())
            {
                Assert.Equal(new[] { "mario", "mario" }, db.CashOperations.Select(o => o.Operator).ToArray());
            }
        }

        [Fact]
        public void AnOperationOfNoKnownTypeWritesNothing()
        {
            operation(CashOperationType.Deposit, 100);

            // A type outside the enum throws, and no row is written for it, so the earlier deposit
            // stays the only row.
            Assert.Throws<InvalidOperationException>(() => operation((CashOperationType)99, 50));

            Assert.Equal(100, Queries.GetCashContent().Cash);
            using (var db = new SymeLorEntities())
            {
                Assert.Equal(1, db.CashOperations.Count());
            }
        }

        [Fact]
        public void AligningSetsTheCountedCashAndClearsTheRest()
        {
            operation(CashOperationType.Deposit, 100, pos: 40);

            // The counted amount replaces the cash (100 becomes 95.5) and the card part of 40 is
            // cleared, whatever was there before.
            Queries.AlignAndClearCashCounter(95.5);

            var content = Queries.GetCashContent();
            Assert.Equal(95.5, content.Cash);
            Assert.Equal(0, content.Pos);
            Assert.Equal(95.5, content.Total);
            Assert.Equal(DateTime.Today, content.LastReset.Date);
        }

        [Fact]
        public void DailyClosingIsDueOnlyWhenFlaggedAndClearingCountsIt()
        {
            // Closing is due only once IsDailyCalling is "1". Clearing it turns the flag off and
            // raises DailyClosingValue from 0 to 1, both in the cached settings and in the stored
            // ones.
            Assert.False(Queries.DoDailyClosing());
            Queries.SetSetting(CashSetting.IsDailyCalling, "1");
            Assert.True(Queries.DoDailyClosing());

            Queries.UpdateDailyClosing();

            Assert.False(Queries.DoDailyClosing());
            Assert.Equal(1, GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.DailyClosingValue));
            Assert.Equal("1", Queries.GetSettings()[CashSetting.DailyClosingValue]);
        }
    }
}
