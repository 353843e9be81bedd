using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Drasavo.IO.SHP;
using Drasavo.IO.DBF;
using Drasavo.Data.Navigation;
using Quamero.Data.S101;

namespace Quamero.Data.S100
{
    /// <summary>
    /// Models a User Defined Cell.
    /// </summary>
    public class UserDefinedCell : IDBItem
    {
        /// <summary>
        /// Half an arc minute is the padding applied to empty or tiny bounds. MinimumArea is one
        /// square arc minute, (1/60)².
        /// </summary>
        const double ArcMinute = 1.0 / 60.0;
        const double MinimumArea = 1.0 / 3600.0;

        /// <summary>
        /// Gets or sets the unique user defined cell name.
        /// </summary>
        /// <value>The unique user defined cell name.</value>
        public string CellName { get; set; }


        public S100_DatasetDiscovery S100_DatasetDiscovery { get; set; }
        /// <summary>
        /// Gets or sets the type of the custom cell.
        /// </summary>
        /// <value>The type of the custom cell.</value>
        public CustomCellType CustomCellType { get; set; }
        /// <summary>
        /// Gets the number of features in the user defined cell.
        /// </summary>
        /// <value>The number of features in the user defined cell.</value>
        public int FeatureCount { get; private set; }
        /// <summary>
        /// Maps of the unqiue feature ids to their respective UserDefinedCellFeature.
        /// </summary>
        public Dictionary<int, UserDefinedCellFeature> UserDefinedCellFeatures = new Dictionary<int, UserDefinedCellFeature>();
        /// <summary>
        /// Readds the user defined cell from a BinaryReader.
        /// </summary>
        /// <param name="r">BinaryReader.</param>
        public void Read(BinaryReader r)
        {
            // The read order must mirror Write exactly: name, type, FeatureCount, entry count,
            // then id and feature pairs.
            CellName = r.ReadString();
            CustomCellType = ((CustomCellType)r.ReadInt32());
            // FeatureCount is stored separately from the dictionary size so that identifiers are
            // not reused after a feature is removed.
            FeatureCount = r.ReadInt32();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int id = r.ReadInt32();
                UserDefinedCellFeature userDefinedCellFeature = new UserDefinedCellFeature();
                userDefinedCellFeature.Read(r);
                // A duplicate id in the stream makes Add throw.
                UserDefinedCellFeatures.Add(id, userDefinedCellFeature);
            }

        }
        /// <summary>
        /// Writes the user defined cell to a BinaryWriter.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(CellName);
            w.Write((int)CustomCellType);
            w.Write(FeatureCount);
            w.Write(UserDefinedCellFeatures.Count);
            foreach (int key in UserDefinedCellFeatures.Keys)
            {
                w.Write(key);
                UserDefinedCellFeatures[key].Write(w);
            }
        }
        /// <summary>
        /// Creates a user defined cell feature.
        /// </summary>
        /// <param name="geometricPrimitive">Geometric primitive.</param>
        public UserDefinedCellFeature CreateFeature(GeometricPrimitive geometricPrimitive)
        {
            UserDefinedCellFeature feature = new UserDefinedCellFeature(geometricPrimitive);
            Add(feature);
            return feature;
        }
        /// <summary>
        /// Adds the specified user defined cell feature.
        /// </summary>
        /// <param name="feature">User defined cell feature.</param>
        public void Add(UserDefinedCellFeature feature)
        {
            // Identifiers start at 1 and only increase. Any Identifier already set on the feature
            // is overwritten.
            FeatureCount++;
            feature.Identifier = FeatureCount;
            UserDefinedCellFeatures[feature.Identifier] = feature;
        }
        #region IDBItem Members
        /// <summary>
        /// Gets or sets the on update action.
        /// </summary>
        public Action OnUpdate { get; set; }
        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }
        public GBounds CalcBounds()
        {
            GBounds bounds = GBounds.Empty;
            foreach (UserDefinedCellFeature feature in UserDefinedCellFeatures.Values)
            {
                bounds.Extend(feature.Shape.Bounds);
            }
            // Empty or very small bounds are grown by half an arc minute, so a single point still
            // yields a usable extent.
            if (bounds.AreEmpty || bounds.Area < MinimumArea)
            {
                bounds.Expand(ArcMinute / 2.0);
            }
            return bounds;
        }
        #endregion
    }
}
