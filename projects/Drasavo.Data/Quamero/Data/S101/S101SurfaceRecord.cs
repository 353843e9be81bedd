/*
 * Holds one surface record: the identifier field fixed at construction, plus a ring association
 * list that starts empty and is filled by callers through RingAssoications, and the inherited
 * information association fields.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Quamero.Data.S101
{
	[DebuggerDisplay("Face Record")]
	public class S101SurfaceRecord : S101InformationAssociationRecord
	{
		private S101SurfaceRecordIdentifier idField;
		private List<S101RingAssociationField> spaList;
		public S101SurfaceRecord(S101SurfaceRecordIdentifier idField)
		{
			this.idField = idField;
			spaList = new List<S101RingAssociationField>();
		}

		/// <summary>
		/// Record Identifier Field
		/// </summary>
		public S101SurfaceRecordIdentifier Identifier { get { return idField; } }

		/// <summary>
		/// Areal (Ring) Association Fields
		/// </summary>
		public List<S101RingAssociationField> RingAssoications { get { return spaList; } }
	}
}
