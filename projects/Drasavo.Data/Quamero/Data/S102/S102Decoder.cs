/*
 * Reads an S-102 HDF5 file through PureHDF in one of two ways. LoadFile fills a BathymetricSurface
 * with the grid description, the full value array and the Group_F rows. GetBathymetryMetadata
 * reads only the grid description. Both open the file, pass it to the shared ReadGrid helper and
 * close it before returning. Any exception goes to ExceptionHandler, and the object is still
 * returned with whatever fields were set before the failure, so callers cannot assume the values
 * or bounds are present.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.General;
using PureHDF;
using PureHDF.VOL.Native;
using Quamero.Data.S100;

namespace Quamero.Data.S102
{
    /// <summary>
    /// Reads an S-102 bathymetric surface (HDF5): the grid of the BathymetryCoverage.01 instance
    /// (origin, spacing, size, bounds) and its Group_001 depth and uncertainty values, plus the
    /// Group_F feature information. Like S104Decoder, a read failure is reported and the part read
    /// so far is returned.
    /// </summary>
    public class S102Decoder
    {
        /// <summary>
        /// Every grid attribute and the Group_001 values dataset are read under this one instance;
        /// other coverage instances in the file are not read.
        /// </summary>
        private const string CoveragePath = "/BathymetryCoverage/BathymetryCoverage.01";

        public BathymetricSurface LoadFile(string filePath)
        {
            BathymetricSurface surface = new BathymetricSurface(filePath);
            try
            {
                using (NativeFile file = H5File.OpenRead(filePath))
                {
                    BathymetryCoverage coverage = surface.BathymetryCoverage;
                    ReadGrid(file, coverage);
                    IH5Dataset values = file.Dataset(CoveragePath + "/Group_001/values");
                    // The dataset shape replaces the counts ReadGrid took from the attributes:
                    // dimension 0 is the row (latitude) count and dimension 1 the column count,
                    // matching the [row, column] array read next. Bounds that ReadGrid derived
                    // were worked out from the attribute counts.
                    coverage.NY = (int)values.Space.Dimensions[0];
                    coverage.NX = (int)values.Space.Dimensions[1];
                    coverage.Values = values.Read<S102Reading[,]>();
                    // Group_F is read after the values so that its fill value can be set on the
                    // coverage. A file without Group_F gives an empty array and leaves FillValue
                    // as it was.
                    surface.Group_Fs = ReadGroupF(file);
                    foreach (Group_F group in surface.Group_Fs)
                    {
                        double fill;
                        // Only a row coded "depth" sets the fill value, parsed with invariant
                        // culture so "12.5" reads the same on any locale. Unparsable or null text
                        // is skipped, and a later depth row overwrites an earlier one.
                        if (group.code == "depth" && double.TryParse(group.fillValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fill))
                        {
                            coverage.FillValue = fill;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return surface;
        }

        /// <summary>
        /// The grid description only, without reading the values: enough to place the coverage
        /// and to size its cells.
        /// </summary>
        public BathymetryCoverage GetBathymetryMetadata(string filePath)
        {
            BathymetryCoverage coverage = new BathymetryCoverage(filePath);
            try
            {
                using (NativeFile file = H5File.OpenRead(filePath))
                {
                    ReadGrid(file, coverage);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return coverage;
        }

        // --- helpers
        private static void ReadGrid(NativeFile file, BathymetryCoverage coverage)
        {
            // Each attribute is read with a fixed type, and a missing one throws out to the public
            // caller's catch.
            var group = file.Group(CoveragePath);
            double originLatitude = group.Attribute("gridOriginLatitude").Read<double>();
            double originLongitude = group.Attribute("gridOriginLongitude").Read<double>();
            // GM_Point takes longitude first, and both values are narrowed to float.
            coverage.origin = new GM_Point((float)originLongitude, (float)originLatitude);
            coverage.Dy = group.Attribute("gridSpacingLatitudinal").Read<double>();
            coverage.Dx = group.Attribute("gridSpacingLongitudinal").Read<double>();
            coverage.NY = group.Attribute("numPointsLatitudinal").Read<int>();
            coverage.NX = group.Attribute("numPointsLongitudinal").Read<int>();

            // The bounds are optional; without them they are worked out from the grid.
            if (group.AttributeExists("westBoundLongitude"))
            {
                coverage.westBoundLongitude = group.Attribute("westBoundLongitude").Read<double>();
                coverage.eastBoundLongitude = group.Attribute("eastBoundLongitude").Read<double>();
                coverage.northBoundLatitude = group.Attribute("northBoundLatitude").Read<double>();
                coverage.southBoundLatitude = group.Attribute("southBoundLatitude").Read<double>();
            }
            else
            {
                (double west, double south) = coverage.GetLatLongFor(0, 0);
                (double east, double north) = coverage.GetLatLongFor(coverage.NX, coverage.NY);
                // The corners come from grid indices (0,0) and (NX,NY), the latter one index past
                // the last point, and the first tuple item is used as the longitude. North and
                // south are ordered with Max/Min so a negative latitudinal spacing still puts
                // north above south; east and west are taken as they come.
                coverage.westBoundLongitude = west;
                coverage.eastBoundLongitude = east;
                coverage.northBoundLatitude = Math.Max(north, south);
                coverage.southBoundLatitude = Math.Min(north, south);
            }
        }

        private static Group_F[] ReadGroupF(NativeFile file)
        {
            List<Group_F> groups = new List<Group_F>();
            if (file.LinkExists("/Group_F/BathymetryCoverage"))
            {
                // Each compound row arrives as a dictionary keyed by member name, and "uom.name"
                // is looked up as one literal key.
                foreach (Dictionary<string, object> row in file.Dataset("/Group_F/BathymetryCoverage").Read<Dictionary<string, object>[]>())
                {
                    groups.Add(new Group_F
                    {
                        code = Text(row, "code"),
                        name = Text(row, "name"),
                        uomname = Text(row, "uom.name"),
                        fillValue = Text(row, "fillValue"),
                        dataType = Text(row, "datatype"),
                        lower = Text(row, "lower"),
                        upper = Text(row, "upper"),
                        closure = Text(row, "closure")
                    });
                }
            }
            return groups.ToArray();
        }

        /// <summary>
        /// Returns null both for a member the row lacks and for a null value, so callers cannot
        /// tell the two apart.
        /// </summary>
        private static string Text(Dictionary<string, object> row, string name)
        {
            object value;
            return row.TryGetValue(name, out value) ? value?.ToString() : null;
        }
    }
}
