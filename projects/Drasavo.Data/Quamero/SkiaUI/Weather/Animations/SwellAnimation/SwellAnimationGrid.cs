/*
 * Turns flat swell height and direction samples into a lat/lon grid, and then into a per-pixel
 * vector table. The constructor builds Grid immediately. ProcessField then samples the canvas
 * every 2 pixels, inverse-projects each sample, reads the nearest grid cell through Process,
 * distorts the vector into pixel space, and stores the result in Columns. The returned Field
 * shares Columns and asks for it to be cleared through ResetColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.SkiaUI.Weather.Animations.SwellAnimation
{
    public class SwellAnimationGrid
    {
        public List<float> HeightsData { get; set; } = new();
        public List<float> DirectionsData { get; set; } = new();
        public List<List<List<double>>> Grid { get; set; } = new();
        public List<List<List<double>>> Columns { get; set; } = new();
        public Config Config { get; set; }
        public IAnimationDataHeader HeaderData { get; set; }
        public AnimationData Data { get; set; }

        public SwellAnimationGrid(
            Config config,
            AnimationData heights,
            AnimationData directions)
        {
            Config = config;
            HeightsData = heights.Items;
            DirectionsData = directions.Items;
            HeaderData = directions.Header;
            BuildGrid();
        }

        /// <summary>
        /// Reads ny rows of nx cells, with p as the flat index. The header comes from the
        /// directions data and heights are read at the same index, so HeightsData needs at least as
        /// many items as the directions that are used.
        /// </summary>
        private void BuildGrid()
        {
            if (HeaderData == null)
            {
                return;
            }

            var dx = HeaderData.Dx;
            var nx = HeaderData.Nx;
            var ny = HeaderData.Ny;
            var p = 0;
            // For example, with nx = 360 and dx = 1 the overlap test holds, so each row gets its
            // first cell appended and index nx reads that wrap-around copy.
            var overlap = Math.Floor((double)(nx * dx)) >= 360;

            for (var j = 0; j < ny; j++)
            {
                List<List<double>> row = new();

                for (var i = 0; i < nx; i++, p++)
                {
                    if (p < DirectionsData.Count)
                    {
                        var data = GetData(p);
                        row.Add(data);
                    }
                }

                if (overlap) row.Add(row[0]);

                Grid.Add(row);
            }
        }

        private List<double> GetData(int idx)
        {
            return new List<double>() { HeightsData[idx], DirectionsData[idx] };
        }

        public double[] Process(double x, double y)
        {
            if (HeaderData == null)
            {
                return null;
            }

            var lo1 = HeaderData.Lo1;
            var la1 = HeaderData.La1;
            var dx = HeaderData.Dx;
            var dy = HeaderData.Dy;

            // Rows run south from La1 and columns run east from Lo1. For example, with Lo1 = 0,
            // La1 = 90 and Dx = Dy = 1, the point lon -10.4, lat 45.6 gives i = 349.6 and j =
            // 44.4, which read cell (350, 44).
            var i = Helper.FloorMod(x - lo1, 360) / dx;
            var j = (la1 - y) / dy;

            var ii = (int)Math.Round(i);
            var jj = (int)Math.Round(j);

            if (jj >= 0 && jj < Grid.Count)
            {
                List<List<double>> row = Grid[jj];

                if (row != null && ii >= 0 && ii < row.Count)
                {
                    // ii is range-checked. On rows shortened at line 449, or with no wrap
                    // cell, it can exceed the row.
                    var v = row[ii];

                    if (v != null)
                    {
                        var height = v[0];
                        var dir = v[1];
                        var dirR = Helper.Deg2Rad(dir);
                        // A direction of 0 gives xx = 0 and yy = -1.3·height.
                        var conversion = 1.3;
                        var xx = -conversion * height * Math.Sin(dirR);
                        var yy = -conversion * height * Math.Cos(dirR);

                        return new[] { xx, yy, dir, height };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Field.GetVector indexes Columns by pixel position, so a list index equals the pixel x
        /// only when canvasBounds.X is 0. The loop here stops before Width, while ProcessColumn
        /// includes YMax.
        /// </summary>
        public Field ProcessField(CanvasBounds canvasBounds, MapBounds mapBounds)
        {
            var x = canvasBounds.X;

            for (; x < canvasBounds.Width; x += 2)
            {
                ProcessColumn(x, canvasBounds, mapBounds);
            }

            Field field = new(Columns, Config, canvasBounds);
            field.ResetColumns += ResetColumns;

            return field;
        }

        private void ProcessColumn(double x,
            CanvasBounds canvasBounds,
            MapBounds mapBounds)
        {
            List<List<double>> column = new();

            for (var y = canvasBounds.Y; y <= canvasBounds.YMax; y += 2)
            {
                // ToList gives each sample its own list, so writing to one sample never touches
                // the shared NULL_VECTOR array.
                List<double> dest = Config.NULL_VECTOR.ToList();
                var coord = Helper.Invert(x, y, mapBounds);

                if (coord != null)
                {
                    var X = coord[0];
                    var Y = coord[1];

                    if (!double.IsInfinity(X))
                    {
                        var values = Process(X, Y);

                        if (values != null)
                        {
                            // Distort overwrites the first two entries with the pixel-space
                            // displacement, and the direction and height stay at indexes 2 and 3.
                            values = Swell.SwellHelper.Distort(X, Y, x, y, Config.VELOCITY_SCALE, values, mapBounds);
                            dest = values.ToList();
                        }
                    }
                }
                // Each sample is added twice to match the 2-pixel step in y. Rows with
                // no data get NULL_VECTOR entries, so later rows keep their positions.
                column.Add(dest);
                column.Add(dest);
            }
            Columns.Add(column);
            Columns.Add(column);
        }

        public void ResetColumns(object sender, EventArgs e)
        {
            // Clearing the list before replacing it empties the list the Field still holds, so
            // that Field sees no data afterwards.
            Columns.Clear();
            Columns = new List<List<List<double>>>();
        }
    }
}
