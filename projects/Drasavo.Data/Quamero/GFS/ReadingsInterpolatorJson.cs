/*
 * Holds a regular grid of float readings stored row by row from a bottom-left corner, and turns it
 * into denser grids, sub-grids, screen samples and colour images. Inflate builds a denser grid by
 * linear interpolation, filling along each original row with DoX and then down each column with
 * DoY. Query copies out the cells that cover a latitude/longitude box. GetReadings and GetImage
 * sample the view every two pixels, convert the samples to geographic points through
 * ExtentenQuery, find each sample's cell with GetX and GetY, and read or bilinearly interpolate
 * the value there.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Drasavo.Data.Navigation;
using Drasavo.Data.API;
using Drasavo.GFS;
using SkiaSharp;
using System.Runtime.InteropServices;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.Weather.Animations.Common;
using Quamero.SkiaUI.Utils;

namespace Quamero.GFS
{
    public class ReadingsInterpolatorJson
    {
        /// <summary>
        /// Size of the inflated grid; Inflate sets these before DoX and DoY use them.
        /// </summary>
        int nXF, nYF;
        /// <summary>
        /// Distance, in inflated cells, between neighbouring original readings; with a factor of 2
        /// the originals sit three cells apart.
        /// </summary>
        int inflateStepX;
        int inflateStepY;

        ExtentenQuery extentenQuery;

        /// <summary>
        /// Readings in row-major order, nX per row, with row 0 at BottomLeftLatitude; the cell at
        /// (x, y) is at y * nX + x.
        /// </summary>
        float[] data;
        int nX, nY;
        int inflateFactorX, inflateFactorY;

        /// <summary>
        /// Spacing between neighbouring readings, in the same units as the corner coordinates.
        /// </summary>
        float dy;
        float dx;
        //---------------------------------------------------------
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        //-------------------------------------------------------

        public static float[] GetWindSpeedData(IGribJsonRecord uWindForecast, IGribJsonRecord vWindForecast)
        {
            // Combines the two component grids cell by cell into a magnitude scaled by 1.94384449;
            // u = 3 and v = 4 give 5 * 1.94384449, about 9.72. The length of the u data sets the
            // output size, so the v data must be at least as long.
            var uWind = uWindForecast.data;
            var vWind = vWindForecast.data;
            var windSpeed = new float[uWind.Length];
            for (var i = 0; i < uWind.Length; i++)
            {
                var totalWind = (Math.Sqrt(uWind[i] * uWind[i] + vWind[i] * vWind[i])) * 1.94384449;
                windSpeed[i] = (float)totalWind;
            }
            return windSpeed;
        }
        /// <summary>
        /// The data length is not checked against nX * nY, and the bottom-left corner stays at zero
        /// until it is set.
        /// </summary>
        public ReadingsInterpolatorJson(IGISView gisView, float[] data, int nX, int nY, float dx, float dy)
        {
            extentenQuery = new ExtentenQuery(gisView);
            this.data = data;
            this.nX = nX;
            this.nY = nY;
            this.dy = dy;
            this.dx = dx;
        }
        //---------------------------------------------------------


        public ExtentenQuery ExtentenQuery
        {
            get { return extentenQuery; }
        }



        /// <summary>
        /// Returns a denser grid with factorX extra points between neighbouring columns and factorY
        /// between rows; a factor of 0 leaves that axis as it is. Example: nX = 3 with factorX = 2
        /// gives nXF = (3 - 1) * 2 + 3 = 7, originals at columns 0, 3 and 6, and a spacing of dx /
        /// 3.
        /// </summary>
        public ReadingsInterpolatorJson Inflate(int factorX = 0, int factorY = 1)
        {
            try
            {
                inflateFactorX = factorX;
                inflateFactorY = factorY;

                float newDx = dx;
                nXF = Nx;
                if (factorX > 0)
                {
                    inflateStepX = inflateFactorX + 1;
                    nXF = (nX - 1) * inflateFactorX + nX;
                    newDx = dx / (inflateFactorX + 1);
                }
                float newDy = dy;
                nYF = Ny;
                // Set even when factorY is 0, because DoX places the original rows at y *
                // inflateStepY.
                inflateStepY = factorY > 0 ? inflateFactorY + 1 : 1;
                if (factorY > 0)
                {
                    nYF = (nY - 1) * inflateFactorY + nY;
                    newDy = dy / (inflateFactorY + 1);
                }

                // The cell count is worked out in long so an oversized grid is caught instead of
                // overflowing; at int.MaxValue or more the grid comes back uninflated.
                var v = (long)nXF * (long)nYF;
                if (v < int.MaxValue)
                {
                    var inflatedData = new float[v];
                    // The new instance is given the same array that DoX and DoY fill afterwards,
                    // and it keeps the corner so its points line up with the originals; GetColour
                    // is not carried over.
                    var inflatedReadingsInterpolator = new ReadingsInterpolatorJson(ExtentenQuery.GISView, inflatedData, nXF, nYF, newDx, newDy);
                    inflatedReadingsInterpolator.BottomLeftLatitude = BottomLeftLatitude;
                    inflatedReadingsInterpolator.BottomLeftLongitude = BottomLeftLongitude;
                    // DoX must run first: it writes the original readings into their inflated
                    // rows, and DoY reads those rows as the ends of each vertical span.
                    DoX(inflatedData);
                    DoY(inflatedData);
                    return inflatedReadingsInterpolator;
                }
                else
                {
                    return this;
                }
            }
            catch
            {
            }
            // Any exception during inflation also returns this grid unchanged.
            return this;
        }
        //---------------------------------------------------------
        public GeogPosition LookUpGeogPosition(int x, int y)
        {
            // Turns a grid index into a position; for example a corner longitude of 10, dx 0.5 and
            // x = 4 give 12.
            var ptLongitude = BottomLeftLongitude + x * Dx;
            var ptLatitude = BottomLeftLatitude + y * Dy;
            return new GeogPosition(ptLatitude, ptLongitude, true);
        }
        //---------------------------------------------------------
        //---------------------------------------------------------
        public ReadingsInterpolatorJson Query(float latitudeBL, float LongitudeBL, float latitudeTR, float LongitudeTR)
        {
            float[] edata = null;
            // Only the lower corner is clamped to the grid; the upper end is held in by GetNX and
            // GetNY, which cap the end index at the grid size.
            if (latitudeBL < BottomLeftLatitude)
            {
                latitudeBL = BottomLeftLatitude;
            }
            if (LongitudeBL < BottomLeftLongitude)
            {
                LongitudeBL = BottomLeftLongitude;
            }
            var startX = GetX(LongitudeBL);
            var startY = GetY(latitudeBL);
            var subsetNX = GetNX(LongitudeBL, LongitudeTR);
            var subsetNY = GetNY(latitudeBL, latitudeTR);
            edata = new float[(subsetNX * subsetNY)];

            // Source indices outside the grid come back from GetReadingValue as NaN, so those
            // cells are stored as NaN instead of throwing.
            for (int i = startX; i < startX + subsetNX; i++)
            {
                var ex = i - startX;
                for (int j = startY; j < startY + subsetNY; j++)
                {
                    var ey = j - startY;
                    var val = GetReadingValue(i, j);
                    // Output is row-major with width subsetNX, the same layout GetReadingValue
                    // expects.
                    var eindex = ey * subsetNX + ex;
                    edata[eindex] = val;
                }
            }

            // The corner moves to the grid point at the start index. A start index of zero keeps
            // the original grid corner.
            return new ReadingsInterpolatorJson(ExtentenQuery.GISView, edata, subsetNX, subsetNY, dx, dy)
            {
                BottomLeftLatitude = BottomLeftLatitude + startY * dy,
                BottomLeftLongitude = BottomLeftLongitude + startX * dx
            };
        }

        //---------------------------------------------------------
        public float GetReadingValue(int ix, int iy)
        {
            // Out-of-range indices give NaN instead of throwing, so callers can read past the
            // edges.
            if ((ix > -1 && iy > -1) && (ix < Nx && iy < Ny))
            {
                var idx = iy * nX + ix;
                return data[idx];
            }
            return float.NaN;
        }
        //---------------------------------------------------------
        public OnGetColour GetColour { get; set; }
        //---------------------------------------------------------
        public int Nx
        {
            get { return nX; }
        }

        public int Ny
        {
            get { return nY; }
        }
        public float[] Data
        {
            get { return data; }
        }
        public float InflateFactorX
        {
            get { return inflateFactorX; }
        }
        public float InflateFactorY
        {
            get { return inflateFactorY; }
        }
        public float Dx
        {
            get { return dx; }
        }
        public float Dy
        {
            get { return dy; }
        }
        public float BottomLeftLatitude { get; set; }
        public float BottomLeftLongitude { get; set; }

        public float TopRightLatitude
        {
            // This is the position of the last row, not one spacing past it: a corner of -90 with
            // dy 1 and Ny 181 gives 90.
            get { return BottomLeftLatitude + dy * Ny - dy; }
        }
        public float TopRightLongitude
        {
            get { return BottomLeftLongitude + dx * Nx - dx; }
        }
        //-----------------------------------------------------------------------
        public HashSet<WeatherReading> GetWetherReadings(bool interpolate = true)
        {
            // Samples the whole screen area the grid covers.
            var view = GetReadingsView();
            return GetReadings(view, interpolate);

        }
        public SKRect GetReadingsView()
        {
            // Pairs the top latitude with the left longitude and the bottom latitude with the
            // right longitude, projects both to pixels, and uses the first as the rectangle's
            // left/top and the second as its right/bottom.
            var tr = new GeogPosition(TopRightLatitude, BottomLeftLongitude, true);
            var bl = new GeogPosition(BottomLeftLatitude, TopRightLongitude, true);
            var P2 = ExtentenQuery.GetPixelPoint(tr.Point.ToVector2());
            var P1 = ExtentenQuery.GetPixelPoint(bl.Point.ToVector2());
            return new SKRect(P2.X, P2.Y, P1.X, P1.Y);
        }
        //---------------------------------------------------------

        public static SKImage CreateSKImage(int width, int height, byte[] arr)
        {
            // Allocates a raster image with unpremultiplied alpha. arr is copied in only when its
            // length equals the pixmap's byte size; otherwise the pixels are left as allocated.
            var skImage = SKImage.Create(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Unpremul));
            using (var pixmap = skImage.PeekPixels())
            {
                if (pixmap != null)
                {
                    var pixels = pixmap.GetPixels();
                    var length = pixmap.Info.BytesSize;
                    if (arr.Length == length)
                    {
                        Marshal.Copy(arr, 0, pixels, arr.Length);
                    }
                }
            }
            return skImage;
        }
        //---------------------------------------------------------
        /// <summary>
        /// the inflated x coordinate at longitude
        /// </summary>
        public int GetX(float longitude)
        {
            // Truncates toward zero, so a longitude inside a cell maps to that cell's left column:
            // a corner of 10, dx 0.5 and longitude 11.3 give (int)2.6 = 2. Longitudes at or below
            // the corner give 0, and nothing caps the upper end here.
            var sx = 0;
            if (longitude > BottomLeftLongitude)
            {
                sx = (int)((longitude - BottomLeftLongitude) / dx);
            }

            return sx;
        }
        int GetNX(float newLongitudeStart, float newLongitudeEnd)
        {
            // Column count from start to end, with the end capped at nX; a range narrower than one
            // cell gives 0.
            var startLongitudeX = GetX(newLongitudeStart);
            var endLongitudeX = GetX(newLongitudeEnd);
            if (endLongitudeX > nX)
            {
                endLongitudeX = nX;
            }
            return endLongitudeX - startLongitudeX;
        }
        //---------------------------------------------------------
        /// <summary>
        /// the inflated y coordinate at latitude
        /// </summary>
        public int GetY(float latitude)
        {
            // Uses the same truncation as GetX, along latitude, and gives 0 for latitudes at or
            // below the corner.
            var sy = 0;
            if (latitude > BottomLeftLatitude)
            {
                sy = (int)((latitude - BottomLeftLatitude) / dy);
            }

            return sy;
        }
        int GetNY(float newLatitudeStart, float newLongitudeEnd)
        {
            // Row count for the subset, with the end index capped at nY.
            var startLatitudeY = GetY(newLatitudeStart);
            var endLatitudeY = GetY(newLongitudeEnd);
            if (endLatitudeY > nY)
            {
                endLatitudeY = nY;
            }
            return endLatitudeY - startLatitudeY;
        }
        //---------------------------------------------------------
        void DoX(float[] inflatedData)
        {
            // Writes each original reading to its inflated position and fills the gaps between
            // horizontal neighbours. The last column has no right neighbour, so it only receives
            // the copy written for the pair before it.
            for (int x = 0; x < nX; x++)
            {
                var ex = x + 1;
                if (ex < nX)
                {
                    for (int y = 0; y < nY; y++)
                    {
                        var startRowIndex = y * nX;
                        var startReading = data[startRowIndex + x];
                        var endReading = data[startRowIndex + ex];
                        // Original rows land every inflateStepY inflated rows, which leaves the
                        // rows between them for DoY.
                        var irow = y * inflateStepY * nXF;
                        //copy original
                        var iux = x * inflateFactorX;
                        var iex = ex * inflateFactorX;
                        // Adding x to x * inflateFactorX gives x * (inflateFactorX + 1); with a
                        // factor of 2, column 1 lands at 3.
                        var iux1 = iux + x;
                        var iex1 = iex + ex;
                        inflatedData[irow + iux1] = startReading;
                        inflatedData[irow + iex1] = endReading;

                        for (int step = 1; step <= inflateFactorX; step++)
                        {
                            var diff = GetDiff(startReading, endReading);
                            // Linear step: start 2, end 8 and factor 2 give 2 + 6 * 1/3 = 4 and 2
                            // + 6 * 2/3 = 6.
                            var discrete = ((float)diff * step) / (inflateStepX);
                            var val = startReading + discrete;
                            var index = irow + iux1 + step;
                            inflatedData[index] = val;
                        }
                    }
                }
            }
        }

        void DoY(float[] inflatedData)
        {
            // Walks down every inflated column over the original rows, which sit inflateStepY
            // apart, and fills the inflateFactorY rows between each pair using the same linear
            // steps as DoX. Rows past the last original row are not touched.
            for (int x = 0; x < nXF; x++)
            {
                var y = 0;
                while (y < nYF)
                {
                    var ey = (y + inflateStepY);
                    if (ey < nYF)
                    {
                        var startRowIndex = y * nXF;
                        var startReading = inflatedData[startRowIndex + x];
                        var eirow = ey * nXF;
                        var endReading = inflatedData[eirow + x];
                        for (int step = 1; step <= inflateFactorY; step++)
                        {
                            var diff = GetDiff(startReading, endReading);
                            var discrete = ((float)diff * step) / (inflateStepY);
                            var val = startReading + discrete;
                            var uy = y + step;
                            var index = uy * nXF + x;
                            inflatedData[index] = val;
                        }
                    }
                    y += inflateStepY;
                }
            }
        }

        /// <summary>
        /// Linear interpolation along x between the cell at rindex and its right neighbour: values
        /// 2 and 6 with dX 0.25 give 3. rindex + idx must stay inside Data, which the callers check
        /// with longitudeX + idx &lt; nX.
        /// </summary>
        double GetDiffX(double dX, int rindex)
        {
            var cf = this.Data[rindex];
            rindex += idx;
            var nf = this.Data[rindex];
            var diff = GetDiff(cf, nf);
            var val = diff * dX;
            return cf + val;
        }
        /// <summary>
        /// Offsets to the neighbouring column and row used by the bilinear lookups; both stay 1.
        /// </summary>
        int idx = 1;
        int idy = 1;
        /// <summary>
        /// Returns d2-d1. Example: GetDiff(-2, 3) is 5.
        /// </summary>
        public static double GetDiff(double d1, double d2)
        {
            return d2 - d1;
        }
        //---------------------------------------------------------
        public HashSet<WeatherReading> GetReadings(SKRect view, bool interpolate = true)
        {
            var list = new HashSet<WeatherReading>();
            if (!view.IsEmpty)
            {
                try
                {
                    // l is the sample spacing in pixels, and the loops stop l short of the edges.
                    var width = (int)view.Width;
                    var height = (int)view.Height + 1;
                    var l = 2;
                    // Samples start at the view's bottom-left and move up by subtracting j,
                    // because screen y grows downward.
                    var Origin = new Vector2(view.Left, view.Bottom);

                    List<Vector2> pp = new List<Vector2>();
                    for (int j = 1; j < height - l; j += l)
                    {
                        for (int i = 0; i < width - l; i += l)
                        {
                            var p1 = new Vector2(i, -j);
                            var p = Vector2.Add(p1, Origin);
                            pp.Add(p);
                        }
                    }
                    // All samples are converted in one call; each result's X is used as the
                    // longitude and its Y as the latitude.
                    var lp = ExtentenQuery.GetLatLongList(pp);
                    foreach (var p in lp)
                    {
                        var longitudeX = GetX(p.X);
                        var latitudeY = GetY(p.Y);
                        var longitude = BottomLeftLongitude + longitudeX * dx;
                        var latitude = BottomLeftLatitude + latitudeY * dy;
                        // Only samples with a cell to the right and a cell above are kept, so the
                        // grid's top row and right column give no readings.
                        if ((latitudeY + idy < nY) && (longitudeX + idx < nX))
                        {
                            if (interpolate)
                            {
                                // Bilinear interpolation: ddx and ddy are the fractions across the
                                // cell, xd and xd1 interpolate along the lower and upper rows, and
                                // yd blends between them. Example: lower row 2 to 6, upper row 4
                                // to 8, ddx 0.5 and ddy 0.5 give xd 4, xd1 6 and a value of 5.
                                var ddx = (p.X - longitude) / dx;
                                var ddy = (p.Y - latitude) / dy;
                                var tindex = latitudeY * nX + longitudeX;
                                var xd = GetDiffX(ddx, tindex);
                                var rindex = (latitudeY + idy) * nX + (longitudeX);
                                var xd1 = GetDiffX(ddx, rindex);
                                var yd = (xd1 - xd) * ddy;

                                var val = xd + yd;
                                var reading = new WeatherReading(p.Y, p.X);
                                reading.Value = val;
                                list.Add(reading);
                            }
                            else
                            {
                                // Without interpolation the sample takes the reading at the cell's
                                // lower-left corner.
                                var rindex = latitudeY * nX + (longitudeX);
                                var val = data[rindex];
                                var reading = new WeatherReading(p.Y, p.X);
                                reading.Value = val;
                                list.Add(reading);
                            }
                        }
                    }
                    return list;
                }
                catch
                {
                    // On any failure the readings gathered so far are returned.
                    return list;
                }
            }
            else
            {
                return list;
            }
        }
        //---------------------------------------------------------
        public SKImage GetImage(SKRect view, HashSet<WeatherReading> weatherReadings, bool interpolate = true)
        {
            // Uses the same sampling and lookup as GetReadings, but adds each value to the
            // caller's set and, when GetColour is set, paints it into a byte buffer as blue,
            // green, red and alpha. Returns null for an empty view or on any exception.
            if (!view.IsEmpty)
            {
                try
                {
                    var width = (int)view.Width;
                    var height = (int)view.Height + 1;
                    // The buffer starts all zero, so pixels that are never painted stay fully
                    // transparent.
                    var arr = new byte[width * height * 4];
                    var l = 2;
                    var p2 = 0;

                    List<Vector2> pi = new List<Vector2>();
                    List<Vector2> pp = new List<Vector2>();
                    for (int j = 1; j < height - l; j += l)
                    {
                        for (int i = 0; i < width - l; i += l)
                        {
                            var p1 = new Vector2(i, -j);
                            var Origin = new Vector2(view.Left, view.Bottom);
                            var p = Vector2.Add(p1, Origin);
                            pi.Add(p);
                            // pp keeps each sample's pixel offset from the bottom-left and is
                            // matched to the converted point by position k. This depends on
                            // GetLatLongList returning one result per input, in order.
                            pp.Add(new Vector2(i, j));
                        }
                    }
                    var lp = ExtentenQuery.GetLatLongList(pi);
                    var k = -1;
                    var xx = 0;
                    var yy = 0;

                    foreach (var p in lp)
                    {
                        k++;
                        xx = (int)pp[k].X;
                        yy = (int)pp[k].Y;
                        var longitudeX = GetX(p.X);
                        var latitudeY = GetY(p.Y);
                        var longitude = BottomLeftLongitude + longitudeX * dx;
                        var latitude = BottomLeftLatitude + latitudeY * dy;
                        if ((latitudeY + idy < nY) && (longitudeX + idx < nX))
                        {
                            double val;
                            if (interpolate)
                            {
                                var ddx = (p.X - longitude) / dx;
                                var ddy = (p.Y - latitude) / dy;
                                var tindex = latitudeY * nX + longitudeX;
                                var xd = GetDiffX(ddx, tindex);
                                var rindex = (latitudeY + idy) * nX + (longitudeX);
                                var xd1 = GetDiffX(ddx, rindex);
                                var yd = (xd1 - xd) * ddy;

                                val = xd + yd;
                            }
                            else
                            {
                                var rindex = latitudeY * nX + (longitudeX);
                                val = data[rindex];
                            }
                            var reading = new WeatherReading(p.Y, p.X);
                            reading.Value = val;
                            weatherReadings.Add(reading);

                            if (GetColour is OnGetColour v)
                            {
                                var colour = v(val);
                                for (var xxx = 0; xxx < l; xxx++)
                                {
                                    for (var yyy = 0; yyy < l; yyy++)
                                    {
                                        // Turns j back into a buffer row counted from the top and
                                        // paints an l by l block for each sample; for example
                                        // height 101, yy 1 and yyy 0 give row 100.
                                        p2 = (height - (yy + yyy)) * width * 4 + (xx + xxx) * 4;
                                        if (p2 < arr.Length)
                                        {
                                            arr[p2] = colour.Blue;
                                            arr[p2 + 1] = colour.Green;
                                            arr[p2 + 2] = colour.Red;
                                            arr[p2 + 3] = colour.Alpha;
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // The width and height must match the size used for arr, or CreateSKImage will
                    // not copy the pixels.
                    var skImage = CreateSKImage(width, height, arr);
                    return skImage;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        //---------------------------------------------------------
    }
}
