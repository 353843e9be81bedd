/*
 * Plain property bag exposing GRIB2 header values through both IGribJsonRecordHeader and
 * IAnimationDataHeader. It has no logic of its own; GribJsonRecord.CreateFromGrib and
 * GribToJsonConverter.GetJSON fill it field by field.
 */
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.GFS
{
    public class GribJsonRecordHeader : IGribJsonRecordHeader, IAnimationDataHeader
    {
        // header
        #region IGribJsonRecordHeader

        public int discipline { get; set; }

        public string disciplineName { get; set; }

        public int gribEdition { get; set; }

        public long gribLength { get; set; }

        public int center { get; set; }

        public string centerName { get; set; }

        public int subcenter { get; set; }

        /// <summary>
        /// Holds the reference time exactly as the string ID.ReferenceTime gives, without parsing.
        /// </summary>
        public string RefTime { get; set; }

        public int significanceOfRT { get; set; }

        public string significanceOfRTName { get; set; }

        public int productStatus { get; set; }

        public string productStatusName { get; set; }

        public int productType { get; set; }

        public string productTypeName { get; set; }

        /// <summary>
        /// This field and its name, plus ParameterCategoryName, parameterNumberName, parameterUnit,
        /// genProcessTypeName and subDivisions, are not set by either builder and keep their
        /// defaults.
        /// </summary>
        public int productDefinitionTemplate { get; set; }

        public string productDefinitionTemplateName { get; set; }

        public int ParameterCategory { get; set; }

        public string ParameterCategoryName { get; set; }

        public int ParameterNumber { get; set; }

        public string parameterNumberName { get; set; }

        public string parameterUnit { get; set; }

        public int genProcessType { get; set; }

        public string genProcessTypeName { get; set; }

        public int ForecastTime { get; set; }

        public int surface1Type { get; set; }

        public string surface1TypeName { get; set; }

        public float surface1Value { get; set; }

        public int surface2Type { get; set; }

        public string surface2TypeName { get; set; }

        public float surface2Value { get; set; }

        public int gridDefinitionTemplate { get; set; }

        public string gridDefinitionTemplateName { get; set; }

        public int numberPoints { get; set; }

        public int shape { get; set; }

        public string shapeName { get; set; }

        public int resolution { get; set; }

        /// <summary>
        /// Both builders set this to an empty string.
        /// </summary>
        public string winds { get; set; }

        public int scanMode { get; set; }

        /// <summary>
        /// Nx, Ny, Lo1, La1, Lo2 and La2 are written by the builders as fixed constants, not read
        /// from the file.
        /// </summary>
        public int Nx { get; set; }

        public int Ny { get; set; }

        public float basicAngle { get; set; }

        public float subDivisions { get; set; }

        public float Lo1 { get; set; }

        public float La1 { get; set; }

        public float Lo2 { get; set; }

        public float La2 { get; set; }

        public float Dx { get; set; }

        public float Dy { get; set; }

        #endregion
    }
}
