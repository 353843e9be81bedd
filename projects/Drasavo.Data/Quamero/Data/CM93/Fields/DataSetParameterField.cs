/*
 * Plain data holder for the dataset parameter field. It carries the datums, the source datum
 * shift, the compilation scale, the unit codes and the multiplication factors. It has no logic, so
 * units and scaling are left to whatever fills or reads it.
 */
using Quamero.Data.IHO;

namespace Quamero.Data.CM93.Fields
{
    /// <summary>
    /// DATASET PARAMETER. FIELD
    /// </summary>
    public class DataSetParameterField
    {
        public HORDAT HorizontalDatum { get; set; }
        public HORDAT SourceHorizontalDatum { get; set; }
        public int SourceHorizontalDatumShiftLongitude { get; set; }
        public int SourceHorizontalDatumShiftLatitude { get; set; }
        public VERDAT VerticalDatum { get; set; }
        public VERDAT SoundingDatum { get; set; }
        public uint CompilationScale { get; set; }
        public byte UnitsOfDepthMeasurement { get; set; }
        public byte UnitsOfHeightMeasurement { get; set; }
        public byte UnitsOfPositionalAccuracy { get; set; }
        /// <summary>
        /// Both multiplication factors are stored as read; nothing here applies them to coordinate
        /// or 3D values.
        /// </summary>
        public uint CoordinateMultiplicationFactor { get; set; }
        public ushort MultiplicationFactor3D { get; set; }
        public string Comment { get; set; }
    }
}
