/*
 * Names the two generic colour themes; Light is the default value.
 */
namespace Quamero.SkiaUI.Utils.UI.UIHelpers
{
    public enum ThemeGenericColours
    {
        Light,
        Dark
    }
}
