/*
 * Holds one multi-point record: the identifier field given at construction, which has no setter,
 * plus 2D and 3D coordinate arrays set later by callers, and the inherited information association
 * fields.
 */
namespace Quamero.Data.S101
{
	public class S101MultiPointRecord : S101InformationAssociationRecord
	{
		/// <summary>
		/// Both arrays stay null until assigned.
		/// </summary>
		private S101Point3[] points3d;
		private S101Point2[] points2d;
        private S101MultiPointRecordIdentifierField idField;

        public S101MultiPointRecord(S101MultiPointRecordIdentifierField idField)
        {
            this.idField = idField;
        }

        public S101Point3[] Points3D
        {
            get { return points3d; }
            set { points3d = value; }
        }

        public S101Point2[] Points2D
        {
            get { return points2d; }
            set { points2d = value; }
        }

        public S101MultiPointRecordIdentifierField Identifier
        {
            get { return idField; }
        }
    }
}
