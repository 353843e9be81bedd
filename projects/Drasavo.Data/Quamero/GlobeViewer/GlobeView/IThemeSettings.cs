/*
 * Exposes a settable theme name, which is its only member.
 */
namespace Quamero.GlobeViewer.GlobeView
{
	public interface IThemeSettings
	{
		string Name { get; set; }
	}
}
