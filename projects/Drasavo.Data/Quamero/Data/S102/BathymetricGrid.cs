/*
 * Holds one bathymetry grid in a two-dimensional Values array indexed [row, column], where each
 * row steps by Dy in latitude and each column by Dx in longitude from origin. Most queries first
 * touch Readings, which on first use lays out every reading row by row. It stamps each reading's
 * grid indices, running number, cell name and position, then sets each reading's extent from the
 * cell spacing. Lookups by position or running number resolve to [row, column] through the base
 * grid's index helpers. Cells whose depth differs from FillValue are unioned with Clipper into
 * outline polygons, and the largest of these by area can be picked as the outer perimeter.
 */
using Drasavo.Data.Navigation;
using ClipperLib;
using Quamero.Data.S100;
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Drasavo.IO.Spatial;

namespace Quamero.Data.S102
{
    /// <summary>
    /// Encapsulates all the Bathymetry data and methods.
    /// </summary>
    public class BathymetryCoverage : S102Grid
    {
        /// <summary>
        /// Only the file name without its extension is kept as the cell name stamped on each
        /// reading; a path ending in survey.h5 gives survey.
        /// </summary>
        public BathymetryCoverage(string filePath)
        {
            cellName = Path.GetFileNameWithoutExtension(filePath);
        }

        public const int DefaultFill = 1000000;

        /// <summary>
        /// Depth that marks a cell as empty; IsValid and GetValidDataPerimeters compare each depth
        /// to it exactly, so a depth stored as 1000000 is treated as no data.
        /// </summary>
        public double FillValue = DefaultFill;

        /// <summary>
        /// Clipper works on long integer coordinates, so each bounds value is multiplied by this
        /// before the cast and divided by it on the way back; the cast truncates toward zero, so
        /// 1.2345678 becomes 1234567 and returns as 1.234567.
        /// </summary>
        private const double ClipperScale = 1000000d;

        private S102Reading[,] values = null;

        private string cellName = null;

        /// <summary>
        /// Cache filled by the Readings getter; once built it is not rebuilt, so replacing Values
        /// afterwards leaves this list and the readings' positions as they were.
        /// </summary>
        private List<S102Reading> readings = null;

        /// <summary>
        /// This is the 2d array of Readings: value-for-value
        /// </summary>
        public S102Reading[,] Values
        {
            get
            {
                return values;
            }

            set
            {
                values = value;
            }
        }

        /// <summary>
        /// Converts the Values into a list of Readings for easier enumeration, positioning each Reading on first use
        /// </summary>
        public List<S102Reading> Readings
        {
            get
            {
                if (readings == null)
                {
                    readings = new List<S102Reading>();
                    int counter = 0;

                    // Rows are outer and columns inner, so the running number i equals y × NX + x;
                    // with NX = 200 the reading at row 2, column 5 gets 405. Every element of
                    // Values in the NY × NX range must be non-null here.
                    for (int y = 0; y < NY; y++)
                    {
                        for (int x = 0; x < NX; x++)
                        {
                            var reading = Values[y, x];
                            readings.Add(reading);
                            reading.ix = x;
                            reading.iy = y;
                            reading.CellName = cellName;
                            reading.i = counter;

                            counter++;

                            double lon = x * Dx;
                            double lat = y * Dy;

                            // Position is origin plus whole steps of spacing; origin latitude 50
                            // with Dy 0.001 puts row 3 at 50.003.
                            double latitude = origin.Y + lat;
                            double longitude = origin.X + lon;

                            reading.GeogPosition = new GeogPosition(latitude, longitude, true);
                        }
                    }

                    // Runs once after the loop, when every reading has its position, and sets each
                    // reading's extent from Dx and Dy.
                    CalculateExtents();
                }

                return readings;
            }
        }

