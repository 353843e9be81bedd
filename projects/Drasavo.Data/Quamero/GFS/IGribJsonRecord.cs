using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.GFS
{
    /// <summary>
    /// Common individual grib record interface
    /// </summary>
    public interface IGribJsonRecord
    {
        /// <summary>
        /// Grib record header
        /// </summary>
        IGribJsonRecordHeader header { get; set; }

        /// <summary>
        /// Data items in grib format
        /// </summary>
        float[] data { get; set; }
    }
}
