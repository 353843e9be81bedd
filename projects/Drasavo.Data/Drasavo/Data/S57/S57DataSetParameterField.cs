/*
 * Maps the DSPM field both ways. One constructor gives defaults for a new data set, another reads
 * the subfields from a FieldArea in order, and EncodeField writes the same order. The reads share
 * one offset, so the encode and decode sequences must stay identical. The coordinate and sounding
 * multiplication factors are what later code needs to turn stored integers back into degrees and
 * depths.
 */
using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// DSPM field (b11,b14,3b11,b14,4b11,2b14,A): datums, scale, units and the multiplication
    /// factors that turn stored integers into degrees and depths.
    /// </summary>
    public class S57DataSetParameterField : S57BaseField
    {
        #region Constructors
        /// <summary>
        /// The horizontal datum, coordinate units, COMF and SOMF get explicit values. The vertical
        /// and sounding datums, scale and the three unit codes keep their type defaults.
        /// </summary>
        public S57DataSetParameterField(uint recordID)
        {
            RecordIdentificationNumber = recordID;
            HorizontalDatum = (HORDAT)2;
            CoordinateUnits = 1;
            // With a COMF of 10000000, a stored coordinate of 12345678 stands for 1.2345678
            // degrees.
            CoordinateMultiplicationFactor = 10000000;
            // With a SOMF of 10, a stored sounding of 123 stands for a depth of 12.3.
            SoundingMultiplicationFactor3D = 10;
            Comment = string.Empty;
        }

        /// <summary>
        /// Decode
        /// </summary>
        public S57DataSetParameterField(FieldArea fieldArea)
        {
            int offset = 0;
            // Skips the record-name byte. EncodeField writes RecordName.DataSetGeographicReference
            // in its place.
            fieldArea.GetB11(ref offset);
            RecordIdentificationNumber = fieldArea.GetB14(ref offset);
            HorizontalDatum = (HORDAT)fieldArea.GetB11(ref offset);
            VerticalDatum = (VERDAT)fieldArea.GetB11(ref offset);
            SoundingDatum = (VERDAT)fieldArea.GetB11(ref offset);
            // The B14 value is unsigned. Casting it to int turns anything above int.MaxValue
            // negative in an unchecked context.
            CompilationScale = (int)fieldArea.GetB14(ref offset);
            UnitsOfDepth = fieldArea.GetB11(ref offset);
            UnitsOfHeight = fieldArea.GetB11(ref offset);
            UnitsOfPositionalAccuracy = fieldArea.GetB11(ref offset);
            CoordinateUnits = fieldArea.GetB11(ref offset);
            // Stays the raw stored factor. Nothing here guards against zero, so code that divides
            // by it must handle a zero COMF.
            CoordinateMultiplicationFactor = (int)fieldArea.GetB14(ref offset);
            SoundingMultiplicationFactor3D = (int)fieldArea.GetB14(ref offset);
            Comment = fieldArea.GetVariableISO8859String(ref offset);
        }
        #endregion

        #region Class Properties
        public uint RecordIdentificationNumber { get; set; }
        public HORDAT HorizontalDatum { get; set; }
        public VERDAT VerticalDatum { get; set; }
        public VERDAT SoundingDatum { get; set; }
        public int CompilationScale { get; set; }
        public int UnitsOfDepth { get; set; }
        public int UnitsOfHeight { get; set; }
        public int UnitsOfPositionalAccuracy { get; set; }
        public int CoordinateUnits { get; set; }
        /// <summary>
        /// COMF: stored coordinates are degrees times this factor.
        /// </summary>
        public int CoordinateMultiplicationFactor { get; set; }
        /// <summary>
        /// SOMF: stored soundings are depths times this factor.
        /// </summary>
        public int SoundingMultiplicationFactor3D { get; set; }
        public string Comment { get; set; }
        #endregion

        #region Class Methods
        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                fieldEncoder.AddB11((byte)RecordName.DataSetGeographicReference);
                fieldEncoder.AddB14(RecordIdentificationNumber);
                fieldEncoder.AddB11((byte)HorizontalDatum);
                fieldEncoder.AddB11((byte)VerticalDatum);
                fieldEncoder.AddB11((byte)SoundingDatum);
                // The uint casts on scale and the factors wrap negative values to large unsigned
                // numbers.
                fieldEncoder.AddB14((uint)CompilationScale);
                fieldEncoder.AddB11((byte)UnitsOfDepth);
                fieldEncoder.AddB11((byte)UnitsOfHeight);
                fieldEncoder.AddB11((byte)UnitsOfPositionalAccuracy);
                fieldEncoder.AddB11((byte)CoordinateUnits);
                fieldEncoder.AddB14((uint)CoordinateMultiplicationFactor);
                fieldEncoder.AddB14((uint)SoundingMultiplicationFactor3D);
                // The comment is the only variable-length subfield and comes last.
                fieldEncoder.AddVariableISO8859String(Comment);
                return fieldEncoder.ToField(FieldTag.DSPM.ToString());
            }
        }
        #endregion
    }
}
