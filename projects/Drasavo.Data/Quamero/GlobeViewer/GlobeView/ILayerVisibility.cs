/*
 * Pairs a settable visibility flag with a visibility check for a given scale.
 */
namespace Quamero.GlobeViewer.GlobeView
{
	public interface ILayerVisibility
	{
		bool Visible { get; set; }
		bool IsVisibleAtScale(double scale);
	}
}
