using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.Spatial;

using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.Adorners;

using SkiaSharp.Views.Desktop;
using SkiaSharp.Views.WPF;

namespace Quamero.SkiaUI.Utils
	{
	/// <summary>
	/// The WPF half of the globe viewer: a Skia element that draws the globe canvas on every
	/// render, keeps the view size in step with the element's size, and repaints when the
	/// presenter asks for it. Mouse events (MouseMove, MouseLeftButtonDown, ...) come from the
	/// WPF element itself.
	/// </summary>
	public partial class GlobeViewer : SKElement
		{
		RouteAdorner routeAdorner;

		// ---
		/// <summary>
		/// Raised whenever MouseToolMode is set.
		/// </summary>
		public event EventHandler MouseToolModeChanged;

		/// <summary>
		/// Created on first access over the presenter and added to the canvas, so routes drawn by
		/// the panels and the input helpers all go to the one adorner.
		/// </summary>
		public RouteAdorner RouteAdorner
			{
			get
				{
				if (routeAdorner == null)
					{
					routeAdorner = new RouteAdorner(GlobeController.GlobePresenter);
					Canvas.Add(routeAdorner);
					}

				return routeAdorner;
				}
			}

		// --- input helpers' members
		/// <summary>
		/// Set by the mouse and touch helpers while the pointer moves over the globe.
		/// </summary>
		public bool PointerIsMoving { get; set; }

		/// <summary>
		/// True when the mouse position of the event lies inside this element.
		/// </summary>
		public bool CheckIsMouseOver(MouseEventArgs e)
			=> IsInside(e.GetPosition(this));

		/// <summary>
		/// True when the touch position of the event (from the application's JTouch source) lies
		/// inside this element.
		/// </summary>
		public bool CheckIsTouchOver(Quamero.SkiaUI.WPF.TouchEventArgs e)
			=> IsInside(e.GetTouchPoint(this));

		/// <summary>
		/// The presenter of this viewer's globe.
		/// </summary>
		public GlobePresenter Presenter => GlobeController.GlobePresenter;

		/// <summary>
		/// The geographic point under the mouse, its longitude within -180..180. Reading it also
		/// sets the shared Pointer position.
		/// </summary>
		public GPoint MousePointNormalised
			{
			get
				{
				Point mouse = Mouse.GetPosition(this);
				GPoint point = GetGeographicPoint(new Point(mouse.X * MediaConverter.ViewFactorWidth, mouse.Y * MediaConverter.ViewFactorHeight));
				var position = new Drasavo.Data.Navigation.GeogPosition(point.y, point.x, true);
				Pointer.GeogPosition = position;
				return new GPoint(position.Longitude, position.Latitude);
				}
			}

		/// <summary>
		/// The cursor of the current tool mode: an arrow for plain panning, a cross for the tools.
		/// </summary>
		public void SetCursor()
			{
			Cursor = MouseToolMode == MouseToolMode.None ? Cursors.Arrow : Cursors.Cross;
			}

		/// <summary>
		/// The geographic point under a position in this element.
		/// </summary>
		public GPoint GetGeographicPoint(Point point)
			=> GlobeController.GlobePresenter.GetGeographicPoint(point.X, point.Y);

		/// <summary>
		/// The position in this element of a geographic point.
		/// </summary>
		public Point GetPixelPoint(GPoint point)
			{
			var p = GlobeController.GlobePresenter.GetPixelPoint(point);
			return new Point(p.X, p.Y);
			}

		bool IsInside(Point p)
			=> p.X >= 0 && p.Y >= 0 && p.X <= ActualWidth && p.Y <= ActualHeight;

		// ---
		/// <summary>
		/// Called by the constructor once the canvas and the controller exist.
		/// </summary>
		void InitialiseView()
			{
			PaintSurface += GlobeViewer_PaintSurface;
			GlobeController.GlobePresenter.OnUpdateUI += GlobePresenter_OnUpdateUI;
			}

		/// <summary>
		/// The S-57 catalogue database of the working folder, its charts in the product folders
		/// under it.
		/// </summary>
		S57DBManager InitialiseSQLDB(string workingFolder)
			=> new S57DBManager(new FolderLookUp(workingFolder));

		void OnMouseToolModeChanged()
			{
			MouseToolModeChanged?.Invoke(this, EventArgs.Empty);
			}

		/// <summary>
		/// The presenter may ask from a worker thread: the repaint is queued on the dispatcher.
		/// </summary>
		void GlobePresenter_OnUpdateUI(object sender, EventArgs e)
			{
			Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(InvalidateVisual));
			}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
			{
			base.OnRenderSizeChanged(sizeInfo);
			// The presenter works in view pixels, the surface the element paints; mouse positions
			// come in WPF units and the input helpers scale them by the view factor.
			var toDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice ?? System.Windows.Media.Matrix.Identity;
			MediaConverter.ViewFactorWidth = (float)toDevice.M11;
			MediaConverter.ViewFactorHeight = (float)toDevice.M22;
			Width = sizeInfo.NewSize.Width * toDevice.M11;
			Height = sizeInfo.NewSize.Height * toDevice.M22;
			VisibleWidth = sizeInfo.NewSize.Width;
			VisibleHeight = sizeInfo.NewSize.Height;
			GlobeController.GlobePresenter.RefreshLayers();
			}

		void GlobeViewer_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
			{
			try
				{
				Canvas.Render(e.Surface, e.Info);
				}
			catch (Exception ex)
				{
				new Drasavo.Data.General.ExceptionHandler(ex, "Error rendering the globe");
				}
			}
		}
	}
