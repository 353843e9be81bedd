/*
 * Callback that receives the name of the new theme.
 */
namespace Quamero.GlobeViewer.GlobeView
{
	public delegate void ThemeChangeHandler(string newTheme);
}
