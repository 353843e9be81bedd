/*
 * Reads a point record identifier field: the base class parses the record identifier from the
 * field area, then the constructor reads the record version and update instruction from the
 * inherited offset. RVER and RUIN return the same values as RecordVersion and
 * RecordUpdateInstruction.
 */
using System;
using System.Diagnostics;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Point Record Identifier Field
    /// </summary>
    [DebuggerDisplay("RecordIdentifier={RecordIdentifer},RVER={RecordVersion},RUIN={RecordUpdateInstruction}")]
    public class S101PointRecordIdentifierField : S101BaseRecordIdentificationField
    {
        private int rver;
        private RecordUpdateInstruction ruin;

        public S101PointRecordIdentifierField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            // rver must be read before ruin: each call advances offset by ref, so swapping the two
            // lines would read each value from the other's bytes.
            rver = fieldArea.GetB12(ref offset);
            ruin = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
        }

        /// <summary>
        /// record version
        /// </summary>
        public int RecordVersion { get { return rver; } }

        /// <summary>
        /// (record) update instruction
        /// </summary>
        public RecordUpdateInstruction RecordUpdateInstruction { get { return ruin; } }
        /// <summary>
        /// Record Version
        /// </summary>
        public int RVER { get { return RecordVersion; } }
        /// <summary>
        /// update instruction
        /// </summary>
        public RecordUpdateInstruction RUIN { get { return RecordUpdateInstruction; } }
    }
}
