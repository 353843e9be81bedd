/*
 * Holds a regular latitude/longitude grid of float readings, stored row-major from a bottom-left
 * origin with steps dx and dy, and answers lookups on it. Inflate returns a denser grid by linear
 * interpolation, first along longitude (DoX) and then along latitude (DoY). Query cuts out a
 * sub-grid. GetReadings and GetImage sample every second screen pixel, turn pixels into
 * coordinates through OnGetLatLongList and interpolate bilinearly; GetImage also paints each
 * sample with GetColour. BottomLeftLatitude and BottomLeftLongitude must be set after
 * construction, because every coordinate conversion is relative to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Drasavo.Data.Navigation;
using Quamero.GlobeViewer;
using Quamero.SkiaUI.Utils;
using SkiaSharp;

namespace Drasavo.GFS;

public class ReadingsInterpolator
{
    [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    private static extern bool DeleteObject(IntPtr hObject);

    /// <summary>
    /// GetImage uses this to colour each sample; when it is null, readings are still collected but
    /// every image byte stays zero, so the image is fully transparent.
    /// </summary>
    public OnGetColour? GetColour { get; set; }

    public Func<Vector2, Vector2>? OnGetLatLong;
    /// <summary>
    /// Must return one coordinate per input screen point, in the same order, with X as longitude
    /// and Y as latitude; GetImage pairs the results with its screen list by index, so a longer
    /// result throws and GetImage returns null.
    /// </summary>
    public Func<List<Vector2>, List<Vector2>>? OnGetLatLongList;
    public Func<Vector2, Vector2>? OnGetPixelPoint;

    #region Properties

    public int Nx => nX;

    public int Ny => nY;

    public float[] Data => data;

    public float InflateFactorX => inflateFactorX;

    public float InflateFactorY => inflateFactorY;

    public float Dx => dx;

    public float Dy => dy;

    public float BottomLeftLatitude { get; set; }

    public float BottomLeftLongitude { get; set; }

    /// <summary>
    /// Gives the latitude of the last grid row, not one step beyond it: for BottomLeftLatitude 10,
    /// dy 0.5 and Ny 5 this is 10 + 2.5 - 0.5 = 12.
    /// </summary>
    public float TopRightLatitude => BottomLeftLatitude + dy * Ny - dy;

    public float TopRightLongitude => BottomLeftLongitude + dx * Nx - dx;

    #endregion

    /// <summary>
    /// Takes data in row-major order, at index y * nX + x, with row 0 at the bottom; its length is
    /// not checked against nX * nY. The bottom-left coordinates stay 0 until they are set.
    /// </summary>
    public ReadingsInterpolator(float[] data, int nX, int nY, float dx, float dy)
    {
        this.data = data;
        this.nX = nX;
        this.nY = nY;
        this.dy = dy;
        this.dx = dx;
    }

    /// <summary>
    /// Inserts factorX extra columns between each pair of neighbouring columns and factorY extra
    /// rows between rows. Example: nX 3, nY 2 and both factors 1 give nXF 5, nYF 3, half the dx and
    /// dy, and 15 cells. A factor of 0 keeps that axis unchanged. The factors and steps are stored
    /// on this instance, which DoX and DoY read, not on the returned grid.
    /// </summary>
    public ReadingsInterpolator Inflate(int factorX = 0, int factorY = 1)
    {
        try
        {
            inflateFactorX = factorX;
            inflateFactorY = factorY;

            var dx = this.dx;
            nXF = Nx;
            if (factorX > 0)
            {
                inflateStepX = this.inflateFactorX + 1;
                nXF = (nX - 1) * inflateFactorX + nX;
                dx = this.dx / (inflateFactorX + 1);
            }

            var dy = this.dy;
            nYF = Ny;
            // inflateStepY is set even when factorY is 0 (a step of 1), because DoX uses it to
            // place the original rows; inflateStepX is read only when columns are inserted.
            inflateStepY = this.inflateFactorY + 1;
            if (factorY > 0)
            {

                nYF = (nY - 1) * inflateFactorY + nY;
                dy = this.dy / (inflateFactorY + 1);
            }

            long len = nXF * (long)nYF;

            // A grid of int.MaxValue cells or more cannot be held in one array, so this instance
            // is returned unchanged; any exception below also falls back to this instance.
            if (len < int.MaxValue)
            {
                var inflatedData = new float[len];

                var readingsInterpolator = new ReadingsInterpolator(inflatedData, nXF, nYF, dx, dy)
                {
                    BottomLeftLatitude = BottomLeftLatitude,
                    BottomLeftLongitude = BottomLeftLongitude
                };

                // The order matters: DoX fills only the inflated rows that come from original
                // rows, and DoY then interpolates the inserted rows from those finished rows.
                DoX(inflatedData);
                DoY(inflatedData);

                return readingsInterpolator;
            }

            return this;
        }
        catch
        {
        }

        return this;
    }

    /// <summary>
    /// Turns grid column x and row y into coordinates without a bounds check, so indices outside
    /// the grid give positions beyond it.
    /// </summary>
    public GeogPosition LookUpGeogPosition(int x, int y)
    {
        var longitude = BottomLeftLongitude + x * Dx;
        return new GeogPosition(BottomLeftLatitude + y * Dy, longitude, true);
    }

    /// <summary>
    /// Only the bottom-left corner is clamped to the grid; the end indices are capped at nX and nY
    /// in GetNX and GetNY. Example with grid origin longitude 0 and dx 1: longitudes 2.5 to 6.2
    /// give ix 2 and nx 6 - 2 = 4, which is columns 2 to 5, so the end column is left out. A
    /// top-right below or left of the bottom-left makes nx or ny negative, and the allocation
    /// throws.
    /// </summary>
    public ReadingsInterpolator Query(float latitudeBL, float LongitudeBL, float latitudeTR, float LongitudeTR)
    {
        float[]? queriedData = null;
        if (latitudeBL < this.BottomLeftLatitude) latitudeBL = this.BottomLeftLatitude;
        if (LongitudeBL < this.BottomLeftLongitude) LongitudeBL = this.BottomLeftLongitude;

        var ix = GetX(LongitudeBL); //start longitude index in readings
        var iy = GetY(latitudeBL); //start latitude index in readings
        var nx = GetNX(LongitudeBL, LongitudeTR); //nr of longitude indexes in queried bounds
        var ny = GetNY(latitudeBL, latitudeTR); //nr of lat indexes in queried bounds

        queriedData = new float[nx * ny];

        for (var x = ix; x < ix + nx; x++)
        {
            var i = x - ix;

            for (var y = iy; y < iy + ny; y++)
            {
                var j = y - iy;

                // A cell outside this grid is stored as NaN.
                var val = GetReadingValue(x, y);
                queriedData[j * nx + i] = val;
            }
        }

        // The new origin snaps to the grid point of the starting cell, not to the requested
        // bottom-left value.
        return new ReadingsInterpolator(queriedData, nx, ny, this.dx, this.dy)
        {
            BottomLeftLatitude = this.BottomLeftLatitude + iy * this.dy,
            BottomLeftLongitude = this.BottomLeftLongitude + ix * this.dx
        };
    }

    public float GetReadingValue(int ix, int iy)
    {
        // Row-major lookup; any index outside 0..Nx-1 or 0..Ny-1 returns NaN instead of throwing.
        if (ix > -1 & iy > -1 & ix < Nx & iy < Ny) return data[iy * nX + ix];

        return float.NaN;
    }

    /// <summary>
    /// Returns an image view.Width wide and view.Height + 1 high, and adds each sample that lies
    /// inside the grid to weatherReadings; it returns null for an empty view or on any exception.
    /// </summary>
    public SKImage? GetImage(SKRect view, HashSet<WeatherReading> weatherReadings, bool interpolate = true)
    {
        if (view.IsEmpty) return null;
        try
        {
            var width = (int)view.Width;
            var height = (int)view.Height + 1;
            var data = new byte[width * height * 4];

            var xSpacing = 2;
            var pos = 0;

            var lstPixelPoints = new List<Vector2>();
            var lstScreeenPoints = new List<Vector2>();

            for (int y = 1; y < height - xSpacing; y += xSpacing)
            for (var x = 0; x < width - xSpacing; x += xSpacing)
            {
                // Each sample sits at (Left + x, Bottom - y) in view space, while lstScreeenPoints
                // keeps the raw offsets that later place the pixels in the buffer.
                var screenPoint = new Vector2(x, -y) + new Vector2(view.Left, view.Bottom);
                lstPixelPoints.Add(screenPoint);
                lstScreeenPoints.Add(new Vector2(x, y));
            }

            var latLongList = OnGetLatLongList!(lstPixelPoints);

            var index = -1;
            var point = 0;
            var screenY = 0;

            foreach (var l in latLongList)
            {
                index++;
                point = (int)lstScreeenPoints[index].X;
                screenY = (int)lstScreeenPoints[index].Y;
                var ix = GetX(l.X);
                var jy = GetY(l.Y);
                var longitude = BottomLeftLongitude + ix * dx;
                var latitude = BottomLeftLatitude + jy * dy;

                // The neighbouring column and row (idx, idy) must lie inside the grid for
                // interpolation; points left of or below the origin are skipped, because GetX and
                // GetY would clamp them to 0.
                if (jy + idy < nY && ix + idx < nX && l.X >= BottomLeftLongitude && l.Y >= BottomLeftLatitude)
                {
                    double value;

                    // Bilinear interpolation: temp0 interpolates along longitude on row jy, the
                    // same is done on row jy + 1, and the two are blended by the latitude
                    // fraction. Example: corners 10 and 20 on row jy, 30 and 40 above, fractions
                    // 0.5 and 0.25 give temp0 15, an upper value of 35, temp1 (35 - 15) * 0.25 =
                    // 5, and a value of 20.
                    if (interpolate)
                    {
                        var deltaLongitude = (l.X - longitude) / dx;
                        var deltaLatitude = (l.Y - latitude) / dy;
                        var index1 = jy * nX + ix;
                        var temp0 = GetDiffX(deltaLongitude, index1);
                        index1 = (jy + idy) * nX + ix;
                        var temp1 = (GetDiffX(deltaLongitude, index1) - temp0) * deltaLatitude;
                        value = temp0 + temp1;
                    }
                    else
                    {
                        var index1 = jy * nX + ix;
                        value = this.data[index1];
                    }

                    var wr = new WeatherReading(l.Y, l.X) { Value = value };
                    weatherReadings.Add(wr);

                    if (GetColour != null)
                    {
                        var sKColor = GetColour(value);
                        for (var xx = 0; xx < xSpacing; xx++)
                        for (var yy = 0; yy < xSpacing; yy++)
                        {
                            // Each sample fills a 2x2 block. Image row height - (screenY + yy)
                            // puts samples further above view.Bottom nearer the top of the image.
                            // Bytes go in blue, green, red, alpha order, and writes past the end
                            // of the buffer are skipped.
                            pos = (height - (screenY + yy)) * width * 4 + (point + xx) * 4;
                            if (pos < data.Length)
                            {
                                data[pos + 0] = sKColor.Blue;
                                data[pos + 1] = sKColor.Green;
                                data[pos + 2] = sKColor.Red;
                                data[pos + 3] = sKColor.Alpha;
                            }
                        }
                    }
                }
            }

            var skImage = CreateSKImage(width, height, data);
            return skImage;
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// Samples and interpolates as GetImage does, without drawing; an empty view returns an empty
    /// set, and an exception returns whatever was gathered before it.
    /// </summary>
    public HashSet<WeatherReading> GetReadings(SKRect view, bool interpolate = true)
    {
        var weatherReadings = new HashSet<WeatherReading>();

        if (view.IsEmpty) return weatherReadings;
        try
        {
            var width = (int)view.Width;
            var height = (int)view.Height + 1;

            var xSpacing = 2;

            var lstPixelPoints = new List<Vector2>();

            for (var y = 1; y < height - xSpacing; y += xSpacing)
            for (var x = 0; x < width - xSpacing; x += xSpacing)
            {
                var screenPoint = new Vector2(x, -y) + new Vector2(view.Left, view.Bottom);
                lstPixelPoints.Add(screenPoint);
            }

            var latLongList = OnGetLatLongList!(lstPixelPoints);

            foreach (var l in latLongList)
            {
                var ix = GetX(l.X);
                var jy = GetY(l.Y);
                var longitude = BottomLeftLongitude + ix * dx;
                var latitude = BottomLeftLatitude + jy * dy;

                if (jy + idy < nY && ix + idx < nX && l.X >= BottomLeftLongitude && l.Y >= BottomLeftLatitude)
                {
                    double value;

                    if (interpolate)
                    {
                        var deltaLongitude = (l.X - longitude) / dx;
                        var deltaLatitude = (l.Y - latitude) / dy;
                        var index = jy * nX + ix;

                        var temp0 = GetDiffX(deltaLongitude, index);
                        index = (jy + idy) * nX + ix;
                        var temp1 = (GetDiffX(deltaLongitude, index) - temp0) * deltaLatitude;

                        value = temp0 + temp1;
                    }
                    else
                    {
                        var index = jy * nX + ix;
                        value = data[index];
                    }

                    var wr = new WeatherReading(l.Y, l.X);
                    wr.Value = value;
                    weatherReadings.Add(wr);
                }
            }

            return weatherReadings;
        }
        catch
        {
        }

        return weatherReadings;
    }

    /// <summary>
    /// Copies arr into the new raster image only when its length equals the pixmap's byte size;
    /// otherwise the image is returned without the copy. The alpha type is unpremultiplied, so
    /// colour bytes are used as written.
    /// </summary>
    public static SKImage CreateSKImage(int width, int height, byte[] arr)
    {
        var image = SKImage.Create(new SKImageInfo(
            width,
            height,
            SKImageInfo.PlatformColorType,
            SKAlphaType.Unpremul));

        using (var pixmap = image.PeekPixels())
        {
            if (pixmap != null)
            {
                var ptr = pixmap.GetPixels();
                if (arr.Length == pixmap.Info.BytesSize) Marshal.Copy(arr, 0, ptr, arr.Length);
            }
        }

        return image;
    }

    /// <summary>
    /// Floors the offset from the origin to a column index: origin -10, dx 0.25 and longitude -9.3
    /// give 0.7 / 0.25 = 2.8, so 2. Longitudes at or left of the origin give 0, and there is no
    /// upper clamp, so callers must check against nX.
    /// </summary>
    public int GetX(float longitude)
    {
        var ix = 0;
        if (longitude > this.BottomLeftLongitude)
            ix = (int)((longitude - this.BottomLeftLongitude) / this.dx);
        return ix;
    }

    /// <summary>
    /// Counts columns from the start column up to, but not including, the end column, with the end
    /// capped at nX.
    /// </summary>
    private int GetNX(float newLongitudeStart, float newLongitudeEnd)
    {
        var startX = GetX(newLongitudeStart);
        var endX = GetX(newLongitudeEnd);

        if (endX > nX) endX = nX;
        return endX - startX;
    }

    public int GetY(float latitude)
    {
        var ix = 0;
        if (latitude > this.BottomLeftLatitude)
            ix = (int)((latitude - this.BottomLeftLatitude) / this.dy);
        return ix;
    }

    /// <summary>
    /// Counts rows the same way GetNX counts columns: both arguments go through GetY, and the end
    /// is capped at nY.
    /// </summary>
    private int GetNY(float newLatitudeStart, float newLongitudeEnd)
    {
        var startY = GetY(newLatitudeStart);
        var endY = GetY(newLongitudeEnd);

        if (endY > nY) endY = nY;
        return endY - startY;
    }

    /// <summary>
    /// Copies each original row into every inflateStepY-th inflated row, spreading the columns
    /// inflateFactorX + 1 apart and filling the gaps linearly. Example with a factor of 1: values 4
    /// and 8 land at inflated columns 0 and 2, with 6 at column 1. End points shared by
    /// neighbouring pairs are written twice with the same value.
    /// </summary>
    private void DoX(float[] inflatedData)
    {
        //Inflate in x direction
        //for each exsisting longitude, calculate points in between,(not if last longitude)
        for (int xx = 0; xx < this.nX; xx++)
        {
            //are we past the last longitude?
            if (xx + 1 < this.nX)
                for (int y = 0; y < this.nY; y++)
                {
                    var rowIndex = y * this.nX;

                    //get value at longitude xx
                    float value1 = this.data[rowIndex + xx];
                    //get value at longitude xx+1
                    long x2 = xx + 1;
                    float value2 = this.data[rowIndex + x2];

                    // The start of the inflated row for original row y; DoY later fills the rows
                    // between these.
                    var ryIF = y * (this.inflateStepY) * this.nXF;

                    inflatedData[ryIF + xx * this.inflateFactorX + xx] = value1;

                    inflatedData[ryIF + x2 * this.inflateFactorX + x2] = value2;

                    for (int i = 1; i <= this.inflateFactorX; i++)
                        if (this.inflateFactorX > 0)
                        {
                            var diff = (float)GetDiff(value1, value2) * i / this.inflateStepX;
                            var inflatedValue = value1 + diff;
                            inflatedData[ryIF + xx * this.inflateFactorX + xx + i] = inflatedValue;
                        }
                }
        }
    }

    /// <summary>
    /// Walks every inflated column in steps of inflateStepY, reads the two original rows that DoX
    /// filled, and writes inflateFactorY linear values between them. The last original row has no
    /// successor and keeps what DoX wrote.
    /// </summary>
    private void DoY(float[] inflatedData)
    {
        //Inflate in y direction
        //for each exsisting lat, calculate points in between, (not if last lat)
        for (int xx = 0; xx < this.nXF; xx++)
        {
            for (int y = 0; y < this.nYF;)
            {
                if (y + this.inflateStepY < this.nYF) //Are we past the last lat?
                {
                    var iy = y * this.nXF;

                    //get value at lat xx
                    float value1 = inflatedData[iy + xx];
                    //get value at lat y+inflatefactory

                    long ifactor = y + this.inflateStepY;
                    var iy2 = ifactor * this.nXF;
                    float value2 = inflatedData[iy2 + xx];

                    for (int i = 1; i <= this.inflateFactorY; i++)
                    {
                        //differance in  y

                        if (this.inflateFactorY > 0)
                        {
                            var diff = (float)GetDiff(value1, value2) * i / this.inflateStepY;
                            var inflatedValue = value1 + diff;

                            var dy = (y + i) * (this.nXF) + xx;
                            inflatedData[dy] = inflatedValue;
                        }
                    }
                }

                y += this.inflateStepY;
            }
        }
    }

    /// <summary>
    /// Inflated width, height and index steps; Inflate sets them and DoX and DoY read them.
    /// </summary>
    private int nXF, nYF, inflateStepX, inflateStepY;
    private float[] data;
    private int nX, nY;
    private int inflateFactorX, inflateFactorY;
    /// <summary>
    /// Offsets of one column and one row to the neighbour, used by the interpolation and its bounds
    /// checks.
    /// </summary>
    private int idx = 1, idy = 1;
    private float dy, dx;

    /// <summary>
    /// Interpolates linearly from Data[rindex] toward the next column by fraction dX: values 10 and
    /// 20 with dX 0.5 give 15.
    /// </summary>
    private double GetDiffX(double dX, int rindex)
    {
        var val1 = this.Data[rindex];
        rindex += this.idx;
        var val2 = this.Data[rindex];

        double result = GetDiff(val1, val2) * dX;

        return val1 + result;
    }

    /// <summary>
    /// Returns d2 - d1, also when either end is zero.
    /// </summary>
    public static double GetDiff(double d1, double d2)
    {
        return d2 - d1;
    }
}
