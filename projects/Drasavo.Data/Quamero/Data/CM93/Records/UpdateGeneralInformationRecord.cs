/*
 * Holds the general-information header of an update: version, its own FileStamp and a second
 * BaseFileStamp, an identification field and source details.
 */
using System;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Fields;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Quamero.Data.CM93.Records
{
    public class UpdateGeneralInformationRecord
    {
        /// <summary>
        /// Unlike the data-set record, rcid has no default; the ID otherwise matches, with
        /// DataSetGeneralInformation and 0x01.
        /// </summary>
        public UpdateGeneralInformationRecord(uint rcid)
        {
            RecordDetails = new VectorRecordID(RecordName.DataSetGeneralInformation, rcid, 0, 0, UpdateInstruction.Insert, 0x01);
        }
        public VectorRecordID RecordDetails { get; set; }

        public byte Version { get; set; }

        public byte SubVersion { get; set; }

        public uint FileStamp { get; set; }
        public uint BaseFileStamp { get; set; }

        public DataSetIdentificationField DataSetIdentification { get; set; } = new DataSetIdentificationField();

        // zero-filled
        public byte SourceType { get; set; }
        public ushort SourceProducingAgency { get; set; }
        public string SourceId { get; set; }
    }
}
