using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace Drasavo.UI.Utils.ValueConverters
{
	/// <summary>
	/// Shows an enum value by the DisplayString of its attribute (EnumDisplayString), or by its
	/// name, for bindings and reports.
	/// </summary>
	public class EnumToDisplayNameConverter : IValueConverter
	{
		// ---------------------------------------------------------------------------------------
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DisplayName(value);
		}

		/// <summary>
		/// Finds the enum member whose display name is the given text.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || !targetType.IsEnum)
			{
				return Binding.DoNothing;
			}

			foreach (object member in Enum.GetValues(targetType))
			{
				if (DisplayName(member) == value.ToString())
				{
					return member;
				}
			}

			return Binding.DoNothing;
		}

		// ---------------------------------------------------------------------------------------
		public static string DisplayName(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}

			FieldInfo field = value.GetType().IsEnum ? value.GetType().GetField(value.ToString()) : null;
			if (field != null)
			{
				foreach (object attribute in field.GetCustomAttributes(false))
				{
					PropertyInfo display = attribute.GetType().GetProperty("DisplayString");
					if (display != null && display.PropertyType == typeof(string))
					{
						return (string)display.GetValue(attribute);
					}
				}
			}

			return value.ToString();
		}
	}
}
