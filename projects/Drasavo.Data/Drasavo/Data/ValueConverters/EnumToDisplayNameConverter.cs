using System;
using System.Globalization;

namespace Drasavo.Data.ValueConverters
{
    /// <summary>
    /// The report builders' enum display-name converter without WPF: hands on to
    /// ValueConverter.EnumToDisplayNameConverter.
    /// </summary>
    public class EnumToDisplayNameConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ValueConverter.EnumToDisplayNameConverter(value, targetType);
        }
    }
}
