using Quamero.GlobeViewer.GlobeView;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// All canvas functionality is available from this interface with base class BaseCanvas.
    /// </summary>
	public interface IGlobeCanvas
	{
		#region Properties

		IResourceCache ResourceCache
		{
			get;set;
		}

		GlobePresenter GlobePresenter
		{
			get;set;
		}

		CanvasPaintState PaintState { get; }

		int LastLayerToRender
		{
			get;set;
		}

		int LastLayerRendered
		{
			get;set;
		}
		#endregion

		#region Methods

		#region Painting and Rendering

		/// <summary>
		/// Moves the canvas from fromState to toState and returns a bool reporting whether the
		/// change was made.
		/// </summary>
		bool ChangeState(CanvasPaintState fromState, CanvasPaintState toState);

		// used for skia
		Task<Boolean> Render(SKSurface surface, SKImageInfo imageInfo);

		// used exclusively in windows where skiasurface isnt available non async
		SKSurface Render(SKImageInfo imageInfo);

		void Add(AdornerBase adorner); // waypoint adorner

        void Remove(AdornerBase adorner);

		#endregion

		#region draw or hit test pen icons within zoom level tolerances

		/// <summary>
		/// Objects that hit testing reports as under the pointer; a set, so no object appears
		/// twice.
		/// </summary>
		HashSet<object> HitTestObjects { get; }

		#endregion

		#region backup and restore of display surfaces

		Boolean UsePerspectiveView { get; set; }

		Boolean UseVectorRenderingOnly { get; set; }

		Boolean IsZoomPinching { get; set; }

		Boolean UseRenderLoop { get; set; }

		Boolean RenderOverlayOnly { get; set; }

		/// <summary>
		/// Saves the surface as a background image; RestoreBackGroundImage draws it back and
		/// returns a bool reporting whether it did.
		/// </summary>
		void SaveBackgroundImage(SKSurface surface);

		Boolean RestoreBackGroundImage(SKSurface surface);

		#endregion

		#region snapshots



		SKImage TakeSnapShot();

		#endregion

		#region test

		// Count of renders
		int RenderingCount { get; }

		/// <summary>
		/// Together with RenderingCount, this gives test measurements of rendering performance.
		/// </summary>
		double MeanRenderRate { get; }

		#endregion

	}
	#endregion

}
