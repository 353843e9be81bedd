/*
 * Delegate signatures for callbacks across the globe viewer: adding a styled point collection,
 * looking up Skia paints for chart symbols, supplying waypoint text presenters, applying head-up
 * rotation, checking cell bounds at a scale, searching a dragged area and reporting world coverage
 * or selected item properties.
 */
using System;
using System.Collections.Generic;

using Drasavo.Data.S52;
using Drasavo.Data.S57;
using Drasavo.Data.Media;
using Drasavo.IO.Spatial;
using PointCollection = Quamero.GlobeViewer.GlobeView.KMLPointCollection;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Media;
using SkiaSharp;

namespace Quamero.GlobeViewer.GlobeView
{
	public delegate void OnAddPointCollection(PointCollection pts, PresenterStyle presenterStyle, object data);
}

namespace Quamero.SkiaUI.GlobeViewer
{
	public delegate void SearchArea(GPoint start, GPoint end);
	public delegate void DisplayGISItemProperties(IList<Object> itemList);
	/// <summary>
	/// Transparency defaults to 0 when the caller leaves it out.
	/// </summary>
	public delegate SKPaint GetENCBrush(string symbol, int transparency = 0);
	public delegate SKPaint GetENCPen(string symbol, S52Brush brushID);
	public delegate void OnIsWorldCovered(Boolean isCovered);
	public delegate void UpdateUIEventHandler(object sender, EventArgs e);
	public delegate GlobeTextPointPresenter GetWayPointPresenter(string symbol);
	public delegate GlobeTextPointPresenter GetWayPointRotationPresenter(string symbol, double rotationAngle);
	public delegate double ApplyHeadUpRotation(double rotationAngle);
	public delegate bool FindByCellsBounds(double scale, GBounds bounds);
	public delegate SKPaint RotateTranslatePen(SKMatrix transform);


}
