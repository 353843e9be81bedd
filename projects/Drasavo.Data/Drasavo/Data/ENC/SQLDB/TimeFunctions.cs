/*
 * Numbers weeks from a start day near the beginning of the year: the first Thursday, or the first
 * Friday for NZ and AUS product types. GetWeek counts whole seven-day blocks from that day, and
 * GetDateTime maps a week number back to a date using the Thursday rule.
 */
using Drasavo.Data.General;
using System;

namespace Drasavo.Data.ENC.SQLDB
{
    public class TimeFunctions
    {
        /// <summary>
        /// Steps forward from 1 January to the first matching weekday. If 1 January is a Tuesday,
        /// the Thursday start is two days later; if it is already the weekday, no steps are taken.
        /// </summary>
        public static DateTime GetStartDate(int year, IENCProduct productType = null)
        {
            DateTime iDate = new DateTime(year, 1, 1);

            if (productType != null)
            {
                switch ((ProductTypeEnum) productType.ID)
                {
                    case ProductTypeEnum.NZ:

                        while (iDate.DayOfWeek != DayOfWeek.Friday)
                        {
                            iDate = iDate.AddDays(1);
                        }
                        break;
                    case ProductTypeEnum.AUS:

                        while (iDate.DayOfWeek != DayOfWeek.Friday)
                        {
                            iDate = iDate.AddDays(1);
                        }
                        break;
                    default:

                        while (iDate.DayOfWeek != DayOfWeek.Thursday)
                        {
                            iDate = iDate.AddDays(1);
                        }
                        break;
                }
            }
            else
            {
                while (iDate.DayOfWeek != DayOfWeek.Thursday)
                {
                    iDate = iDate.AddDays(1);
                }
            }

            return iDate;
        }

        /// <summary>
        /// Dates before the start day give week 0. With a start on day 3 of the year, day 16 gives
        /// (16 - 3) / 7 + 1 = 2. Only days within dateTime's own year are compared.
        /// </summary>
        public static int GetWeek(DateTime dateTime, IENCProduct productType = null)
        {
            int iWeek = 0;

            DateTime startDate = TimeFunctions.GetStartDate(dateTime.Year, productType);

            if (startDate <= dateTime)
            {
                iWeek = ((dateTime.DayOfYear - startDate.DayOfYear) / 7) + 1;
            }

            return iWeek;
        }

        /// <summary>
        /// No product type is passed, so the Thursday start is always used. Week 1 returns the
        /// start day itself, and week 2 returns the day seven days later.
        /// </summary>
        public static DateTime GetDateTime(int iYear, int iWeek)
        {
            DateTime startDate = TimeFunctions.GetStartDate(iYear);
            return startDate.AddDays(((double)(iWeek - 1) * 7));
        }
    }
}
