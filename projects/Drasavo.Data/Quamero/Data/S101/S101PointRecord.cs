/*
 * Holds one point record: the identifier field given at construction, which has no setter, plus a
 * 2D and a 3D point, each set independently by callers, and the inherited information association
 * fields.
 */
using System.Diagnostics;

namespace Quamero.Data.S101
{
    [DebuggerDisplay("Point Record")]
    public class S101PointRecord : S101InformationAssociationRecord
    {
        private S101PointRecordIdentifierField idField;
        private S101Point2 point;
        private S101Point3 point3;

        public S101PointRecord(S101PointRecordIdentifierField idField)
        {
            this.idField = idField;
        }

        public S101Point2 Point
        {
            get { return point; }
            set { point = value; }
        }
        public S101Point3 Point3D
        {
            get { return point3; }
            set { point3 = value; }
        }
        public S101PointRecordIdentifierField Identifier
        {
            get { return idField; }
        }
    }
}
