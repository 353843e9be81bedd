/*
 * Header of one GRIB2 record in JSON form, describing what the values measure, when they apply and
 * the grid they lie on. Most numeric codes come paired with a text name field, such as discipline
 * with disciplineName. The class implements both the GRIB record header interface and the
 * animation header interface, so one deserialized header can go straight to the animation code.
 */
using Quamero.GFS;
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.Ends.WebClient.Model
{
    public class GribJsonRecordHeader : IGribJsonRecordHeader,
IAnimationDataHeader
    {
        public int discipline { get; set; }
        public string disciplineName { get; set; }
        public int gribEdition { get; set; }
        public long gribLength { get; set; }
        public int center { get; set; }
        public string centerName { get; set; }
        public int subcenter { get; set; }
        /// <summary>
        /// Reference time kept as the text it arrives in; in GRIB, adding ForecastTime to it gives
        /// the time the values apply to.
        /// </summary>
        public string RefTime { get; set; }
        public int significanceOfRT { get; set; }
        public string significanceOfRTName { get; set; }
        public int productStatus { get; set; }
        public string productStatusName { get; set; }
        public int productType { get; set; }
        public string productTypeName { get; set; }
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
        /// <summary>
        /// The two surface type codes and values place the field vertically, as a level or a layer
        /// between two levels.
        /// </summary>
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
        public string winds { get; set; }
        /// <summary>
        /// GRIB scanning mode flags, which set the order in which the data array walks the grid
        /// rows and columns.
        /// </summary>
        public int scanMode { get; set; }
        /// <summary>
        /// Nx and Ny count the grid points along each axis. In GRIB2 the data array holds Nx times
        /// Ny values, so 360 by 181 gives 65160.
        /// </summary>
        public int Nx { get; set; }
        public int Ny { get; set; }
        public float basicAngle { get; set; }
        public float subDivisions { get; set; }
        /// <summary>
        /// Lo1 and La1 are the longitude and latitude of the first grid point, and Lo2 and La2
        /// those of the last, in degrees.
        /// </summary>
        public float Lo1 { get; set; }
        public float La1 { get; set; }
        public float Lo2 { get; set; }
        public float La2 { get; set; }
        /// <summary>
        /// Dx and Dy are the increments between neighbouring grid points along each axis.
        /// </summary>
        public float Dx { get; set; }
        public float Dy { get; set; }
    }
}
