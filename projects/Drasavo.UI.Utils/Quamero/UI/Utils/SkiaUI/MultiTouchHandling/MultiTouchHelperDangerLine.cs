/*
 * Lets the user draw a danger line by touch while the tool mode is DangerLine. Touch-down creates
 * a DangerLine whose start and end are the touched geographic point, selects it in the adorner,
 * and leaves the state in AwaitMove. Moves are skipped while pinching and thinned by the base
 * eventCount counter to every tenth one. The first handled move arms ObjectDrag, later ones move
 * ToPosition, and each handled move redraws the adorner. Touch-up runs CalcualteIntersection,
 * resets the state to None, and redraws.
 */
using System;
using System.Windows;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.UI.Utils.Adorners;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;

namespace Quamero.UI.Utils.SkiaUI.MultiTouchHandling;

public class MultiTouchHelperDangerLine : AbstractMultiTouchHelper
{
	private GeogPosition newPosition;

	private GeogPosition newPositionCandidate;

	/// <summary>
	/// Holds the most recently constructed instance; each new instance overwrites it.
	/// </summary>
	public static MultiTouchHelperDangerLine TouchHandler;

	public DangerLineAdorner DangerLineAdorner { get; private set; }

	/// <summary>
	/// The line currently being drawn; each accepted touch-down replaces it with a new instance.
	/// </summary>
	public DangerLine DangerLine { get; private set; }

	public MultiTouchHelperDangerLine(GlobePresenter presenter, DangerLineAdorner adorner)
		: base(presenter)
	{
		JTouch.Instance.TouchDown += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchDown);
		JTouch.Instance.TouchMove += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchMove);
		JTouch.Instance.TouchUp += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchUp);
		DangerLineAdorner = adorner;
		TouchHandler = this;
	}

	private void GlobeCanvas_TouchDown(object sender, TouchEventArgs e)
	{
		// Touch-down does nothing while the base LatestIsFromTouchMessage flag is set; the move
		// and up handlers do not check this flag.
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsTouchOver(e))
		{
			base.StartPoint = base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer));
			base.MouseDownOperation = MouseDownOperation.ObjectStart;
			if (base.GlobeViewer.MouseToolMode == MouseToolMode.DangerLine)
			{
				if (base.MouseDownOperation == MouseDownOperation.ObjectStart)
				{
					DangerLine = new DangerLine();
					DangerLine.Position = new GeogPosition(base.GlobeViewer.GetGeographicPoint(base.StartPoint));
					// Start and end coincide, so the new line has zero length until a handled
					// move.
					DangerLine.ToPosition = DangerLine.Position;
					DangerLine.LineType = DangerLineAdorner.SelectedLineType;
					DangerLineAdorner.Selected = DangerLine;
					base.MouseDownOperation = MouseDownOperation.ObjectDrag;
				}
				// The touch-down always ends in AwaitMove. Counting from a reset counter, the 10th
				// move arms ObjectDrag and the 20th is the first to move ToPosition.
				base.MouseDownOperation = MouseDownOperation.AwaitMove;
				base.TryInvokeAutoPanningMouse();
			}
		}
	}

	private void GlobeCanvas_TouchMove(object sender, TouchEventArgs e)
	{
		if (base.IsPinching)
		{
			return;
		}
		eventCount++;
		if (base.GlobeViewer.CheckIsTouchOver(e) && eventCount >= 10)
		{
			Point point = base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer));
			if (base.GlobeViewer.MouseToolMode == MouseToolMode.DangerLine)
			{
				if (base.MouseDownOperation == MouseDownOperation.ObjectDrag)
				{
					Drasavo.IO.Spatial.GPoint geographicPoint = base.GlobeViewer.GetGeographicPoint(point);
					// Only the end moves; Position stays at the touch-down point.
					DangerLine.ToPosition = new GeogPosition(geographicPoint);
				}
				else if (base.MouseDownOperation == MouseDownOperation.AwaitMove)
				{
					base.MouseDownOperation = MouseDownOperation.ObjectDrag;
				}
				// The redraw runs on every handled move in this mode, including the one that only
				// arms the drag.
				DangerLineAdorner.TheAdorner.InvalidateVisual();
			}
			if (eventCount >= 10)
			{
				eventCount = 0;
			}
		}
	}

	private void GlobeCanvas_TouchUp(object sender, TouchEventArgs e)
	{
		if (base.GlobeViewer.CheckIsTouchOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.DangerLine)
		{
			// After this the state is None, so later moves no longer change the line.
			CalcualteIntersection(DangerLine);
			base.MouseDownOperation = MouseDownOperation.None;
			DangerLineAdorner.InvalidateVisual();
		}
	}

	private void CalcualteIntersection(DangerLine dangerLine)
	{
	}
}
