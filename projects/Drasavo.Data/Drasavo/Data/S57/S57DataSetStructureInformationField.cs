/*
 * Maps the DSSI field both ways. It holds the data structure code, the lexical levels of ATTF and
 * NATF text, and eight record counts, read and written as three B11 values then eight B14 values
 * in a fixed order. S57Decoder reads the lexical levels from the DSSI decoded in an earlier
 * logical record and uses them to read attribute text in later records. CloneZeroed copies the
 * structure and levels but not the counts.
 */
using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// DSSI field (3b11,8b14): topology, the lexical levels of ATTF and NATF text, and the record
    /// counts of the data set.
    /// </summary>
    public class S57DataSetStructureInformationField : S57BaseField
    {
        #region Constructors
        public S57DataSetStructureInformationField()
        {
            // The eight counts are not set and stay 0 until a caller fills them in.
            DataStructure = 2;
            LexicalLevelATTF = LexicalLevel.ASCII;
            LexicalLevelNATF = LexicalLevel.ISO8859;
        }

        /// <summary>
        /// Decode
        /// </summary>
        public S57DataSetStructureInformationField(FieldArea fieldArea)
        {
            int offset = 0;
            // Unlike DSID and DSPM, this field has no record-name or record-ID prefix and starts
            // with the structure byte.
            DataStructure = fieldArea.GetB11(ref offset);
            LexicalLevelATTF = (LexicalLevel)fieldArea.GetB11(ref offset);
            LexicalLevelNATF = (LexicalLevel)fieldArea.GetB11(ref offset);
            // The counts are taken as stored and are not checked against the records actually
            // present.
            NumberOfMetaRecords = fieldArea.GetB14(ref offset);
            NumberOfCartographicRecords = fieldArea.GetB14(ref offset);
            NumberOfGeoRecords = fieldArea.GetB14(ref offset);
            NumberOfCollectionRecords = fieldArea.GetB14(ref offset);
            NumberOfIsolatedNodes = fieldArea.GetB14(ref offset);
            NumberOfConnectedNodes = fieldArea.GetB14(ref offset);
            NumberOfEdges = fieldArea.GetB14(ref offset);
            NumberOfFaces = fieldArea.GetB14(ref offset);
        }
        #endregion

        #region Class Properties
        public int DataStructure { get; set; }
        public LexicalLevel LexicalLevelATTF { get; set; }
        public LexicalLevel LexicalLevelNATF { get; set; }
        public uint NumberOfMetaRecords { get; set; }
        public uint NumberOfCartographicRecords { get; set; }
        public uint NumberOfGeoRecords { get; set; }
        public uint NumberOfCollectionRecords { get; set; }
        public uint NumberOfIsolatedNodes { get; set; }
        public uint NumberOfConnectedNodes { get; set; }
        public uint NumberOfEdges { get; set; }
        public uint NumberOfFaces { get; set; }
        #endregion

        #region Class Methods
        /// <summary>
        /// Same structure and lexical levels, all record counts zero.
        /// </summary>
        public S57DataSetStructureInformationField CloneZeroed()
        {
            // Starts from the default constructor and then overwrites the structure and both
            // levels. All eight counts are left at 0 for the caller to fill in.
            return new S57DataSetStructureInformationField()
            {
                DataStructure = DataStructure,
                LexicalLevelATTF = LexicalLevelATTF,
                LexicalLevelNATF = LexicalLevelNATF
            };
        }

        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                // The byte casts keep only the low eight bits of DataStructure.
                fieldEncoder.AddB11((byte)DataStructure);
                fieldEncoder.AddB11((byte)LexicalLevelATTF);
                fieldEncoder.AddB11((byte)LexicalLevelNATF);
                fieldEncoder.AddB14(NumberOfMetaRecords);
                fieldEncoder.AddB14(NumberOfCartographicRecords);
                fieldEncoder.AddB14(NumberOfGeoRecords);
                fieldEncoder.AddB14(NumberOfCollectionRecords);
                fieldEncoder.AddB14(NumberOfIsolatedNodes);
                fieldEncoder.AddB14(NumberOfConnectedNodes);
                fieldEncoder.AddB14(NumberOfEdges);
                fieldEncoder.AddB14(NumberOfFaces);
                return fieldEncoder.ToField(FieldTag.DSSI.ToString());
            }
        }
        #endregion
    }
}
