/*
 * Models a feature record: the object identifier, a record ID built from it, attributes keyed by
 * label, and pointer lists to spatial records and other features. Links gathered in SpatialLinks
 * and OtherFeatures become pointers through MakePointers, while the Update methods apply incoming
 * changes to the attributes, the record ID and the pointer lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.CM93.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.CM93.Records
{
    /// <summary>
    /// Record 100
    /// </summary>
    public class FeatureRecord : IFeatureRecord
    {
        private readonly List<SpatialPointer> spatialPointers = new List<SpatialPointer>();

        private readonly List<FeaturePointer> featurePointers = new List<FeaturePointer>();

        public List<SpatialLinkage> SpatialLinks { get; private set; } = new List<SpatialLinkage>();

        public List<FeatureLinkage> OtherFeatures { get; private set; } = new List<FeatureLinkage>();

        public FeatureRecord(ObjectID foid)
        {
            // Built from RecordName.Feature, foid.FeatureIdentificationNumber and Insert, so the
            // record ID follows the object identifier.
            RecordDetails = new FeatureRecordID(RecordName.Feature, foid.FeatureIdentificationNumber, 0, 0, 0, 2, UpdateInstruction.Insert, 0);
            ObjectDetails = foid;
        }

        public void UpdateFromBase(BaseFeatureRecord baseRecord)
        {
            // Replaces the whole attribute dictionary instead of merging; ToDictionary throws
            // ArgumentException if two attributes share a label.
            RecordDetails.ObjectLabel = baseRecord.ObjectLabel;
            AttributeSet = baseRecord.AttributeSet.ToDictionary(r => r.Label, r => r);
        }

        public ObjectID ObjectDetails { get; set; }
        public IObjectIdentification ObjectId => ObjectDetails;

        public FeatureRecordID RecordDetails { get; set; }
        public IFeatureRecordId RecordId => RecordDetails;

        public IEnumerable<SpatialPointer> SpatialPointers => spatialPointers;

        public IEnumerable<FeaturePointer> FeaturePointers => featurePointers;

        public PointerRecordControl FeatureControl { get; set; }
        public PointerRecordControl SpatialControl { get; set; }

        public Dictionary<int, IHOAttrValue> AttributeSet { get; set; } = 
                                new Dictionary<int, IHOAttrValue>();

        public IEnumerable<IHOAttrValue> Attributes => AttributeSet.Values;

        /// <summary>
        /// National attributes are always empty for these records.
        /// </summary>
        public IEnumerable<IHOAttrValue> NationalAttributes => Array.Empty<IHOAttrValue>();

        public int AddedByUpdateNumber { get; set; }

        /// <summary>
        /// Appends one pointer per link to the existing lists; links must be filled first, and a
        /// second call adds the same pointers again.
        /// </summary>
        public void MakePointers()
        {
            SpatialLinks.ForEach(s => spatialPointers.Add(s.GetPointer()));            
            OtherFeatures.ForEach(f => featurePointers.Add(f.GetPointer()));
        }

        public IPointerRecordControl FeaturePointerControl => FeatureControl;
        public IPointerRecordControl SpatialPointerControl => SpatialControl;

        public void UpdateRecordId(IFeatureRecordId recordIdentification)
        {
            RecordDetails.UpdateFrom(recordIdentification);
        }

        /// <summary>
        /// Merges incoming attributes into the label-keyed dictionary.
        /// </summary>
        public void UpdateAttributes(IEnumerable<IHOAttrValue> updates)
        {
            AttributeSet.Merge(updates);
        }

        public void UpdateNationalAttributes(IEnumerable<IHOAttrValue> a)
        {
        }

        /// <summary>
        /// Keeps a new PointerRecordControl built from the incoming one, then applies the pointer
        /// changes to the private list; the parameter shares the field's name, hence this.
        /// </summary>
        public void UpdateFeaturePointers(IPointerRecordControl recordControl, IEnumerable<FeaturePointer> featurePointers)
        {
            FeatureControl = new PointerRecordControl(recordControl);
            this.featurePointers.UpdatePointers(recordControl, featurePointers);
        }

        public void UpdateSpatialPointers(IPointerRecordControl recordControl, IEnumerable<SpatialPointer> spatialPointers)
        {
            SpatialControl = new PointerRecordControl(recordControl);
            this.spatialPointers.UpdatePointers(recordControl, spatialPointers);
        }
    }
}
