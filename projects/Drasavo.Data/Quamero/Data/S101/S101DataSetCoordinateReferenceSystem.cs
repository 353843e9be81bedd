/*
 * Groups the CSID field of a coordinate reference system record with its CRSH header fields, which
 * are added to Headers after construction.
 */
using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// The coordinate reference system record: CSID and its CRSH headers.
    /// </summary>
    public class S101DataSetCoordinateReferenceSystem
    {
        private S101CoordinateReferenceSystemRecordIdentifierField idField;

        public S101DataSetCoordinateReferenceSystem(S101CoordinateReferenceSystemRecordIdentifierField idField)
        {
            this.idField = idField;
        }

        public S101CoordinateReferenceSystemRecordIdentifierField Identifier { get { return idField; } }

        /// <summary>
        /// Entries keep the order they are added in; the list starts empty.
        /// </summary>
        public List<S101CoordinateReferenceSystemHeaderField> Headers { get; } = new List<S101CoordinateReferenceSystemHeaderField>();
    }
}
