/*
 * Models the identifier of a record and of a reference to a record: a record name, a record
 * number, and a packed 64-bit value taken from their encoded bytes. Each can be parsed from a
 * field or built from a name and number. The second route encodes the pair with FieldAreaEncoder
 * and reads the packed value back with the same GetObjectIdentifier call that parsing uses, so
 * values from both routes are produced alike. ApplyUpdate compares these packed values to match
 * records.
 */
using Drasavo.Data.S57;
using Drasavo.Data.General;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Base for a record's own identifier; Key gives the readable label that GetAllRecords uses as
    /// its dictionary key.
    /// </summary>
    public abstract class S101RecordIdentifier
    {
        protected RecordName rcnm;
        protected uint rcid;
        protected ulong recordIdentifier;
        public abstract void EncodeToField(FieldAreaEncoder fieldEncoder);
        public RecordName RecordName { get { return rcnm; } }
        /// <summary>
        /// Aliases that return the same values as the longer-named properties.
        /// </summary>
        public RecordName RCNM { get { return RecordName; } }
        public uint RecordIdentificationNumber { get { return rcid; } }
        public uint RCID { get { return RecordIdentificationNumber; } }
        /// <summary>
        /// Joins a name tag and the number, for example a feature with RCID 7 gives "FRID: 7";
        /// names with no case fall to "UnKnown" and differ only by number.
        /// </summary>
        public string Key { get {
                string recordName;
                switch (RecordName)
                {
                    case RecordName.DataSetIdentification:
                        recordName="DSID";
                        break;
                    case RecordName.CoordinateSystemReferenceIdentifier:
                        recordName = "CSID";
                        break;
                    case RecordName.Point:
                        recordName = "PRID";
                        break;
                    case RecordName.MultiPoint:
                        recordName = "MPRID";
                        break;
                    case RecordName.Curve:
                        recordName = "CRID";
                        break;
                    case RecordName.CompositeCurve:
                        recordName = "CCRID";
                        break;
                    case RecordName.Surface:
                        recordName = "SRID";
                        break;
                    case RecordName.Feature:
                        recordName = "FRID";
                        break;
                    default:
                        recordName = "UnKnown";
                        break;
                }
                return $"{recordName}: {RCID}";
            }
        }
        public ulong RecordIdentifier { get { return recordIdentifier; } }
    }
    public class S101BinaryRecordIdentifier : S101RecordIdentifier
    {
        public S101BinaryRecordIdentifier(S101FieldArea fieldArea)
        {
            // Parsing starts at byte 0 and reads the name first, then the number.
            int offset = 0;
            rcnm = (RecordName)fieldArea.GetB11(ref offset);
            rcid = fieldArea.GetB14(ref offset);
            // The packed value is read separately from the start of the field, not through the
            // offset advanced above.
            recordIdentifier = fieldArea.GetObjectIdentifier(0,5);
        }
        public S101BinaryRecordIdentifier(RecordName record, uint id)
        {
            rcnm = record;
            rcid = id;
            // Encodes name then number, the order the parsing constructor reads them, into a
            // temporary field that is disposed after the packed value has been read from it.
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                EncodeToField(fieldEncoder);
                FieldArea vridField = fieldEncoder.ToField("VRID",false);
                recordIdentifier = vridField.GetObjectIdentifier(0, 5);
            }
        }

        /// <summary>
        /// Writes the name as one byte, then the number.
        /// </summary>
        public override void EncodeToField(FieldAreaEncoder fieldEncoder)
        {
            fieldEncoder.AddB11((byte)rcnm);
            fieldEncoder.AddB14(rcid);
        }

    }

    /// <summary>
    /// Same shape as S101RecordIdentifier but describes a reference to another record and has no
    /// Key.
    /// </summary>
    public abstract class S101ReferenceRecordIdentifier
    {
        protected RecordName rrnm;
        protected uint rrid;
        protected ulong recordIdentifier;
        public abstract void EncodeToField(FieldAreaEncoder fieldEncoder);
        public RecordName Name { get { return rrnm; } }
        public uint IdentificationNumber { get { return rrid; } }
        public ulong RecordIdentifier { get { return recordIdentifier; } }
    }
    public class S101BinaryReferenceRecordIdentifier : S101ReferenceRecordIdentifier
    {
        /// <summary>
        /// index lets the reference start anywhere in the field; both the offset and the packed
        /// value start from it, so with index 10 the name is read at byte 10.
        /// </summary>
        public S101BinaryReferenceRecordIdentifier(S101FieldArea fieldArea, int index = 0)
        {
            int offset = index;
            rrnm = (RecordName)fieldArea.GetB11(ref offset);
            rrid = fieldArea.GetB14(ref offset);
            recordIdentifier = fieldArea.GetObjectIdentifier(index, 5);
        }
        /// <summary>
        /// Builds a reference from a name and number by the same encode-then-read route as
        /// S101BinaryRecordIdentifier.
        /// </summary>
        public S101BinaryReferenceRecordIdentifier(RecordName record, uint id)
        {
             rrnm = record;
            rrid = id;
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                EncodeToField(fieldEncoder);
                FieldArea vridField = fieldEncoder.ToField("VRID", false);
                recordIdentifier = vridField.GetObjectIdentifier(0, 5);
            }
        }

        public override void EncodeToField(FieldAreaEncoder fieldEncoder)
        {
            fieldEncoder.AddB11((byte)rrnm);
            fieldEncoder.AddB14(rrid);
        }
    }


}
