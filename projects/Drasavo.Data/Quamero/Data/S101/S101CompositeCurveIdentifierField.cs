using System.Diagnostics;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Composite Curve Record Identifier Field (CCID): record name and number, then RVER (b12) and RUIN (b11).
    /// </summary>
    [DebuggerDisplay("RecordIdentifier={RecordIdentifier},RVER={RecordVersion},RUIN={RecordUpdateInstruction}")]
    public class S101CompositeCurveIdentifierField : S101BaseRecordIdentificationField
    {
        private int rver;
        private RecordUpdateInstruction ruin;

        public S101CompositeCurveIdentifierField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            rver = fieldArea.GetB12(ref offset);
            ruin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
        }

        public int RecordVersion { get { return rver; } }

        public RecordUpdateInstruction RecordUpdateInstruction { get { return ruin; } }
    }
}
