/*
 * Reads an HDF5 water level file into a WaterLevel grid. The attributes of the first water level
 * instance give the time span, origin, spacing and size. Each numbered group's values dataset is
 * then stored under its group number and laid out as readings, and finally the cell extents are
 * built over all groups. Any exception is handed to ExceptionHandler, and whatever has been filled
 * so far is still returned.
 */
using System;
using Drasavo.Data.General;
using PureHDF;
using PureHDF.VOL.Native;
using Quamero.Data.S100;

namespace Quamero.Data.S104
{
    public class S104Decoder
    {
        public WaterLevel LoadFromFile(string filePath)
        {
            // Created before the try, named after the file, so a failed load still returns an
            // object.
            WaterLevel waterLevel = new WaterLevel(filePath);

            try
            {
                using (NativeFile file = H5File.OpenRead(filePath))
                {
                    var geometryGroup = file.Group("/WaterLevel/WaterLevel.01");

                    string dateTimeOfFirstRecord = geometryGroup.Attribute("dateTimeOfFirstRecord").Read<string>();
                    string dateTimeOfLastRecord = geometryGroup.Attribute("dateTimeOfLastRecord").Read<string>();

                    waterLevel.DateTimeOfFirstRecord = dateTimeOfFirstRecord;
                    waterLevel.DateTimeOfLastRecord = dateTimeOfLastRecord;

                    double gridOriginLatitude = geometryGroup.Attribute("gridOriginLatitude").Read<double>();
                    double gridOriginLongitude = geometryGroup.Attribute("gridOriginLongitude").Read<double>();
                    // GM_Point takes longitude first and narrows both values to float.
                    waterLevel.origin = new S100.GM_Point((float)gridOriginLongitude, (float)gridOriginLatitude);

                    // Latitudinal spacing goes to Dy and longitudinal spacing to Dx, matching rows
                    // as latitude and columns as longitude.
                    waterLevel.Dy = geometryGroup.Attribute("gridSpacingLatitudinal").Read<double>();
                    waterLevel.Dx = geometryGroup.Attribute("gridSpacingLongitudinal").Read<double>();
                    waterLevel.NY = geometryGroup.Attribute("numPointsLatitudinal").Read<int>();
                    waterLevel.NX = geometryGroup.Attribute("numPointsLongitudinal").Read<int>();

                    var numGRP = geometryGroup.Attribute("numGRP").Read<int>();
                    var numberOfTimes = geometryGroup.Attribute("numberOfTimes").Read<int>();
                    var startSequence = geometryGroup.Attribute("startSequence").Read<string>();

                    // Read coverage bounds

                    try
                    {
                        // These four are read in order inside their own try; if one fails, the
                        // ones already read keep their new values, the rest stay unchanged, and
                        // loading goes on.
                        waterLevel.eastBoundLongitude = geometryGroup.Attribute("eastBoundLongitude").Read<float>();
                        waterLevel.northBoundLatitude = geometryGroup.Attribute("northBoundLatitude").Read<float>();
                        waterLevel.southBoundLatitude = geometryGroup.Attribute("southBoundLatitude").Read<float>();
                        waterLevel.westBoundLongitude = geometryGroup.Attribute("westBoundLongitude").Read<float>();
                    }
                    catch
                    {

                    }

                    // Read time interval from coverage
                    var timeRecordInterval = geometryGroup.Attribute("timeRecordInterval").Read<short>();
                    waterLevel.TimeRecordIntervalSeconds = timeRecordInterval;

                    // Read GRP datasets based on numGRP count
                    for (int i = 1; i <= numGRP; i++)
                    {
                        // Groups are numbered from 1 and padded to three digits, so 7 gives
                        // Group_007.
                        string groupPath = $"/WaterLevel/WaterLevel.01/Group_{i:D3}/values";
                        var valuesDataset = file.Dataset(groupPath);
                        // NY and NX are overwritten from each dataset's shape, so the layout that
                        // follows and the final extents use the most recent group's size.
                        waterLevel.NY = (int)valuesDataset.Space.Dimensions[0];
                        waterLevel.NX = (int)valuesDataset.Space.Dimensions[1];
                        var compoundData = valuesDataset.Read<S104Reading[,]>();
                        waterLevel.Values[i] = compoundData;

                        // Lays out and caches this group's readings at once, while NY and NX match
                        // its array.
                        waterLevel.GetReadings(i);
                    }

                    // Called after every group is stored, because it walks all group numbers for
                    // each cell.
                    waterLevel.CalculateExtents();

                    // Read group structure information
                    var featureCodes = file.Dataset("/Group_F/featureCode");
                    var featureCodeData = featureCodes.Read<string>();

                    var axisNames = file.Dataset("/WaterLevel/axisNames");
                }
            }
            catch (Exception ex)
            {
                // Constructing the handler is how the exception is passed on; the method does not
                // rethrow.
                new ExceptionHandler(ex);
            }

            return waterLevel;
        }
    }
}
