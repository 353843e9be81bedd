/*
 * Callback that supplies a PenInfo for a string key and a width.
 */
using Quamero.Media;

namespace Quamero.GlobeViewer.GlobeView
{
	public delegate PenInfo PenInfoProvider(string key, float width);
}
