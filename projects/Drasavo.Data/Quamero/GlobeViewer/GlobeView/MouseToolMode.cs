using Quamero.Media;

namespace Quamero.GlobeViewer.GlobeView
{
	#region ENUM DEFINITIONS
	/// <summary>
	/// Members use implicit values in declared order, so inserting or reordering changes the
	/// numbers of the later members.
	/// </summary>
	public enum MouseToolMode
	{
		None,
		Panning,
		ZoomAndPan,
		RouteEdit,
		BrgDist,
		ERBL,
		OwnShipBrgDist,
		PointEdit,
		AnnotationEdit,
		LineEdit,
		EncCorrectionEdit,
		PlotFix,
		PositionLineEdit,
		SelectionSquare,
		PlotDangerLine,
		Search,
		WeatherAtLocation,
		WaterLevelAtLocation,
        AutoCentreBox,
		// The range and bearing adorner's mode.
		RangeAndBearing,
		// The mouse and touch input helpers' modes.
		AddPoint,
		AutoR2Me,
		CreateRange,
		MDIZoomIn,
		RangeBearingEventRaise,
		SelectItem,
		Zoom,
		ZoomBox,
		// Names the helpers give to modes above: the route editors test RouteEdit under three
		// names, the line editors LineEdit under two, and the range/bearing adorner draws the
		// from-to pair that RangeBearingBoth sets in RangeAndBearing.
		MoveRouteOrPoint = RouteEdit,
		EditRoute = RouteEdit,
		DistanceBearing = RouteEdit,
		AutoPanningMouse = LineEdit,
		DangerLine = PlotDangerLine,
		PositionLine = PositionLineEdit,
		RangeBrgOwnShipMode = OwnShipBrgDist,
		ZoomPan = ZoomAndPan,
		RangeBearingBoth = RangeAndBearing
	}

	/// <summary>
	/// Members use implicit values in declared order, the same as MouseToolMode.
	/// </summary>
	public enum MouseDownOperation
	{
		Idle,
		SelectItem,
		BeginDraw,
		Drawing,
		DrawingComplete,
		CanDrag,
		CanInsert,
		Dragging,
		AddRoutePoint,
		AddPoint,
		AddAnnotation,
		AddLinePoint,
		// The mouse and touch input helpers' states.
		Pressed,
		InsertPoint,
		DragRouteMDIPoint,
		MovedPoint,
		PanningRoutePoint,
		MightInsertPoint,
		PossiblyAppendRoutePoint,
		PanningScreen,
		RubberBandElement,
		PositionChange,
		ElementComplete,
		ObjectStart,
		ObjectDrag,
		AwaitMove,
		AttemptMoveLine,
		AutoPanningMouseDown,
		MoveSelectedPoint,
		InsertLinePointTouch,
		InsertAnnotationPointTouch,
		RangeBrgOwnShipAdorner1stClick,
		RangeBrgOwnShipAdorner1stClickMove,
		RangBrgOwnShip1stClickUp,
		AddRouteMDIPoint1,
		AddRouteMDIPoint9,
		AddRouteMDIPoint10,
		ZoomBoxZoomIn,
		// Names the helpers give to states above. Each helper starts at the default (Idle) and
		// returns to it under None, Nothing or MouseDown; the base editors set SelectPoint,
		// InsertLinePoint, DragRouteMDIPoint and AddRouteMDIPoint2 where their subclasses test
		// AddPoint, InsertPoint, MovingPoint/SelectingRoutePoint and InsertPoint/InsertingRoutePoint.
		None = Idle,
		Nothing = Idle,
		MouseDown = Idle,
		SelectPoint = AddPoint,
		InsertLinePoint = InsertPoint,
		AddRouteMDIPoint2 = InsertPoint,
		InsertingRoutePoint = InsertPoint,
		MovingPoint = DragRouteMDIPoint,
		SelectingRoutePoint = DragRouteMDIPoint
	}

	/// <summary>
	/// Values run from 0 to 4 as noted beside each member, so keep the order unchanged.
	/// </summary>
	public enum RenderingType
	{
		Area, /* 0 */
		PixelMap, /* 1 */
		Line, /* 2*/
		Point, /* 3 */
		Text, /* 4 */
		Vector,
		Raster,
		Coverage,
		ScreenSpace,
		Special,
		Highlightabe
	}
	#endregion
}
