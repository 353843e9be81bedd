/*
 * Checks PeriodicInterval, which is built from a start and an end string. Strings with no year
 * ("--MMDD" or "--MM") make an interval that repeats every year. Full dates make a fixed interval.
 * IsEnabledAt tests either a single date or a date range against it.
 */
using System;
using Quamero.Data.IHO.Data;
using Xunit;

namespace Drasavo.Data.Tests.Part015
{
    public class PeriodicIntervalTests
    {
        [Fact]
        public void PeriodAcrossTheTurnOfTheYear()
        {
            // The start comes after the end within the year, so the interval wraps: 1 November to
            // 28 February covers January and December but not July.
            var winter = new PeriodicInterval("--1101", "--0228");
            Assert.True(winter.IsPeriodic);
            Assert.True(winter.IsEnabledAt(new DateTime(2024, 1, 10)));
            Assert.True(winter.IsEnabledAt(new DateTime(2024, 12, 15)));
            Assert.False(winter.IsEnabledAt(new DateTime(2024, 7, 1)));
        }

        [Fact]
        public void PeriodWithinTheYearAndMonthOnlyEnds()
        {
            // Month-only bounds run to the end of the end month: 30 September is inside, 1 October
            // is not.
            var summer = new PeriodicInterval("--05", "--09");
            Assert.True(summer.IsEnabledAt(new DateTime(2023, 9, 30)));
            Assert.False(summer.IsEnabledAt(new DateTime(2023, 10, 1)));
            Assert.False(summer.IsEnabledAt(new DateTime(2023, 4, 30)));
        }

        [Fact]
        public void SummerPeriodIsNotEnabledInARangeAcrossTheTurnOfTheYear()
        {
            var summer = new PeriodicInterval("--0601", "--0831");
            // The November to February range never touches June to August, while a range starting
            // on 1 July overlaps it.
            Assert.False(summer.IsEnabledAt(new DateTime(2024, 11, 1), new DateTime(2025, 2, 28)));
            Assert.True(summer.IsEnabledAt(new DateTime(2024, 7, 1), new DateTime(2025, 2, 28)));
        }

        [Fact]
        public void FullDatesMakeAFixedInterval()
        {
            // Full dates tie the interval to one year, so the same day a year later is outside it.
            var once = new PeriodicInterval("20230501", "20230930");
            Assert.False(once.IsPeriodic);
            Assert.True(once.IsEnabledAt(new DateTime(2023, 6, 1)));
            Assert.False(once.IsEnabledAt(new DateTime(2024, 6, 1)));
            // Text that is not in a date form makes the constructor throw FormatException.
            Assert.Throws<FormatException>(() => new PeriodicInterval("May", "--09"));
        }
    }
}
