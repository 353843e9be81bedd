/*
 * Holds a settable minimum and maximum scale for an item.
 */
namespace Quamero.GlobeViewer.GlobeView
{
	public interface IScaleDependent
	{
		double MinScale { get; set; }
		double MaxScale { get; set; }
	}
}
