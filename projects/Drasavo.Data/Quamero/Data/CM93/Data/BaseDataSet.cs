/*
 * Keeps one data set in memory: feature and vector records sit in mutable lists and are exposed
 * read-only as enumerables, while datums, units, scale and factors are read from two header
 * records. Both header records get defaults at construction and can be replaced; each read-through
 * property looks them up on every call, so a null header makes those properties throw. Features,
 * vectors and automatic updates are appended, manual updates are refused, and removal filters
 * features or vectors by predicate.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using Quamero.Data.CM93.Records;

namespace Quamero.Data.CM93.Data
{
    public class BaseDataSet : IDataSet
    {
        public bool IsHWIDRequired => false;

        public List<IFeatureRecord> Features { get; set; } = new List<IFeatureRecord>();
        public List<IVectorRecord> Vectors { get; set; } = new List<IVectorRecord>();
        public List<IFeatureRecord> ManualUpdates { get; set; } = new List<IFeatureRecord>();
        public List<IFeatureRecord> AutomaticUpdates { get; set; } = new List<IFeatureRecord>();

        /// <summary>
        /// These views return the list instances themselves, so later Add, Remove or list-setter
        /// changes show up in them.
        /// </summary>
        public IEnumerable<IFeatureRecord> FeatureRecords => Features;
        public IEnumerable<IVectorRecord> VectorRecords => Vectors;
        public IEnumerable<IFeatureRecord> ManuallyUpdatedFeatureRecords => ManualUpdates;
        public IEnumerable<IFeatureRecord> AutomaticallyUpdatedFeatureRecords => AutomaticUpdates;

        /// <summary>
        /// Gets the data set identifier object.
        /// </summary>
        public IDataSetIdentifier Identifier => DataSetGeneralInformationRecord.DataSetIdentification;

        /// <summary>
        /// Gets the data set vertical datum.
        /// </summary>
        public VERDAT VerticalDatum => DataSetGeographicReferenceRecord.DataSetParameterField.VerticalDatum;

        /// <summary>
        /// Gets the data set horizontal datum.
        /// </summary>
        public HORDAT HorizontalDatum => DataSetGeographicReferenceRecord.DataSetParameterField.HorizontalDatum;

        /// <summary>
        /// Gets the data set sounding datum.
        /// </summary>
        public VERDAT SoundingDatum => DataSetGeographicReferenceRecord.DataSetParameterField.SoundingDatum;
        public int UnitsOfDepth => DataSetGeographicReferenceRecord.DataSetParameterField.UnitsOfDepthMeasurement;
        public int UnitsOfHeight => DataSetGeographicReferenceRecord.DataSetParameterField.UnitsOfHeightMeasurement;
        public int CompilationScale => (int)DataSetGeographicReferenceRecord.DataSetParameterField.CompilationScale;
        public int CoordinateMultiplicationFactor => (int)DataSetGeographicReferenceRecord.DataSetParameterField.CoordinateMultiplicationFactor;
        public int SoundingMultiplicationFactor => DataSetGeographicReferenceRecord.DataSetParameterField.MultiplicationFactor3D;

        /// <summary>
        /// The default instances give the read-through properties above an object to read even
        /// before any header is assigned.
        /// </summary>
        public DataSetGeneralInformationRecord DataSetGeneralInformationRecord { get; set; } = new DataSetGeneralInformationRecord(1);
        public DataSetGeographicReferenceRecord DataSetGeographicReferenceRecord { get; set; } = new DataSetGeographicReferenceRecord(2);
        public void AddAutomaticUpdate(IFeatureRecord feature) => AutomaticUpdates.Add(feature);
        public void AddFeature(IFeatureRecord feature) => Features.Add(feature);
        /// <summary>
        /// Any call throws InvalidOperationException, so ManualUpdates stays empty unless the list
        /// itself is edited or replaced.
        /// </summary>
        public void AddManualUpdate(IFeatureRecord feature) => throw new InvalidOperationException("CM-93 cells should never have manual updates applied");
        public void AddVector(IVectorRecord vectorRecord) => Vectors.Add(vectorRecord);
        /// <summary>
        /// RemoveAll drops every matching feature in one pass; the update lists are not filtered.
        /// </summary>
        public void RemoveFeatures(Predicate<IFeatureRecord> predicate) => Features.RemoveAll(predicate);
        public void RemoveVectors(Predicate<IVectorRecord> predicate) => Vectors.RemoveAll(predicate);
    }
}
