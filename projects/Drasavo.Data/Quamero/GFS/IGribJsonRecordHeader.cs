/*
 * Header of one GRIB record carried as JSON. It extends the grid geometry, forecast time and
 * parameter fields of IAnimationDataHeader with GRIB identification fields, so a header can be
 * passed wherever an IAnimationDataHeader is expected. Most numeric codes come with a text
 * property naming the same item, such as center with centerName.
 */
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.GFS
{
    /// <summary>
    /// Common interface for a grib json record header
    /// </summary>
    public interface IGribJsonRecordHeader : IAnimationDataHeader
    {
        float basicAngle
        {
            get;
            set;
        }

        int center
        {
            get;
            set;
        }

        string centerName
        {
            get;
            set;
        }

        int discipline
        {
            get;
            set;
        }

        string disciplineName
        {
            get;
            set;
        }

        int genProcessType
        {
            get;
            set;
        }

        string genProcessTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// GRIB edition number; the template fields here belong to edition 2.
        /// </summary>
        int gribEdition
        {
            get;
            set;
        }

        /// <summary>
        /// Total message length in octets. It is a long because edition 2 stores it in eight
        /// octets, which can exceed the int range.
        /// </summary>
        long gribLength
        {
            get;
            set;
        }

        int gridDefinitionTemplate
        {
            get;
            set;
        }

        string gridDefinitionTemplateName
        {
            get;
            set;
        }

        /// <summary>
        /// Count of data points; for a regular grid it equals Nx × Ny from the base header, e.g.
        /// 360 × 181 gives 65160.
        /// </summary>
        int numberPoints
        {
            get;
            set;
        }

        string ParameterCategoryName
        {
            get;
            set;
        }

        string parameterNumberName
        {
            get;
            set;
        }

        string parameterUnit
        {
            get;
            set;
        }

        int productDefinitionTemplate
        {
            get;
            set;
        }

        string productDefinitionTemplateName
        {
            get;
            set;
        }

        int productStatus
        {
            get;
            set;
        }

        string productStatusName
        {
            get;
            set;
        }

        int productType
        {
            get;
            set;
        }

        string productTypeName
        {
            get;
            set;
        }

        int resolution
        {
            get;
            set;
        }

        /// <summary>
        /// GRIB scanning-mode flags, which fix the order grid values follow from La1/Lo1 in steps
        /// of Dx and Dy.
        /// </summary>
        int scanMode
        {
            get;
            set;
        }

        int shape
        {
            get;
            set;
        }

        string shapeName
        {
            get;
            set;
        }

        int significanceOfRT
        {
            get;
            set;
        }

        string significanceOfRTName
        {
            get;
            set;
        }

        int subcenter
        {
            get;
            set;
        }

        float subDivisions
        {
            get;
            set;
        }

        /// <summary>
        /// First fixed surface, given as a type code, a name and a value. The surface2 fields give
        /// a second surface when a product spans a layer between two surfaces.
        /// </summary>
        int surface1Type
        {
            get;
            set;
        }

        string surface1TypeName
        {
            get;
            set;
        }

        float surface1Value
        {
            get;
            set;
        }

        int surface2Type
        {
            get;
            set;
        }

        string surface2TypeName
        {
            get;
            set;
        }

        float surface2Value
        {
            get;
            set;
        }

        string winds
        {
            get;
            set;
        }
    }
}
