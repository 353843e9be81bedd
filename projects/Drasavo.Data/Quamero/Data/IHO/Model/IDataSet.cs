/*
 * Read-only view of a data set: its identifier, horizontal, vertical and sounding datums, depth
 * and height units, compilation scale and coordinate and sounding multiplication factors, along
 * with its feature and vector records. Records are changed through the add methods and the
 * predicate-based remove methods. Features added as manual or automatic updates are exposed as
 * their own collections, separate from FeatureRecords.
 */
using System;
using System.Collections.Generic;

namespace Quamero.Data.IHO.Model
{
    public interface IDataSet
    {
        bool IsHWIDRequired { get; }
        
        IDataSetIdentifier Identifier { get;  }
        VERDAT VerticalDatum { get;  }
        HORDAT HorizontalDatum { get;  }
        VERDAT SoundingDatum { get;  }
        int UnitsOfDepth { get;  }
        int UnitsOfHeight { get;  }
        int CompilationScale { get;  }
        int CoordinateMultiplicationFactor { get;  }
        int SoundingMultiplicationFactor { get;  }

        IEnumerable<IFeatureRecord> FeatureRecords { get;  }
        IEnumerable<IFeatureRecord> ManuallyUpdatedFeatureRecords { get;  }
        IEnumerable<IFeatureRecord> AutomaticallyUpdatedFeatureRecords { get;  }
    
        IEnumerable<IVectorRecord> VectorRecords { get;  }
    
        void AddFeature(IFeatureRecord featureRecord);
        void RemoveFeatures(Predicate<IFeatureRecord> predicate);
        void AddVector(IVectorRecord vectorRecord);
        void RemoveVectors(Predicate<IVectorRecord> predicate);
    
        void AddManualUpdate(IFeatureRecord featureRecord);
        void AddAutomaticUpdate(IFeatureRecord featureRecord);
    }
}
