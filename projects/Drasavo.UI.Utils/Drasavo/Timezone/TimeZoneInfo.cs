using System;
using System.Collections.Generic;

namespace Drasavo.Timezone
{
    /// <summary>
    /// A time zone of the system list, with the offset from UTC that applies now (daylight saving
    /// included), for the ship's clock settings.
    /// </summary>
    public class TimeZoneInfo
    {
        // ---------------------------------------------------------------------------------------
        private readonly System.TimeZoneInfo zone;

        public TimeZoneInfo(System.TimeZoneInfo zone)
        {
            this.zone = zone;
        }

        public string Id
        {
            get { return this.zone.Id; }
        }

        public string DisplayName
        {
            get { return this.zone.DisplayName; }
        }

        public TimeSpan CurrentUtcOffset
        {
            get { return this.zone.GetUtcOffset(DateTime.UtcNow); }
        }

        // ---------------------------------------------------------------------------------------
        public static IEnumerable<TimeZoneInfo> GetTimeZones()
        {
            foreach (System.TimeZoneInfo zone in System.TimeZoneInfo.GetSystemTimeZones())
            {
                yield return new TimeZoneInfo(zone);
            }
        }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
