/*
 * Draws two optional weather layers, each skipped while its property is null. The first is a
 * raster image stretched over the map area between longitudes -180 and 180 and latitudes 85 and
 * -85. The second is a set of pressure contour lines labelled with their values. Callers assign
 * SKImage or PressureContours, and the next Render draws them. Each contour is projected point by
 * point into pixels and drawn as an open path, with its label placed near the midpoint of the
 * line's length.
 */
using Drasavo.IO.Spatial;
using Quamero.Ends.WebClient.Model;
using Quamero.Data.DataModel;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class WeatherAdorner : AdornerBase
    {
        public bool ApplyBlur { get; set; } = true;

        public WeatherAdorner(IGISView gISView) : base(gISView)
        {
        }

        public SKImage SKImage { get; set; }

        public IEnumerable<PressureContour> PressureContours { get; set; }
         public override void Render(SKCanvas sKCanvas)
                {
                    // The image rectangle comes from the projected north-west and south-east map
                    // limits, so the image scales and moves with the view.
                    var topLeft = this.GISView.GetPixelPoint(new GPoint(-180, 85));
                    var bottomRight = this.GISView.GetPixelPoint(new GPoint(180, -85));
                    var rect = new SKRect
                    {
                        Top = topLeft.Y,
                        Left = topLeft.X,
                        Bottom = bottomRight.Y,
                        Right = bottomRight.X
                    };
                    if (SKImage != null)
                    {
                        using (var paint = new SKPaint())
                        {
                            sKCanvas.DrawImage(SKImage, rect, paint);
                        }
                    }
                    if (PressureContours != null)
                    {
                        foreach (var contour in PressureContours)
                        {
                            // Each position feeds two outputs: latitude and longitude for the
                            // midpoint calculation, and projected pixels for drawing.
                            var lineBuilder = new LineBuilder();
                            // Positions is enumerated once here to size the array and again in the
                            // loop below. Both passes must yield the same number of items, because
                            // count indexes this array.
                            var points = new SKPoint[contour.Positions.Count()];
                            var count = 0;
                            foreach (var position in contour.Positions)
                            {
                                lineBuilder.AddPoint(position.Latitude, position.Longitude);
                                var point = this.GISView.GetPixelPoint(new GPoint
                                {
                                    x = position.Longitude,
                                    y = position.Latitude
                                });
                                points[count] = new SKPoint
                                {
                                    X = point.X,
                                    Y = point.Y
                                };
                                count++;
                            }
                            // The midpoint is measured along the polyline's run length. It is then
                            // projected and moved right and up by TextOffset so the label sits
                            // beside the line rather than on it.
                            var midpoint = AdornerHelper.GetRunLengthMidpoint(lineBuilder.ToPolyline());
                            var pixelPoint = this.GISView.GetPixelPoint(new GPoint((float)midpoint.Longitude, (float)midpoint.Latitude));
                            pixelPoint.X = pixelPoint.X + AdornerHelper.TextOffset;
                            pixelPoint.Y = pixelPoint.Y - AdornerHelper.TextOffset;
                            using (var contourPen = new SKPaint { Color = SKColors.DarkGray, StrokeWidth = 1.0f, IsStroke = true })
                            {
                                using (var path = new SKPath())
                                {
                                    // Passing false leaves the path open, so the last point is not
                                    // joined back to the first.
                                    path.AddPoly(points, false);
                                    sKCanvas.DrawPath(path, contourPen);
                                    var textBlob = AdornerHelper.GetFormattedText(string.Format("{0}", contour.Value), 10, "Arial");
                                    sKCanvas.DrawText(textBlob, pixelPoint.X, pixelPoint.Y, contourPen);
                                }
                            }

                        }
                    }
                }
            }
}
