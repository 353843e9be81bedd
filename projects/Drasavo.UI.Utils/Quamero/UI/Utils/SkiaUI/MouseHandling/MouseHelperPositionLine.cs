/*
 * Lets the user drag a straight line in screen coordinates on the globe viewer while the tool mode
 * is PositionLine, showing it through a PositionLineAdorner. A press from the None state stores
 * the start in the adorner's FromPoint. The first move turns Pressed into Dragging, and each move
 * while Dragging sets ToPoint to the cursor. Release from Pressed or Dragging returns the state to
 * None. Events flagged as coming from touch are ignored.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Drasavo.WPFComponents.GlobeView.Adorners;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;

namespace Quamero.UI.Utils.SkiaUI.MouseHandling;

public class MouseHelperPositionLine : AbstractInputDevice
{
	/// <summary>
	/// Holds the most recently constructed instance; each new instance overwrites it.
	/// </summary>
	public static MouseHelperPositionLine MouseHandler;

	public PositionLineAdorner Adorner { get; private set; }

	public Action OnPlotComplete { get; private set; }

	public MouseHelperPositionLine(GlobePresenter presenter, PositionLineAdorner adorner)
		: base(presenter)
	{
		Adorner = adorner;
		base.GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
		base.GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
		base.GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
		MouseHandler = this;
	}

	private void GlobeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		// Because a press is accepted only in the None state, pressing again during a drag does
		// not move the start point.
		if (base.GlobeViewer.CheckIsMouseOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.PositionLine && base.MouseDownOperation == MouseDownOperation.None)
		{
			base.MouseDownOperation = MouseDownOperation.Pressed;
			base.StartPoint = base.ApplyViewFactor(e.GetPosition(base.GlobeViewer));
			// The adorner receives viewer coordinates, not geographic ones, so the line is drawn
			// in screen space.
			Adorner.FromPoint = PointAdapter.ConvertToVector2(base.StartPoint);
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
			if (base.GlobeViewer.MouseToolMode == MouseToolMode.PositionLine && base.MouseDownOperation == MouseDownOperation.Pressed)
			{
				base.MouseDownOperation = MouseDownOperation.Dragging;
			}
			// This check sits outside the tool-mode check, so ToPoint keeps following the cursor
			// during a drag even if the tool mode changes.
			if (base.MouseDownOperation == MouseDownOperation.Dragging)
			{
				Adorner.ToPoint = PointAdapter.ConvertToVector2(point);
			}
		}
	}

	private void GlobeCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsMouseOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.PositionLine && (base.MouseDownOperation == MouseDownOperation.Dragging || base.MouseDownOperation == MouseDownOperation.Pressed))
		{
			// A click with no movement also ends here; ToPoint keeps whatever value the adorner
			// already had.
			base.MouseDownOperation = MouseDownOperation.None;
		}
	}
}
