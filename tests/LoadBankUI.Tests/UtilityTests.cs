using System;
using LoadBankUI.Utility;
using Xunit;

namespace LoadBankUI.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void IsoWeekOfEarlyJanuaryBelongsToThePreviousYear()
        {
            // 2021-01-03 is a Sunday in ISO week 53 of 2020.
            ISO8601.Get_ISO8601_WeekOfYear(new DateTime(2021, 1, 3), out int year, out int week);
            Assert.Equal(2020, year);
            Assert.Equal(53, week);
        }
    }
}
