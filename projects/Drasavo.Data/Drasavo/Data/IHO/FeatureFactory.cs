/*
 * Builds model features from the feature records of a data set and adds them to an IHO ENC data
 * model. CreateFeatures makes two passes. The first filters records through Acceptor, builds each
 * Collection or Geo object with its attributes, attaches spatials from a caller-supplied map keyed
 * by pointer name, and registers the feature in the model. The second pass resolves
 * feature-to-feature pointers against the model, so a child is found wherever its record appears
 * in the data set.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;

namespace Drasavo.Data.IHO {
    public class FeatureFactory {
        private readonly IHOENCDataModel ihoDataModel;
        private readonly IDataSet dataSet;
        /// <summary>
        /// Defaults to ALL, so every record is accepted until a caller sets another predicate.
        /// </summary>
        private Predicate<IFeatureRecord> acceptor = ALL;

        public FeatureFactory(IHOENCDataModel ihoDataModel, IDataSet dataSet) {
            this.ihoDataModel = ihoDataModel;
            this.dataSet = dataSet;
        }

        public Predicate<IFeatureRecord> Acceptor {
            get => acceptor;
            set => acceptor = value;
        }

        /// <summary>
        /// The spatials map must already hold every spatial a record may point to; a pointer whose
        /// name is not a key is silently dropped.
        /// </summary>
        public void CreateFeatures(Dictionary<ulong, Spatial> spatials) {
            var features = new List<(Feature feature, IFeatureRecord record)>();
            foreach (var record in dataSet.FeatureRecords) {
                // A rejected record gets no feature, so pointers to it from other features find
                // nothing in the second pass.
                if (Acceptor(record)) {
                    var feature = CreateFeatureObject(record);
                    features.Add((feature, record));
                    LinkSpatials(feature, record, spatials);
                    ihoDataModel.AddFeature(feature);
                }
            }
            // Feature pointers are linked only after every accepted feature is in the model, so a
            // record may point to one that comes later in the data set.
            foreach (var (feature, record) in features) {
                LinkFeatures(feature, record, ihoDataModel);
                ValidateFeature(feature);
            }
        }

        public static Feature CreateFeatureObject(IFeatureRecord record) {
            Feature feature = null;
            int objectLabel = record.RecordId.ObjectLabel;
            // Only labels 400, 401 and 402 pass this test and become a Collection; 399 and 403
            // become a Geo.
            if (399 < objectLabel && objectLabel < 403) {
                feature = CreateCollectionFeature(record);
            } else {
                feature = CreateGeoFeature(record);
            }
            // Each raw integer label is cast directly to IHOAttribute, so the record's numbering
            // must match that enum.
            foreach (var attribute in record.Attributes) {
                int label = attribute.Label;
                string value = attribute.Value;
                feature.SetAttribute((IHOAttribute)label, value);
            }
            // National attributes are added through a separate call rather than set like the
            // ordinary ones.
            foreach (var attribute in record.NationalAttributes) {
                int label = attribute.Label;
                string value = attribute.Value;
                feature.AddNationalAttribute((IHOAttribute)label, value);
            }
            AddTimeDependencies(feature);
            return feature;
        }

        public static void LinkSpatials(Feature feature, IFeatureRecord record, Dictionary<ulong, Spatial> spatials) {
            foreach (var spatialPointer in record.SpatialPointers) {
                if (spatials.TryGetValue(spatialPointer.Name, out var spatial)) {
                    // The flag is true only for REVERSE; any other orientation value becomes
                    // false.
                    var orientation = spatialPointer.Orientation == global::Quamero.Data.IHO.Orientation.REVERSE;
                    var maskIndicator = spatialPointer.MaskIndicator == global::Quamero.Data.IHO.MaskIndicator.MASK;
                    feature.AddSpatialReference(spatial, orientation, maskIndicator, spatialPointer.UsageIndicator);
                }
            }
        }

        public static void LinkFeatures(Feature feature, IFeatureRecord record, IHOENCDataModel model) {
            foreach (var fp in record.FeaturePointers) {
                var fpFeature = model.FindFeatureObject(fp.LongName);
                // A pointer that the model cannot resolve, such as one to a rejected record, adds
                // no child.
                if (fpFeature != null) {
                    feature.AddChild(fpFeature);
                }
            }
        }

        public static void ValidateFeature(Feature feature) {

        }

        static Geo CreateGeoFeature(IFeatureRecord record) {
            return new Geo(record.ObjectId, record.RecordId) {
                GeoObjectLabel = (GeoObjectLabel)record.RecordId.ObjectLabel,
            };
        }

        static Collection CreateCollectionFeature(IFeatureRecord record) {
            return new Collection(record.ObjectId, record.RecordId) {
                CollectionLabel = (CollectionLabel)record.RecordId.ObjectLabel,
            };
        }

        static void AddTimeDependencies(Feature feature) {
            feature.GetStringAttribute(IHOAttribute.DATE_END);
            feature.GetStringAttribute(IHOAttribute.DATE_START);
            feature.GetStringAttribute(IHOAttribute.TIME_END);
            feature.GetStringAttribute(IHOAttribute.TIME_START);
            var statusSet = new HashSet<STATUS>();
            feature.GetEnumAttribute(IHOAttribute.STATUS, ref statusSet);
        }

        public static Predicate<IFeatureRecord> ALL = f => true;
    }
}
