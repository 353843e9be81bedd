using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// S-101 dataset record with information association field as a base class class
    /// </summary>
    public class S101InformationAssociationRecord
    {
        /// <summary>
        /// Gets The Information Association Fields
        /// </summary>
        public List<S101InformationAssociationField> InformationAssociationFields = new List<S101InformationAssociationField>();
    }
}
