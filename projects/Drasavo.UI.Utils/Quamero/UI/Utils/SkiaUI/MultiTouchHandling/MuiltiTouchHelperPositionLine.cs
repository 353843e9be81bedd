/*
 * Lets the user draw a PositionLineAdorner line by touch while the tool mode is PositionLine. The
 * endpoint roles are the reverse of the mouse version: touch-down sets ToPoint, moves set
 * FromPoint, and lifting the finger sets FromPoint a final time. Only the first touch can start a
 * line, and only from the None state. Moves are ignored while pinching and are thinned by the base
 * eventCount counter so only every tenth one is handled. The handlers subscribe to the
 * JTouch.Instance touch events.
 */
using System;
using System.Windows;
using Drasavo.WPFComponents.GlobeView.Adorners;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;

namespace Quamero.UI.Utils.SkiaUI.MultiTouchHandling;

public class MuiltiTouchHelperPositionLine : AbstractMultiTouchHelper
{
	/// <summary>
	/// Holds the most recently constructed instance; each new instance overwrites it.
	/// </summary>
	public static MuiltiTouchHelperPositionLine TouchHandler;

	public MuiltiTouchHelperPositionLine(GlobePresenter presenter, PositionLineAdorner adorner)
		: base(presenter)
	{
		Adorner = adorner;
		JTouch.Instance.TouchDown += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchDown);
		JTouch.Instance.TouchMove += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchMove);
		JTouch.Instance.TouchUp += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchUp);
		TouchHandler = this;
	}

	public PositionLineAdorner Adorner { get; private set; }

	private void GlobeCanvas_TouchDown(object sender, TouchEventArgs e)
	{
		if (base.GlobeViewer.CheckIsTouchOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.PositionLine && base.IsFirstTouch(e) && base.MouseDownOperation == MouseDownOperation.None)
		{
			base.MouseDownOperation = MouseDownOperation.Pressed;
			// This point is passed through ApplyViewFactor, like the points taken in
			// TouchMove.
			Adorner.ToPoint = PointAdapter.ConvertToVector2(base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer)));
			// The adorner is redrawn at once so the anchor shows before any move is handled.
			Adorner.InvalidateVisual();
		}
	}

	private void GlobeCanvas_TouchMove(object sender, TouchEventArgs e)
	{
		if (base.IsPinching)
		{
			return;
		}
		eventCount++;
		// The counter rises on every unpinched move, but it is reset only inside this block. A
		// finger moving outside the viewer therefore keeps counting, and the next move over the
		// viewer may be handled at once.
		if (base.GlobeViewer.CheckIsTouchOver(e) && eventCount >= 10)
		{
			Point point = base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer));
			if (base.GlobeViewer.MouseToolMode == MouseToolMode.PositionLine)
			{
				if (base.MouseDownOperation == MouseDownOperation.Pressed)
				{
					base.MouseDownOperation = MouseDownOperation.Dragging;
				}
				Adorner.FromPoint = PointAdapter.ConvertToVector2(point);
			}
			else if (base.MouseDownOperation == MouseDownOperation.Dragging)
			{
				Adorner.FromPoint = PointAdapter.ConvertToVector2(point);
			}
			if (eventCount >= 10)
			{
				// After a reset, the next nine moves are skipped.
				eventCount = 0;
			}
		}
	}

	private void GlobeCanvas_TouchUp(object sender, TouchEventArgs e)
	{
		// A drag or a press ends the line; a press released without ten move events also returns
		// to the None state.
		if (base.GlobeViewer.CheckIsTouchOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.PositionLine && (base.MouseDownOperation == MouseDownOperation.Dragging || base.MouseDownOperation == MouseDownOperation.Pressed))
		{
			base.MouseDownOperation = MouseDownOperation.None;
			// Setting FromPoint at the lift point makes the line end where the finger left, even
			// if the last few moves were skipped.
			Adorner.FromPoint = PointAdapter.ConvertToVector2(base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer)));
		}
	}
}
