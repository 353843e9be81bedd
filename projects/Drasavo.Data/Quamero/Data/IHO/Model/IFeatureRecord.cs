/*
 * A feature record joins an object identity and a record identity with standard and national
 * attribute values, spatial pointers and pointers to other features. Each part has its own update
 * method. The two pointer lists are each updated together with a record control that carries an
 * update instruction, an index and a count, and the latest control is exposed for reading.
 */
using System.Collections.Generic;
using Quamero.Data.IHO.Data;

namespace Quamero.Data.IHO.Model
{
    public interface IFeatureRecord
    {
        IObjectIdentification ObjectId { get; }
    
        IFeatureRecordId RecordId { get;  }

        IEnumerable<IHOAttrValue> Attributes { get;  }
    
        IEnumerable<IHOAttrValue> NationalAttributes { get;  }
    
        IEnumerable<SpatialPointer> SpatialPointers { get;  }
    
        IEnumerable<FeaturePointer> FeaturePointers { get;  }
    
        int AddedByUpdateNumber { get; set; }

        void UpdateRecordId(IFeatureRecordId recordIdentification);
        
        void UpdateAttributes(IEnumerable<IHOAttrValue> updates);
        
        void UpdateNationalAttributes(IEnumerable<IHOAttrValue> updates);
        
        IPointerRecordControl FeaturePointerControl { get; }
        void UpdateFeaturePointers(IPointerRecordControl recordControl, IEnumerable<FeaturePointer> featurePointers);
        
        IPointerRecordControl SpatialPointerControl { get; }
        void UpdateSpatialPointers(IPointerRecordControl recordControl, IEnumerable<SpatialPointer> spatialPointers);
    }
}
