/*
 * Exposes font family, size, weight and colour through four getter methods.
 */
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Media
{
    public interface ITextStyle
    {
        string GetFontFamily();
        int GetFontSize();
        string GetFontWeight();
        string GetFontColor();
    }
}
