using System;

namespace Drasavo.Data.ValueConverters
{
    /// <summary>
    /// A delegate function to convert a value to a display string
    /// </summary>
    public delegate string Converter(object value, Type targetType);
}
