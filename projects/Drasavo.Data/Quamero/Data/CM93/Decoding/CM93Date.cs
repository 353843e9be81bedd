/*
 * Holds a year, month and day read from CM93 data, with zero in a field meaning that part is
 * missing. It turns them into DateTime values or attribute text.
 */
namespace Quamero.Data.CM93.Decoding
{
    using System;

    public struct CM93Date
    {
        public CM93Date(int year, int month, int day)
        {
            Year = year;
            Month = month;
            Day = day;
        }

        public int Year;
        public int Month;
        public int Day;

        /// <summary>
        /// IsUnknown needs all three fields to be zero, and IsDefined needs all three to be
        /// nonzero, so a partial date is neither.
        /// </summary>
        public bool IsUnknown => Year == 0 && Month == 0 && Day == 0;

        public bool IsDefined => Year != 0 && Month != 0 && Day != 0;

        public DateTime ToDateTime() => new DateTime(Year, Month, Day);

        /// <summary>
        /// Returns null, rather than throwing, both for a partial date and for an impossible one
        /// such as month 13.
        /// </summary>
        public DateTime? ToOptionalDateTime()
        {
            if (!IsDefined)
            {
                return null;
            }

            try
            {
                return new DateTime(Year, Month, Day);
            }
            catch
            {
                return null;
            }
        }

        public string ToDateAttribute()
        {
            if (IsUnknown) { return ""; }

            // Four-digit year, then two-digit month and day: 5, 3, 9 gives "00050309". A partial
            // date is formatted with its zeros.
            return $"{Year:d4}{Month:d2}{Day:d2}";
        }

        public string ToPeriodAttribute()
        {
            // A missing year becomes "--" and a missing day is left out, while the month is always
            // two digits: year 0, month 6, day 0 gives "--06".
            var year = this.Year == 0 ? "--" : this.Year + "";
            var day = this.Day == 0 ? "" : this.Day.ToString("d2");

            return $"{year}{this.Month:d2}{day}";
        }
    }
}
