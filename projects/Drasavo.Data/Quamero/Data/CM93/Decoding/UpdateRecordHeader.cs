/*
 * Holds the fields read from an update record's header: length, record type, S-57 name and id, an
 * implicit id, version and update instruction. It has no logic.
 */
using Quamero.Data.IHO;
using System;

namespace Quamero.Data.CM93.Decoding
{
    class UpdateRecordHeader
    {
        public uint RecordLength { get; set; }
        public UpdateRecordType RecordType { get; set; }
        public RecordName S57Name { get; set; }
        public uint S57Id { get; set; }
        public int ImplicitId { get; set; }
        public ushort Version { get; set; }
        public UpdateInstruction UpdateInstruction { get; set; }
    }
}
