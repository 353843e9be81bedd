using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// S-101 information record with information association fields
    /// </summary>
    public class S101InformationRecord
    {
        /// <summary>
        /// Gets The Information Association Fields
        /// </summary>
        public List<S101InformationAssociationField> InformationFields = new List<S101InformationAssociationField>();
    }
}
