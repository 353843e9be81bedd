/*
 * Holds one S-101 ENC cell in memory as string-keyed dictionaries of features, information
 * records, geometries and the links between geometries and features. Read fills these from a
 * binary stream in a fixed order, and Write produces the same layout. After Read, PostRead
 * attaches catalogue type info, builds attribute trees from their flattened lists, resolves
 * feature-to-feature links and collects the contour depths that GetSafetyContourForModel uses.
 * Query helpers run S101Query with a Mercator projection over the QualityOfBathymetricData
 * features. Buoys and OverheadFeatures are built on first access and then cached; Clear leaves
 * those caches, ContourValues and SpatialAttributeAssociations as they are.
 */
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Read and Write give the binary form of the cell, and PostRead must run once after Read to
    /// finish linking the object graph.
    /// </summary>
    public class S101ENCDataModel : IDBItem, IDBItemPostRead, ICellDataModel
    {
        /// <summary>
        /// Stays null until the Buoys getter first runs, and is not rebuilt afterwards, even if
        /// Features changes.
        /// </summary>
        private Dictionary<GM_Point, IFeature> buoys;
        /// <summary>
        /// Stays null until the OverheadFeatures getter first runs, and then stays cached in the
        /// same way as buoys.
        /// </summary>
        private Dictionary<GM_Curve, IFeature> overheadFeatures;
        /// <summary>
        /// Used during Read and PostRead to resolve the feature, information and attribute type
        /// info for each catalogue code.
        /// </summary>
        private S100FeatureCatalogue s101FeatureCatalogue;

        /// <summary>
        /// Each key is a rule string whose text before the first colon is its main key;
        /// GetSettingDictionary groups the keys by that prefix.
        /// </summary>
        public ConcurrentDictionary<string, HashSet<string>> ObservedParameters = new ConcurrentDictionary<string, HashSet<string>>();
        /// <summary>
        /// In this class these concurrent collections are only emptied, by Clear.
        /// </summary>
        public ConcurrentQueue<IFeature> WLAFeaturesToProcess = new ConcurrentQueue<IFeature>();

        public ConcurrentDictionary<IFeature, HashSet<GM_Point3>> AdjustmentPoints { get; set; } = new ConcurrentDictionary<IFeature, HashSet<GM_Point3>>();
        /// <summary>
        /// Maps older feature codes to current ones, so Read can still find catalogue type info for
        /// renamed codes; it is filled only for catalogues whose version string contains 1.2.2.
        /// </summary>
        public Dictionary<string, string> CodeChanges = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by the spatial id string; each inner dictionary pairs an attribute association
        /// with its information association, in the order Read meets them in the stream.
        /// </summary>
        public Dictionary<string, Dictionary<S101AttributeAssociation, S101InformationAssociation>> SpatialAttributeAssociations;
        /// <summary>
        /// Filled together with CodeChanges; nothing in this class reads it.
        /// </summary>
        public HashSet<string> FeaturesToExclude = new HashSet<string>();

        /// <summary>
        /// Builds an empty model with no dataset and no title; DatasetTitle is set later by Read.
        /// The catalogue must be assigned before InitialiseCodeChanges, because that method reads
        /// the catalogue's VersionNumber.
        /// </summary>
        public S101ENCDataModel(S100FeatureCatalogue s101FeatureCatalogue)
        {
            this.s101FeatureCatalogue = s101FeatureCatalogue;
            this.Features = new Dictionary<string, S101Feature>();
            this.Informations = new Dictionary<string, S101Information>();
            SpatialFeatureAssociations = new Dictionary<string, HashSet<IS101SpatialAssociation>>();
            Spatials = new Dictionary<string, IGM_Object>();
            ObservedParameters = new ConcurrentDictionary<string, HashSet<string>>();
            ContourValues = new HashSet<double>();
            SpatialAttributeAssociations = new Dictionary<string, Dictionary<S101AttributeAssociation, S101InformationAssociation>>();
            InitialiseCodeChanges();
        }



        /// <summary>
        /// Same setup as the other constructor, but it also keeps the dataset and copies the title
        /// from its general information record.
        /// </summary>
        public S101ENCDataModel(S101ENCDataSet dataset, S100FeatureCatalogue s101FeatureCatalogue)
        {
            this.s101FeatureCatalogue = s101FeatureCatalogue;
            this.S101ENCDataSet = dataset;
            this.DatasetTitle = dataset.GeneralInformationRecord.DataSetIdentification.DatasetTitle;
            this.Features = new Dictionary<string, S101Feature>();
            this.Informations = new Dictionary<string, S101Information>();
            SpatialFeatureAssociations = new Dictionary<string, HashSet<IS101SpatialAssociation>>();
            Spatials = new Dictionary<string, IGM_Object>();
            ObservedParameters = new ConcurrentDictionary<string, HashSet<string>>();
            ContourValues = new HashSet<double>();
            SpatialAttributeAssociations = new Dictionary<string, Dictionary<S101AttributeAssociation, S101InformationAssociation>>();
            InitialiseCodeChanges();
        }

        public string DatasetTitle { get; set; }
        public S101ENCDataSet S101ENCDataSet { get; private set; }
        public Dictionary<string, S101Feature> Features { get; private set; }
        public Dictionary<string, S101Information> Informations { get; private set; }
        public Dictionary<string, HashSet<IS101SpatialAssociation>> SpatialFeatureAssociations { get; private set; }
        public Dictionary<string, IGM_Object> Spatials { get; private set; }


        /// <summary>
        /// Empties the main collections so the model can be read again; SpatialFeatureAssociations
        /// has to be cleared because Read uses Add on it, and Add throws on a spatial id that is
        /// already present.
        /// </summary>
        public void Clear()
        {
            this.Informations.Clear();
            this.Features.Clear();
            this.Spatials.Clear();
            this.SpatialFeatureAssociations.Clear();
            this.ObservedParameters.Clear();
            this.WLAFeaturesToProcess.Clear();
            this.AdjustmentPoints.Clear();
        }

        /// <summary>
        /// Gathers the x and y of every point, every curve boundary point and every boundary point
        /// of a surface's exterior curves, then builds bounds from that list. Multipoints,
        /// composite curves and interior rings add nothing. Any exception stops the gathering, and
        /// the bounds are then built from whatever was collected before it.
        /// </summary>
        public GBounds CalcBounds()
        {
            List<GPoint> gpoints = new List<GPoint>();
            try
            {
                foreach (IGM_Object geom in Spatials.Values)
                {
                    if (geom is GM_Point)
                    {
                            GM_Point gp = (GM_Point)geom;
                            GPoint gPoint = new GPoint(gp.X, gp.Y);
                            gpoints.Add(gPoint);                        
                    }
                    else if (geom is GM_Curve)
                    {
                        foreach (GM_Point gp in (geom as GM_Curve).Boundary)
                        {
                            GPoint gPoint = new GPoint(gp.X, gp.Y);
                            gpoints.Add(gPoint);
                        }
                    }
                    else if (geom is GM_Surface)
                    {
                        foreach (GM_Curve gc in (geom as GM_Surface).Exterior.Curves)
                        {
                            foreach (GM_Point gp in gc.Boundary)
                            {
                                GPoint gPoint = new GPoint(gp.X, gp.Y);
                                gpoints.Add(gPoint);
                            }
                        }

                    }
                }
            }
            catch { }

            return GBounds.Calcbounds(gpoints);
        }
        public S100FeatureCatalogue S101FeatureCatalogue { get { return this.s101FeatureCatalogue; } }
        public S101CellInfo S101Cell { get; set; }

        /// <summary>
        /// Matched by exact, case-sensitive code; Read has already renamed old codes through
        /// CodeChanges, so renamed features are matched under their new names.
        /// </summary>
        public IEnumerable<IFeature> SoundingFeatures => this.Features.Values.Where(f => f.FeatureCatalogueCode == "Sounding");
        public IEnumerable<IFeature> QualityOfDataFeatures => this.Features.Values.Where(f => f.FeatureCatalogueCode == "QualityOfBathymetricData");

        /// <summary>
        /// Builds a new query over all QualityOfBathymetricData features, with the point treated as
        /// angular coordinates and projected with Mercator, and returns the features whose area
        /// contains the point.
        /// </summary>
        public IEnumerable<IFeature> QualityOfDataFeaturesAt(GPoint gPoint)
        {
            S101Query qq = new S101Query(QualityOfDataFeatures)
            {
                Projection = new MercatorProjection(),
                DetectOnly = false,
                AngularCoordinates = true
            };
            IEnumerable<IFeature> resultQOD = qq.S101FeaturesContainingPoint(gPoint);
            return resultQOD;
        }



        /// <summary>
        /// Recomputed on every access. Only the first spatial association of each sounding is
        /// looked at, and only if it is a multipoint; points that compare equal under GM_Point3
        /// equality are kept once.
        /// </summary>
        public HashSet<GM_Point3> Soundings
        {
            get
            {
                HashSet<GM_Point3> result = new HashSet<GM_Point3>();
                foreach (S101Feature feature in this.SoundingFeatures)
                {
                    if (feature.SpatialAssoications.Count > 0)
                    {
                        if (feature.SpatialAssoications[0].Spatial is GM_MultiPoint)
                        {
                            foreach (GM_Point3 p in (feature.SpatialAssoications[0].Spatial as GM_MultiPoint).Points)
                            {
                                result.Add(p);
                            }
                        }
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// On first access, collects features with one of six buoy codes whose first spatial
        /// association is a point. Each key is a new GM_Point holding only that point's X and Y.
        /// </summary>
        public Dictionary<GM_Point, IFeature> Buoys
        {
            get
            {
                if (buoys == null)
                {
                    buoys = new Dictionary<GM_Point, IFeature>();
                    foreach (S101Feature feature in this.Features.Values)
                    {

                        if (feature.FeatureCatalogueCode == "CardinalBuoy" || feature.FeatureCatalogueCode == "SpecialPurposeGeneralBuoy" || feature.FeatureCatalogueCode == "SafeWaterBuoy" || feature.FeatureCatalogueCode == "InstallationBuoy" || feature.FeatureCatalogueCode == "LateralBuoy" || feature.FeatureCatalogueCode == "IsolatedDangerBuoy")
                        {
                            if (feature.SpatialAssoications.Count > 0)
                            {
                                if (feature.SpatialAssoications[0].Spatial is GM_Point)
                                {
                                    GM_Point gp = feature.SpatialAssoications[0].Spatial as GM_Point;
                                    // Dictionary.Add throws if a key equal under GM_Point equality
                                    // is already present; the exception leaves the cache non-null
                                    // and only partly filled.
                                    buoys.Add(new GM_Point(gp.X, gp.Y), feature);

                                }
                            }
                        }
                    }
                }

                return buoys;
            }
        }

        /// <summary>
        /// On first access, collects bridges, fixed and opening spans and overhead cables whose
        /// first spatial association is a curve. The key is the curve object itself, and Add throws
        /// if an equal curve is already present.
        /// </summary>
        public Dictionary<GM_Curve, IFeature> OverheadFeatures
        {
            get
            {
                if (overheadFeatures == null)
                {
                    overheadFeatures = new Dictionary<GM_Curve, IFeature>();
                    foreach (S101Feature feature in this.Features.Values)
                    {
                        if (feature.FeatureCatalogueCode == "Bridge" || feature.FeatureCatalogueCode == "SpanFixed" || feature.FeatureCatalogueCode == "SpanOpening" || feature.FeatureCatalogueCode == "CableOverhead")
                        {
                            if (feature.SpatialAssoications.Count > 0)
                            {
                                if (feature.SpatialAssoications[0].Spatial is GM_Curve)
                                {
                                    GM_Curve gc = feature.SpatialAssoications[0].Spatial as GM_Curve;
                                    overheadFeatures.Add(gc, feature);

                                }
                            }
                        }
                    }
                }

                return overheadFeatures;
            }
        }



        /// <summary>
        /// Runs a line-intersection query over all quality-of-data features and gathers, for every
        /// feature hit, the point pairs the query reports for it. The query is built and run once
        /// per feature in the set, and the HashSet keeps each PointPair only once across the
        /// passes.
        /// </summary>
        public HashSet<PointPair> LineCrossingQualityOfDataFeaturesAt(IEnumerable<GPoint> line)
        {
            IEnumerable<IFeature> qods = QualityOfDataFeatures;
            HashSet<PointPair> results = new HashSet<PointPair>();

            foreach (IFeature feature in qods)
            {
                S101Query qqFeature = new S101Query(qods)
                {
                    Projection = new MercatorProjection(),
                    DetectOnly = false,
                    AngularCoordinates = true
                };
                IEnumerable<IFeature> resultQOD = qqFeature.FeaturesIntersectingLine(line);
                foreach (IFeature f in resultQOD)
                {
                    // Reads the per-feature results held by the query that has just run
                    // FeaturesIntersectingLine.
                    IEnumerable<PointPair> pps = qqFeature.ResultsForFeature(f);
                    foreach (PointPair pp in pps)
                    {
                        results.Add(pp);
                    }
                }
            }
            return results;
        }



        /// <summary>
        /// q is a seed value, where -1 means no value yet. The method returns the smallest
        /// horizontal position uncertainty found among the quality features at the point, counting
        /// the seed as well. For example, with seed -1 and features giving 5 and 2, q becomes 5 and
        /// then min(5, 2) = 2; with seed 3 and one feature giving 5, the result is 3. If no lookup
        /// succeeds, the seed is returned unchanged.
        /// </summary>
        public double GetHorizontalPositionQuality(GPoint gPoint, double q)
        {

            IEnumerable<IFeature> resultQOD = this.QualityOfDataFeaturesAt(gPoint);




            foreach (IFeature feature in resultQOD)
            {
                S101Feature sf = feature as S101Feature;
                if (sf != null)
                {
                    S101FeatureCodeLookups.S101AttributeLookupResult hpu = S101FeatureCodeLookups.HorizontalPositionUncertainty(sf);
                    if (hpu.Sucess)
                    {
                        if (q == -1)
                            q = hpu.Value;
                        else
                            q = Math.Min(q, hpu.Value);
                    }
                }
            }
            return q;
        }
        public HashSet<double> ContourValues { get; private set; }

        /// <summary>
        /// Called once from each constructor. A second call would throw, because Dictionary.Add
        /// rejects keys already present and CodeChanges is a dictionary. Matching is a substring
        /// test on the version string.
        /// </summary>
        private void InitialiseCodeChanges()
        {
            if (this.S101FeatureCatalogue.VersionNumber != null && this.S101FeatureCatalogue.VersionNumber.Contains("1.2.2"))
            {
                CodeChanges.Add("RestrictedAreaNavigational", "RestrictedArea");
                CodeChanges.Add("BuoyCardinal", "CardinalBuoy");
                CodeChanges.Add("BuoySpecialPurposeGeneral", "SpecialPurposeGeneralBuoy");
                CodeChanges.Add("BuoySafeWater", "SafeWaterBuoy");
                CodeChanges.Add("BuoyInstallation", "InstallationBuoy");
                CodeChanges.Add("BuoyIsolatedDanger", "IsolatedDangerBuoy");
                CodeChanges.Add("BuoyNewDangerMarking", "EmergencyWreckMarkingBuoy");
                CodeChanges.Add("TrafficSeparationZone", "SeparationZoneOrLine");
                CodeChanges.Add("BeaconLateral", "LateralBeacon");
                CodeChanges.Add("BeaconSafeWater", "SafeWaterBeacon");
                CodeChanges.Add("BeaconSpecialPurposeGeneral", "SpecialPurposeGeneralBeacon");
                FeaturesToExclude.Add("ShorelineConstruction");
                FeaturesToExclude.Add("Sounding");
                FeaturesToExclude.Add("Wreck");
                FeaturesToExclude.Add("Obstruction");
                FeaturesToExclude.Add("UnderwaterAwashRock");
            }
        }

        /// <summary>
        /// Returns the smallest contour depth that is at or above the mariner's value, but only
        /// when some contour lies below that value; otherwise it returns the mariner's value.
        /// Example with contours {5, 10, 20}: a value of 8 has 5 below it and gives 10; a value of
        /// 3 has nothing below it and gives 3; a value of 25 finds no contour at or above it and
        /// gives 25. With no contours at all, the input is returned.
        /// </summary>
        public double GetSafetyContourForModel(double marinerValue)
        {
            double isoval = double.MaxValue;
            bool hasUnder = false;
            foreach (double testVal in this.ContourValues)
            {
                if (testVal < marinerValue)
                {
                    hasUnder = true;
                }
                else if (testVal < isoval && testVal >= marinerValue)
                {
                    isoval = testVal;
                }
            }
            if (!hasUnder || isoval == double.MaxValue)
            {
                isoval = marinerValue;
            }
            return isoval;
        }
        /// <summary>
        /// Looks the geometry up by its Identifier.ToString(), the same key Read uses, and returns
        /// an empty set if the geometry is not found. A linked feature id missing from Features
        /// throws KeyNotFoundException.
        /// </summary>
        public HashSet<S101Feature> GetS101Features(IGM_Object gM_Object)
        {
            HashSet<S101Feature> result = new HashSet<S101Feature>();
            HashSet<IS101SpatialAssociation> sas = null;
            if (this.SpatialFeatureAssociations.TryGetValue(gM_Object.Identifier.ToString(), out sas))
            {
                foreach (IS101SpatialAssociation sa in sas)
                {
                    result.Add(this.Features[sa.FeatureID]);
                }
            }
            return result;
        }


        /// <summary>
        /// Maps each rule's text before its first colon to the full rule; a rule with no colon maps
        /// to itself. When two rules share a prefix, such as A:1 and A:2, only one survives, and
        /// which one depends on the order in which the ConcurrentDictionary enumerates its keys.
        /// </summary>
        public Dictionary<string, string> GetSettingDictionary()
        {
            Dictionary<string, string> condictionaries = new Dictionary<string, string>();

            foreach (string observedRule in this.ObservedParameters.Keys)
            {
                string[] xx = observedRule.Split(":".ToCharArray());
                string mainKey = xx[0];
                condictionaries[mainKey] = observedRule;
            }
            return condictionaries;
        }

        /// <summary>
        /// Reads the sections in the order Write writes them: title, informations, features,
        /// spatials, spatial-feature links and spatial attribute links. Each section starts with an
        /// Int32 count. An information code missing from the catalogue makes the InformationTypes
        /// indexer throw.
        /// </summary>
        public void Read(BinaryReader r)
        {
            this.DatasetTitle = r.ReadString();
            int numInfomations = r.ReadInt32();
            this.Informations = new Dictionary<string, S101Information>();
            for (int i = 0; i < numInfomations; i++)
            {
                S101Information info = new S101Information();
                info.Read(r);
                info.S101ENC = this;
                Informations[info.InformationID] = info;
                info.InformationTypeInfo = this.s101FeatureCatalogue.InformationTypes[info.FeatureCatalogueCode];
            }

            // A code not found in the catalogue is renamed through CodeChanges and then looked up
            // again; that second lookup throws if the new code is also missing. Features found in
            // neither place keep their type info unset, and LookUpTypeInfo in PostRead tries again
            // by the same code.
            int numFeatures = r.ReadInt32();
            this.Features = new Dictionary<string, S101Feature>();
            for (int i = 0; i < numFeatures; i++)
            {
                S101Feature sfeature = new S101Feature();
                sfeature.Read(r);
                sfeature.S101ENC = this;
                this.Features[sfeature.FeatureID] = sfeature;
                FC_FeatureTypeInfo ftinfo = null;
                if (this.s101FeatureCatalogue.FeatureTypes.TryGetValue(sfeature.FeatureCatalogueCode, out ftinfo))
                {
                    sfeature.FeatureTypeInfo = ftinfo;
                }
                else if (CodeChanges.ContainsKey(sfeature.FeatureCatalogueCode))
                {
                    sfeature.FeatureCatalogueCode = CodeChanges[sfeature.FeatureCatalogueCode];
                    sfeature.FeatureTypeInfo = this.s101FeatureCatalogue.FeatureTypes[sfeature.FeatureCatalogueCode];
                }
            }

            // Unlike Informations and Features, Spatials is not replaced here, so entries are
            // added to whatever it already holds. Each entry starts with a type-name tag; a tag
            // matching none of the five names reads no geometry body, so the bytes that follow
            // would be read as the next tag.
            int numSpatials = r.ReadInt32();
            for (int i = 0; i < numSpatials; i++)
            {
                string stype = r.ReadString();
                if (stype == typeof(GM_Point).Name)
                {
                    GM_Point gpoint = new GM_Point();
                    gpoint.Read(r);
                    Spatials[gpoint.Identifier.ToString()] = gpoint;
                }
                else if (stype == typeof(GM_MultiPoint).Name)
                {
                    GM_MultiPoint gpoint = new GM_MultiPoint();
                    gpoint.Read(r);
                    Spatials[gpoint.Identifier.ToString()] = gpoint;
                }
                else if (stype == typeof(GM_Curve).Name)
                {
                    GM_Curve gcurve = new GM_Curve();
                    gcurve.Read(r);
                    Spatials[gcurve.Identifier.ToString()] = gcurve;
                }
                else if (stype == typeof(GM_CompositeCurve).Name)
                {
                    GM_CompositeCurve gcurve = new GM_CompositeCurve();
                    gcurve.Read(r);
                    Spatials[gcurve.Identifier.ToString()] = gcurve;
                }
                else if (stype == typeof(GM_Surface).Name)
                {
                    GM_Surface gsurface = new GM_Surface();
                    gsurface.Read(r);
                    Spatials[gsurface.Identifier.ToString()] = gsurface;
                }
            }

            // Features and Spatials must already be loaded, because their indexers throw on ids
            // that are not present. The association read from the stream is only used to build a
            // typed wrapper. When the geometry's runtime type does not match the recorded
            // SpatialType name, no wrapper is made and the link is dropped.
            int numSfas = r.ReadInt32();
            for (int i = 0; i < numSfas; i++)
            {
                string spatialid = r.ReadString();
                HashSet<IS101SpatialAssociation> fas = new HashSet<IS101SpatialAssociation>();
                SpatialFeatureAssociations.Add(spatialid, fas);
                int assocCount = r.ReadInt32();
                for (int j = 0; j < assocCount; j++)
                {
                    S101SpatialAssociation sfa = new S101SpatialAssociation();
                    sfa.Read(r);
                    S101Feature feature = this.Features[sfa.FeatureID];
                    IGM_Object spatial = this.Spatials[sfa.SpatiaID];
                    if (sfa.SpatialType == RecordName.Point.ToString())
                    {
                        if (spatial is GM_Point)
                        {
                            S101SpatialAssoicationPoint ssfa = new S101SpatialAssoicationPoint(feature, sfa.SpatialType, (GM_Point)spatial);
                            fas.Add(ssfa);
                            feature.SpatialAssoications.Add(ssfa);
                        }
                    }
                    else if (sfa.SpatialType == RecordName.MultiPoint.ToString())
                    {
                        if (spatial is GM_MultiPoint)
                        {
                            S101SpatialAssoicationMultiPoint ssfa = new S101SpatialAssoicationMultiPoint(feature, sfa.SpatialType, (GM_MultiPoint)spatial);
                            fas.Add(ssfa);
                            feature.SpatialAssoications.Add(ssfa);
                        }
                    }
                    else if (sfa.SpatialType == RecordName.Curve.ToString())
                    {
                        if (spatial is GM_Curve)
                        {
                            S101SpatialAssociationCurve ssfa = new S101SpatialAssociationCurve(feature, sfa.SpatialType, (GM_Curve)spatial);
                            fas.Add(ssfa);
                            feature.SpatialAssoications.Add(ssfa);
                        }
                    }
                    else if (sfa.SpatialType == RecordName.CompositeCurve.ToString())
                    {
                        if (spatial is GM_CompositeCurve)
                        {
                            S101SpatialAssoicationCompositeCurve ssfa = new S101SpatialAssoicationCompositeCurve(feature, sfa.SpatialType, (GM_CompositeCurve)spatial);
                            fas.Add(ssfa);
                            feature.SpatialAssoications.Add(ssfa);
                            //also add all the curves in the composite curve as a spatial assoication
                            foreach (GM_Curve gc in ssfa.CompositeCurve.Curves)
                            {
                                S101SpatialAssociationCurve ssfa1 = new S101SpatialAssociationCurve(feature, sfa.SpatialType, gc);
                                fas.Add(ssfa1);
                                feature.SpatialAssoications.Add(ssfa1);
                            }
                        }
                    }
                    else if (sfa.SpatialType == RecordName.Surface.ToString())
                    {
                        if (spatial is GM_Surface)
                        {
                            S101SpatialAssoicationSurface ssfa = new S101SpatialAssoicationSurface(feature, sfa.SpatialType, (GM_Surface)spatial);
                            fas.Add(ssfa);
                            feature.SpatialAssoications.Add(ssfa);
                        }
                    }
                }
            }

            // Each entry is read as an attribute association followed by its information
            // association, matching the pair order in Write.
            int numSaa = r.ReadInt32();
            for (int i = 0; i < numSaa; i++)
            {
                string spatialid = r.ReadString();
                Dictionary<S101AttributeAssociation, S101InformationAssociation> saas = new Dictionary<S101AttributeAssociation, S101InformationAssociation>();
                SpatialAttributeAssociations.Add(spatialid, saas);
                int saaCount = r.ReadInt32();
                for (int j = 0; j < saaCount; j++)
                {
                    S101AttributeAssociation sfa = new S101AttributeAssociation();
                    sfa.Read(r);
                    S101InformationAssociation iSoi = new S101InformationAssociation();
                    iSoi.Read(r);
                    saas.Add(sfa, iSoi);
                }
            }
        }

        /// <summary>
        /// Writes counts and records in the layout Read expects. Geometries of types other than the
        /// five listed are counted but get no tag or body.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(this.DatasetTitle);
            w.Write(Informations.Count());
            foreach (S101Information info in Informations.Values)
            {
                info.Write(w);
            }
            w.Write(this.Features.Count());
            foreach (S101Feature feature in Features.Values)
            {
                feature.Write(w);
            }
            w.Write(this.Spatials.Count());
            // Counts the geometries as the loop goes; the value is not used after the loop.
            int is_ = 0;
            foreach (IGM_Object gm_Object in Spatials.Values)
            {
                is_++;
                try
                {
                    if (gm_Object is GM_Point)
                    {
                        w.Write(typeof(GM_Point).Name);
                        ((GM_Point)gm_Object).Write(w);
                    }
                    else if (gm_Object is GM_MultiPoint)
                    {
                        w.Write(typeof(GM_MultiPoint).Name);
                        ((GM_MultiPoint)gm_Object).Write(w);
                    }
                    else if (gm_Object is GM_Curve)
                    {
                        w.Write(typeof(GM_Curve).Name);
                        ((GM_Curve)gm_Object).Write(w);
                    }
                    else if (gm_Object is GM_CompositeCurve)
                    {
                        w.Write(typeof(GM_CompositeCurve).Name);
                        ((GM_CompositeCurve)gm_Object).Write(w);
                    }
                    else if (gm_Object is GM_Surface)
                    {
                        w.Write(typeof(GM_Surface).Name);
                        ((GM_Surface)gm_Object).Write(w);

                    }
                }
                catch (Exception ex)
                {
                    new Drasavo.Data.General.ExceptionHandler(ex);
                }
            }

            // Each association is cast to S101SpatialAssociation for writing, and the cast throws
            // for anything that is not of that type. Read reads each entry back with
            // S101SpatialAssociation.Read.
            w.Write(this.SpatialFeatureAssociations.Count());
            foreach (string key in SpatialFeatureAssociations.Keys)
            {
                w.Write(key);
                HashSet<IS101SpatialAssociation> sas = null;
                if (this.SpatialFeatureAssociations.TryGetValue(key, out sas))
                {
                    w.Write(sas.Count());
                    foreach (IS101SpatialAssociation sa in sas)
                    {
                        ((S101SpatialAssociation)sa).Write(w);
                    }
                }
                else
                {
                    // Keeps the key-count-items shape that Read expects, although a key taken from
                    // Keys is always found.
                    w.Write(0);
                }
            }

            w.Write(this.SpatialAttributeAssociations.Count());
            foreach (string key in SpatialAttributeAssociations.Keys)
            {
                w.Write(key);
                Dictionary<S101AttributeAssociation, S101InformationAssociation> attAssoci = SpatialAttributeAssociations[key];
                w.Write(attAssoci.Count);
                foreach (S101AttributeAssociation att in attAssoci.Keys)
                {
                    att.Write(w);
                    attAssoci[att].Write(w);
                }
            }

        }

        /// <summary>
        /// Must run once after Read: it appends attributes to lists and adds contour values, so a
        /// second call would duplicate them. ProcessAttributeInformation depends on the top-level
        /// attribute lists that ProcessComplexAttributes fills inside Process.
        /// </summary>
        public void PostRead()
        {
            Process();
            ProcessFeatureAssociations();
            ProcessInformationAssociations();
            ProcessAttributeInformation();
        }

        public void Process()
        {
            this.LookUpTypeInfo();

            this.ProcessComplexAttributes();
        }

        public Action OnUpdate { get; set; }

        /// <summary>
        /// Copies the delegate to a local first, so it cannot change to null between the null check
        /// and the call.
        /// </summary>
        public void DoUpdate()
        {
            Action onChanges = this.OnUpdate;
            if (onChanges != null)
            {
                onChanges();
            }
        }

        /// <summary>
        /// Leaves a feature's existing type info as it is when its code is not in the catalogue.
        /// </summary>
        private void LookUpTypeInfo()
        {
            foreach (S101Feature feature in this.Features.Values)
            {
                FC_FeatureTypeInfo ftinfo = null;
                if (this.s101FeatureCatalogue.FeatureTypes.TryGetValue(feature.FeatureCatalogueCode, out ftinfo))
                {
                    feature.FeatureTypeInfo = ftinfo;
                }
            }
        }
        /// <summary>
        /// Adds each feature's minimum depth to ContourValues when the lookup succeeds. It then
        /// points each feature association at its target feature. A target id missing from Features
        /// raises an exception that is caught and ignored, which leaves that association's
        /// S101Feature unset.
        /// </summary>
        private void ProcessFeatureAssociations()
        {
            foreach (S101Feature feature in this.Features.Values)
            {
                S101FeatureCodeLookups.S101AttributeLookupResult contour = S101FeatureCodeLookups.MinimumDepth(feature);
                if (contour.Sucess)
                {
                    this.ContourValues.Add(contour.Value);
                }


                foreach (S101FeatureAssociation fassoc in feature.AssociatedFeatures)
                {
                    try
                    {
                        S101Feature associatedFeature = this.Features[fassoc.FeatureID];
                        fassoc.S101Feature = associatedFeature;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        private void ProcessInformationAssociations()
        {
            foreach (S101Feature feature in this.Features.Values)
            {
                foreach (S101InformationAssociation ia in feature.AssociatedInformation)
                {
                    try
                    {
                        S101Information isoi = this.Informations[ia.ObjectID];
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }
        /// <summary>
        /// Looks up type info only for each feature's top-level attributes; sub-attributes and the
        /// attributes of information records are not covered.
        /// </summary>
        private void ProcessAttributeInformation()
        {
            foreach (S101Feature feature in this.Features.Values)
            {
                foreach (S101Attribute fa in feature.Attributes)
                {
                    string c = fa.FeatureCatalogueCode;
                    fa.AttributeInfo = S101ENCBuilder.GetAttributeInfo(this.s101FeatureCatalogue, c);
                }
            }
        }

        /// <summary>
        /// ParentIndex is a 1-based position in the same flattened list, and 0 marks a top-level
        /// attribute. For example, with [A(0), B(1), C(2)], A becomes top-level, B becomes a child
        /// of A at position 0, and C becomes a child of B. A parent index past the end of the list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private void ProcessComplexAttributes()
        {
            foreach (S101Information info in this.Informations.Values)
            {
                for (int i = 0; i < info.AttributesFlattened.Count; i++)
                {
                    S101Attribute a = info.AttributesFlattened[i];
                    if (a.ParentIndex == 0)
                    {
                        info.Attributes.Add(a);
                    }
                    else
                    {
                        S101Attribute parent = info.AttributesFlattened[a.ParentIndex - 1];
                        a.Parent = parent;
                        parent.SubAttributes.Add(a);
                    }
                }
            }
            // Feature attributes are treated in the same way as the information attributes above,
            // with the same 1-based parent rule.
            foreach (S101Feature feature in this.Features.Values)
            {
                for (int i = 0; i < feature.AttributesFlattened.Count; i++)
                {
                    S101Attribute a = feature.AttributesFlattened[i];
                    if (a.ParentIndex == 0)
                    {
                        feature.Attributes.Add(a);
                    }
                    else
                    {
                        S101Attribute parent = feature.AttributesFlattened[a.ParentIndex - 1];
                        a.Parent = parent;
                        parent.SubAttributes.Add(a);
                    }
                }
            }
        }
    }
}
