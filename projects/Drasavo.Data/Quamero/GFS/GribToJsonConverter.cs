/*
 * Turns the records of an already opened GRIB2 file into GribJsonRecord objects, with the same
 * header copy and grid transforms as GribJsonRecord.CreateFromGrib, and looks up records by valid
 * time. GetJSON rescans the input and is the only place forecastTimes is set. ForecastTimes,
 * TimeDic and GetNearest therefore see no records until GetJSON has run once. TimeDic keys the
 * forecast records by parsed time in sorted order, and GetNearest walks it for the record closest
 * to a requested time.
 */
using Drasavo.GFS;
using Newtonsoft.Json;
using Tortedex.GribCS.Grib2;
using Quamero.SkiaUI.Weather.Animations.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Quamero.GFS
{
    public class GribToJsonConverter
    {
        private Grib2Input grib2Input = null;
        private Grib2Data grib2Data = null;
        private IEnumerable<Grib2Record> forecastTimes = null;
        /// <summary>
        /// Sorted ascending, so the first key is the earliest valid time; GetNearest relies on that
        /// order when breaking ties.
        /// </summary>
        private SortedDictionary<DateTime, Grib2Record> timeDic = new SortedDictionary<DateTime, Grib2Record>();

        public GribToJsonConverter(Grib2Input grib2Input, Grib2Data grib2Data) {
            this.grib2Input = grib2Input;
            this.grib2Data = grib2Data;
        }

        public List<GribJsonRecord> GetJSON(GribQuery query = null) {
            if (grib2Input == null || grib2Data == null) return null;
            List<GribJsonRecord> records = new List<GribJsonRecord>();

            grib2Input.scan(false, false);

            // Set on the first call only; later calls reuse the same filter on the first scanned
            // record's parameter number.
            if (grib2Input != null && forecastTimes == null) {
                forecastTimes = grib2Input.Records.Cast<Grib2Record>().Where(record => record.PDS.ParameterNumber == (grib2Input.Records[0] as Grib2Record).PDS.ParameterNumber);
            }
            List<Grib2Record> gribRecords = new List<Grib2Record>();
            // With no query, every parameter at one forecast time is returned, namely the first
            // scanned record's forecast time. With a query, both forecast time and parameter must
            // match.
            if (query == null) {
                gribRecords = grib2Input.Records.Cast<Grib2Record>().Where(record => record.PDS.ForecastTime == ForecastTimes.FirstOrDefault().PDS.ForecastTime).ToList();
            } else {
                gribRecords = grib2Input.Records.Cast<Grib2Record>().Where(record => record.PDS.ForecastTime == query.Timestamp && record.PDS.ParameterNumber == query.Parameter).ToList();
            }

            foreach (Grib2Record record in gribRecords) {
                GribJsonRecord gribRecord = new GribJsonRecord();
                IGribJsonRecordHeader gribHeader = gribRecord.header;

                gribHeader.discipline = record.Is.Discipline;
                gribHeader.disciplineName = record.Is.DisciplineName;
                gribHeader.gribEdition = record.Is.GribEdition;
                gribHeader.gribLength = record.Is.GribLength;

                gribHeader.center = record.ID.Center_id;
                gribHeader.centerName = record.ID.Center_idName;
                gribHeader.subcenter = record.ID.Subcenter_id;
                gribHeader.RefTime = record.ID.ReferenceTime;
                gribHeader.significanceOfRT = record.ID.SignificanceOfRT;
                gribHeader.significanceOfRTName = record.ID.SignificanceOfRTName;
                gribHeader.productStatus = record.ID.ProductStatus;
                gribHeader.productStatusName = record.ID.ProductStatusName;
                gribHeader.productType = record.ID.ProductType;
                gribHeader.productTypeName = record.ID.ProductTypeName;

                gribHeader.ParameterCategory = record.PDS.ParameterCategory;
                gribHeader.ParameterNumber = record.PDS.ParameterNumber;
                gribHeader.genProcessType = record.PDS.TypeGenProcess;
                gribHeader.ForecastTime = record.PDS.ForecastTime;
                gribHeader.surface1Type = record.PDS.TypeFirstFixedSurface;
                gribHeader.surface1TypeName = record.PDS.TypeFirstFixedSurfaceName;
                gribHeader.surface1Value = record.PDS.ValueFirstFixedSurface;
                gribHeader.surface2Type = record.PDS.TypeSecondFixedSurface;
                gribHeader.surface2TypeName = record.PDS.TypeSecondFixedSurfaceName;
                gribHeader.surface2Value = record.PDS.ValueSecondFixedSurface;

                gribHeader.gridDefinitionTemplate = record.GDS.N;
                gribHeader.gridDefinitionTemplateName = record.GDS.Name;
                gribHeader.numberPoints = record.GDS.NumberPoints;
                gribHeader.shape = record.GDS.Shape;
                gribHeader.shapeName = record.GDS.getShapeName();
                gribHeader.resolution = record.GDS.Resolution;
                gribHeader.winds = string.Empty;
                gribHeader.scanMode = record.GDS.ScanMode;
                gribHeader.basicAngle = (float)record.GDS.Angle;
                gribHeader.Dx = record.GDS.Dx;
                gribHeader.Dy = record.GDS.Dy;
                gribHeader.Ny = 181;
                gribHeader.Nx = 360;
                gribHeader.Lo1 = 0.0f;
                gribHeader.La1 = 85.0f;
                gribHeader.Lo2 = 359.0f;
                gribHeader.La2 = -85.0f;

                float[] data = grib2Data.getData(record.getGdsOffset(), record.getPdsOffset());
                data = ReverseDataRows(data, gribHeader.Ny, gribHeader.Nx);
                data = ShiftDataColumns(data, gribHeader.Nx, Enumerable.Range(0, 180).ToArray(), 180);
                gribRecord.data = data;


                records.Add(gribRecord);
            }

            return records;
        }

        /// <summary>
        /// Same row reversal as in GribJsonRecord: row i is copied into a new array at offset
        /// Length minus (i + 1) times columnsCount, and the loop stops once a full row no longer
        /// fits.
        /// </summary>
        private static float[] ReverseDataRows(float[] data, int rowsCount, int columnsCount) {
            float[] newArray = new float[data.Length];

            for (int i = 0; i <= rowsCount; i ++) {
                int startIndex = i * columnsCount;

                if (startIndex + columnsCount > data.Length) {
                    break;
                }

                Array.Copy(data, startIndex, newArray, (newArray.Length - ((i + 1) * columnsCount)), columnsCount);
            }

            return newArray;
        }

        /// <summary>
        /// Same in-place swap as in GribJsonRecord: in every row, each listed column trades values
        /// with the column shiftDistance to its right.
        /// </summary>
        private static float[] ShiftDataColumns(float[] data, int columnsCount, int[] columnIndeces, int shiftDistance) {
            foreach (int columnIndex in columnIndeces) {
                for (int index = columnIndex; index < data.Length; index += columnsCount) {
                    float value = data[index + shiftDistance];
                    data[index + shiftDistance] = data[index];
                    data[index] = value;
                }
            }

            return data;
        }

        /// <summary>
        /// Yields records whose parameter number equals the first scanned record's. The filter is
        /// deferred, so it reflects whatever Records holds when enumerated.
        /// </summary>
        public IEnumerable<Grib2Record> ForecastTimes {
            get {
                return forecastTimes;
            }
        }

        /// <summary>
        /// Maps the parsed valid time to its record. It is filled once, so records found later are
        /// never added, and only the first record for a repeated time is kept.
        /// </summary>
        public SortedDictionary<DateTime, Grib2Record> TimeDic {
            get {
                IEnumerable<Grib2Record> records = ForecastTimes;

                if (timeDic.Count == 0 && records != null) {
                    // DateTime.Parse throws if the converter's string does not parse.
                    foreach (Grib2Record record in records) {
                        GribDateTimeConverter converter = new GribDateTimeConverter();
                        DateTime dt = DateTime.Parse((string)converter.Convert(record, record.GetType(), null, CultureInfo.CurrentCulture));
                        if (!timeDic.ContainsKey(dt)) {
                            timeDic.Add(dt, record);
                        }

                    }
                }

                return timeDic;
            }
        }

        /// <summary>
        /// Starts from the earliest key and moves to a later key only when it is strictly closer in
        /// minutes, so a tie keeps the earlier time. Example: keys 00:00 and 06:00 with a request
        /// of 10:00 give the 06:00 record, four hours away. An empty map leaves DateTime.MinValue
        /// as key and no result.
        /// </summary>
        public Grib2Record GetNearest(DateTime time) {
            Grib2Record result = null;
            DateTime key = TimeDic.Keys.FirstOrDefault();

            if (TimeDic.ContainsKey(key)) {
                result = TimeDic[key];
                foreach (DateTime compareKey in TimeDic.Keys) {
                    TimeSpan timeLeft = key.Subtract(time);
                    if ((Math.Abs(compareKey.Subtract(time).TotalMinutes)) < (Math.Abs(timeLeft.TotalMinutes))) {
                        result = TimeDic[compareKey];
                        key = compareKey;
                    }
                }

            }

            // Return null if closest available record is older 
            // than the current request time by more than 12 hours.
            TimeSpan timeSpan = time.Subtract(key);
            // A nearest key later than the request gives a negative span and always passes. Keys
            // 00:00 and 06:00 with a request of 20:00 pick 06:00, fourteen hours back, so null is
            // returned.
            if (timeSpan.TotalHours > 12.0) {
                return null;
            }

            return result;
        }

    }
}
