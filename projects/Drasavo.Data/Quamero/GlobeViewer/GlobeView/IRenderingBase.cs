/*
 * Gives a drawable item a display priority, a RenderingType and a way to apply Transforms.
 */
namespace Quamero.GlobeViewer.GlobeView
{
	public interface IRenderingBase
	{
		int DisplayPriority { get; set; }
		RenderingType RenderingType { get; }

		void ApplyTransform(Transforms t);
	}
}
