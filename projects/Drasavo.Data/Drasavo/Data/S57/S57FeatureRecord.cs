/*
 * Holds one S-57 feature record in memory and turns it into an ISO 8211 logical record. The record
 * identifier, object identifier, national attributes and the two pointer lists with their optional
 * control fields are filled through constructors, setters and the Add methods. GetRecord then
 * emits them as fields in a fixed order. The Update methods hand incoming identifier, attribute
 * and pointer changes to the stored state.
 */
using System.Collections.Generic;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using Quamero.Data.IHO.Tools;

namespace Drasavo.Data.S57
{
    public class S57FeatureRecord : S57RecordBase, IFeatureRecord
    {
        S57FeatureRecordIdentifierField fridField;
        S57FeatureRecordObjectIdentifierField foidField;
        /// <summary>
        /// Keyed by attribute label, so each label is held at most once.
        /// </summary>
        Dictionary<int, IHOAttrValue> natfAttributes;
        /// <summary>
        /// Both pointer control fields stay null until assigned or until an update creates them.
        /// GetRecord writes each one only when it is set.
        /// </summary>
        S57RecordControlField featurePointerControl;
        List<FeaturePointer> featurePointers;
        S57RecordControlField spatialPointerControl;
        List<SpatialPointer> spatialPointers;

        public S57FeatureRecord(S57FeatureRecordIdentifierField fridField)
        {
            this.fridField = fridField;
            natfAttributes = new Dictionary<int, IHOAttrValue>();
            featurePointers = new List<FeaturePointer>();
            spatialPointers = new List<SpatialPointer>();
        }

        /// <summary>
        /// Neither constructor sets the object identifier field. ObjectIdentifierField must
        /// therefore be assigned before GetRecord or ToString is called.
        /// </summary>
        public S57FeatureRecord(uint identifier)
        {
            fridField = new S57FeatureRecordIdentifierField(identifier);
            natfAttributes = new Dictionary<int, IHOAttrValue>();
            featurePointers = new List<FeaturePointer>();
            spatialPointers = new List<SpatialPointer>();
        }

        public IObjectIdentification ObjectId => foidField;
        public IFeatureRecordId RecordId => fridField;
        public IEnumerable<FeaturePointer> FeaturePointers => featurePointers;
        public IEnumerable<SpatialPointer> SpatialPointers => spatialPointers;
        public int AddedByUpdateNumber { get; set; }
        public IPointerRecordControl FeaturePointerControl => FeaturePointerControlField;
        public IPointerRecordControl SpatialPointerControl => SpatialPointerControlField;

        public S57FeatureRecordIdentifierField RecordIdentificationField
        {
            get => fridField;
            set => fridField = value;
        }

        public S57FeatureRecordObjectIdentifierField ObjectIdentifierField
        {
            get => foidField;
            set => foidField = value;
        }

        public IEnumerable<IHOAttrValue> NationalAttributes => natfAttributes.Values;

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a label already present, whether it came
        /// from an earlier call or earlier in the same sequence.
        /// </summary>
        public void AddNationalAttributes(IEnumerable<IHOAttrValue> attributes)
        {
            foreach (var attribute in attributes)
                natfAttributes.Add(attribute.Label, attribute);
        }

        public void UpdateNationalAttributes(IEnumerable<IHOAttrValue> attributes)
        {
            natfAttributes.Merge(attributes);
        }

        public S57RecordControlField FeaturePointerControlField
        {
            get => featurePointerControl;
            set => featurePointerControl = value;
        }

        public void AddFeaturePointers(IEnumerable<FeaturePointer> pointers)
        {
            featurePointers.AddRange(pointers);
        }

        public S57RecordControlField SpatialPointerControlField
        {
            get => spatialPointerControl;
            set => spatialPointerControl = value;
        }

        public void AddSpatialPointers(IEnumerable<SpatialPointer> pointers)
        {
            spatialPointers.AddRange(pointers);
        }