        public S102Reading GetReadingAt(double lon, double lat)
        {
            // Reading the property forces the one-time layout, so the returned reading carries its
            // indices, position and extent.
            _ = Readings;

            (int i, int j) = GetIndecesFor(lon, lat);

            if (i == -1 || j == -1)
            {
                return null; // Out of bounds
            }

            // The row index j comes first because Values is [row, column].
            return Values[j, i];
        }

        public S102Reading GetReadingAt(int index)
        {
            _ = Readings;

            (int i, int j) = GetIndecesFor(index);

            if (i == -1 || j == -1)
            {
                return null; // Out of bounds
            }

            // Any exception from the array access, such as an index outside Values, gives null
            // instead.
            try
            {
                return Values[j, i];
            }
            catch { }

            return null;
        }

        public bool IsValid(S102Reading reading)
        {
            // A null reading and a depth exactly equal to this coverage's FillValue both count as
            // invalid.
            return reading != null && reading.depth != FillValue;
        }

        /// <summary>
        /// Sets the display scale limits of the dataset from the grid's cell size, unless already set.
        /// </summary>
        public void WriteScaleLimits(S100_DatasetDiscovery ds, Func<double, (double, double)?> scaleLookup)
        {
            // origin is set by the loader; without it no cell position can be computed.
            if (origin is null)
            {
                throw new InvalidOperationException("Coverage object must be loaded");
            }

            (double latitude, double longitude) = GetLatLongFor(NX / 2, NY / 2);

            // Integer halving picks the middle cell, so NX 101 gives column 50. The next point
            // lies one row spacing north, so the rhumb-line distance between them, converted from
            // km, is the cell size in metres.
            GeogPosition centre = new GeogPosition(latitude, longitude, true);
            GeogPosition next = new GeogPosition(latitude + Dy, longitude, true);

            double cellSizeMetres = centre.RLDistToKM(next) * 1000d;

            // Existing limits are kept: the lookup is only consulted while the maximum scale is
            // still 0, and a null result from it leaves both values unchanged.
            if (ds.DataCoverage.MaximumDisplayScale == 0)
            {
                (double, double)? scales = scaleLookup(cellSizeMetres);

                if (scales.HasValue)
                {
                    // The lookup's first item becomes the maximum and its second the minimum, each
                    // truncated to int.
                    ds.DataCoverage.MinimumDisplayScale = (int)scales.Value.Item2;
                    ds.DataCoverage.MaximumDisplayScale = (int)scales.Value.Item1;
                }
            }
        }

        /// <summary>
        /// Returns the outlines of the areas covered by valid (non-filled) Readings.
        /// </summary>
        public List<List<GPoint>> GetValidDataPerimeters()
        {
            // Forces the one-time layout so that SetExtent has been called on every reading before
            // GBounds is read.
            _ = Readings;

            S102Reading[,] grid = Values;
            Clipper clipper = new Clipper(0);

            for (int y = 0; y < NY; y++)
            {
                for (int x = 0; x < NX; x++)
                {
                    S102Reading reading = grid[y, x];

                    if (reading != null && reading.depth != FillValue)
                    {
                        GBounds bounds = reading.GBounds;

                        // Each valid cell becomes a closed four-corner square in scaled integer
                        // coordinates; squares that share edges merge in the union below.
                        List<IntPoint> square = new List<IntPoint>(4)
                        {
                            new IntPoint((long)(bounds.left * ClipperScale), (long)(bounds.top * ClipperScale)),
                            new IntPoint((long)(bounds.right * ClipperScale), (long)(bounds.top * ClipperScale)),
                            new IntPoint((long)(bounds.right * ClipperScale), (long)(bounds.bottom * ClipperScale)),
                            new IntPoint((long)(bounds.left * ClipperScale), (long)(bounds.bottom * ClipperScale))
                        };

                        // A square is dropped only when both its width and height are zero; a zero
                        // width or height alone still passes.
                        if (bounds.left != bounds.right || bounds.bottom != bounds.top)
                        {
                            clipper.AddPath(square, PolyType.ptSubject, true);
                        }
                    }
                }
            }

            List<List<GPoint>> perimeters = new List<List<GPoint>>();
            PolyTree tree = new PolyTree();

            // Union with non-zero filling merges all overlapping or touching squares; if Clipper
            // reports failure, an empty list is returned.
            if (!clipper.Execute(ClipType.ctUnion, tree, PolyFillType.pftNonZero, PolyFillType.pftNonZero))
            {
                return perimeters;
            }

            // GetFirst and GetNext walk every node in the tree, including outlines nested inside
            // holes, so islands of data inside a gap come back as separate perimeters.
            for (PolyNode node = tree.GetFirst(); node != null; node = node.GetNext())
            {
                // Hole contours are skipped, so the gaps inside an area are not returned as
                // perimeters.
                if (!node.IsHole && node.Contour != null && node.Contour.Count > 0)
                {
                    List<GPoint> perimeter = new List<GPoint>(node.Contour.Count);

                    foreach (IntPoint point in node.Contour)
                    {
                        // Dividing by ClipperScale turns the integer vertices back into the units
                        // of the cell bounds.
                        perimeter.Add(new GPoint(point.X / ClipperScale, point.Y / ClipperScale));
                    }

                    perimeters.Add(perimeter);
                }
            }

            return perimeters;
        }

