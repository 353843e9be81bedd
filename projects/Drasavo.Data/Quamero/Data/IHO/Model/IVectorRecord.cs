/*
 * A vector record holds its identity, an update instruction, 2D and 3D coordinates, attribute
 * values and pointers to other vectors. Identity and attributes are replaced through their own
 * update methods. Vector pointers and both coordinate lists are updated together with a record
 * control, and the 2D and 3D updates are both reported through the single CoordinatePointerControl
 * property.
 */
using System.Collections.Generic;
using Quamero.Data.IHO.Data;

namespace Quamero.Data.IHO.Model
{
    public interface IVectorRecord
    {
        IVectorRecordId RecordId { get;  }
        UpdateInstruction RecordUpdateInstruction { get;  }
        IEnumerable<IHOPoint2> Coordinates2D { get; }
        IEnumerable<IHOPoint3> Coordinates3D { get; }
        IEnumerable<IHOAttrValue> Attributes { get; }
        IEnumerable<VectorPointer> VectorPointers { get; }
     
        void UpdateRecordId(IVectorRecordId recordIdentification);
        
        void UpdateAttributes(IEnumerable<IHOAttrValue> updates);
        
        IPointerRecordControl VectorPointerControl { get; }
        void UpdateVectorPointers(IPointerRecordControl recordControl, IEnumerable<VectorPointer> vectorPointers);
        
        IPointerRecordControl CoordinatePointerControl { get; }
        void UpdateCoordinates2D(IPointerRecordControl recordControl, IEnumerable<IHOPoint2> coordinates);
        void UpdateCoordinates3D(IPointerRecordControl recordControl, IEnumerable<IHOPoint3> coordinates);
    }
}
