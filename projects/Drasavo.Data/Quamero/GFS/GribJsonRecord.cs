/*
 * Builds a JSON-shaped record from one GRIB2 record, copying header values from the record's Is,
 * ID, PDS and GDS members and reading the grid values through Grib2Data. The grid size and corner
 * values are then written as fixed constants whatever the record holds. The values get their rows
 * reversed into a new array, and the first and second 180 columns of each row swapped in place.
 */
using Drasavo.GFS;
using Quamero.SkiaUI.Weather.Animations.Common;
using Tortedex.GribCS.Grib2;
using System;
using System.Linq;

namespace Quamero.GFS
{
    public class GribJsonRecord : IGribJsonRecord
    {
        public static GribJsonRecord CreateFromGrib(Grib2Record record, Grib2Data grib2Data) {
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
            // These six values ignore the record's GDS, so the row and column transforms below
            // always assume 181 rows of 360 columns.
            gribHeader.Ny = 181;
            gribHeader.Nx = 360;
            gribHeader.Lo1 = 0.0f;
            gribHeader.La1 = 85.0f;
            gribHeader.Lo2 = 359.0f;
            gribHeader.La2 = -85.0f;

            // A null from getData ends the build, and the caller gets null instead of a record.
            float[] data = grib2Data.getData(record.getGdsOffset(), record.getPdsOffset());
            if (data == null)
                return null;
            
            data = ReverseDataRows(data, gribHeader.Ny, gribHeader.Nx);
            data = ShiftDataColumns(data, gribHeader.Nx, Enumerable.Range(0, 180).ToArray(), 180);
            gribRecord.data = data;

            return gribRecord;
        }

        /// <summary>
        /// Returns a new array with the row order flipped: row i goes to offset Length minus (i +
        /// 1) times columnsCount. With 181 rows of 360, row 0 lands at 64800 and row 180 at 0, and
        /// the pass for i = 181 stops at the bounds check. A tail shorter than one row is not
        /// copied, and the matching slots at the front stay zero.
        /// </summary>
        private static float[] ReverseDataRows(float[] data, int rowsCount, int columnsCount) {
            float[] newArray = new float[data.Length];

            for (int i = 0; i <= rowsCount; i++) {
                int startIndex = i * columnsCount;

                if ((startIndex + columnsCount) > data.Length) {
                    break;
                }

                Array.Copy(data, startIndex, newArray, (newArray.Length - ((i + 1) * columnsCount)), columnsCount);
            }

            return newArray;
        }

        /// <summary>
        /// Swaps in place: for each listed column c, in every row the value at c trades places with
        /// the one at c + shiftDistance. With columns 0 to 179 and distance 180 on 360-column rows,
        /// the two halves of each row change places, so column 0 and column 180 swap. Indexes stay
        /// in range only when the array holds whole rows.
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

        public GribJsonRecord() {
            header = new GribJsonRecordHeader();
        }

        #region IGribJsonRecord

        public IGribJsonRecordHeader header { get; set; }

        public float[] data { get; set; }

        #endregion
    }
}
