/*
 * Tracks which touch was first held and how many touches are down, using JTouch preview events, on
 * top of the input state of AbstractInputDevice. The first-touch ID is claimed by a touch-down
 * while none is held. It is released only when that same ID goes up, so later fingers never take
 * it over.
 */
namespace Quamero.SkiaUI.WPF
{
	using Quamero.SkiaUI.GlobeViewer;

	public class AbstractMultiTouchHelper : AbstractInputDevice
	{
		private PinchMonitor pinchMonitor;
		private const int cNoTouch = -1;
		private int firstTouchID = cNoTouch;

		protected bool isDragging;
		protected int eventCount;
		protected const int maxEventCount = 10;

		public AbstractMultiTouchHelper(GlobePresenter presenter)
			: base(presenter)
		{
			if (this.pinchMonitor == null)
			{
				this.pinchMonitor = new PinchMonitor();
			}

			// Events are subscribed only if JTouch.Instance exists when this object is built;
			// otherwise firstTouchID changes only through IsFirstTouch and IsPinching stays false.
			if (JTouch.Instance != null)
			{
				JTouch.Instance.PreviewTouchDown += this.Instance_PreviewTouchDown;
				JTouch.Instance.PreviewTouchUp += this.Instance_PreviewTouchUp;
			}
		}

		public bool PinchDetected { get; set; }

		public bool IsPinching
		{
			get
			{
				// TouchCount holds the Count of the latest touch-down or touch-up event, and any
				// value above one counts as a pinch.
				return this.pinchMonitor.TouchCount > 1;
			}
		}

		public bool IsFirstTouch(TouchEventArgs e)
		{
			// If no touch is held, the current touch becomes the first touch ID.
			if (this.firstTouchID == cNoTouch)
			{
				this.firstTouchID = e.Id;
			}

			return e.Id == this.firstTouchID;
		}

		private void Instance_PreviewTouchDown(object sender, TouchEventArgs e)
		{
			if (this.firstTouchID == cNoTouch)
			{
				this.firstTouchID = e.Id;
			}
		}

		private void Instance_PreviewTouchUp(object sender, TouchEventArgs e)
		{
			if (this.firstTouchID == e.Id)
			{
				this.firstTouchID = cNoTouch;
			}
		}

		private class PinchMonitor
		{
			private int touchCount;

			public PinchMonitor()
			{
				if (JTouch.Instance != null)
				{
					JTouch.Instance.PreviewTouchDown += this.Instance_PreviewTouchDown;
					JTouch.Instance.PreviewTouchMove += this.Instance_PreviewTouchMove;
					JTouch.Instance.PreviewTouchUp += this.Instance_PreviewTouchUp;
				}
			}

			public int TouchCount
			{
				get
				{
					return this.touchCount;
				}
			}

			private void Instance_PreviewTouchDown(object sender, TouchEventArgs e)
			{
				this.touchCount = e.Count;
			}

			private void Instance_PreviewTouchMove(object sender, TouchEventArgs e)
			{
			}

			private void Instance_PreviewTouchUp(object sender, TouchEventArgs e)
			{
				this.touchCount = e.Count;
			}
		}
	}
}
