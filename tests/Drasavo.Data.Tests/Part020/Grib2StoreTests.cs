/*
 * Writes three GRIB2 records: two share the analysis time and one is six hours later. Grib2Store
 * then lists one timestamp per distinct valid time, each mapped to its forecast hour.
 * FindTimestamp picks the record whose valid time is nearest the text it is given.
 */
using Drasavo.Data.Tests.Part035;
using Quamero.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part020
{
    public class Grib2StoreTests
    {
        [Fact]
        public void Timestamps_AreTheValidTimesOfTheForecasts_AndFindTimestampTakesTheClosest()
        {
            float[] values = { 1, 2, 3, 4, 5, 6 };
            string path = GribTestFiles.Write("world.grb2",
                GribTestFiles.Grib2(2, 2, 0, 3, 2, 50, 0, 1, 0x40, values, 0),
                GribTestFiles.Grib2(2, 3, 0, 3, 2, 50, 0, 1, 0x40, values, 0),
                GribTestFiles.Grib2(2, 2, 6, 3, 2, 50, 0, 1, 0x40, values, 0));
            var store = new Grib2Store(path);

            // The two records at hour 0 share a valid time, so they collapse into one key and
            // leave two timestamps, not three.
            Assert.Equal(new[] { GribTestFiles.RefTime, GribTestFiles.RefTime.AddHours(6) }, store.Timestamps.Keys);
            Assert.Equal(new[] { 0, 6 }, store.Timestamps.Values);
            // 11:00 is nearer the +6 h valid time than the analysis time, so the +6 h record is
            // returned.
            Assert.Equal(6, store.FindTimestamp("2024-03-05 11:00:00").NumericValue);
            store.Close();
        }
    }
}
