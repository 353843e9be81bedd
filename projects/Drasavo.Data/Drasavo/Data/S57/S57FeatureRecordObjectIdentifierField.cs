/*
 * Represents the FOID field, which holds producing agency, feature identification number and
 * subdivision, encoded as 2 + 4 + 2 = 8 bytes. It also keeps those 8 bytes as one 64-bit object
 * identifier, read back from the encoded field whenever it is built from bytes or from values.
 */
using System;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.S57
{
    public class S57FeatureRecordObjectIdentifierField : S57BaseField, IObjectIdentification
    {
        ushort iAGEN;
        uint iFIDN;
        ushort iFIDS;

        /// <summary>
        /// Set only at construction or through ObjectIdentifier. The three part setters leave it
        /// unchanged.
        /// </summary>
        ulong objectIdentifier;

        /// <summary>
        /// Leaves all three parts and the combined identifier at zero.
        /// </summary>
        public S57FeatureRecordObjectIdentifierField()
        { }

        public S57FeatureRecordObjectIdentifierField(FieldArea fieldArea)
        {
            var n = 0;
            iAGEN = fieldArea.GetB12(ref n);
            iFIDN = fieldArea.GetB14(ref n);
            iFIDS = fieldArea.GetB12(ref n);
            // Reads the same 8 bytes again from offset 0 as a single value. This is the 8-byte
            // read the feature pointer field uses for its long names.
            objectIdentifier = fieldArea.GetObjectIdentifier(0, 8);
        }

        public S57FeatureRecordObjectIdentifierField(int agency = 0, uint identifierNumber = 0, int identifierSubdivision = 0)
        {
            iAGEN = (ushort)agency;
            iFIDN = identifierNumber;
            iFIDS = (ushort)identifierSubdivision;
            // The field is encoded here only to derive the combined identifier from the new
            // values.
            var fieldArea = EncodeField();
            objectIdentifier = fieldArea.GetObjectIdentifier(0, 8);
        }

        public S57FeatureRecordObjectIdentifierField Clone()
        {
            return new S57FeatureRecordObjectIdentifierField(iAGEN, iFIDN, iFIDS);
        }

        public ushort ProducingAgency
        {
            get => iAGEN;
            set => iAGEN = value;
        }

        public uint FeatureIdentificationNumber
        {
            get => iFIDN;
            set => iFIDN = value;
        }

        public ushort FeatureIdentificationSubdivision
        {
            get => iFIDS;
            set => iFIDS = value;
        }

        public ulong ObjectIdentifier
        {
            get => objectIdentifier;
            set => objectIdentifier = value;
        }

        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                fieldEncoder.AddB12(iAGEN);
                fieldEncoder.AddB14(iFIDN);
                fieldEncoder.AddB12(iFIDS);
                return fieldEncoder.ToField(FieldTag.FOID.ToString(), false);
            }
        }

        public string ToCSVString()
        {
            return $"Feature Object Identifier,{ProducingAgency},{FeatureIdentificationNumber},{FeatureIdentificationSubdivision}"; ;
        }

        public override string ToString()
        {
            return $"{iAGEN} {iFIDN} {iFIDS}";
        }
    }
}
