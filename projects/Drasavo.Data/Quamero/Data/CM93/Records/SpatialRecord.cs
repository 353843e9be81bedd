/*
 * Shared base for node, edge, arc and 3D records: it holds the record ID, attributes keyed by
 * label, vector pointers and the controls from the last vector and coordinate updates, and exposes
 * them through read-only views. Subclasses add coordinates and their own MakePointers.
 */
using System.Collections.Generic;
using Quamero.Data.CM93.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.CM93.Records
{
    public class SpatialRecord
    {
        public Dictionary<int, IHOAttrValue> AttributeSet { get; set; } = new Dictionary<int, IHOAttrValue>();

        /// <summary>
        /// Kept apart from the instruction inside RecordDetails; both start as Insert.
        /// </summary>
        public UpdateInstruction RecordUpdateInstruction { get; set; } = UpdateInstruction.Insert;

        public List<VectorPointer> VectorPointerSet { get; set; } = new List<VectorPointer>();

        public SpatialRecord(EntityId entity, RecordName recordName, uint rcid)
        {
            // The entity kind is cast to a byte and passed as the last ID argument, which is how
            // the subclasses differ in their IDs.
            RecordDetails = new VectorRecordID(recordName, rcid, 0, 0, UpdateInstruction.Insert, (byte)entity);
        }

        public VectorRecordID RecordDetails { get; set; }

        public IVectorRecordId RecordId => RecordDetails;

        public IEnumerable<IHOAttrValue> Attributes => AttributeSet.Values;

        public PointerRecordControl VectorControl { get; set; }
        public IPointerRecordControl VectorPointerControl => VectorControl;

        public PointerRecordControl CoordinateControl { get; set; }
        public IPointerRecordControl CoordinatePointerControl => CoordinateControl;

        public IEnumerable<VectorPointer> VectorPointers => VectorPointerSet;

        public void UpdateRecordId(IVectorRecordId recordIdentification)
        {
            RecordDetails.UpdateFrom(recordIdentification);
        }

        public void UpdateAttributes(IEnumerable<IHOAttrValue> updates)
        {
            AttributeSet.Merge(updates);
        }

        public void UpdateVectorPointers(IPointerRecordControl recordControl, IEnumerable<VectorPointer> vectorPointers)
        {
            // Replaces VectorControl with a control built from the incoming one, then applies the
            // changes to VectorPointerSet.
            VectorControl = new PointerRecordControl(recordControl);
            VectorPointerSet.UpdatePointers(recordControl, vectorPointers);
        }
    }
}
