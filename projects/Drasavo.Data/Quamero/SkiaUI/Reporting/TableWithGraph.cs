/*
 * Draws a table of cell values above a filled line graph onto one SkiaSharp bitmap, writes that
 * bitmap to a PNG file and returns it as an image. The constructor scales cell and font sizes once
 * by the given factor. GetGraphicImage then sizes the bitmap from the table's row and column
 * counts and draws the cells, the series areas, the left and bottom axes with the legend, and a
 * right axis. Fonts and paints are fields shared by every drawing method and are released in
 * Dispose, so drawing must happen before disposal.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quamero.SkiaUI.Reporting
{
    public class TableWithGraph: IDisposable
    {
        int bitmapWidth = 800;
        /// <summary>
        /// Width of the table and graph frame without margins; set by GetGraphicImage before
        /// drawing.
        /// </summary>
        int graphicwidth = 0;
        int graphHeight = 300;
        /// <summary>
        /// Full bitmap height, computed in GetGraphicImage and read by CreateBitmap, so it must be
        /// set first.
        /// </summary>
        int height = 0;
        /// <summary>
        /// Base width in pixels, multiplied by scale in the constructor; with scale 1.5 it becomes
        /// 120.
        /// </summary>
        int CellWidth = 80;
        public int CellHeight = 30;
        string fileName;
        int margin = 20;
        /// <summary>
        /// Also used for the 4*scale text inset in cells and for the legend font size.
        /// </summary>
        double scale = 1;
        /// <summary>
        /// Cached from the table at construction; later changes to the table's row count are not
        /// seen here.
        /// </summary>
        int rowCount;
        List<GraphSeries> series;
        TableData tableData;
        private bool disposedValue;

        #region Fonts and Pens
        /// <summary>
        /// Cell text font; base size 8 before scaling.
        /// </summary>
        SkiaSharp.SKFont DefaultFont = new SkiaSharp.SKFont
        {
            Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal),
            Size = 8,
        };

        /// <summary>
        /// Axis label font; scaled by an extra 0.7 in the constructor.
        /// </summary>
        SkiaSharp.SKFont AxisFont = new SkiaSharp.SKFont
        {
            Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold),
            Size = 8,
        };


        /// <summary>
        /// Fill paint for all text; its TextSize is kept equal to DefaultFont so its MeasureText
        /// and FontSpacing drive label layout.
        /// </summary>
        SkiaSharp.SKPaint DefaultBrush = new SkiaSharp.SKPaint
        {
            Color = SkiaSharp.SKColors.Black,
            IsStroke = false,
        };

        /// <summary>
        /// Two-pixel outline used for the table border, graph frame, axes and ticks.
        /// </summary>
        SKPaint DefaultPen = new SKPaint
        {
            Color = SkiaSharp.SKColors.Black,
            IsStroke = true,
            StrokeWidth = 2,
            FilterQuality = SkiaSharp.SKFilterQuality.High,
            IsAntialias = true,
        };

        /// <summary>
        /// One-pixel outline for the grid lines between cells.
        /// </summary>
        SKPaint ThinPen = new SKPaint
        {
            Color = SkiaSharp.SKColors.Black,
            IsStroke = true,
            StrokeWidth = 1,
        };

        SKPaint BluePen = new SKPaint
        {
            Color = SkiaSharp.SKColors.Blue,
            IsStroke = true,
            StrokeWidth = 32,
        };

        SKPaint OrangePen = new SKPaint
        {
            Color = SkiaSharp.SKColors.Orange,
            IsStroke = true,
            StrokeWidth = 3,
        };

        SKPaint BlueBrush = new SKPaint
        {
            Color = SkiaSharp.SKColors.SkyBlue,
            IsStroke = true,
            StrokeWidth = 1
        };

        #endregion
        /// <summary>
        /// Scaling starts from the field initial values, so it happens once per instance; with
        /// scale 2, CellWidth 160, CellHeight 60, DefaultFont 16 and AxisFont round(8*2*0.7 = 11.2)
        /// = 11.
        /// </summary>
        public TableWithGraph(List<GraphSeries> series, TableData table, double scale, string fileName)
        {
            this.series = series;
            tableData = table;
            rowCount = tableData.RowCount;
            this.scale = scale;
            CellWidth = (int)(CellWidth * scale);
            CellHeight = (int)(CellHeight * scale);
            // Rounded then cast so font sizes stay whole numbers.
            DefaultFont.Size = (int)Math.Round(DefaultFont.Size * scale);
            AxisFont.Size = (int)Math.Round(AxisFont.Size * scale * 0.7);
            DefaultBrush.TextSize = DefaultFont.Size;
            this.fileName = fileName;
        }

        public SKImage GetGraphicImage()
        {
            // With 5 rows and CellHeight 30: 300 + 150 + 40 = 490 pixels.
            height = graphHeight + (CellHeight * rowCount) + (margin * 2);
            graphicwidth = tableData.ColCount * CellWidth;
            // For 10 columns of 80 pixels the frame is 800 wide and the bitmap 840.
            bitmapWidth = graphicwidth + (margin * 2);
            // With no columns the width would collapse to the margins, so a fixed 1400-pixel
            // bitmap with a 1360-pixel frame is used.
            if (tableData.ColCount == 0)
            {
                bitmapWidth = 1400;
                graphicwidth = bitmapWidth - (margin * 2);
            }
			using (var bitmap = CreateBitmap())
			{
				using (var g = new SKCanvas(bitmap))
                {
                    // pt comes back as the top-left of the last cell drawn, so the graph frame
                    // starts one CellHeight below it, just under the table; with no cells pt stays
                    // (0,0).
                    DrawTableCells(bitmapWidth, CellWidth, CellHeight, margin, g, out int numOfcolumns, out SKPoint pt);

                    // Now draw Graph
                    SKPoint GraphTopLeft = new SKPoint(margin, pt.Y + CellHeight);
                    g.DrawRect(new SKRect(GraphTopLeft.X, GraphTopLeft.Y, GraphTopLeft.X + graphicwidth, GraphTopLeft.Y + graphHeight), DefaultPen);
                    SKPoint GraphBottomRight = new SKPoint(GraphTopLeft.X + graphicwidth, GraphTopLeft.Y + graphHeight);
                    int graphMarginHoriz = 50;

                    int graphMarginVert = 40;
                    int graphMarginVertBottom = 80;
                    // The origin sits 50 pixels in from the frame's left and 80 above its bottom,
                    // leaving room below for x labels and the legend.
                    SKPoint origin = new SKPoint(GraphTopLeft.X + graphMarginHoriz, GraphBottomRight.Y - graphMarginVertBottom);
                    // An 800-pixel frame gives a 700-pixel x axis.
                    float xAxisLength = GraphBottomRight.X - GraphTopLeft.X - (graphMarginHoriz * 2);
                    // 300 - 80 - 40 = 180 pixels of usable height.
                    float yAxisHeight = graphHeight - graphMarginVertBottom - graphMarginVert;
                    // Series are filled before the axes so the axis lines are drawn over the
                    // shaded areas.
                    DrawGraphSeries(g, origin, xAxisLength, yAxisHeight, series);
                    DrawAxis(g, GraphTopLeft, GraphBottomRight, graphMarginVert, origin, xAxisLength, yAxisHeight,
                        series, graphMarginVertBottom);
                    // Only the first series marked for the right side labels the right axis.
                    var rightYAxis = series.FirstOrDefault(s => s.AxisLocation == AxisLocation.AxisRight);
                    DrawRightYAxis(g, GraphTopLeft, GraphBottomRight, graphMarginVert, origin, xAxisLength, yAxisHeight,
                       rightYAxis);
					// The PNG is written before the image is returned.
					SaveImage(fileName, bitmap);
					return SKImage.FromBitmap(bitmap);
				}
			}
        }

        /// <summary>
        /// Draws a vertical line at the far end of the x axis, then labelled ticks scaled by the
        /// given series.
        /// </summary>
        private void DrawRightYAxis(SKCanvas g, SKPoint graphTopLeft, SKPoint graphBottomRight, int graphMarginVertTop, SKPoint origin, float xAxisLength, float yAxisHeight, GraphSeries series)
        {
            //From end of XAxis, Draw right YAxis
            g.DrawLine(origin.X + xAxisLength, origin.Y, origin.X + xAxisLength, origin.Y - yAxisHeight, DefaultPen);

            var numOfTicks = 4;
            var ticklength = 5;
            SKPoint bottomYAxis = new SKPoint((int)origin.X + xAxisLength, (int)origin.Y);
            DrawTicks(g, numOfTicks, bottomYAxis, yAxisHeight, ticklength, series);

        }

        /// <summary>
        /// Draws numOfTicks + 1 ticks upward from the bottom, each labelled i*MaxVal/numOfTicks;
        /// with MaxVal 20 and 4 ticks on a 180-pixel axis, labels 5, 10, 15 and 20 sit 45 pixels
        /// apart.
        /// </summary>
        private void DrawTicks(SKCanvas g, int numOfTicks, SKPoint bottomYAxis, float yAxisHeight, float ticklength, GraphSeries series)
        {
            // Uses the series' stated MaxVal, not the maximum found in its data.
            double MaxWindowSpd = series.MaxVal / (double)numOfTicks;
            float yInterval = yAxisHeight / (float)(numOfTicks);
            float tickYAxisStart = bottomYAxis.Y;
            for (var i = 0; i <= numOfTicks; i++)
            {
                //Draw Tick lines
                SKPoint TickL = new SKPoint(bottomYAxis.X - ticklength, tickYAxisStart);
                SKPoint TickR = new SKPoint(bottomYAxis.X + ticklength, tickYAxisStart);
                g.DrawLine(TickL, TickR, DefaultPen);

                //Move tick up as Y axix increases
                tickYAxisStart -= yInterval;

                //draw Y axix Numbers
                double leftAxisTick = (double)i * MaxWindowSpd;
                // Width of a sample string, used as an extra right shift when the series is marked
                // for the left axis.
                Single textLetterSpacing = DefaultBrush.MeasureText("yJt");
                var shift = 0;
                if (series.AxisLocation == AxisLocation.AxisLeft)
                {
                    shift = (int)textLetterSpacing;
                }
                // A quarter of the font spacing lowers the text toward the tick's height.
                SKPoint textOrigin = new SKPoint(TickR.X + shift, TickR.Y + DefaultBrush.FontSpacing / 4f);
                // The "#.#" format turns 0 into an empty string and 12.34 into "12.3".
                g.DrawText((leftAxisTick).ToString("#.#"), textOrigin.X, textOrigin.Y, AxisFont, DefaultBrush);
            }
        }

        /// <summary>
        /// Encodes the bitmap as PNG and writes it with File.Create, which replaces any existing
        /// file at that path.
        /// </summary>
        public void SaveImage(string path, SkiaSharp.SKBitmap bitmap)
        {
            using (var encoded = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
            {
                using (var stream = File.Create(path))
                {
                    encoded.SaveTo(stream);
                }
            }
            // Stamps the creation time with the current local time, including when an existing
            // file was replaced.
            File.SetCreationTime(path, DateTime.Now);
        }

        /// <summary>
        /// Draws the outer border, then each cell column by column: row background, grid outline
        /// and text.
        /// </summary>
        private void DrawTableCells(int width, int CellWidth, int CellHeight, int margin, SKCanvas g, out int numOfcolumns, out SKPoint pt)
        {
            numOfcolumns = tableData.ColCount;
            SKPoint originPoint = new SKPoint(margin, margin);
            g.DrawRect(new SKRect(originPoint.X, originPoint.Y, originPoint.X + (numOfcolumns * CellWidth),
                            originPoint.Y + (rowCount * CellHeight)), DefaultPen);

            pt = new SKPoint(0, 0);
            for (var m = 0; m < numOfcolumns; m++)
            {
                for (int i = 0; i < tableData.RowCount; i++)
                {
                    pt.X = originPoint.X + m * CellWidth;
                    pt.Y = originPoint.Y + i * CellHeight;
                    // The row paint is disposed after each cell, so BrushColorForRow must return a
                    // paint the caller owns.
                    using (var brush = tableData.BrushColorForRow(i))
                    {
                        g.DrawRect(pt.X, pt.Y, CellWidth, CellHeight, brush);
                    }
                    g.DrawRect(pt.X, pt.Y, CellWidth, CellHeight, ThinPen);
                    // Text starts 4*scale pixels in from the cell's left, with its baseline one
                    // font spacing below the top.
                    SKPoint pointString = new SKPoint(pt.X + (int)(4 * scale), pt.Y + DefaultBrush.FontSpacing);

                    // GetData takes the column first, then the row.
                    g.DrawText(tableData.GetData(m, i), pointString.X, pointString.Y, DefaultFont, DefaultBrush);
                }
            }

        }

        /// <summary>
        /// Fills and outlines one closed shape per series, all sharing the spacing of the first
        /// series; 700 pixels over 10 values gives 70 pixels each.
        /// </summary>
        private void DrawGraphSeries(SKCanvas g, SKPoint origin, float xAxisLength, float yAxisHeight, List<GraphSeries> series)
        {
            var xInterval = xAxisLength / series[0].Series.Length;
            //For each Series draw graph
            foreach (var s in series)
            {
                var MaxWindowSpd = s.MaxVal;
                var MinWindowSpd = 0.0;
                SKPoint pt;
                // A MaxVal of 0 means the vertical scale is taken from the largest value in the
                // data.
                if (s.MaxVal == 0)
                {
                    MaxWindowSpd = GetMaxValue(s.Series);
                }
                // draw curve
                pt = new SKPoint((int)origin.X, (int)origin.Y);
                var y = (int)origin.Y;
                SKPath path = new SKPath();
                path.MoveTo(pt);
                double yValueRatio = 0;
                //Prevent dividebyzero
                if (MaxWindowSpd - MinWindowSpd != 0)
                {
                    // With 180 pixels and a maximum of 20, each unit is 9 pixels.
                    yValueRatio = yAxisHeight / ((double)(MaxWindowSpd - MinWindowSpd));
                }
                var ptx = pt.X;
                foreach (var val in s.Series)
                {
                    // A value of 10 at 9 pixels per unit lands 90 pixels above the origin.
                    var yVal = (int)(y - (yValueRatio * val));
                    // Negative pixel rows are clamped to 0, the bitmap's top edge.
                    if (yVal < 0)
                    {
                        yVal = 0;
                    }
                    pt = new SKPoint(ptx, yVal);
                    // Points start at origin.X and step one interval right, so the last value
                    // lands one interval before the axis end.
                    ptx = pt.X + xInterval;
                    path.LineTo(pt);
                }
                // Drops to the end of the x axis so the fill closes back to the origin.
                path.LineTo(new SKPoint(origin.X + xAxisLength, origin.Y));

                // Half-transparent fill lets overlapping series show through; the two-pixel
                // outline follows in the pen colour.
                using (var brush = new SKPaint { Color = s.SeriesBrushColour.WithAlpha(128) })
                {
                    g.DrawPath(path, brush);
                }
                using (var pen = new SKPaint { Color = s.SeriesPenColour, IsStroke = true, StrokeWidth = 2 })
                {
                    g.DrawPath(path, pen);
                }
            }
        }

        /// <summary>
        /// Draws both left axes, labels the y axis from the first left-side series, labels the x
        /// axis from a table row, and draws the legend under the axis.
        /// </summary>
        private void DrawAxis(SKCanvas g, SKPoint graphTopLeft, SKPoint graphBottomRight, int graphMarginVert, SKPoint origin, float xAxisLength, float yAxisHeight,
            List<GraphSeries> series, int graphMarginVertBottom)
        {
            //From origin, Draw XAxis
            g.DrawLine(origin, new SKPoint(origin.X + xAxisLength, graphBottomRight.Y - graphMarginVertBottom), DefaultPen);

            //From origin, Draw YAxis bottom to top
            g.DrawLine(origin, new SKPoint(origin.X, graphTopLeft.Y + graphMarginVert), DefaultPen);

            //Draw YAxis digits for 1st Series
            var leftYAxis = series.FirstOrDefault(s => s.AxisLocation == AxisLocation.AxisLeft);
            // The left scale comes from the data's maximum rather than the series' MaxVal.
            var MaxWindowSpd = GetMaxValue(leftYAxis.Series);

            int numOfTicks = 4;
            float yInterval = yAxisHeight / numOfTicks;
            var ticklength = 5;

            // This local font is used only for the legend names and is released after drawing.
            using (var axisFont = new SkiaSharp.SKFont())
            {
                //Draw Y Axis numbers
                axisFont.Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold);
                axisFont.Size = (int)Math.Round(8.0 * scale);
                for (var i = 0; i <= numOfTicks; i++)
                {
                    // A maximum of 20 gives labels 0, 5, 10, 15 and 20.
                    double leftAxisTick = MaxWindowSpd / numOfTicks * (double)i;
                    string s = $"{leftAxisTick:0.#}";
                    if (s == "")
                    {
                        s = "0";
                    }

                    // Labels end ticklength pixels left of the axis; half the font spacing is
                    // subtracted here and added back when drawing, so text and tick share the
                    // tick's row.
                    var pt = new SKPoint(origin.X - (int)DefaultBrush.MeasureText(s) - ticklength, origin.Y - (float)(i * yInterval) - ((int)DefaultBrush.FontSpacing / 2));
                    g.DrawText(s, pt.X, pt.Y + (DefaultBrush.FontSpacing / 2), AxisFont, DefaultBrush);
                    g.DrawLine(
                        new SKPoint(origin.X - ticklength, pt.Y + ((int)DefaultBrush.FontSpacing / 2)),
                        new SKPoint(origin.X + ticklength, pt.Y + ((int)DefaultBrush.FontSpacing / 2)), DefaultPen);

                }

                //Draw XAxis numbers
                int noOfGraphPoints = tableData.ColCount - tableData.DataStartsAtColumn;
                // Label count is columns minus DataStartsAtColumn; 12 columns starting at 2 give
                // 10 labels 70 pixels apart on a 700-pixel axis.
                float xValueRatio = xAxisLength / noOfGraphPoints;
                for (var i = 0; i < noOfGraphPoints; i++)
                {
                    // Labels are read from the table row XAxisTableRow, starting at
                    // DataStartsAtColumn.
                    string s = tableData.GetData(i + tableData.DataStartsAtColumn, tableData.XAxisTableRow);
                    var pt = new SKPoint(origin.X + ((float)i * xValueRatio), origin.Y + DefaultBrush.FontSpacing);
                    // Half the measured width is subtracted to centre each label under its tick.
                    g.DrawText(s, pt.X - DefaultBrush.MeasureText(s) / 2f, pt.Y, AxisFont, DefaultBrush);
                    g.DrawLine(new SKPoint(pt.X, origin.Y - (ticklength / 2)), new SKPoint(pt.X, origin.Y + ticklength), DefaultPen);
                }

                //Draw Legned
                var legnedName = "";
                // All names are joined only to measure their total width for placing the legend.
                foreach (var s in series)
                {
                    legnedName += s.SeriesName;
                }
                // Starts at the axis centre, moves left by the total name width and right by 40
                // pixels per series.
                var arrowX = (origin.X) + (xAxisLength / 2) - DefaultBrush.MeasureText(legnedName) + (40 * series.Count);
                foreach (var s in series)
                {
                    // Legend text sits two font spacings below the x axis.
                    var pt = new SKPoint(arrowX, origin.Y + (int)(DefaultBrush.FontSpacing * 2));
                    g.DrawText(s.SeriesName, pt.X, pt.Y, axisFont, DefaultBrush);
                    var rectSize = 10;
                    // The 10-pixel swatch sits 20 pixels left of its name, raised around the
                    // middle of the text.
                    var pt1 = new SKPoint((int)(pt.X - (rectSize * 2)), (int)(pt.Y) - (rectSize / 2 + (DefaultBrush.TextSize / 2)));
                    var rect = new SKRect(pt1.X, pt1.Y, pt1.X + rectSize, pt1.Y + rectSize);
                    using (var brush = new SKPaint { Color = s.SeriesBrushColour.WithAlpha(128) })
                    {
                        g.DrawRect(rect, brush);

                    }
                    using (var pen = new SKPaint { Color = SKColors.Black, IsStroke = true, StrokeWidth = 1 })
                    {
                        g.DrawRect(rect, pen);
                    }
                    // Advances past the name plus 40 pixels of gap for the next entry.
                    arrowX = arrowX + (int)DefaultBrush.MeasureText(s.SeriesName) + 40;
                }
            }

        }

        /// <summary>
        /// Starts from 0, so an empty or all-negative array gives 0.
        /// </summary>
        private double GetMaxValue(double[] values)
        {
            double output = 0;
            foreach (var val in values)
            {
                if (val > output)
                {
                    output = val;
                }
            }
            return output;
        }

        /// <summary>
        /// Reads bitmapWidth and height, so it must run after GetGraphicImage sets them; the bitmap
        /// is filled white before drawing.
        /// </summary>
        private SkiaSharp.SKBitmap CreateBitmap()
        {
            SkiaSharp.SKBitmap bitmap = new SkiaSharp.SKBitmap(bitmapWidth, height, false);
            using (SkiaSharp.SKCanvas g = new SkiaSharp.SKCanvas(bitmap))
            {
                g.DrawRect(0, 0, bitmapWidth, height, new SkiaSharp.SKPaint()
                {
                    Color = SKColors.White,
                    IsAntialias = true
                });

            }
            return bitmap;
        }

        #region IDispose

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all eight shared fonts and paints whatever the flag, and disposedValue stops a
        /// second call from disposing them again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                DefaultFont.Dispose();
                AxisFont.Dispose();
                DefaultBrush.Dispose();
                DefaultPen.Dispose();
                ThinPen.Dispose();
                BluePen.Dispose();
                OrangePen.Dispose();
                BlueBrush.Dispose();

                disposedValue = true;
            }
        }

        #endregion
    }
}
