using System;

namespace Quamero.SkiaUI.GlobeViewer
{
	// So that the Globe control can be one thing within a user control for a platform
	public interface IGlobeViewer
	{
		/// <summary>
		/// Lets each platform host the globe as one control, reached through this interface.
		/// </summary>
		IGlobeCanvas Canvas { get; }

		IResourceCache ResourceCache { get; }

		Quamero.GlobeViewer.GlobeView.MouseToolMode MouseToolMode { get; set; }

		double Height { get; }

		double Width { get; }

		double VisibleWidth { get; set; }

		double VisibleHeight { get; set; }

		/// <summary>
		/// Horizontal offset of the globe view within the host's user interface.
		/// </summary>
		double UIOffsetX { get; set; }

		Boolean AnimationIsRunning { get; set; }

		GlobeController GlobeController{get;set;}

    }
}
