using System;
using System.Linq;
using System.Reflection;

namespace Drasavo.Data.ValueConverters
{
    /// <summary>
    /// Display names of enum values for alerts and reports. The UI may hand in its own converter
    /// (OnEnumToDisplayNameConverter); without one the DisplayString of the value's
    /// EnumDisplayString attribute is used, or the value's name.
    /// </summary>
    public static class ValueConverter
    {
        public static Converter OnEnumToDisplayNameConverter { get; set; }

        public static string EnumToDisplayNameConverter(object value, Type targetType)
        {
            Converter converter = OnEnumToDisplayNameConverter;
            if (converter != null)
            {
                return converter(value, targetType);
            }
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
