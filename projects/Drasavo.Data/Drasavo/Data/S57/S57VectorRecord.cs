using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using System.Collections.Generic;

namespace Drasavo.Data.S57
{
	/// <summary>
    /// IHO S-57 Vector Record material
	/// </summary>
	public class S57VectorRecord : S57RecordBase, IVectorRecord
	{
		#region Constructors

		/// <summary>
		/// Decode
		/// </summary>
		public S57VectorRecord(S57VectorRecordIdentifierField vridFileld)
		{
			// Control fields start null and all lists empty; the decoder fills them afterwards.
			this.vridField = vridFileld;
			this.vectorPointers = new List<VectorPointer>();
			this.coords2d = new List<IHOPoint2>();
			this.coords3d = new List<IHOPoint3>();
		}

		/// <summary>
		/// Encode
		/// </summary>
		public S57VectorRecord(RecordName recordName, uint identifier)
		{
			this.vridField = new S57VectorRecordIdentifierField(new S57BinaryIdentifier(recordName, identifier));
			this.vectorPointers = new List<VectorPointer>();
			this.coords2d = new List<IHOPoint2>();
			this.coords3d = new List<IHOPoint3>();
		}
		#endregion

		#region IVectorRecord Methods

		public IVectorRecordId RecordId
		{
			get { return this.vridField; }
		}

		public UpdateInstruction RecordUpdateInstruction
		{
			get { return this.vridField.RecordUpdateInstruction; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Parsed Vector Record Identifier
		/// </summary>
		S57VectorRecordIdentifierField vridField;
		public S57VectorRecordIdentifierField VectorRecordIdentificationField
		{
			get
			{
				return this.vridField;
			}
			set
			{
				vridField = value;
			}
		}

		/// <summary>
		/// Parsed Vector Record Pointer control
		/// </summary>
		S57RecordControlField pointerControlField;
		public S57RecordControlField VectorPointerControlField
		{
			get
			{
				return this.pointerControlField;
			}
			set
			{
				pointerControlField = value;
			}
		}

		public IPointerRecordControl VectorPointerControl
		{
			get { return this.VectorPointerControlField; }
		}

		/// <summary>
		/// VRPT Vector Record Pointer Field and VTPR3 Convienince Masked Vector Record Pointer Field, 
		/// taken together for complete Feature to Spatial, stored as VectorPointer instances
		/// </summary>
		List<VectorPointer> vectorPointers;
		public IEnumerable<VectorPointer> VectorPointers
		{
			get
			{
				return vectorPointers;
			}
		}

		#region IVectorRecord Methods

		/// <summary>
		/// Each identifier part is copied separately because the identifier key is not recomputed
		/// from name and number.
		/// </summary>
		public void UpdateRecordId(IVectorRecordId recordId)
		{
			this.vridField.Identifier.RecordName = recordId.RecordName;
			this.vridField.Identifier.RecordIdentificationNumber = recordId.RecordIdentificationNumber;
			this.vridField.Identifier.RecordIdentifier = recordId.RecordIdentifier;
		    this.vridField.RecordVersion = recordId.RecordVersion;
		    this.vridField.RecordUpdateInstruction = recordId.RecordUpdateInstruction;
		}

		public void AddVectorPointers(IEnumerable<VectorPointer> pointers)
		{
			this.vectorPointers.AddRange(pointers);
		}

		public void UpdateVectorPointers(IPointerRecordControl recordControl, IEnumerable<VectorPointer> pointers)
		{
			// Applies the update control to the pointer list, so the control's index and count
			// must refer to positions in this list.
			this.vectorPointers.UpdatePointers(recordControl, pointers);
		}

		#endregion

		/// <summary>
		/// Parsed Spatial reference control field
		/// </summary>
		public IPointerRecordControl CoordinatePointerControl
		{
			get { return this.CoordinateControlField; }
		}

		/// <summary>
		/// Parsed Spatial reference control field
		/// </summary>
		S57RecordControlField coordControlField;
		public S57RecordControlField CoordinateControlField
		{
			get
			{
				return coordControlField;
			}
			set
			{
				coordControlField = value;
			}
		}

		/// <summary>
		/// Compiled coordinate tables
		/// </summary>
		List<IHOPoint2> coords2d;
		public IEnumerable<IHOPoint2> Coordinates2D
		{
			get
			{
				return coords2d;
			}
		}

		/// <summary>
		/// Compiled coordinate tables
		/// </summary>
		public void AddCoordinates2D(S57CoordinateField2D coordField)
		{
			this.coords2d.AddRange(coordField.Points);
		}

		/// <summary>
		/// Updates from another record
		/// </summary>
		public void UpdateCoordinates2D(IPointerRecordControl recordControl, IEnumerable<IHOPoint2> coordinates)
		{
			this.coords2d.UpdatePointers(recordControl, coordinates);
		}

		/// <summary>
		/// Compiled coordinate tables
		/// </summary>
		List<IHOPoint3> coords3d;
		public IEnumerable<IHOPoint3> Coordinates3D
		{
			get
			{
				return coords3d;
			}
		}

		/// <summary>
		/// Adds elements to the coordinate collection
		/// </summary>
		public void AddCoordinates3D(S57CoordinateField3D coordField)
		{
			this.coords3d.AddRange(coordField.Points);
		}

		/// <summary>
		/// Updates from another record
		/// </summary>
		public void UpdateCoordinates3D(IPointerRecordControl recordControl, IEnumerable<IHOPoint3> coordinates)
		{
			this.coords3d.UpdatePointers(recordControl, coordinates);
		}

		#endregion

		/// <summary>
		/// Returns the logical record
		/// </summary>
		public IEC8211LogicalRecord GetRecord(int index, LexicalLevel attributeCharset)
		{
			var record = new IEC8211LogicalRecord();

			// RCV
			var rcv = new ISO8211IdentifierField((ushort)index, true);
			record.FieldAreas.Add(rcv.EncodeField());

			// VRID
			record.FieldAreas.Add(this.vridField.EncodeField());

			// ATTV
			if (this.attributes.Count > 0)
			{
				var attv = new S57AttributeField(FieldTag.ATTV, this.attributes, attributeCharset);
				record.FieldAreas.Add(attv.EncodeField());
			}

			// VRPC
			if (this.pointerControlField != null)
			{
				record.FieldAreas.Add(this.pointerControlField.EncodeField());
			}

			if (this.vectorPointers.Count > 0)
			{
				// VRPT
				var pointers = new S57VectorRecordPointerField(this.vectorPointers);
				record.FieldAreas.Add(pointers.EncodeField());
			}

			if (this.coordControlField != null)
			{
				// SGCC
				record.FieldAreas.Add(this.coordControlField.EncodeField());
			}

			if (this.coords2d.Count > 0)
			{
				// SG2D
				var coordField = new S57CoordinateField2D(this.coords2d);
				record.FieldAreas.Add(coordField.EncodeField());
			}

			if (this.coords3d.Count > 0)
			{
				// SG3D
				var coordField = new S57CoordinateField3D(this.coords3d);
				record.FieldAreas.Add(coordField.EncodeField());
			}
			return record;
		}
	}
}
