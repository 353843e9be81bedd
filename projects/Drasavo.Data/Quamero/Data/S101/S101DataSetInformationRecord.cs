using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// An information type record: IRID, its attributes (ATTR) and associations (INAS).
    /// </summary>
    public class S101DataSetInformationRecord : S101InformationAssociationRecord
    {
        private S101InformationTypeIdentifierField idField;

        public S101DataSetInformationRecord(S101InformationTypeIdentifierField idField)
        {
            this.idField = idField;
        }

        public S101InformationTypeIdentifierField Identifier { get { return idField; } }

        public List<S101AttributeField> Attributes { get; } = new List<S101AttributeField>();
    }
}
