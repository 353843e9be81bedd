using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using SkiaSharp;

namespace Quamero.SkiaUI.Reporting
{
    /// <summary>
    /// Draws a wind-speed polar plot onto a 600 by 600 bitmap, with the centre at zero and the edge
    /// at maxReading.
    /// </summary>
    public class RadialPlot : ChartBuilderBase, IDisposable
    {
        private bool disposedValue;
        double maxReading;

        /// <summary>
        /// maxReading sets the radial scale; zero would divide by zero when the plot is scaled.
        /// </summary>
        public RadialPlot(double maxReading)
        {
            var cWidth = 600;
            var cHeight = 600;
            this.maxReading = maxReading;
            Image = CreateBitmap(cWidth, cHeight);
        }

        /// <summary>
        /// Needs a reading for every key from 0 to 359, because each key is joined to the next,
        /// 359 back to 0, and a missing key throws.
        /// </summary>
        public void Plot(Dictionary<int, double> readings, SKPaint pen)
        {
            /* Everytime it must recalculate the angle of the point A and B 
              * with respect to the circle main radius (With trigonometric) and assign the position*/

            for (int angle1Degree = 0; angle1Degree <= 359; angle1Degree++)
            {
                //doing with radian degrees.
                double angle1Radian = (angle1Degree * Math.PI) / 180;
                double angle2Radian = (((angle1Degree + 1) * Math.PI) / 180);

                // The scale uses half the width, so maxReading lands on the edge; with maxReading
                // 40, a 20 knot reading is 150 px from the centre.
                double r1 = (Origin.X / maxReading) * readings[angle1Degree];
                // Angles run clockwise from north: sin gives x, and a negated cos points up
                // because screen y grows downward.
                double x1 = (Math.Sin(angle1Radian) * r1);
                double y1 = -(Math.Cos(angle1Radian) * r1);

                double r2 = (Origin.X / maxReading) * readings[(angle1Degree + 1) % 360];
                double x2 = (Math.Sin(angle2Radian) * r2);
                double y2 = -(Math.Cos(angle2Radian) * r2);
                //the movement of point A and B edge will start from the center of the circle
                //so we have to make the zero point is center of the circle bottom not its bottom left corner.
                float x1Final = (float)(x1 + Origin.X);
                float y1Final = (float)(y1 + Origin.Y);
                var p1 = new SKPoint(x1Final, y1Final);

                x1Final = (float)(x2 + Origin.X);
                y1Final = (float)(y2 + Origin.Y);
                var p2 = new SKPoint(x1Final, y1Final);
                //create the point B, its position of movement is definded by its angle with respect to center and the x coordinate of point A. it is +1 that A.
                DrawLine(p1, p2, pen);
            }

        }

        public void PlotKey(string keyString, float yOffset, SKPaint brush)
        {
            var pt = new SKPoint(Image.Width - 100, Image.Height - 100);
            pt.Y = pt.Y + yOffset;
            DrawText(keyString, pt, null, brush);
        }

        public void PlotBackground()
        {
            PlotAxis();
            PlotCircumference();
        }

        public PointF Origin { get => new PointF(Image.Width / 2f, Image.Height / 2f); }

        private void PlotAxis()
        {
            var p1 = new SKPoint(0, Origin.Y);
            var p2 = new SKPoint(Image.Width, Origin.Y);
            DrawLine(p1, p2, DefaultPen);

            p1 = new SKPoint(Origin.X, 0);
            p2 = new SKPoint(Origin.Y, Image.Height);
            DrawLine(p1, p2, DefaultPen);

            // With a 600 px image and maxReading 40, ticks fall every 2 knots, 30 px apart.
            var bandWidth = (float)(Image.Height / maxReading);
            var maxReadingInt = (int)maxReading;
            // Labels start at maxReading - 4 and drop by 4 at each tick, so the label at tick i
            // reads maxReading - 2i.
            var v = maxReading - 4;
            var dv = 4;
            for (int i = 2; i <= maxReadingInt; i += 2)
            {
                p1 = new SKPoint(Origin.X - 5, i * bandWidth);
                p2 = new SKPoint(Origin.X + 5, i * bandWidth);
                DrawLine(p1, p2, DefaultPen);
                var dblVal = v;
                // Math.Abs shows readings past the centre as positive distances.
                var strVal = string.Format("{0} kts", Math.Abs(dblVal));
                DrawText(strVal, p2);
                v = v - dv;
            }

            bandWidth = (float)(Image.Width / maxReading);
            v = maxReading - 4;
            for (int i = 2; i <= maxReadingInt; i += 2)
            {
                p1 = new SKPoint(i * bandWidth, Origin.Y - 5);
                p2 = new SKPoint(i * bandWidth, Origin.Y + 5);
                DrawLine(p1, p2, DefaultPen);
                var dblVal = v;
                var strVal = string.Format("{0} kts", Math.Abs(dblVal));
                DrawText(strVal, p2);
                v = v - dv;
            }
        }

        private void DrawArc(SKPoint centre, SKSize size, float startAngle, float sweep, SKPaint pen)
        {
            try
            {
                using (var g = new SKCanvas(Image))
                {
                    var rect = new SKRect(
                        (float)(centre.X - size.Width / 2),
                        (float)(centre.Y - size.Height / 2),
                        (float)(centre.X + size.Width / 2),
                        (float)(centre.Y + size.Height / 2));

                    g.DrawArc(rect, startAngle, sweep, true, pen);
                }

            }
            catch (Exception e)
            {
                var exh = new Drasavo.Data.General.ExceptionHandler(e);
            }
        }

        private void PlotCircumference()
        {
            try
            {
                using (var g = new SKCanvas(Image))
                {
                    // The rectangle is built from left, top, right, bottom, so the edge sits 10 px
                    // from the top-left and 20 px from the bottom-right.
                    var rect = new SKRect(10, 10, Image.Width - 20, Image.Height - 20);
                    g.DrawArc(rect, 0, 360, true, DefaultPen);
                }

            }
            catch (Exception e)
            {
                var exh = new Drasavo.Data.General.ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Disposes the bitmap only when called through Dispose, and only the first time.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.Image.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
