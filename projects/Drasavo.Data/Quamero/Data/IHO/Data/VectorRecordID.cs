/*
 * Identifies a vector record by record name, identification number, version, update instruction
 * and a 64-bit record identifier. The main constructor derives the identifier from a source id,
 * the record name and the number when none is supplied. The copy constructor and UpdateFrom copy
 * another record's values into this one, so an existing instance can be refreshed in place.
 */
using Quamero.Data.IHO.Model;

namespace Quamero.Data.IHO.Data {
    /// <summary>
    /// ID of an IHO vector record: Node, Edge or Connected Node
    /// </summary>
    public class VectorRecordID : IVectorRecordId {
        public VectorRecordID(RecordName rcnm, uint rcid, ushort rver = 0, ulong recordId = 0, UpdateInstruction updateInstruction = UpdateInstruction.Insert, byte sourceId = 0) {
            RecordName = rcnm;
            RecordIdentificationNumber = rcid;
            RecordVersion = rver;
            RecordUpdateInstruction = updateInstruction;
            // Assigned last because DefaultIdentifier reads RecordName and
            // RecordIdentificationNumber, which must already be set; zero means no identifier was
            // passed.
            RecordIdentifier = recordId == 0 ? DefaultIdentifier(sourceId) : recordId;
        }

        public VectorRecordID(IVectorRecordId recordId) {
            UpdateFrom(recordId);
        }

        /// <summary>
        /// Copies name, number, version and identifier, but not the update instruction. After the
        /// copy constructor, RecordUpdateInstruction therefore keeps its type's default value
        /// rather than the source's.
        /// </summary>
        public void UpdateFrom(IVectorRecordId recordId) {
            RecordName = recordId.RecordName;
            RecordIdentificationNumber = recordId.RecordIdentificationNumber;
            RecordVersion = recordId.RecordVersion;
            RecordIdentifier = recordId.RecordIdentifier;
        }

        public RecordName RecordName { get; set; }
        public uint RecordIdentificationNumber { get; set; }
        public ulong RecordIdentifier { get; set; }
        public int RecordVersion { get; set; }
        public UpdateInstruction RecordUpdateInstruction { get; set; }

        /// <summary>
        /// Default Identifier
        /// S-101 FRID must have UUID for sourceId = 0
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        private ulong DefaultIdentifier(byte sourceId) {
            // Source id fills bits 56-63, the low byte of the record name bits 48-55 and the
            // number bits 0-31. For example, source 1, name value 110 and number 5 give
            // 0x016E000000000005.
            return ((ulong)sourceId) << 56 | ((ulong)(byte)RecordName) << 48 | RecordIdentificationNumber;
        }
    }
}
