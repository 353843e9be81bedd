/*
 * Links an S101 feature to one spatial record by ID and stores the link's scale range, orientation
 * and identifier. The geometry, and the set of features sharing it, are fetched lazily through the
 * parent's S101ENC and then cached. Read and Write stream the plain fields in the same order. The
 * parent and the cached objects are not stored, so Parent must be assigned after Read before
 * Spatial, S101Features or ID are used. Subclasses add a typed geometry property.
 */
using Quamero.Data.S100;
using System;
using System.Collections.Generic;
using System.IO;
using Quamero.Data.IHO;

namespace Quamero.Data.S101
{
    public class S101SpatialAssociation : IDBItem, IS101SpatialAssociation
    {
        IGM_Object spatial;
        HashSet<S101Feature> s101Features;
        string spatialType;
        
        public S101SpatialAssociation()
        {

        }

        /// <summary>
        /// FeatureID is copied from the parent so it can be written without one; spatialID becomes
        /// the key for the S101ENC.Spatials lookup.
        /// </summary>
        public S101SpatialAssociation(S101Feature parent, string spatialType, string spatialID)
        {
            FeatureID = parent.FeatureID;
            Parent = parent;
            this.spatialType = spatialType;
            SpatiaID = spatialID;
        }

        public string FeatureID { get; private set; }
        public string SpatialType
        {
            get
            {
                return spatialType;
            }
        }
        public string SpatiaID { get; private set; }
        public uint ScaleMaximum { get; set; } = 0;
        public uint ScaleMinimum { get; set; } = 0;
        public Orientation Orientation { get; set; }

        public S101Feature Parent { get; set; }
        public ulong Identifier { get; set; }
        /// <summary>
        /// Joins the parent ID and the identifier; for example, parent ID "F7" with Identifier 3
        /// gives "F7_3".
        /// </summary>
        public string ID { get { return $"{Parent.ID}_{Identifier}"; } }

        public IGM_Object Spatial
        {
            get
            {
                if (spatial == null)
                    spatial = Parent.S101ENC.Spatials[SpatiaID];
                return spatial;
            }
        }

        public HashSet<S101Feature> S101Features
        {
            get
            {
                if (s101Features == null)
                    s101Features = Parent.S101ENC.GetS101Features(Spatial);
                return s101Features;
            }
        }

        public void Read(BinaryReader r)
        {
            FeatureID = r.ReadString();
            SpatiaID = r.ReadString();
            spatialType = r.ReadString();
            ScaleMaximum = r.ReadUInt32();
            ScaleMinimum = r.ReadUInt32();
            Orientation = (Orientation)r.ReadUInt32();
            Identifier = r.ReadUInt64();
            
        }

        public void Write(BinaryWriter w)
        {
            w.Write(FeatureID);
            w.Write(SpatiaID);
            w.Write(spatialType);
            w.Write(ScaleMaximum);
            w.Write(ScaleMinimum);
            w.Write((uint)Orientation);
            w.Write(Identifier);
        }

        public Action OnUpdate { get; set; }
        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }
    }
}