        /// <summary>
        /// Fields go in the order identifier, FRID, FOID, ATTF, NATF, FFPC, FFPT, FSPC, FSPT, and
        /// each optional field is skipped when empty or null. The index is cast to ushort, so
        /// values above 65535 wrap.
        /// </summary>
        public IEC8211LogicalRecord GetRecord(int index, LexicalLevel attfCharset, LexicalLevel natfCharset)
        {
            var iec8211 = new IEC8211LogicalRecord();
            var s57Identifier = new ISO8211IdentifierField((ushort)index, true);
            iec8211.FieldAreas.Add(s57Identifier.EncodeField());
            iec8211.FieldAreas.Add(fridField.EncodeField());
            iec8211.FieldAreas.Add(foidField.EncodeField());
            // ATTF is built from the attribute collection inherited by this class, using the
            // lexical level the caller passes for ATTF.
            if (attributes.Count > 0)
            {
                var s57Attrs = new S57AttributeField(global::Quamero.Data.IHO.FieldTag.ATTF, attributes, attfCharset);
                iec8211.FieldAreas.Add(s57Attrs.EncodeField());
            }

            if (natfAttributes.Count > 0)
            {
                var nAttrs = new S57AttributeField(FieldTag.NATF, natfAttributes, natfCharset);
                iec8211.FieldAreas.Add(nAttrs.EncodeField());
            }

            if (featurePointerControl != null)
            {
                iec8211.FieldAreas.Add(featurePointerControl.EncodeField());
            }

            if (featurePointers.Count > 0)
            {
                var featurePointerField = new S57FeatureRecordFeatureObjectPointer(featurePointers);
                iec8211.FieldAreas.Add(featurePointerField.EncodeField());
            }

            if (spatialPointerControl != null)
            {
                iec8211.FieldAreas.Add(spatialPointerControl.EncodeField());
            }

            if (spatialPointers.Count > 0)
            {
                var spatialPointerField = new S57FeatureRecordSpatialRecordPointer(spatialPointers);
                iec8211.FieldAreas.Add(spatialPointerField.EncodeField());
            }

            return iec8211;
        }

        public override string ToString()
        {
            return ObjectIdentifierField.ToString();
        }

        /// <summary>
        /// Copies version, instruction, primitive and label, and then the group. Because the
        /// ObjectLabel setter recomputes Group, assigning Group last keeps the incoming group
        /// value.
        /// </summary>
        public void UpdateRecordId(IFeatureRecordId recordIdentification)
        {
            fridField.RecordVersion = recordIdentification.RecordVersion;
            fridField.RecordUpdateInstruction = recordIdentification.RecordUpdateInstruction;
            fridField.ObjectGeometricPrimitive = recordIdentification.ObjectGeometricPrimitive;
            fridField.ObjectLabel = recordIdentification.ObjectLabel;
            fridField.Group = recordIdentification.FeatureGroup;
        }

        /// <summary>
        /// A missing FFPC control is first created as an INSERT control with zero values, so the
        /// incoming control can be copied into it. The stored pointer list is then updated with
        /// that stored control.
        /// </summary>
        public void UpdateFeaturePointers(IPointerRecordControl recordControl, IEnumerable<FeaturePointer> pointers)
        {
            if (featurePointerControl == null)
                featurePointerControl = new S57RecordControlField(FieldTag.FFPC, UpdateInstruction.INSERT, 0, 0);
            featurePointerControl.UpdateFrom(recordControl);
            featurePointers.UpdatePointers(featurePointerControl, pointers);
        }

        /// <summary>
        /// Ensures an FSPC control exists, using the same INSERT default, and copies the incoming
        /// control into it. The spatial pointers are then updated with the incoming control.
        /// </summary>
        public void UpdateSpatialPointers(IPointerRecordControl recordControl, IEnumerable<SpatialPointer> pointers)
        {
            if (spatialPointerControl == null)
                spatialPointerControl = new S57RecordControlField(FieldTag.FSPC, UpdateInstruction.INSERT, 0, 0);
            spatialPointerControl.UpdateFrom(recordControl);
            spatialPointers.UpdatePointers(recordControl, pointers);
        }
    }
}
