/*
 * Holds the shared state for pointer input over a globe view: the presenter, the start and end
 * points, and the current mouse-down operation. It also handles the timed switch into zoom mode
 * while a route point is being placed. TryInvokeAutoPanningMouse or TryInvokeAutoPanningTouch arms
 * a 500 ms timer. If a route point is still being added when it fires, the viewer switches to
 * zoom-in and the old tool mode is stored. The matching PreviousMouseModeReset or
 * PreviousTouchModeReset later restores that mode. PreviousMode and AutoRouteMode are static, so
 * every instance shares them.
 */
namespace Quamero.SkiaUI.WPF
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Threading;
	using System.Windows.Input;
	using Quamero.GlobeViewer.GlobeView;
	using Quamero.SkiaUI.GlobeViewer;
	using Quamero.SkiaUI.Utils.Adorners;

	public class AbstractInputDevice
	{
		private readonly GlobePresenter presenter;
		private System.Windows.Threading.DispatcherTimer mousePanningTimer;
		private System.Windows.Threading.DispatcherTimer touchPanningTimer;

		public AbstractInputDevice(GlobePresenter presenter)
		{
			this.presenter = presenter;
		}

		public RouteAdorner RouteAdorner
		{
			get
			{
				return this.GlobeViewer.RouteAdorner;
			}
		}

		public GlobePresenter GlobePresenter
		{
			get
			{
				return this.presenter;
			}
		}

		public Quamero.SkiaUI.Utils.GlobeViewer GlobeViewer
		{
			get
			{
				return (Quamero.SkiaUI.Utils.GlobeViewer)this.GlobePresenter.GlobeViewer;
			}
		}

		public IGISView GISView
		{
			get
			{
				return this.presenter;
			}
		}

		public Point StartPoint { get; set; }

		public Point EndPoint { get; set; }

		public MouseDownOperation MouseDownOperation { get; set; }
        
		/// <summary>
		/// Point is a struct, so the caller's value is left as it was and only the returned copy is
		/// scaled; for example (100, 40) with view factors 1.5 and 2 gives (150, 80).
		/// </summary>
		public Point ApplyViewFactor(Point pointCurrent)
		{
			pointCurrent.X = pointCurrent.X * MediaConverter.ViewFactorWidth;
			pointCurrent.Y = pointCurrent.Y * MediaConverter.ViewFactorHeight;

			return pointCurrent;
		}
        
		public TryDisplayItem OnTryDisplayItem { get; set; }

		public void TryInvokeAutoPanningMouse()
		{
			if (this.mousePanningTimer == null)
			{
				this.mousePanningTimer = new DispatcherTimer();
				this.mousePanningTimer.Interval = TimeSpan.FromMilliseconds(500);
				this.mousePanningTimer.Tick += this.AutoPanningModeMouse;
			}

			// Stopping before starting restarts the countdown, so repeated calls push the tick
			// back until 500 ms pass without a new call.
			this.mousePanningTimer.Stop();
			this.mousePanningTimer.Start();
		}

		public void TryInvokeAutoPanningTouch()
		{
			if (this.touchPanningTimer == null)
			{
				this.touchPanningTimer = new DispatcherTimer();
				this.touchPanningTimer.Interval = TimeSpan.FromMilliseconds(500);
				this.touchPanningTimer.Tick += this.AutoPanningModeTouch;
			}

			this.touchPanningTimer.Stop();
			this.touchPanningTimer.Start();
		}

		public void AutoPanningModeMouse(object sender, EventArgs args)
		{
			// The tick stops its own timer, so each arming fires at most once.
			if (this.mousePanningTimer != null)
			{
				this.mousePanningTimer.Stop();
			}

			// Only a left button still held when the timer fires causes the switch; releasing it
			// earlier leaves the tool mode untouched.
			if (Mouse.LeftButton == MouseButtonState.Pressed && this.AddingPoint)
			{
				// The current tool mode is saved here so a reset can restore it while
				// AutoRouteMode is WaitMouseUp.
				PreviousMode = this.GlobeViewer.MouseToolMode;
				this.GlobeViewer.MouseToolMode = MouseToolMode.MDIZoomIn;
				this.MouseDownOperation = MouseDownOperation.ZoomBoxZoomIn;
				AutoRouteMode = AutoRouteMode.WaitMouseUp;
			}
		}
        
		private bool AddingPoint
		{
			get
			{
				return this.MouseDownOperation == MouseDownOperation.AddRouteMDIPoint1
					|| this.MouseDownOperation == MouseDownOperation.AddRouteMDIPoint9
					|| this.MouseDownOperation == MouseDownOperation.AddRouteMDIPoint10;
			}
		}

		public void AutoPanningModeTouch(object sender, EventArgs args)
		{
			if (this.touchPanningTimer != null)
			{
				this.touchPanningTimer.Stop();
			}
			
			// Unlike the mouse handler, there is no button check: any pending add-point operation
			// switches to zoom.
			if (this.AddingPoint)
			{
				PreviousMode = this.GlobeViewer.MouseToolMode;
				this.GlobeViewer.MouseToolMode = MouseToolMode.MDIZoomIn;
				this.MouseDownOperation = MouseDownOperation.ZoomBoxZoomIn;
				AutoRouteMode = AutoRouteMode.WaitMouseUp;
			}
		}
        
		public void PreviousMouseModeReset()
		{
			if (this.mousePanningTimer != null)
			{
				this.mousePanningTimer.Stop();
			}

			// The reset only restores state after an automatic switch; without one,
			// MouseDownOperation and the tool mode stay as they are.
			if (AutoRouteMode == AutoRouteMode.WaitMouseUp)
			{
				this.GlobeViewer.MouseToolMode = PreviousMode;
				this.MouseDownOperation = MouseDownOperation.None;
				AutoRouteMode = AutoRouteMode.Idle;
			}
		}

		public void PreviousTouchModeReset()
		{
			if (this.touchPanningTimer != null)
			{
				this.touchPanningTimer.Stop();
			}
			
			if (AutoRouteMode == AutoRouteMode.WaitMouseUp)
			{
				this.GlobeViewer.MouseToolMode = PreviousMode;
				this.MouseDownOperation = MouseDownOperation.None;
				AutoRouteMode = AutoRouteMode.Idle;
			}
		}

		[DllImport("user32.dll")]
		private static extern uint GetMessageExtraInfo();

		public static bool LatestIsFromTouchMessage
		{
			get
			{
				// GetMessageExtraInfo returns the extra information attached to the last message
				// the calling thread retrieved; only the 0x80 bit is tested.
				uint info = GetMessageExtraInfo();

				return (info & 0x80) == 0x80;
			}
		}

		public static MouseToolMode PreviousMode { get; set; }

		public static AutoRouteMode AutoRouteMode { get; set; }

		public static bool SelectItemFlag { get; set; }

		// ---
		/// <summary>
		/// The WPF point conversion that Quamero.SkiaUI.GlobeViewer.PointAdapter (built without
		/// WPF) lacks: the helpers' PointAdapter.ConvertToVector2(Point) calls resolve here.
		/// </summary>
		protected static class PointAdapter
		{
			public static System.Numerics.Vector2 ConvertToVector2(Point inPt)
			{
				return new System.Numerics.Vector2((float)inPt.X, (float)inPt.Y);
			}
		}
    }
}
