/*
 * WPF value converters that turn bound values into display text. The two date converters format a
 * DateTime with a fixed pattern and parse text back, returning DependencyProperty.UnsetValue when
 * parsing fails. The latitude and longitude converters format a GeogPosition, or any subclass of
 * it, through GeogPosition's own formatting helpers, and they work one way only. Null or unmatched
 * input becomes an empty string rather than an error.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.UI.PlanValidation.ValueConverters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays empty for null or any value whose runtime type is not exactly DateTime.
            string strTime = "";
            if (value != null)
            {
                if (value.GetType() == typeof(DateTime))
                {
                    // No format provider is passed, so the month abbreviation follows the current
                    // thread culture, not the culture argument.
                    strTime = ((DateTime)value).ToString("dd-MMM-yyyy");
                }
            }
            return strTime;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime time;
            // A non-string value becomes null through "as", and TryParse then returns false, so it
            // falls through to UnsetValue.
            if (value != null && DateTime.TryParse(value as string, out time))
            {
                return time;
            }
            // UnsetValue tells the binding engine that no value was produced, so the source
            // property keeps its current value.
            return DependencyProperty.UnsetValue;
        }
    }


    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strTime = "";
            if (value != null)
            {
                if (value.GetType() == typeof(DateTime))
                {
                    // Same as DateConverter but appends 24-hour time to the second, for example
                    // 14:05:09.
                    strTime = ((DateTime)value).ToString("dd-MMM-yyyy HH:mm:ss");
                }
            }
            return strTime;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime time;
            if (value != null && DateTime.TryParse(value as string, out time))
            {
                return time;
            }
            return DependencyProperty.UnsetValue;
        }
    }
    [ValueConversion(typeof(RoutePoint), typeof(string))]
    public class LatitudeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strLat = "";
            if (value != null)
            {
                if (value is GeogPosition || value.GetType().IsSubclassOf(typeof(GeogPosition)))
                {
                    // Probably RoutePoint
                    GeogPosition geogPos = (GeogPosition)value;
                    // GPoint takes longitude first and latitude second, and the whole point is
                    // passed even though only latitude is formatted.
                    strLat = GeogPosition.FormatAsLatToString(new GPoint(geogPos.Longitude, geogPos.Latitude));

                }
            }

            return strLat;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only: any attempt to write back from the target throws.
            throw new Exception("Cant convert back");
        }
    }

    [ValueConversion(typeof(RoutePoint), typeof(string))]
    public class LongitudeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strLong = "";
            if (value != null)
            {
                if (value is GeogPosition || value.GetType().IsSubclassOf(typeof(GeogPosition)))
                {
                    // Probably RoutePoint
                    GeogPosition geogPos = (GeogPosition)value;
                    // Same point order as LatitudeConverter, but only the longitude part is
                    // formatted.
                    strLong = GeogPosition.FormatAsLongToString(new GPoint(geogPos.Longitude, geogPos.Latitude));

                }
            }

            return strLong;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("Cant convert back");
        }
    }


}
