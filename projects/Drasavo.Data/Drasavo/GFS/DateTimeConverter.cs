/*
 * Formats a DateTime as "dd-MMM-yyyy HH:mm:ss" text in the current culture, ignoring the culture
 * argument; null or any other type gives an empty string.
 */
using System;

namespace Drasavo.GFS
{
    public class DateTimeConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string date = "";

            if (value != null && value.GetType() == typeof(DateTime))
                date = ((DateTime)value).ToString("dd-MMM-yyyy HH:mm:ss");

            return date;
        }
    }
}
