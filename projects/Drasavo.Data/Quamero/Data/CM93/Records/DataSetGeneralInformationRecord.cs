/*
 * Holds the general-information header of a CM93 data set as plain settable properties: format
 * version, file stamp, counts of vertices, features and pointers by kind, source and production
 * details, dates, chart identifiers and two nested field objects. Nothing here validates or
 * derives values; the only logic is the constructor that builds the record ID.
 */
using System;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Fields;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Quamero.Data.CM93.Records
{
    public class DataSetGeneralInformationRecord
    {
        /// <summary>
        /// rcid defaults to 1; the ID uses RecordName.DataSetGeneralInformation, two zero
        /// arguments, Insert and 0x01, the same values UpdateGeneralInformationRecord passes.
        /// </summary>
        public DataSetGeneralInformationRecord(uint rcid = 1u)
        {
            RecordDetails = new VectorRecordID(RecordName.DataSetGeneralInformation,rcid,0,0, UpdateInstruction.Insert, 0x01);
        }
        public VectorRecordID RecordDetails { get; set; }

        public byte Version { get; set; }

        public byte SubVersion { get; set; }

        public uint FileStamp { get; set; }

        /// <summary>
        /// These uint counters are set by whatever code fills the header; this class keeps each one
        /// independent and recomputes none of them.
        /// </summary>
        public uint EdgeVertexCount { get; set; }

        // zero-filled
        public uint ThreeDVertexCount { get; set; }

        public uint PointFeatureCount { get; set; }

        public uint LineFeatureCount { get; set; }

        public uint AreaFeatureCount { get; set; }

        public uint ThreeDFeatureCount { get; set; }
        public uint CollectionFeatureCount { get; set; }
        public uint MasterFeatureCount { get; set; }

        // Each spatial record can have either a node-to-node or circle-to-node pointer.
        public uint EdgeToNodePointerCount { get; set; }
        public uint ArcToNodePointerCount { get; set; }

        public uint PtToNodePointerCount { get; set; }
        public uint LineToEdgePointerCount { get; set; }
        public uint AreaToEdgePointerCount { get; set; }
        public uint LineToArcPointerCount { get; set; }
        public uint AreaToArcPointerCount { get; set; }
        public uint ThreeDTothreeDPointerCount { get; set; }
        public uint CollectionToIndividualPointerCount { get; set; }
        public uint MasterToIndividualPointerCount { get; set; }
        public uint FeatureObjectAttrSize { get; set; }

        // zero-filled
        public SourceType SourceType { get; set; }
        public ushort SourceProducingAgency { get; set; }
        public string SourceId { get; set; }
        public ProductionTechnique ProductionTechnique { get; set; }
        public DigitizingMode CmapDigitizingMode { get; set; }

        public bool S573Compliant { get; set; }

        public string ArchiveCode { get; set; }
        /// <summary>
        /// Nullable, so an absent date can be told apart from a real one; the same holds for the
        /// other DateTime? properties below.
        /// </summary>
        public DateTime? StatusCreationDate { get; set; }
        public ushort ReleaseNumber { get; set; }
        public byte SourceChartProjection { get; set; }

        /// <summary>
        /// Created with the object and given a private setter, so callers change its contents
        /// instead of replacing it; DataSetStructureInformation below works the same way.
        /// </summary>
        public DataSetIdentificationField DataSetIdentification { get; private set; } = new DataSetIdentificationField();

        public byte DepthAreasInformationQuality { get; set; }
        public byte SoundingsInformationQuality { get; set; }

        public ushort SourceChartDepthUnits { get; set; }
        public ushort SourceChartHeightUnits { get; set; }
        public ushort SourceChartForcehUnits { get; set; }
        public DateTime? FinalApprovalDate { get; set; }
        public DateTime? SourceChartFirstEditionDate { get; set; }
        public DateTime? SourceChartCurrentEditionDate { get; set; }
        public ushort SourceChartCurrentEditionNo { get; set; }
        public string InternationalCatalogueNo { get; set; }
        public string SourceMainChartNo { get; set; }
        public string ChartTitle { get; set; }

        public DataSetStructureInformationField DataSetStructureInformation { get; private set; } = new DataSetStructureInformationField();
    }
}
