/*
 * Builds Skia paints from pen or brush descriptions, or fetches existing ones by key.
 */
using Quamero.Media;
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
	public interface IResourceCache
	{

	
		SKPaint CreatePenStroke(PenInfo penInfo);

		SKPaint CreateSolidColourBrush(BrushInfo brushInfo);

		SKPaint GetBrush(string key);


		SKPaint GetPen(string key);

	}
}
