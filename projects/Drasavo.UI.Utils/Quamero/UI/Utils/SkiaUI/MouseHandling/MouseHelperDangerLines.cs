/*
 * Lets the user draw a danger line on the globe with the left mouse button while the viewer's tool
 * mode is DangerLine. A press creates a new DangerLine at the geographic point under the cursor
 * and makes it the adorner's selection. The first move arms dragging, and later moves stretch the
 * line's end to the cursor. Release passes the line to CalcualteIntersection and resets the shared
 * MouseDownOperation state. All three handlers skip events when the base flag
 * LatestIsFromTouchMessage is set, and they share StartPoint and MouseDownOperation from the base
 * class.
 */
using System.Windows;
using System.Windows.Input;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.Spatial;
using Drasavo.UI.Utils.Adorners;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;

namespace Quamero.UI.Utils.SkiaUI.MouseHandling;

public class MouseHelperDangerLines : AbstractInputDevice
{
	private GeogPosition newPosition;

	private GeogPosition newPositionCandidate;

	public DangerLineAdorner DangerLineAdorner { get; private set; }

	/// <summary>
	/// The line currently being drawn; each press over the viewer in DangerLine mode replaces it
	/// with a new instance.
	/// </summary>
	public DangerLine DangerLine { get; private set; }

	public MouseHelperDangerLines(GlobePresenter presenter, DangerLineAdorner adorner)
		: base(presenter)
	{
		base.GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
		base.GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
		base.GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
		DangerLineAdorner = adorner;
	}

	private void GlobeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		// Mouse events are ignored while the base class reports that the latest input came from a
		// touch message.
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsMouseOver(e))
		{
			// StartPoint is in viewer coordinates after ApplyViewFactor and is converted to a
			// geographic point below.
			base.StartPoint = base.ApplyViewFactor(e.GetPosition(base.GlobeViewer));
			base.MouseDownOperation = MouseDownOperation.ObjectStart;
			if (base.GlobeViewer.MouseToolMode == MouseToolMode.DangerLine)
			{
				if (base.MouseDownOperation == MouseDownOperation.ObjectStart)
				{
					DangerLine = new DangerLine();
					DangerLine.Position = new GeogPosition(base.GlobeViewer.GetGeographicPoint(base.StartPoint));
					// Start and end are the same point, so the new line has zero length until the
					// mouse moves.
					DangerLine.ToPosition = DangerLine.Position;
					// The line type is read from the adorner at press time; changing the adorner's
					// type later does not alter this line.
					DangerLine.LineType = DangerLineAdorner.SelectedLineType;
					DangerLineAdorner.Selected = DangerLine;
					base.MouseDownOperation = MouseDownOperation.ObjectDrag;
				}
				// The press always ends in AwaitMove, so the first move only switches to
				// ObjectDrag and ToPosition starts following the cursor from the second move.
				base.MouseDownOperation = MouseDownOperation.AwaitMove;
				base.TryInvokeAutoPanningMouse();
			}
		}
	}

	private void GlobeCanvas_MouseMove(object sender, MouseEventArgs e)
	{
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsMouseOver(e))
		{
			Point point = base.ApplyViewFactor(e.GetPosition(base.GlobeViewer));
			if (base.GlobeViewer.MouseToolMode == MouseToolMode.DangerLine)
			{
				if (base.MouseDownOperation == MouseDownOperation.ObjectDrag)
				{
					GPoint geographicPoint = base.GlobeViewer.GetGeographicPoint(point);
					// Only the end moves; Position stays at the press point for the whole drag.
					DangerLine.ToPosition = new GeogPosition(geographicPoint);
				}
				else if (base.MouseDownOperation == MouseDownOperation.AwaitMove)
				{
					base.MouseDownOperation = MouseDownOperation.ObjectDrag;
				}
			}
		}
	}

	private void GlobeCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsMouseOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.DangerLine)
		{
			// After this the state is None, so further moves no longer change the line's end.
			CalcualteIntersection(DangerLine);
			base.MouseDownOperation = MouseDownOperation.None;
		}
	}

	private void CalcualteIntersection(DangerLine dangerLine)
	{
	}
}
