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
		// The 030 range and bearing adorner's mode.
		RangeAndBearing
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
		AddLinePoint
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
