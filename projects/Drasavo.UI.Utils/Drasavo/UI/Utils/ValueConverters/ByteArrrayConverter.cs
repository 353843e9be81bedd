using System;
using System.Globalization;
using System.Windows.Data;
using Drasavo.IO;

namespace Drasavo.UI.Utils.ValueConverters
{
	/// <summary>
	/// Binds a byte array (the S-63 licence) to a text box as its hex string.
	/// </summary>
	public class ByteArrrayConverter : IValueConverter
	{
		// ---------------------------------------------------------------------------------------
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is byte[] bytes ? ByteArrayConverter.ByteArrayToString(bytes) : string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ByteArrayConverter.StringToByteArray(System.Convert.ToString(value, culture).Trim());
		}
	}
}
