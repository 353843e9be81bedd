/*
 * Represents the FRID field of a feature record: it decodes the field from bytes, builds it from
 * values, clones it and encodes it back. Record name and number live in the base identifier, while
 * primitive, group, object label, version and update instruction are held here. Setting the object
 * label through its property also sets the group.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using Quamero.Data.IHO.Tools;

namespace Drasavo.Data.S57
{
    public class S57FeatureRecordIdentifierField : S57BaseIdentificationField, IFeatureRecordId, IVectorRecordId
    {
        GeometricPrimitive iPRIM;
        int iGRUP;
        int iOBJL;
        int iRVER;
        UpdateInstruction iRUIN;

        public S57FeatureRecordIdentifierField(FieldArea fieldArea)
            : base(new S57BinaryIdentifier(fieldArea))
        {
            // The first 5 bytes hold RCNM and RCID, so PRIM starts at offset 5. The remaining
            // reads follow the (b11,b14,2b11,2b12,b11) layout.
            var n = 5;
            iPRIM = (GeometricPrimitive)fieldArea.GetB11(ref n);
            iGRUP = fieldArea.GetB11(ref n);
            // Assigned directly rather than through ObjectLabel, so the group read from the field
            // is kept as stored.
            iOBJL = fieldArea.GetB12(ref n);
            iRVER = fieldArea.GetB12(ref n);
            iRUIN = (UpdateInstruction)fieldArea.GetB11(ref n);
        }

        public S57FeatureRecordIdentifierField(uint encodingID,
            GeometricPrimitive primitive = GeometricPrimitive.POINT,
            int group = 1,
            int objectLabel = 1,
            int version = 1,
            UpdateInstruction instruction = UpdateInstruction.INSERT)
            : base(new S57BinaryIdentifier(RecordName.FE_Feature, encodingID))
        {
            iPRIM = primitive;
            iGRUP = group;
            // Assigned through the property after iGRUP, so the group derived from the label
            // replaces the group argument.
            ObjectLabel = objectLabel;
            iRVER = version;
            iRUIN = instruction;
        }

        public S57FeatureRecordIdentifierField Clone()
        {
            return Clone(Identifier.RecordIdentificationNumber);
        }

        public S57FeatureRecordIdentifierField Clone(uint idNumber)
        {
            return new S57FeatureRecordIdentifierField(idNumber, ObjectGeometricPrimitive, Group, ObjectLabel, RecordVersion, RecordUpdateInstruction);
        }

        public GeometricPrimitive ObjectGeometricPrimitive
        {
            get => iPRIM;
            set => iPRIM = value;
        }

        public int Group
        {
            get => iGRUP;
            set => iGRUP = value;
        }

        public int ObjectLabel
        {
            get => iOBJL;
            set
            {
                iOBJL = value;
                // Labels accepted by FeatureMeta.IsGroup1 get group 1; all other labels get group
                // 2.
                if (FeatureMeta.IsGroup1(iOBJL))
                {
                    Group = 1;
                }
                else
                {
                    Group = 2;
                }
            }
        }

        public int RecordVersion
        {
            get => iRVER;
            set => iRVER = value;
        }

        public UpdateInstruction RecordUpdateInstruction 
        {
            get => iRUIN;
            set => iRUIN = value;
        }

        public GeoObjectLabel GeoObjectLabel => (GeoObjectLabel)ObjectLabel;
        public int FeatureGroup => Group;

        /// <summary>
        /// Writes the base identifier, then the five values at the widths the decoding constructor
        /// reads. The casts truncate larger values, so an object label of 70000 is written as 4464.
        /// </summary>
        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                Identifier.EncodeToField(fieldEncoder);
                fieldEncoder.AddB11((byte)iPRIM);
                fieldEncoder.AddB11((byte)iGRUP);
                fieldEncoder.AddB12((ushort)iOBJL);
                fieldEncoder.AddB12((ushort)iRVER);
                fieldEncoder.AddB11((byte)iRUIN);
                return fieldEncoder.ToField(FieldTag.FRID.ToString());
            }
        }

        public string ToCSVString()
        {
            return $"Feature Record Identifier,{RecordIdentifier},{RecordName},{RecordIdentificationNumber},{ObjectGeometricPrimitive},{Group},{ObjectLabel},{RecordVersion},{RecordUpdateInstruction}";
        }
    }
}
