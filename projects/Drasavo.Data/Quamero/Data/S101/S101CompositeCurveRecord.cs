/*
 * Holds one composite curve record: the CCID field given at construction, plus a list of CUCO
 * entries that starts empty and is filled after the record is created.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Quamero.Data.S101
{
    /// <summary>
    /// A composite curve record: CCID and its curve components (CUCO).
    /// </summary>
    [DebuggerDisplay("Composite Curve Record")]
    public class S101CompositeCurveRecord : S101InformationAssociationRecord
    {
        private S101CompositeCurveIdentifierField idField;

        public S101CompositeCurveRecord(S101CompositeCurveIdentifierField idField)
        {
            this.idField = idField;
        }

        public S101CompositeCurveIdentifierField Identifier { get { return idField; } }

        /// <summary>
        /// The property has no setter, so callers add to this list rather than replace it; it stays
        /// empty if no CUCO entry is added.
        /// </summary>
        public List<S101CurveComponentField> CurveComponentFields { get; } = new List<S101CurveComponentField>();
    }
}
