/*
 * Parses a feature association field: a reference to another record, followed by an association
 * code, a role code and an update instruction.
 */
namespace Quamero.Data.S101
{
    public class S101FeatureAssociationField : S101ReferenceRecordBaseIdentificationField
    {
        private int ascd;
        private int rlcd;
        private RecordUpdateInstruction faui;

        /// <summary>
        /// The base reads the referenced record's name and number from the start of the field; the
        /// three values here are then read in order from the inherited offset.
        /// </summary>
        public S101FeatureAssociationField(S101FieldArea fieldArea) : base(new S101BinaryReferenceRecordIdentifier(fieldArea,0))
        {
            ascd = fieldArea.GetB12(ref offset);
            rlcd = fieldArea.GetB12(ref offset);
            faui = (RecordUpdateInstruction)fieldArea.GetB11(ref offset);
        }

        public int AssociationCode { get { return ascd; } }
        public int RoleCode { get { return rlcd; } }
        public RecordUpdateInstruction RecordUpdateInstruction { get { return faui; } }
    }
}
