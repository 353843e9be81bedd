/*
 * Feature record identifier that adds an object label and a feature group to the vector record
 * identifier. The copying constructor and UpdateFrom let the base part run first, then take both
 * values from an IFeatureRecordId. Neither sets ObjectGeometricPrimitive. The parameter
 * constructor defaults the group to 2.
 */
using Quamero.Data.IHO.Model;

namespace Quamero.Data.IHO.Data
{
	public class FeatureRecordID : VectorRecordID, IFeatureRecordId
	{
		public FeatureRecordID(IFeatureRecordId recordId) : base(recordId)
		{
			ObjectLabel = recordId.ObjectLabel;
			FeatureGroup = recordId.FeatureGroup;
		}

		public FeatureRecordID(RecordName rcnm, uint rcid, ushort rver = 0, ulong recordId = 0, int objectLabel = 0,
			int @group = 2, UpdateInstruction updateInstruction = UpdateInstruction.Insert, byte sourceId = 0) :
			base(rcnm, rcid, rver, recordId, updateInstruction, sourceId)
		{
			ObjectLabel = objectLabel;
			FeatureGroup = group;
		}
		
		public void UpdateFrom(IFeatureRecordId recordId)
		{
			base.UpdateFrom(recordId);
			ObjectLabel = recordId.ObjectLabel;
			FeatureGroup = recordId.FeatureGroup;
		}

		public int ObjectLabel { get; set; }
		public int FeatureGroup { get; set; }
		public GeometricPrimitive ObjectGeometricPrimitive { get; set; }
	}
}