        /// <summary>
        /// Returns the valid data perimeter enclosing the largest area, or an empty list.
        /// </summary>
        public List<GPoint> GetOuterPerimeter()
        {
            List<List<GPoint>> perimeters = GetValidDataPerimeters();

            List<GPoint> outer = null;
            // Starting below any real area means the first polygon with three or more points
            // always wins its comparison; later ties keep the earlier polygon.
            double largestArea = double.MinValue;

            foreach (List<GPoint> perimeter in perimeters)
            {
                if (perimeter != null && perimeter.Count >= 3)
                {
                    // Vertex order decides the sign of the shoelace sum, so only its magnitude is
                    // compared.
                    double area = Math.Abs(GetPolygonArea(perimeter));

                    if (area > largestArea)
                    {
                        largestArea = area;
                        outer = perimeter;
                    }
                }
            }

            // With no usable perimeter the caller gets an empty list rather than null.
            return outer ?? new List<GPoint>();
        }

        private static double GetPolygonArea(List<GPoint> polygon)
        {
            double area = 0d;

            for (int i = 0; i < polygon.Count; i++)
            {
                GPoint current = polygon[i];
                GPoint next = polygon[(i + 1) % polygon.Count];

                // Shoelace sum that wraps around to the first vertex. The unit square
                // (0,0),(1,0),(1,1),(0,1) sums to 2 and yields area 1; it is positive for this
                // counter-clockwise order and negative when the order is reversed.
                area += current.x * next.y - next.x * current.y;
            }

            return area / 2d;
        }

        private void CalculateExtents()
        {
            // Foreach over a two-dimensional array visits every element, so each reading must be
            // non-null.
            foreach (S102Reading reading in Values)
            {
                reading.SetExtent(Dx, Dy);
            }
        }
    }

    /// <summary>
    /// The base class for all S102 Grid Data related classes with common functionality. The GetIndecesFor(double lon, double lat) method can be used to locate the grid indices at a specified geographical point.
    /// </summary>
    public class S102Grid : S100_Grid
    {
        public S102Grid()
        {
        }
    }

    /// <summary>
    /// Represents a single bathymetric reading for a specific geographical point.
    /// </summary>
    public class S102Reading : S100Reading
    {
        /// <summary>
        /// The arbitrary value given to a 'filled' Reading. ie: Indicates a Null value.
        /// </summary>
        public static float FillValue = 1000000;

        /// <summary>
        /// Compared with BathymetryCoverage.FillValue to decide validity, and read by the contour
        /// finder as corner values.
        /// </summary>
        public float depth { get; set; }

        public float uncertainty { get; set; }

        public double illuminationIntensity { get; set; }
    }
}
