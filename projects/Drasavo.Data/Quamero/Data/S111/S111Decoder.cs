/*
 * Reads an HDF5 surface current file into a SurfaceCurrentGrid. Attributes of the first surface
 * current instance give the time span, spacing, size, bounds and record interval. Each numbered
 * group's values dataset is stored in Values under its group number. No readings are laid out or
 * positioned here; that happens later through GetReadings. Any exception goes to ExceptionHandler,
 * and the partly filled grid is returned.
 */
using System;
using PureHDF;
using PureHDF.VOL.Native;
using Quamero.Data.S100;

namespace Quamero.Data.S111
{
    /// <summary>
    /// A decoding class for the Saftey S111 decoding.
    /// </summary>
    public static class S111Decoder
    {
        /// <summary>
        /// Loads a surface current grid from a file at the path specified.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static SurfaceCurrentGrid LoadFromFile(string filePath)
        {
            // Built before the try so the caller always receives a grid, empty if the file could
            // not be opened.
            SurfaceCurrentGrid surfaceCurrentGrid = new();

            try
            {
                // The using block closes the file on leaving, including when an exception is
                // thrown.
                using (NativeFile file = H5File.OpenRead(filePath))
                {
                    // Navigate to /SurfaceCurrent/SurfaceCurrent.01 group
                    var geometryGroup = file.Group("/SurfaceCurrent/SurfaceCurrent.01");

                    // Read time attributes
                    surfaceCurrentGrid.DateTimeOfFirstRecord = geometryGroup.Attribute("dateTimeOfFirstRecord").Read<string>();
                    surfaceCurrentGrid.DateTimeOfLastRecord = geometryGroup.Attribute("dateTimeOfLastRecord").Read<string>();

                    // Read coordinate attributes
                    double gridOriginLatitude = H5Helper.ReadAttributeAsDouble(geometryGroup, "gridOriginLatitude");
                    double gridOriginLongitude = H5Helper.ReadAttributeAsDouble(geometryGroup, "gridOriginLongitude");
                    // This origin from the grid origin attributes is replaced further down by the
                    // west and south bounds.
                    surfaceCurrentGrid.origin = new GM_Point((float)gridOriginLongitude, (float)gridOriginLatitude);

                    // Latitudinal spacing is Dy and longitudinal spacing is Dx, so rows step in
                    // latitude and columns in longitude.
                    surfaceCurrentGrid.Dy = H5Helper.ReadAttributeAsDouble(geometryGroup, "gridSpacingLatitudinal");
                    surfaceCurrentGrid.Dx = H5Helper.ReadAttributeAsDouble(geometryGroup, "gridSpacingLongitudinal");
                    // NX and NY come from the attributes and are not compared with the shapes of
                    // the datasets read later.
                    surfaceCurrentGrid.NY = geometryGroup.Attribute("numPointsLatitudinal").Read<int>();
                    surfaceCurrentGrid.NX = geometryGroup.Attribute("numPointsLongitudinal").Read<int>();

                    // Read grid structure attributes
                    int numGRP = geometryGroup.Attribute("numGRP").Read<int>();
                    int numberOfTimes = geometryGroup.Attribute("numberOfTimes").Read<int>();
                    string startSequence = geometryGroup.Attribute("startSequence").Read<string>();

                    // Read coverage bounds
                    surfaceCurrentGrid.eastBoundLongitude = H5Helper.ReadAttributeAsDouble(geometryGroup, "eastBoundLongitude");
                    surfaceCurrentGrid.northBoundLatitude = H5Helper.ReadAttributeAsDouble(geometryGroup, "northBoundLatitude");
                    surfaceCurrentGrid.southBoundLatitude = H5Helper.ReadAttributeAsDouble(geometryGroup, "southBoundLatitude");
                    surfaceCurrentGrid.westBoundLongitude = H5Helper.ReadAttributeAsDouble(geometryGroup, "westBoundLongitude");

                    // Update origin based on actual bounds
                    surfaceCurrentGrid.origin = new GM_Point((float)surfaceCurrentGrid.westBoundLongitude, (float)surfaceCurrentGrid.southBoundLatitude);

                    // Read time interval from coverage
                    uint timeRecordInterval = H5Helper.ReadAttributeAsUint(geometryGroup, "timeRecordInterval");
                    // The unsigned interval is cast to int, which GetTimestamp and GetIndex use
                    // for their arithmetic.
                    surfaceCurrentGrid.TimeRecordIntervalSeconds = (int)timeRecordInterval;

                    // Read GRP datasets based on numGRP count
                    for (int i = 1; i <= numGRP; i++)
                    {
                        // Group numbers start at 1 and are padded to three digits, so 12 gives
                        // Group_012. The same number is the key in Values, so the first time is
                        // key 1.
                        string groupPath = $"/SurfaceCurrent/SurfaceCurrent.01/Group_{i:D3}/values";
                        var valuesDataset = file.Dataset(groupPath);
                        var compoundData = valuesDataset.Read<S111Reading[,]>();
                        surfaceCurrentGrid.Values[i] = compoundData;
                    }

                    // Read group structure information
                    var featureCodes = file.Dataset("/Group_F/featureCode");
                    var featureCodeData = featureCodes.Read<string>();
                }
            }
            catch (Exception ex)
            {
                // Constructing the handler is how the exception is passed on; the method does not
                // rethrow.
                new Drasavo.Data.General.ExceptionHandler(ex);
            }

            return surfaceCurrentGrid;
        }
    }
}
