using System;
using Common.Model;
using Xunit;

namespace SymeLor.Tests
{
    public class ItemCashModelTests
    {
        [Fact]
        public void ValidityPeriodsKeepWellFormedForwardIntervalsToTheEndOfTheirMinute()
        {
            // "14:00-13:00" runs backwards and "18" is no range, so both are dropped. Each end is
            // stretched to second 59 of its minute.
            var item = new ItemCashModel { CashValidityPeriods = "09:00-12:30;14:00-13:00;18;19:15-20:00" };

            Assert.Equal(2, item.CashValidityPeriodsInterval.Length);
            Assert.Equal(new TimeSpan(9, 0, 0), item.CashValidityPeriodsInterval[0].FromTime);
            Assert.Equal(new TimeSpan(12, 30, 59), item.CashValidityPeriodsInterval[0].ToTime);
            Assert.Equal(new TimeSpan(19, 15, 0), item.CashValidityPeriodsInterval[1].FromTime);
            Assert.True(item.HasAdvancedOption);
        }

        [Fact]
        public void UnreadablePeriodsGiveNoRestriction()
        {
            // One unreadable entry voids the whole list, the valid 09:00-12:00 included.
            var item = new ItemCashModel { CashValidityPeriods = "09:00-12:00;ab:00-13:00" };

            Assert.Empty(item.CashValidityPeriodsInterval);
            Assert.False(item.HasAdvancedOption);
        }
    }
}
