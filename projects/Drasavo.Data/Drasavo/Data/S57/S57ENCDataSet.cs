/*
 * Holds one S-57 data set in memory: the general information and geographic reference records, the
 * catalogue list, and lists of vectors, features and updated features. The decoder and callers
 * fill it through the Add methods. The datum, unit and factor properties read through DSPM when it
 * is present and fall back to defaults otherwise, so an update without DSPM still yields working
 * factors. CatalogRecordList is exposed as the live List; the other lists are exposed only as
 * IEnumerable.
 */
using System;
using System.Collections.Generic;

using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// A decoded (or to be encoded) S-57 data set: general information, geographic reference,
    /// catalogue entries, vector and feature records.
    /// </summary>
    public class S57ENCDataSet : IDataSet
    {
        #region Class Fields
        readonly List<IFeatureRecord> features = new List<IFeatureRecord>();
        readonly List<IVectorRecord> vectors = new List<IVectorRecord>();
        /// <summary>
        /// Manual and automatic updates are kept apart from features. They are filled only by their
        /// own Add methods, and nothing here moves records between the lists.
        /// </summary>
        readonly List<IFeatureRecord> manualUpdates = new List<IFeatureRecord>();
        readonly List<IFeatureRecord> automaticUpdates = new List<IFeatureRecord>();
        readonly List<CatalogRecord> catalogRecords = new List<CatalogRecord>();
        #endregion

        #region Class Properties
        public S57DataSetGeneralInformationRecord DataSetGeneralInformationRecord { get; set; }
        public S57DataSetGeographicReferenceRecord DataSetGeographicReferenceRecord { get; set; }
        /// <summary>
        /// Callers add directly to this list; S57CatalogWriter fills it this way before encoding.
        /// </summary>
        public List<CatalogRecord> CatalogRecordList => catalogRecords;

        public bool IsHWIDRequired { get; set; }

        /// <summary>
        /// Null when no DSID has been set.
        /// </summary>
        public IDataSetIdentifier Identifier => DataSetGeneralInformationRecord?.DataSetIdentification;

        S57DataSetParameterField Parameters => DataSetGeographicReferenceRecord?.DataSetParameterField;
        /// <summary>
        /// Without DSPM, the datums default to the enum value 0 and the units and scale to 0.
        /// </summary>
        public VERDAT VerticalDatum => Parameters != null ? Parameters.VerticalDatum : default(VERDAT);
        public HORDAT HorizontalDatum => Parameters != null ? Parameters.HorizontalDatum : default(HORDAT);
        public VERDAT SoundingDatum => Parameters != null ? Parameters.SoundingDatum : default(VERDAT);
        public int UnitsOfDepth => Parameters != null ? Parameters.UnitsOfDepth : 0;
        public int UnitsOfHeight => Parameters != null ? Parameters.UnitsOfHeight : 0;
        public int CompilationScale => Parameters != null ? Parameters.CompilationScale : 0;
        /// <summary>
        /// 10000000 (the usual COMF) when the data set has no DSPM, as in an update file.
        /// </summary>
        public int CoordinateMultiplicationFactor => Parameters != null ? Parameters.CoordinateMultiplicationFactor : 10000000;
        /// <summary>
        /// Without DSPM, SOMF falls back to 10, so a stored sounding of 123 reads as 12.3.
        /// </summary>
        public int SoundingMultiplicationFactor => Parameters != null ? Parameters.SoundingMultiplicationFactor3D : 10;

        public IEnumerable<IFeatureRecord> FeatureRecords => features;
        public IEnumerable<IFeatureRecord> ManuallyUpdatedFeatureRecords => manualUpdates;
        public IEnumerable<IFeatureRecord> AutomaticallyUpdatedFeatureRecords => automaticUpdates;
        public IEnumerable<IVectorRecord> VectorRecords => vectors;
        #endregion

        #region Class Methods
        public void AddFeature(IFeatureRecord featureRecord) => features.Add(featureRecord);
        /// <summary>
        /// RemoveAll removes every matching feature, not just the first one.
        /// </summary>
        public void RemoveFeatures(Predicate<IFeatureRecord> predicate) => features.RemoveAll(predicate);
        public void AddVector(IVectorRecord vectorRecord) => vectors.Add(vectorRecord);
        public void RemoveVectors(Predicate<IVectorRecord> predicate) => vectors.RemoveAll(predicate);
        public void AddManualUpdate(IFeatureRecord featureRecord) => manualUpdates.Add(featureRecord);
        public void AddAutomaticUpdate(IFeatureRecord featureRecord) => automaticUpdates.Add(featureRecord);
        #endregion
    }
}
