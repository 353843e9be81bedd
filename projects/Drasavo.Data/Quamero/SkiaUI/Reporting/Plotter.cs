/*
 * Collects point series, scales them into a 600 by 450 bitmap inside a margin and draws them as
 * polylines with labelled X and Y axes, using the drawing helpers of ChartBuilderBase. AddReadings
 * raises the shared MaxX and MaxY as series are added. Those maxima drive the scale factors Dx and
 * Dy, the tick labels and the labels' number format. Because scaling is read at drawing time,
 * every series must be added before PlotGraph runs. After that, SaveImage can write the result,
 * and Dispose releases the bitmap.
 */
using SkiaSharp;
using Drasavo.Data.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Reporting
{
    #region Data containers

    /// <summary>
    /// Holds one series' points, an optional name and an optional pen. The name is drawn as a label
    /// near the end of the line, and a null pen falls back to the default paints at draw time.
    /// </summary>
    public class Series
    {

        public Series(SKPoint[] points, string strName = "", SKPaint pen = null)
        {

            Name = strName;
            Points = points;
            Pen = pen;
        }

        public string Name { get; private set; }

        public SKPoint[] Points { get; private set; }

        public SKPaint Pen { get; private set; }

    }
    #endregion

    public class ChartBuilder : ChartBuilderBase , IDisposable
    {

        private bool disposedValue;

        #region Constructors
        /// <summary>
        /// Tick counts of 5 and a 70-pixel margin leave a 460 by 310 pixel plot area on the 600 by
        /// 450 bitmap.
        /// </summary>
        public ChartBuilder()
        {
            IntervalX = 5;
            IntervalY = 5;
            Margin = 70;
            int width = 600;
            int height = 450;

            Image = CreateBitmap(width, height);
            SeriesList = new List<Series>();

        }
        #endregion

        /// <summary>
        /// Half-length in pixels of each tick mark, which is drawn across its axis line.
        /// </summary>
        private float graduationOfffset = 5;

        #region Properties
        private List<Series> SeriesList { get; set; }

        public int IntervalX { get; set; }

        public int IntervalY { get; set; }

        public int Margin { get; set; }


        /// <summary>
        /// Largest X seen across all added series. It starts at 0 and never shrinks, so negative
        /// coordinates cannot lower it.
        /// </summary>
        public double MaxX { get; private set; }

        public double MaxY { get; private set; }


        public double PlotHeight
        {
            get
            {
                return Image.Height - 2 * Margin;
            }
        }


        public double PlotWidth
        {
            get
            {
                return Image.Width - 2 * Margin;
            }
        }

        /// <summary>
        /// Data units per pixel. For example, MaxX 46 over a 460-pixel plot width gives 0.1, so x =
        /// 23 lands 230 pixels right of the margin.
        /// </summary>
        public double Dx
        {
            get
            {
                return MaxX / PlotWidth;
            }
        }

        public double Dy
        {
            get
            {
                return MaxY / PlotHeight;
            }
        }

        #endregion

        #region Public Members
        /// <summary>
        /// points must hold at least one element, because Max on an empty array throws.
        /// </summary>
        public void AddReadings(SKPoint[] points, string strLabel = "", SKPaint pen = null)
        {
            var xValue = points.Max(p => p.X);
            var yValue = points.Max(p => p.Y);

            MaxX = Math.Max(MaxX, xValue);
            MaxY = Math.Max(MaxY, yValue);

            var series = new Series(points, strLabel, pen);

            SeriesList.Add(series);

        }

        public void PlotGraph()
        {
            // Series are drawn before the axes, so axis lines and ticks paint over any series line
            // that lies on them.
            PlotReadings();
            PlotAxis();
        }


        public void PlotLegend(string str,  SKPoint p, SKFont font = null)
        {
            // This goes through DrawText, so it is rotated when TextIsVertical is set and always
            // uses DefaultBrush.
            DrawText(str, p, font);
        }
        #endregion

        #region Private Members
        private void PlotReadings()
        {
            foreach (var series in SeriesList)
            {

                float x = 0;
                float y = 0;

                // Each step joins point j to point j+1, so n points draw n-1 segments and a single
                // point draws none.
                for (int j = 0; j < series.Points.Count() - 1; j++)
                {

                    SKPoint p1 = series.Points[j];
                    // Maps data X to pixels measured from the left margin. Y is flipped because
                    // bitmap rows grow downward, so y = 0 sits on the X axis at Image.Height -
                    // Margin.
                    x = (float)(Margin + p1.X / Dx);
                    // When every Y is 0, MaxY and Dy are both 0. Points are then pinned to the X
                    // axis instead of being divided by zero.
                    if (Dy != 0)
                    {
                        y = (float)(Image.Height - Margin - p1.Y / Dy);
                    }
                    else
                    {
                        y = (float)(Image.Height - Margin);
                    }

                    SKPoint fromPoint = new SKPoint(x, y);

                    SKPoint p2 = series.Points[j + 1];
                    x = (float)(Margin + p2.X / Dx);
                    if (Dy != 0)
                    {
                        y = (float)(Image.Height - Margin - p2.Y / Dy);
                    }
                    else
                    {
                        y = (float)(Image.Height - Margin);
                    }

                    SKPoint toPoint = new SKPoint(x, y);

                    DrawLine(fromPoint, toPoint, series.Pen);
                }
                if (!string.IsNullOrEmpty(series.Name))
                {
                    // x and y still hold the last point's pixel position, so the label starts 50
                    // pixels left of and 50 below the line's end. With fewer than two points they
                    // are still 0.
                    SKPoint p = new SKPoint(x - 50, y + 50); 
                    // The series pen doubles as the text paint, so the label takes the line's
                    // colour. Its stroke width is set to 1 for the text and put back afterwards.
                    SKPaint pen = series.Pen != null ? series.Pen : DefaultBrush;
                    var strokeWidth = pen.StrokeWidth;
                    pen.StrokeWidth = 1;
                    pen.IsAntialias = false;
                    using (SKFont f = new SKFont(SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal), 10))
                    {
                        // Each space-separated word goes on its own line, moved down by the font's
                        // line spacing.
                        string[] parts = series.Name.Split(' ');
                        foreach (string strPart in parts)
                        {
                            DrawText(strPart, p, f, pen);
                            p.Y += f.Spacing;
                        }
                    }
                    pen.StrokeWidth = strokeWidth;
                }
            }
        }

        private void PlotAxis()
        {
            PlotXAxis();
            PlotYAxis();
        }

        private void PlotXAxis()
        {
            var start = System.Numerics.Vector2.Add(new System.Numerics.Vector2(0, Image.Height), new System.Numerics.Vector2(Margin, -Margin));

            var end = System.Numerics.Vector2.Add(new System.Numerics.Vector2(Image.Width, Image.Height), new System.Numerics.Vector2(-Margin, -Margin));

            DrawLine(new SKPoint(start.X, start.Y), new SKPoint(end.X, end.Y));


            // For example, a plot width of 460 with IntervalX 5 places ticks at 92, 184, 276, 368
            // and 460. The loop bound of PlotWidth + Margin (530) leaves room for rounding, so the
            // last tick is kept.
            double period = PlotWidth / (double)IntervalX;
            double ypos;
            double counter = 0;
            for (double i = period; i <= PlotWidth + Margin; i += period)
            {
                counter++;

                ypos = Image.Height - Margin;

                SKPoint pGrad1 = new SKPoint((float)i + Margin, (float)ypos + graduationOfffset);
                SKPoint pGrad2 = new SKPoint((float)i + Margin, (float)ypos - graduationOfffset);

                DrawLine(pGrad1, pGrad2);


                double tickValue; string strLabel = string.Empty;
                // Label precision follows MaxX: three decimals below 1, two below 10, and whole
                // numbers otherwise. For example, MaxX 46 at the second tick gives 46 × 2/5 =
                // 18.4, which is shown as 18.
                if (MaxX < 1)
                {
                    tickValue = MaxX * (counter / (double)IntervalX);
                    strLabel = string.Format("{0:0.000}", tickValue);
                }
                else if (MaxX < 10)
                {
                    tickValue = MaxX * (counter / (double)IntervalX);
                    strLabel = string.Format("{0:0.00}", tickValue);
                }
                else
                {
                    tickValue = Math.Round(MaxX * (counter / (double)IntervalX));
                    strLabel = string.Format("{0:0}", tickValue);
                }
                // Moves the label 3 pixels left of its tick and one line of AxisFont below it.
                pGrad1.X -= 3;
                DrawText(strLabel, new SKPoint(pGrad1.X, pGrad1.Y + AxisFont.Spacing), AxisFont);
            }
        }

        private void PlotYAxis()
        {

            var start = System.Numerics.Vector2.Add(new System.Numerics.Vector2(0, Image.Height), new System.Numerics.Vector2(Margin, -Margin));

            var end = System.Numerics.Vector2.Add(new System.Numerics.Vector2(0, 0), new System.Numerics.Vector2(Margin, Margin));

            DrawLine(new SKPoint(start.X, start.Y), new SKPoint(end.X, end.Y));

            // For example, a plot height of 310 with IntervalY 5 places ticks every 62 pixels up
            // from the X axis. The bound PlotHeight + Margin/2 (345) keeps the top tick at 310
            // despite rounding.
            double period = PlotHeight / (double)IntervalY;
            double xpos = Margin;
            double counter = 0;
            for (double i = period; i <= (PlotHeight + (Margin / 2)); i += period)
            {

                counter++;

                double ypos = Image.Height - (Margin + i);

                SKPoint pGrad1 = new SKPoint((float)xpos - graduationOfffset, (float)ypos);
                SKPoint pGrad2 = new SKPoint((float)xpos + graduationOfffset, (float)ypos);

                DrawLine(pGrad1, pGrad2);

                double tickValue; string strLabel = string.Empty;
                if (MaxY < 1)
                {
                    tickValue = MaxY * (counter / (double)IntervalY);
                    strLabel = string.Format("{0:0.000}", tickValue);
                }
                else if (MaxY < 10)
                {
                    tickValue = MaxY * (counter / (double)IntervalY);
                    strLabel = string.Format("{0:0.00}", tickValue);
                }
                else
                {
                    tickValue = Math.Round(MaxY * (counter / (double)IntervalY));
                    strLabel = string.Format("{0:0}", tickValue);
                }

                // The label is drawn 32 pixels left of the tick's left end, with its text baseline
                // on the tick's row.
                DrawText(strLabel, new SKPoint((float)pGrad1.X - 32, (float)ypos), AxisFont);

            }
        }

        #endregion


        /// <summary>
        /// disposedValue turns repeated calls into no-ops. After disposal, Image can no longer be
        /// drawn on or saved.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Image.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    } // class 
} // namespace
