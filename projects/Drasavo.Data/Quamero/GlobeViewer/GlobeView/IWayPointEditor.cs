/*
 * Adds the active MouseToolMode and the current geographic point to IGISView.
 */
using Drasavo.IO.Spatial;

namespace Quamero.GlobeViewer.GlobeView
{
	public interface IWayPointEditor : IGISView
	{
		MouseToolMode MouseToolMode { get; set; }
		GPoint CurrentGeographicPoint { get; }
	}
}
