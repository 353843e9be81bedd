using System;

namespace Drasavo.Data.ValueConverters
{
    /// <summary>
    /// An interface for value convertor classes
    /// </summary>
    public interface IConverter
    {
        /// <summary>
        /// Returns the display string for a value converted to the given type.
        /// </summary>
        string GetConverter(object value, Type targetType);
    }
}
