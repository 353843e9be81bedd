/*
 * Lets the user drag a selection rectangle with the left mouse button while the tool mode is
 * SelectionSquare. A press records StartPoint and, from None, sets the state to Pressed. Moves
 * build an SKRect from StartPoint to the cursor and show it in the adorner. On release after a
 * drag, both corners are converted to geographic points through GISView and handed to the
 * SearchArea delegate. Every release clears the adorner's rectangle.
 */
using System.Windows;
using System.Windows.Input;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.Adorners;
using Quamero.SkiaUI.WPF;
using SkiaSharp;

namespace Quamero.UI.Utils.SkiaUI.MouseHandling;

public class MouseHelperSelectionSquare : AbstractInputDevice
{
	private SelectionSquareAdorner selectionSqaureAdorner;

	public SelectionSquareAdorner SelectionSquareAdorner => selectionSqaureAdorner;

	/// <summary>
	/// Receives the two geographic corners when a drag ends; if it is null, the drag only draws and
	/// clears the rectangle.
	/// </summary>
	public SearchArea SearchArea { get; set; }

	public MouseHelperSelectionSquare(GlobePresenter presenter, SelectionSquareAdorner selectionSqaureAdorner)
		: base(presenter)
	{
		this.selectionSqaureAdorner = selectionSqaureAdorner;
		base.GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseButtonDown;
		base.GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
		base.GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseButtonUp;
	}

	private void GlobeCanvas_MouseButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsMouseOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.SelectionSquare)
		{
			// StartPoint is updated on every press in this mode, even when the state is not None.
			base.StartPoint = base.ApplyViewFactor(e.GetPosition(base.GlobeViewer));
			if (base.MouseDownOperation == MouseDownOperation.None)
			{
				base.MouseDownOperation = MouseDownOperation.Pressed;
			}
		}
	}

	private void GlobeCanvas_MouseMove(object sender, MouseEventArgs e)
	{
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsMouseOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.SelectionSquare)
		{
			Point point = base.ApplyViewFactor(e.GetPosition(base.GlobeViewer));
			float x = (float)base.StartPoint.X;
			float y = (float)base.StartPoint.Y;
			float x2 = (float)point.X;
			float y2 = (float)point.Y;
			// The corners are not reordered, so dragging up or left gives an inverted rectangle: a
			// start of (100, 80) and a cursor at (40, 20) give left 100, top 80, right 40, bottom
			// 20.
			SKRect rect = new SKRect(x, y, x2, y2);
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
	}

	private void GlobeCanvas_MouseButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (AbstractInputDevice.LatestIsFromTouchMessage)
		{
			return;
		}
		if (base.GlobeViewer.CheckIsMouseOver(e) && base.GlobeViewer.MouseToolMode == MouseToolMode.SelectionSquare)
		{
			base.EndPoint = base.ApplyViewFactor(e.GetPosition(base.GlobeViewer));
			if (base.MouseDownOperation == MouseDownOperation.Dragging)
			{
				// The corners go out in press and release order, not as minimum and maximum.
				GPoint geographicPoint = base.GISView.GetGeographicPoint(base.StartPoint.X, base.StartPoint.Y);
				GPoint geographicPoint2 = base.GISView.GetGeographicPoint(base.EndPoint.X, base.EndPoint.Y);
				if (SearchArea != null)
				{
					SearchArea(geographicPoint, geographicPoint2);
				}
				// Only a completed drag resets the state; after a release with no movement the
				// state stays Pressed.
				base.MouseDownOperation = MouseDownOperation.None;
			}
		}
		// This runs for every release, even outside the viewer or in another tool mode, so the
		// rectangle is always cleared.
		SelectionSquareAdorner.Rectangle = default(SKRect);
	}
}
