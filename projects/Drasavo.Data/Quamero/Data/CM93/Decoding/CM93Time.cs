/*
 * Holds a date plus hours, minutes and seconds read from CM93 data, and turns them into a DateTime
 * or into attribute text.
 */
namespace Quamero.Data.CM93.Decoding
{
    using System;

    public struct CM93Time
    {
        public int Year;
        public int Month;
        public int Day;

        public int Hours;
        public int Minutes;
        public int Seconds;

        public CM93Time(int year, int month, int day, int hours, int mins, int seconds)
        {
            Year = year;
            Month = month;
            Day = day;
            Hours = hours;
            Minutes = mins;
            Seconds = seconds;
        }

        /// <summary>
        /// Unknown means a zero date with 255 in all three time fields, which is the pattern
        /// ReadCM93Time gives for an empty record.
        /// </summary>
        public bool IsUnknown => Year == 0 && Month == 0 && Day == 0 && Hours == 255 && Minutes == 255 && Seconds == 255;
        public bool IsDefined => Year != 0 && Month != 0 && Day != 0 && Hours != 0 && Minutes != 0 && Seconds != 0;

        public DateTime ToDateTime() => new DateTime(Year, Month, Day, Hours, Minutes, Seconds);

        /// <summary>
        /// Only the exact unknown pattern gives null. Any other impossible value throws from the
        /// DateTime constructor, unlike CM93Date.ToOptionalDateTime.
        /// </summary>
        public DateTime? ToOptionalDateTime() => IsUnknown ? (DateTime?)null : ToDateTime();

        public string ToTimeAttribute()
        {
            if (IsUnknown) { return ""; }

            // Formats as yyyyMMdd, then 'T', then HHmmss, each field zero-padded.
            return $"{Year:d4}{Month:d2}{Day:d2}T{Hours:d2}{Minutes:d2}{Seconds:d2}";
        }
    }
}
