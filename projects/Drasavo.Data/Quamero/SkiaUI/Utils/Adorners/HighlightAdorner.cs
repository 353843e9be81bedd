/*
 * Draws a highlight over whatever object Item holds, choosing the drawing by the object's runtime
 * type. An S100_DatasetDiscovery gets a rectangle over its coverage bounds, and an S101Feature is
 * drawn according to its shape type. An S-57 Feature has each of its shapes highlighted, and a
 * GPoint gets a circle. The type checks are separate ifs, not else-ifs, so each one is tested on
 * every render. Brushes and pens come from SkiaHelperExtensions and are created and disposed
 * within each draw.
 */
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.Adorners
{
	public class HighlightAdorner : AdornerBase
	{
		/// <summary>
		/// Backing field for Item. It can hold any object, and a null value or an unrecognised type
		/// draws nothing.
		/// </summary>
		private object item;

		public HighlightAdorner(IGISView gISView, SkiaHelperExtensions skiaHelperExtensions) : base(gISView)
		{
			SkiaHelperExtensions = skiaHelperExtensions;
		}

		public SkiaHelperExtensions SkiaHelperExtensions { get; private set; }

		public void Clear()
		{
			item = null;
		}

		public override void Render(SKCanvas canvas)
		{
			if (Item is S100_DatasetDiscovery s100)
			{
				// The coverage bounds' corners are projected to screen pixels, so the rectangle
				// follows the current pan and zoom.
				GBounds dataBounds = s100.DataCoverage.Bounds.GBounds;

				Vector2 topLeft = GISView.GetPixelPoint(dataBounds.TopLeft);
				Vector2 bottomRight = GISView.GetPixelPoint(dataBounds.BottomRight);

				SKRect rect = new SKRect(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);

				RectHighlighter.Draw(canvas, rect);
			}

			// Built on every render from the view, so shape-to-pixel conversion always uses the
			// current view transform.
			ShapeConverter shapeConverter = new ShapeConverter(GISView);

			SKPath skPath = null;

			if (Item is S101Feature s101Feature)
			{
				switch (s101Feature.Shape.Type)
				{
				case ShapeType.Polygon:

					// Polygons are filled with the highlight brush first and then outlined with
					// the pen, so the outline sits on top of the fill.
					using (skPath = shapeConverter.GetPolygonPathFromShape(s101Feature.Shape))
					{
						using (SKPaint polygonHighlight = SkiaHelperExtensions.CreateHighlightBrush())
						{
							using (SKPaint lineHighlight = SkiaHelperExtensions.CreateHighlightPen())
							{
								canvas.DrawPath(skPath, polygonHighlight);
								canvas.DrawPath(skPath, lineHighlight);
							}
						}
					}

					break;

				// Lines get only the pen stroke, because a line has no area to fill.
				case ShapeType.Arc:

					using (skPath = shapeConverter.GetLinePathFromShape(s101Feature.Shape))
					{
						using (SKPaint highlight = SkiaHelperExtensions.CreateHighlightBrush())
						{
							using (SKPaint lineHighlight = SkiaHelperExtensions.CreateHighlightPen())
							{
								canvas.DrawPath(skPath, lineHighlight);
							}
						}
					}

					break;

				case ShapeType.Point:

					// Each coordinate of a point feature is drawn through the S101 point renderer
					// instead of a plain circle.
					List<SKPoint[]> skPointss = shapeConverter.GetSKPointsFromShape(s101Feature.Shape);

					//for some reason a point object can contain more than one pair of nhint and nwwl (coordinates)

					foreach (SKPoint[] skPoints in skPointss)
					{
						foreach (SKPoint skPoint in skPoints)
						{
							S101PointRendering s101PointRendering = new S101PointRendering(s101Feature, skPoint, SkiaHelperExtensions, true);

							// IsSelected is true only for the duration of this render call and is
							// reset afterwards, so the selected styling applies to the highlight
							// without leaving the feature marked as selected.
							s101Feature.IsSelected = true;

							s101PointRendering.Render(canvas);

							s101Feature.IsSelected = false;
						}
					}

					break;
				}
			}

			if (Item is Feature feature)
			{
				// An S-57 feature can carry several shapes, and each one is highlighted according
				// to its own type.
				foreach (Shape shape in feature.Shapes)
				{
					switch (shape.Type)
					{
					case ShapeType.Point:
					case ShapeType.Multipoint:

						List<SKPoint[]> skPoints = shapeConverter.GetSKPointsFromShape(shape);

						foreach (SKPoint[] skPs in skPoints)
						{
							foreach (SKPoint skPoint in skPs)
							{
								HighlightS57Point(canvas, skPoint);
							}
						}
						break;

					case ShapeType.Polygon:

						using (skPath = shapeConverter.GetPolygonPathFromShape(shape))
						{
							using (SKPaint polygonHighlight = SkiaHelperExtensions.CreateHighlightBrush())
							{
								using (SKPaint lineHighlight = SkiaHelperExtensions.CreateHighlightPen())
								{
									canvas.DrawPath(skPath, polygonHighlight);
									canvas.DrawPath(skPath, lineHighlight);
								}
							}
						}

						break;

					case ShapeType.Arc:

						using (skPath = shapeConverter.GetLinePathFromShape(shape))
						{
							using (SKPaint highlight = SkiaHelperExtensions.CreateHighlightBrush())
							{
								using (SKPaint lineHighlight = SkiaHelperExtensions.CreateHighlightPen())
								{
									canvas.DrawPath(skPath, lineHighlight);
								}
							}
						}

						break;

					case ShapeType.MultipointM:

						List<SKPoint[]> multiPoints = shapeConverter.GetSKPointsFromShape(shape);

						// Only the x and y of each measured point are projected, and each gets a
						// 15 px pen circle.
						foreach (GPoint3 gPoint3 in shape.Points3)
						{
							SKPoint skPoint = PointAdapter.Convert(GISView.GetPixelPoint(new GPoint(gPoint3.x, gPoint3.y)));

							using (SKPaint highlight = SkiaHelperExtensions.CreateHighlightPen())
							{
								canvas.DrawCircle(skPoint.X, skPoint.Y, 15, highlight);
							}
						}


						break;
					}
				}
			}

			// A bare geographic point gets a 15 px circle at its projected pixel.
			if (item is GPoint gPoint)
			{
				SKPoint skPoint = PointAdapter.Convert(GISView.GetPixelPoint(gPoint));

				using (SKPaint highlight = SkiaHelperExtensions.CreateHighlightPen())
				{
					canvas.DrawCircle(skPoint.X, skPoint.Y, 15, highlight);
				}
			}
		}

		/// <summary>
		/// Draws a 10 px pen circle and then the larger CircleHighlighter mark, with size 100,
		/// centred on the same pixel.
		/// </summary>
		private void HighlightS57Point(SKCanvas canvas, SKPoint skPoint)
		{
			using (SKPaint pen = SkiaHelperExtensions.CreateHighlightPen())
			{
				canvas.DrawCircle(skPoint.X, skPoint.Y, 10, pen);
			}

			CircleHighlighter.Draw(canvas, new SKPoint(skPoint.X, skPoint.Y), 100);
		}

		/// <summary>
		/// Setting this to null has the same effect as calling Clear.
		/// </summary>
		public object Item
		{
			get { return item; }
			set { item = value; }
		}
	}
}
