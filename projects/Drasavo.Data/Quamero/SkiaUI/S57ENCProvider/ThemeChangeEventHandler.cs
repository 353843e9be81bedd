/*
 * Callback signature notified with the name of the newly selected theme.
 */
namespace Quamero.SkiaUI.S57ENCProvider
{
    public delegate void ThemeChangeEventHandler(string newTheme);
}
