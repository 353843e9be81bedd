using System.Collections.Generic;
using System.Diagnostics;

namespace Quamero.Data.S101
{
    /// <summary>
    /// A curve record: CRID, its begin/end points (PTAS), segment header (SEGH) and coordinates
    /// (C2IL).
    /// </summary>
    [DebuggerDisplay("Curve Record")]
    public class S101CurveRecord : S101InformationAssociationRecord
    {
        private S101CurveRecordIdentifierField idField;

        public S101CurveRecord(S101CurveRecordIdentifierField idField)
        {
            this.idField = idField;
        }

        public S101CurveRecordIdentifierField Identifier { get { return idField; } }

        public List<S101PointAssoicationField> PointAssociations { get; } = new List<S101PointAssoicationField>();

        public S101SegmentHeaderField SegmentHeader { get; set; }

        public S101Point2[] Points { get; set; }
    }
}
