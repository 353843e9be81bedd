/*
 * Lets the user drag a selection rectangle by touch while the tool mode is SelectionSquare.
 * Touch-down records StartPoint and, from None, sets the state to Pressed. Every tenth move,
 * counted with the base eventCount, draws an SKRect from StartPoint to the finger in the adorner.
 * Touch-up over the viewer in this mode converts StartPoint and the lift point to geographic
 * points and passes them to SearchArea whether or not a drag took place. Every touch-up then
 * resets the state to None and clears the rectangle.
 */
using System;
using System.Windows;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.Adorners;
using Quamero.SkiaUI.WPF;
using SkiaSharp;

namespace Quamero.UI.Utils.SkiaUI.MultiTouchHandling;

public class MuiltiTouchSelectionSquare : AbstractMultiTouchHelper
{
	private SelectionSquareAdorner selectionSqaureAdorner;

	public SelectionSquareAdorner SelectionSquareAdorner => selectionSqaureAdorner;

	public SearchArea SearchArea { get; set; }

	public MuiltiTouchSelectionSquare(GlobePresenter presenter, SelectionSquareAdorner selectionSqaureAdorner)
		: base(presenter)
	{
		this.selectionSqaureAdorner = selectionSqaureAdorner;
		JTouch.Instance.TouchDown += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchDown);
		JTouch.Instance.TouchMove += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchMove);
		JTouch.Instance.TouchUp += new EventHandler<TouchEventArgs>(GlobeCanvas_TouchUp);
	}

	private void GlobeCanvas_TouchDown(object sender, TouchEventArgs e)
	{
		if (base.GlobeViewer.CheckIsTouchOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.SelectionSquare)
		{
			// Any touch-down over the viewer in this mode moves StartPoint; no first-touch or
			// state check guards this assignment.
			base.StartPoint = base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer));
			if (base.MouseDownOperation == MouseDownOperation.None)
			{
				base.MouseDownOperation = MouseDownOperation.Pressed;
			}
		}
	}

	private void GlobeCanvas_TouchMove(object sender, TouchEventArgs e)
	{
		eventCount++;
		// Only every tenth move is handled, counted from the last reset. Unlike the position-line
		// helper, pinching does not stop counting or drawing here.
		if (base.GlobeViewer.CheckIsTouchOver(e) && eventCount >= 10)
		{
			Point point = base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer));
			float x = (float)base.StartPoint.X;
			float y = (float)base.StartPoint.Y;
			float x2 = (float)point.X;
			float y2 = (float)point.Y;
			// The corners are not reordered, so a drag up or left gives left greater than right or
			// top greater than bottom.
			SKRect rect = new SKRect(x, y, x2, y2);
			if (base.GlobeViewer.MouseToolMode == MouseToolMode.SelectionSquare)
			{
				if (base.MouseDownOperation == MouseDownOperation.Pressed)
				{
					base.MouseDownOperation = MouseDownOperation.Dragging;
					SelectionSquareAdorner.Rectangle = rect;
				}
				else if (base.MouseDownOperation == MouseDownOperation.Dragging)
				{
					SelectionSquareAdorner.Rectangle = rect;
				}
			}
			if (eventCount >= 10)
			{
				eventCount = 0;
			}
		}
	}

	private void GlobeCanvas_TouchUp(object sender, TouchEventArgs e)
	{
		SKRect emptyRect = default(SKRect);
		if (base.GlobeViewer.CheckIsTouchOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.SelectionSquare)
		{
			base.EndPoint = base.ApplyViewFactor(e.GetTouchPoint(base.GlobeViewer));
			// A tap with no drag still reaches here, so SearchArea receives two corners from the
			// same tap.
			GPoint geographicPoint = base.GISView.GetGeographicPoint(base.StartPoint.X, base.StartPoint.Y);
			GPoint geographicPoint2 = base.GISView.GetGeographicPoint(base.EndPoint.X, base.EndPoint.Y);
			if (SearchArea != null)
			{
				SearchArea(geographicPoint, geographicPoint2);
			}
		}
		// This runs after every touch-up, even outside the viewer or in another tool mode, so the
		// shared state always returns to None.
		base.MouseDownOperation = MouseDownOperation.None;
		SelectionSquareAdorner.Rectangle = emptyRect;
	}
}
