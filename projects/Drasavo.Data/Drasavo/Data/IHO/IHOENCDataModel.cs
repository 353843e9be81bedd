/*
 * Holds one decoded ENC cell: its features, the spatial records they lie on, dataset metadata, and
 * the data derived from them. CreateModel takes an IDataSet and builds spatials first, then
 * features, through factories, and copies header values. Afterwards it matches the dataset's
 * manual and automatic update records to features already built. Every feature added through
 * AddFeature or AddManualFeature passes the PostCreate filter and is indexed by identifier, tagged
 * with time-dependency intervals, and mined for depth contour values. GetShape and GetBounds cache
 * geometry as tags on features and edges, which Summarise uses and then clears; ApplyUpdates
 * checks update file sequencing, and a per-cell hide list of manual features is persisted to disk.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Drasavo.Data.IHO
{
	public class IHOENCDataModel : ICellDataModel
	{
		/// <summary>
		/// Selects the hide-list file layout: 4 or lower uses BinaryFormatter, anything higher uses
		/// an Int32 count followed by Int64 identifiers. It is static, so it applies to every
		/// instance.
		/// </summary>
		public static int FileVersion = 6;
		/// <summary>
		/// Copied from the dataset identifier in CreateModel; IsOfficial checks it and log messages
		/// prefix it to the dataset name.
		/// </summary>
		public int ProducingAgency;
		public double CoordinateMultiplicationFactor;
		public double SoundingMultiplicationFactor;
		/// <summary>
		/// Built on the first read of Soundings and kept from then on, so features added later do
		/// not appear in it.
		/// </summary>
		List<IO.Spatial.GPoint3> soundings;
		/// <summary>
		/// Built on the first read of Buoys and keyed by each buoy's first point; same lifetime as
		/// soundings.
		/// </summary>
		Dictionary<GPoint, IFeature> buoys;
		Dictionary<GPoint, IFeature> overheadFeatures;
		List<Feature> allFeatures;
		List<Feature> manualFeatures;
		/// <summary>
		/// Stays null until ManualFeaturesHideList or SaveManualFeaturesHideList loads it from
		/// disk.
		/// </summary>
		List<long>    manualFeaturesHideList;
		List<Feature> autoUpdateFeatures;
		/// <summary>
		/// Holds only FeatureGroup 1 area features; the older Underlying query searches only this
		/// list.
		/// </summary>
		List<Feature> group1Features;
		/// <summary>
		/// Maps an identifier to the last feature added under it. Regular and manual features share
		/// this map, so a later add replaces the earlier entry.
		/// </summary>
		Dictionary<UInt64, Feature> featureLookup;
		List<Spatial> spatials;
		public HashSet<Feature> Ignore = new HashSet<Feature>();
		/// <summary>
		/// Filled only by AddSpatial; a repeated identifier replaces the dictionary entry, while
		/// the spatials list keeps both.
		/// </summary>
		Dictionary<UInt64, Spatial> spatialDictionary = new Dictionary<UInt64, Spatial>();
		/// <summary>
		/// Tag keys under which GetShape and GetBounds cache built geometry on features and edges.
		/// </summary>
		const string cShapeTag = "SHAPETAG";
		const string cBoundsTag = "BOUNDSTAG";

		#region Filters
		public static Predicate<IFeatureRecord> AllRecords = f => (true);
		public static Predicate<Feature> AllFeatures = f => (true);
		/// <summary>
		/// Accepts depth, unsurveyed and dredged areas; Summarise uses it to find what lies beneath
		/// obstructions, rocks and wrecks.
		/// </summary>
		public static Predicate<Feature> UnderlyingTestCandidates = delegate(Feature f)
		{
			var lbl = f.GeoObjectLabel;
			return (lbl == GeoObjectLabel.depthArea || lbl == GeoObjectLabel.unsurveyedArea || lbl == GeoObjectLabel.dredgedArea);
		};
		#endregion
		/// <summary>
		/// Both creation filters default to accepting everything. The hide list, soundings, buoys
		/// and overhead maps stay null so they are built lazily.
		/// </summary>
		public IHOENCDataModel()
		{
			this.group1Features = new List<Feature>();
			this.allFeatures = new List<Feature>();
			this.autoUpdateFeatures = new List<Feature>();
			this.manualFeatures = new List<Feature>();
			this.featureLookup = new Dictionary<ulong, Feature>();
			this.spatials      = new List<Spatial>();
			// Becomes FeatureFactory.Acceptor in CreateModel; PostCreate is applied in the private
			// AddFeature.
			this.PreCreate     = AllRecords;
			this.PostCreate    = AllFeatures;
			this.MaxObjectIdentifier = 0;
			this.MaxRecordIdentier   = 0;
			this.ContourValues       = new HashSet<double>();
			this.AutomaticUpdatesHashtable = new HashSet<ulong>();
			this.ManualUpdatesHashtable = new HashSet<ulong>();
			this.IsHWIDRequired = false;
		}

		#region Utilities
		/// <summary>
		/// Resets the feature and spatial lists, the update sets, contour values and identifier
		/// maxima. It leaves spatialDictionary, the lazily built soundings, buoys and overhead
		/// maps, and the dataset header properties as they are.
		/// </summary>
		public void Clear()
		{
			this.group1Features.Clear();
			this.allFeatures.Clear();
			this.autoUpdateFeatures.Clear();
			this.manualFeatures.Clear();
			this.featureLookup.Clear();
			this.spatials.Clear();
			this.ContourValues.Clear();
			this.AutomaticUpdatesHashtable.Clear();
			this.ManualUpdatesHashtable.Clear();
			this.MaxObjectIdentifier = this.MaxRecordIdentier = 0;
		}
		/// <summary>
		/// Empties each feature's GShapes collection in place; a feature whose collection is null
		/// is skipped.
		/// </summary>
		public void ClearGShapes()
		{
			for (int i = 0; i < this.Features.Count; ++i)
			{
				var shapes = this.Features[i].GShapes;
				if (shapes != null)
					shapes.Clear();
			}
		}
		public bool IsPopulated
		{
			get { return this.allFeatures.Count > 0; }
		}
		public Predicate<IFeatureRecord> PreCreate { get; set; }
		public Predicate<Feature>        PostCreate { get; set; }
		public GBounds Bounds { get; private set; }
		#endregion
		
		#region DataSetInfo
		public int    CompilationScale     { get; set; }
		public string DataSetName          { get; set; }
		public int    EditionNumber        { get; set; }
		public VERDAT VerticalDatum        { get; set; }
		public HORDAT HorizontalDatum      { get; set; }
		public VERDAT SoundingDatum        { get; set; }
		public int    UnitsOfDepth         { get; set; }
		public int    UnitsOfHeight        { get; set; }
		public int    BaseCellUpdateNumber { get; set; }
		public int    LastUpdateNumberApplied { get; set; }
		public bool IsOfficial { get { return Agencies.IsValid(this.ProducingAgency); } }
		public bool IsHWIDRequired { get; set; }
		public int UsageBand { get; set; }
		public UInt32 MaxObjectIdentifier { get; set; }
		public UInt32 MaxRecordIdentier { get; set; }
		/// <summary> Safety contours and depth contours </summary>
		public HashSet<double> ContourValues { get; private set; }
		/// <summary> Identifiers of all Automatically updated features </summary>
		public HashSet<UInt64>    AutomaticUpdatesHashtable { get; private set; }
		/// <summary> Identifiers of all Manually updated features </summary>
		public HashSet<UInt64>    ManualUpdatesHashtable { get; private set; }
		/// <summary>
		/// Returns the smallest contour at or above the mariner value, but only when some contour
		/// also lies below it; otherwise it returns the mariner value. With ContourValues {5, 10,
		/// 20}: a value of 8 returns 10; a value of 3 returns 3, because nothing lies below it; a
		/// value of 25 returns 25, because retVal stays MaxValue.
		/// </summary>
		public double  GetSafetyContourForModel(double marinerValue)
		{
			double retVal = double.MaxValue;
			bool foundChartSafetyValues = false;

			foreach (double contourValue in this.ContourValues)
			{
				if (contourValue < marinerValue)
				{
					foundChartSafetyValues = true;
				}
				else if (contourValue < retVal && contourValue >= marinerValue)
					retVal = contourValue;
			}

			// Either condition means the chart has no contour that brackets the mariner value from
			// both sides.
			if (!foundChartSafetyValues || retVal == double.MaxValue)
				retVal = marinerValue;
			
			return retVal;
		}
		#endregion 
		#region Events
		public event EventHandler<ModelUpdateEventArgs> ManualFeatureAdded;
		public event EventHandler<ModelUpdateEventArgs> ManualFeatureDeleted;
		public event EventHandler<ModelUpdateEventArgs> ManualFeatureUpdated;
		#endregion
		#region ExportFormatter

		public delegate bool SearchCriteria(Feature feature);

		/// <summary>
		/// Static, so one formatter is shared by every model instance; the same holds for
		/// UpdateSENCIndex.
		/// </summary>
		public static ExportFormatterDelegate ExportFormatter { get; set; }
		#endregion
		#region UpdateSENCIndex
		public static UpdateSENCIndexDelegate UpdateSENCIndex { get; set; }
		#endregion
		#region Accessors
		/// <summary>
		/// Returns the feature last stored under id, or null when there is none.
		/// </summary>
		public Feature FindFeatureObject(ulong id)
		{
			Feature feature = null;
			if (this.featureLookup.TryGetValue(id, out feature))
				return feature;
			return null;
		}
		/// <summary>
		/// Scans both lists only when the lookup holds the id. CreateModel puts the same objects
		/// into ManualFeatures that remain in allFeatures, so such a feature is returned twice.
		/// </summary>
		public List<Feature> FindAllFeatures(ulong id)
		{
			var retval = new List<Feature>();
			if (this.featureLookup.ContainsKey(id))
			{
				foreach (Feature feature in this.allFeatures)
				{
					if (feature.Identifier == id)
						retval.Add(feature);
				}
				foreach (Feature feature in this.manualFeatures)
				{
					if (feature.Identifier == id)
						retval.Add(feature);
				}
			}
			return retval;
		}
		public List<Feature> Features
		{
			get { return this.allFeatures; }
		}
		public IEnumerable<Feature> Group1Features
		{
			get { return this.group1Features; }
		}
		public List<Feature> AutoUpdateFeatures
		{
			get { return this.autoUpdateFeatures; }
		}
		public List<Feature> ManualFeatures
		{
			get { return this.manualFeatures; }
		}
		
		/// <summary>
		/// The first read loads the list from the hide-list file, or starts an empty list when no
		/// file exists.
		/// </summary>
		public List<long> ManualFeaturesHideList
		{
			get
			{
				if (this.manualFeaturesHideList == null)
					this.LoadManualFeaturesHideList();

				return this.manualFeaturesHideList;
			}
		}
		/// <summary>
		/// Collects the 3D points of the first shape of each soundingObjectsFolder feature. A
		/// feature whose shapes or points fail to enumerate is skipped by the empty catch.
		/// </summary>
		public List<GPoint3> Soundings
		{
			get
			{
				if (this.soundings == null)
				{
					this.soundings = new List<GPoint3>();
					foreach (Feature feature in this.Features)
					{
						Feature f;
						if ((f = feature) != null)
						{
							if ((f.GeoObjectLabel) == GeoObjectLabel.soundingObjectsFolder)
							{
								try
								{
									foreach (GPoint3 g in f.Shapes.First().Points3)
										this.soundings.Add(g);
								}
								catch
								{
								}
							}
						}
					}
				}

				return this.soundings;
			}
		}
		/// <summary>
		/// Sends the feature through PostCreate into allFeatures; whether it was accepted is not
		/// reported.
		/// </summary>
		public void AddFeature(Feature feature)
		{
			this.AddFeature(feature, this.allFeatures);
		}
		/// <summary>
		/// Maps the first point of the first shape of each buoy-type feature to that feature.
		/// First() throws InvalidOperationException for a buoy with no shapes or points, and
		/// nothing here catches it.
		/// </summary>
		public Dictionary<GPoint, IFeature> Buoys
		{
			get
			{
				if (this.buoys == null)
				{
					this.buoys = new Dictionary<GPoint, IFeature>();
					using (IEnumerator<Feature> ie = this.Features.GetEnumerator())
					{
						while (ie.MoveNext())
						{
							if (ie.Current != null)
							{
								var feature = ie.Current;
								GPoint location;

								switch (feature.GeoObjectLabel)
								{
									case GeoObjectLabel.buoyCardinal:
									case GeoObjectLabel.buoyInstallation:
									case GeoObjectLabel.buoyLateral:
									case GeoObjectLabel.buoySafeWater:
									case GeoObjectLabel.buoySpecialPurpose:
										location = feature.Shapes.First().Points.First();
										// If two buoys share the same first point, the last one is
										// kept, and the same applies to overhead cables.
										buoys[location] = feature;
										break;
								}
							}
						}
					}
				}
				return this.buoys;
			}
		}
		/// <summary>
		/// Same construction as Buoys, but only for overhead cables.
		/// </summary>
		public Dictionary<GPoint, IFeature> OverheadFeatures
		{
			get
			{
				if (this.overheadFeatures == null)
				{
					this.overheadFeatures = new Dictionary<GPoint, IFeature>();
					using (IEnumerator<Feature> ie = this.Features.GetEnumerator())
					{
						while (ie.MoveNext())
						{
							if (ie.Current != null)
							{
								var feature = ie.Current;

								if (feature.GeoObjectLabel == GeoObjectLabel.overheadCable)
								{
									GPoint location = feature.Shapes.First().Points.First();
									overheadFeatures[location] = feature;
								}
							}
						}
					}
				}

				return this.overheadFeatures;
			}
		}
		/// <summary>
		/// ManualFeatureAdded fires only when PostCreate accepts the feature and it has been
		/// indexed.
		/// </summary>
		public void AddManualFeature(Feature feature)
		{
			bool featureAdded = this.AddFeature(feature, this.ManualFeatures);
			if (featureAdded)
			{
				if (this.ManualFeatureAdded != null)
				{
					this.ManualFeatureAdded(this,
						new ModelUpdateEventArgs()
						{
							Feature = feature
						});
				}
			}
		}
		/// <summary>
		/// Changes nothing in the model; it only raises ManualFeatureUpdated, and only when the
		/// identifier is already in the lookup.
		/// </summary>
		public void UpdateManualFeature(Feature feature)
		{
			if (this.featureLookup.ContainsKey(feature.Identifier))
			{
				if (this.ManualFeatureUpdated != null)
				{
					this.ManualFeatureUpdated(this,
						new ModelUpdateEventArgs()
						{
							Feature = feature
						});
				}
			}
		}
		/// <summary>
		/// Handlers run before removal, so the feature can still be found by identifier while they
		/// run. Removal clears the lookup entry even if another feature shares the identifier, and
		/// it does not touch allFeatures.
		/// </summary>
		public void DeleteManualFeature(Feature feature)
		{
			if (this.featureLookup.ContainsKey(feature.Identifier))
			{
				if (this.ManualFeatureDeleted != null)
				{
					this.ManualFeatureDeleted(this,
						new ModelUpdateEventArgs()
						{
							Feature = feature
						});
				}
				this.featureLookup.Remove(feature.Identifier);
				this.manualFeatures.Remove(feature);
			}
		}
		public List<Spatial> Spatials
		{
			get { return this.spatials; }
		}

		public Dictionary<UInt64, Spatial> SpatialDictionary
		{
			get { return this.spatialDictionary; }
		}
		#endregion 
		#region Mutators
		public void AddSpatial(Spatial spatial)
		{
			this.spatials.Add(spatial);
			this.spatialDictionary[spatial.Identifier] = spatial;
		}
		/// <summary>
		/// Spatials must be built before features, because FeatureFactory receives
		/// spatialFactory.Spatials. GetMaxIdentifiers only raises the stored maxima, so values from
		/// an earlier dataset persist unless Clear runs first.
		/// </summary>
		public void CreateModel(IDataSet dataSet)
		{
			this.IsHWIDRequired = dataSet.IsHWIDRequired;
			this.GetMaxIdentifiers(dataSet);

			SpatialFactory spatialFactory = new SpatialFactory(this, dataSet);
			spatialFactory.CreateSpatials();

			FeatureFactory featureFactory = new FeatureFactory(this, dataSet);
			featureFactory.Acceptor = this.PreCreate;
			featureFactory.CreateFeatures(spatialFactory.Spatials);

			this.DataSetName             = dataSet.Identifier.DataSetName;
			this.ProducingAgency         = dataSet.Identifier.ProducingAgency;
			Int32 editionNumer           = 0;
			// An edition string that does not parse leaves editionNumer at 0, which TryParse
			// assigns on failure.
			Int32.TryParse(dataSet.Identifier.EditionNumber, out editionNumer);
			this.EditionNumber           = editionNumer;
			this.UsageBand = dataSet.Identifier.IntendedUsage;

			this.VerticalDatum           = dataSet.VerticalDatum;
			this.HorizontalDatum         = dataSet.HorizontalDatum;
			this.SoundingDatum           = dataSet.SoundingDatum;
			this.UnitsOfDepth            = dataSet.UnitsOfDepth;
			this.UnitsOfHeight           = dataSet.UnitsOfHeight;
			this.CompilationScale        = dataSet.CompilationScale;
			this.CoordinateMultiplicationFactor = dataSet.CoordinateMultiplicationFactor;
			this.SoundingMultiplicationFactor = dataSet.SoundingMultiplicationFactor;;
			
			// Each manual record is matched by object identifier with a linear scan. The feature
			// stays in allFeatures as well as being added to ManualFeatures.
			foreach (var rec in dataSet.ManuallyUpdatedFeatureRecords)
			{
				var feature = this.allFeatures.FirstOrDefault(f => f.ObjectIdentifier.ObjectIdentifier == rec.ObjectId.ObjectIdentifier);
				if (feature != null)
					this.ManualFeatures.Add(feature);
			}
			// Records with an object id are matched on it and listed as auto-updated. Records
			// without one are matched on both record number and record identifier; they get their
			// record id refreshed and update number set, but are not added to autoUpdateFeatures.
			foreach (var rec in dataSet.AutomaticallyUpdatedFeatureRecords)
			{
				if (rec.ObjectId != null)
				{
					var feature = this.allFeatures.FirstOrDefault(f => f.ObjectIdentifier.ObjectIdentifier == rec.ObjectId.ObjectIdentifier);
					if (feature != null)
					{
						feature.AddedByUpdateNumber = rec.AddedByUpdateNumber;
						this.autoUpdateFeatures.Add(feature);
					}
				}
				else
				{
					var feature = this.allFeatures.FirstOrDefault(f => f.RecordIdentifier.RecordIdentificationNumber == rec.RecordId.RecordIdentificationNumber
																	&& f.RecordIdentifier.RecordIdentifier == rec.RecordId.RecordIdentifier);
					if (feature != null)
					{
						feature.RecordIdentifier.UpdateFrom(rec.RecordId);
						feature.AddedByUpdateNumber = rec.AddedByUpdateNumber;
					}
				}
			}
		}
		#endregion
		#region Summary
		/// <summary>
		/// Builds a Summary from all features: one bounds entry per distinct identifier, the
		/// depth-type features beneath each hazard, the scale-region shapes with their scales, and
		/// overall content bounds. Invalid time attributes are logged when errorLog is given.
		/// </summary>
		public Summary Summarise(IENCUpdateLogger errorLog)
		{
			Summary summary = new Summary();
			List<Feature> coverages  = new List<Feature>();
			List<Feature> scaleRegions = new List<Feature>();

			int entryCount = 0;
			List<Feature> featuresToSummarise;
			// Manual features are appended to a copy of allFeatures. Objects present in both lists
			// are visited twice and only extend their own entry.
			if (manualFeatures == null || manualFeatures.Count == 0)
			{
				featuresToSummarise = this.allFeatures;
			}
			else
			{
				featuresToSummarise = new List<Feature>(this.allFeatures);
				featuresToSummarise.AddRange(this.manualFeatures);
			}
			// The array is sized to the number of distinct identifiers among the summarised
			// features, since repeated identifiers share one entry whose bounds are extended.
			SummaryEntry[] summaryEntries = new SummaryEntry[featuresToSummarise.Select(f => f.Identifier).Distinct().Count()];

			Dictionary<UInt64, int> summaryMap = new Dictionary<UInt64, int>();
			foreach (Feature feature in featuresToSummarise)
			{
				int indexPos = 0;
				// entryCount is the next free slot; summaryMap remembers the slot of each
				// identifier already seen.
				bool indexFound = summaryMap.TryGetValue(feature.Identifier, out indexPos);
				GBounds featureBounds = GetBounds(feature);
				if (indexFound)
				{
					summaryEntries[indexPos].bounds.Extend(featureBounds);
				}
				else
				{
					summaryEntries[entryCount].id = feature.Identifier;
					summaryEntries[entryCount].bounds = featureBounds;
					summaryMap[feature.Identifier] = entryCount;
					++entryCount;
				}
				// Hazards get their underlying features recorded, compilation-scale areas are kept
				// as scale regions, and data-coverage areas are kept only when attribute code 18
				// holds the string "1".
				switch (feature.GeoObjectLabel)
				{
					case GeoObjectLabel.obstruction:
					case GeoObjectLabel.underwaterRock:
					case GeoObjectLabel.wreck:
						IEnumerable<Feature> underlying = Underlying(feature, UnderlyingTestCandidates);
						summary.StaticData.AddUnderlyingFeatures(feature.Identifier, from u in underlying select u.Identifier);
						break;
					case GeoObjectLabel.compilationScale:
						scaleRegions.Add(feature);
						break;
					case GeoObjectLabel.dataCoverage:
						if (feature.GetAttribute(18) == "1")
							coverages.Add(feature);
						break;
				}

				// This repeats the tagging done in AddFeature; here a false result only produces a
				// log entry.
				if (!GenerateTimeDependency(feature))
				{
					if (errorLog != null)
					{
						var dbPath = string.Format("{0} {1}", this.ProducingAgency, this.DataSetName);
						var isManual = this.manualFeatures.Contains(feature);
						errorLog.Log(dbPath, (int)feature.RecordName, "Invalid date-dependency attributes found. Feature " + feature.ToString() + " will be always be visible", isManual, true);
					}
				}
			}

			// Coverages fill the first slots with the cell's CompilationScale, then scale regions
			// follow with their CSCALE. For example, two coverages and one region with CSCALE
			// 22000 give [CompilationScale, CompilationScale, 22000], each aligned with its shape.
			int[] regScales = new int[coverages.Count + scaleRegions.Count];
			Shape[] scaleRegionShapes = new Shape[regScales.Length];
			GBounds featureBounds2 = GBounds.Empty;
			entryCount = 0;
			foreach (Feature feature in coverages)
			{
				regScales[entryCount] = this.CompilationScale;
				Shape shape1 = GetShape(feature);
				shape1.Reduce();
				scaleRegionShapes[entryCount++] = shape1;
				featureBounds2.Extend(shape1.Bounds);
			}
			foreach (Feature feature in scaleRegions)
			{
				// Starts at int.MaxValue and is passed by reference. A missing CSCALE is logged
				// only when errorLog is not null.
				int scale = int.MaxValue;
				if (!feature.GetIntegerAttribute(IHOAttribute.CSCALE, ref scale) && errorLog != null)
				{
					var dbPath = string.Format("{0} {1}", this.ProducingAgency, this.DataSetName);
					var isManual = manualFeatures.Contains(feature);
					errorLog.Log(dbPath, (int)feature.RecordName, "Feature " + feature.ToString() + ": scale region found without CSCALE attribute.", isManual, true);
				}
				regScales[entryCount] = scale;
				Shape shape1 = GetShape(feature);
				shape1.Reduce();
				scaleRegionShapes[entryCount++] = shape1;
				featureBounds2.Extend(shape1.Bounds);
			}

			// Equals is used because NaN == NaN is false, whereas double.Equals treats two NaNs as
			// equal. This branch runs when no coverage or scale region extended the bounds.
			if (featureBounds2.Area.Equals(double.NaN))
			{
				foreach (var feature in featuresToSummarise)
				{
					GBounds bounds = GetBounds(feature);
					// && binds tighter than ||, so an edge still NaN takes the first feature's
					// value. After that an edge moves outward only for non-zero values: lefts 3,
					// 0, 1 end at 1, with the 0 ignored.
					if (featureBounds2.left.Equals(double.NaN) || bounds.left < featureBounds2.left && bounds.left != 0)
						featureBounds2.left   = bounds.left;
					if (featureBounds2.right.Equals(double.NaN) || bounds.right > featureBounds2.right && bounds.right != 0)
						featureBounds2.right  = bounds.right;
					if (featureBounds2.top.Equals(double.NaN) || bounds.top > featureBounds2.top && bounds.top != 0)
						featureBounds2.top    = bounds.top;
					if (featureBounds2.bottom.Equals(double.NaN) || bounds.bottom < featureBounds2.bottom && bounds.bottom != 0)
						featureBounds2.bottom = bounds.bottom;
				}
			}
			// Runs after every GetShape and GetBounds call above, so the geometry cached as tags
			// during summarising is dropped.
			this.ClearTags();
			summary.SetBoundsMap(summaryEntries);
			summary.CoverageCount = coverages.Count;
			summary.ScaleRegionShapes = scaleRegionShapes;
			summary.RegionScales = regScales;
			summary.ContentBounds = featureBounds2;
			return summary;
		}
		#endregion
		#region Accesors
		/// <summary>
		/// Visits allFeatures and spatials only; manual features held in no other list keep their
		/// tags.
		/// </summary>
		public void ClearTags(object tag = null)
		{
			foreach (Feature feature in this.allFeatures)
				feature.ClearTags(tag);
			foreach (Spatial spatial in this.spatials)
				spatial.ClearTags(tag);
		}
		/// <summary>
		/// Lazily yields every feature sharing the spatial except the owner. The query re-runs on
		/// each enumeration.
		/// </summary>
		public static IEnumerable<Feature> GetAllTouching(Spatial spatial, Feature owningFeature)
		{
			return from feature in spatial.Features
				   where feature != owningFeature
				   select feature;
		}
		public IEnumerable<Feature> Search(SearchCriteria criteria)
		{
			return from feature in this.Features.Cast<Feature>()
				   where criteria(feature)
				   select feature;
		}
		/// <summary>
		/// Builds a new lookup from the current features on every read.
		/// </summary>
		public ILookup<GeoObjectLabel, Feature> FeatureLookup
		{
			get { return this.Features.ToLookup(p => p.GeoObjectLabel, p => p); }
		}
		#endregion
		#region Underlying Features

		/// <summary>
		/// Static switch between the topology-based search and the older query over group1Features.
		/// </summary>
		public static bool UseNewUnderlying = false;
		/// <summary>
		/// The older path tests only FeatureGroup 1 areas with the given predicate. The query it
		/// runs depends on the test feature's primitive, and any other primitive yields an empty
		/// list.
		/// </summary>
		public IEnumerable<Feature> Underlying(Feature testFeature, Predicate<Feature> test)
		{
			IEnumerable<Feature> result;
			if (UseNewUnderlying)
				result = this.Underlying_New(testFeature, test);
			else
			{
				Stopwatch sw = Stopwatch.StartNew();
				try
				{
					//look at all features in group 1
					Query.Query q = new Query.Query(this.group1Features, test);
					q.TestSetNonOverlapping = true;
					switch (testFeature.GeometricPrimitive)
					{
						case GeometricPrimitive.area:
							return q.FeaturesIntersectingAreaFeature(testFeature);
						case GeometricPrimitive.point:
							return q.FeaturesContainingPointFeature(testFeature);  
						case GeometricPrimitive.line:
							return q.FeaturesIntersectingLineFeature(testFeature);  
					}
					return new List<Feature>();
				}
				finally
				{
					sw.Stop();
				}
			}
			return result;
		}
		/// <summary>
		/// Chooses the topology-based search by primitive; an unrecognised primitive returns an
		/// empty set.
		/// </summary>
		public IEnumerable<Feature> Underlying_New(Feature testFeature, Predicate<Feature> test)
		{
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				HashSet<Feature> result = new HashSet<Feature>();
				switch (testFeature.GeometricPrimitive)
				{
					case GeometricPrimitive.area:
						result = UnderlyingArea(testFeature, test);
						break;
					case GeometricPrimitive.line:
						result = UnderlyingLine(testFeature, test);
						break;
					case GeometricPrimitive.point:
						result = UnderlyingPoint(testFeature, test);
						break;
				}
				return result;
			}
			finally
			{
				sw.Stop();
			}
		}

		/// <summary>
		/// Collects accepted features that share any spatial with the test area; the set removes
		/// duplicates reached through several spatials.
		/// </summary>
		HashSet<Feature> UnderlyingArea(Feature testFeature, Predicate<Feature> acceptor)
		{
			HashSet<Feature> hs = new HashSet<Feature>();
			foreach (var link in testFeature.Spatials)
			{
				var features = GetAllTouching(link.spatial, testFeature);
				foreach (var feature in features)
				{
					if (acceptor(feature))
						hs.Add(feature);
				}
			}
			return hs;
		}

		/// <summary>
		/// Gathers, per spatial of the line, the accepted features touching it, and merges them
		/// into one set.
		/// </summary>
		HashSet<Feature> UnderlyingLine(Feature testLine, Predicate<Feature> acceptor)
		{
			HashSet<Feature> hs = new HashSet<Feature>();
			foreach (SpatialLink link in testLine.Spatials)
			{
				IEnumerable<Feature> features = GetAllTouching(link.spatial, testLine);
				HashSet<Feature> lineTouchingCandidates = new HashSet<Feature>();
				foreach (Feature feature in features)
				{
					if (acceptor(feature))
						lineTouchingCandidates.Add(feature);
				}
				if (lineTouchingCandidates.Any())
				{
					foreach(Feature feature in lineTouchingCandidates)
						hs.Add(feature);
					//otherwise we search for closest line crossing/near the test line extents
				}
				else
				{
					FindUnderlyingCandidates(testLine, acceptor);
				}
			}

			return hs;
		}

		/// <summary>
		/// Features sharing a spatial with the point win outright. Otherwise candidates with
		/// intersecting bounds are tested, simplest first, against the first point of the feature's
		/// shape.
		/// </summary>
		HashSet<Feature> UnderlyingPoint(Feature testFeature, Predicate<Feature> acceptor)
		{
			HashSet<Feature> hs = FindTouchingFeatures(testFeature, acceptor);
			if (hs.Any())
				return hs;
			
			var center     = GetShape(testFeature).Points[0];
			var candidates = this.FindUnderlyingCandidates(testFeature, acceptor);
			HashSet<Feature> hs2 = new HashSet<Feature>();
			foreach (Feature feature in candidates)
			{
				switch (feature.GeometricPrimitive)
				{
					case GeometricPrimitive.line:
						//find all computed lines for this feature
						foreach (var link in feature.IsLocatedBy)
						{
							Shape ls = GetShape(link);
							if (ls != null)
							{ 
								var lineTester = new LineTester(ls.Part(0), ls.Bounds, true);
								lineTester.DetectOnly   = true;
								lineTester.InternalOnly = true;
								if (lineTester.PointIsCoincident(center.x, center.y))
								{
									hs2.Add(feature);
									break;
								}
							}
						}

						break;
					case GeometricPrimitive.point:
					case GeometricPrimitive.area:
						Shape shape = GetShape(feature);
						GBounds bounds = GetBounds(feature);
						// Point and area candidates are tested as polygons over all parts of their
						// cached shape.
						var tester = new PolygonTester(shape.AllParts(), bounds, true);
						tester.DetectOnly = true;
						if (tester.PointIsCoincident(center.x, center.y))
						{
							hs2.Add(feature);
						}
						break;
				}
			}
			return hs2;
		}
		HashSet<Feature> FindTouchingFeatures(Feature testFeature, Predicate<Feature> acceptor)
		{
			var hs = new HashSet<Feature>();
			foreach (var link in testFeature.Spatials)
			{
				var features = GetAllTouching(link.spatial, testFeature);
				foreach (var feature in features)
				{
					if (acceptor(feature))
						hs.Add(feature);
				}
			}
			return hs;
		}
		/// <summary>
		/// A bounding-box test narrows the candidates, then they are sorted by ascending coordinate
		/// count, so cheaper geometries come first.
		/// </summary>
		List<Feature> FindUnderlyingCandidates(Feature testFeature, Predicate<Feature> acceptor)
		{
			GBounds testBounds = GetBounds(testFeature);
			List<Feature> candidates = new List<Feature>();
			foreach (var f in this.Features.FindAll(acceptor))
			{
				GBounds bounds = GetBounds(f);
				if (bounds.Intersects(testBounds))
				{
					candidates.Add(f);
				}
			}
			candidates.Sort(ComplexitySorter);
			return candidates;
		}
		int ComplexitySorter(Feature lhs, Feature rhs)
		{
			int lc = CountPoints(lhs);
			int rc = CountPoints(rhs);
			return lc.CompareTo(rc);
		}
		/// <summary>
		/// Sums 2D and 3D coordinates over every spatial that locates the feature.
		/// </summary>
		int CountPoints(Feature f)
		{
			int count = 0;
			foreach (var link in f.IsLocatedBy)
				count += link.spatial.CoordinateList2D.Count + link.spatial.CoordinateList3D.Count;
			return count;
		}
		#endregion

		/// <summary>
		/// Point and area bounds come from the cached shape. Line bounds are built by extending
		/// over each edge's shape and cached under the bounds tag. Any other primitive returns
		/// GBounds.Zeroed.
		/// </summary>
		public static GBounds GetBounds(Feature feature)
		{
			object tag;
			GBounds bounds;
			switch (feature.GeometricPrimitive)
			{
				case GeometricPrimitive.point:
				case GeometricPrimitive.area:
					return GetShape(feature).Bounds;
				case GeometricPrimitive.line:
					tag = feature.GetTag(cBoundsTag);
					if (tag != null)
						return (GBounds)tag;
					bounds = GBounds.Empty;
					foreach (var link in feature.IsLocatedBy)
					{
						var shape = GetShape(link);
						bounds.Extend(shape.Points);
					}
					feature.SetTag(cBoundsTag, bounds);
					return bounds;
			}
			return GBounds.Zeroed;
		}
		/// <summary>
		/// The shape is cached on the feature, so a projection applies only on the first build;
		/// later calls return the cached shape whatever projection they pass. Lines throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static IO.SHP.Shape GetShape(Feature pointOrAreaFeature, Drasavo.Data.Navigation.IProjection projection = null)
		{
			Shape shape = pointOrAreaFeature.GetTag(cShapeTag) as Shape;
			if (shape == null)
			{
				switch (pointOrAreaFeature.GeometricPrimitive)
				{
					case GeometricPrimitive.point:
						shape = ShapeBuilder.BuildPointCollection(pointOrAreaFeature);
						break;
					case GeometricPrimitive.area:
						shape = ShapeBuilder.BuildAreaPolygon(pointOrAreaFeature);
						break;
					default:
						throw new ArgumentOutOfRangeException("Feature must be point or area");
				}
				if (projection != null)
					shape = shape.Project(projection);

				pointOrAreaFeature.SetTag(cShapeTag, shape);
			}
			return shape;
		}
		/// <summary>
		/// Only Edge spatials produce a shape; others return null. The shape is cached on the edge,
		/// so features sharing that edge share it.
		/// </summary>
		public static Shape GetShape(SpatialLink link, IProjection projection=null)
		{
			Edge edge = link.spatial as Edge;
			if (edge == null)
				return null;

			Shape shape = edge.GetTag(cShapeTag) as Shape;
			if (shape == null)
			{
				shape = ShapeBuilder.BuildLine(link);
				if (projection != null)
					shape = shape.Project(projection);

				edge.SetTag(cShapeTag, shape);
			}
			return shape;
		}

		/// <summary>
		/// Either DATSTA or DATEND alone is enough to add a fixed interval, but a periodic interval
		/// needs both TIMSTA and TIMEND. Only TIMSTA set returns false, and so does an exception
		/// from either interval constructor; no attributes at all returns true.
		/// </summary>
		public bool GenerateTimeDependency(Feature feature)
		{
			try
			{
				string dateStart = feature.GetStringAttribute(IHOAttribute.DATSTA);
				string dateEnd = feature.GetStringAttribute(IHOAttribute.DATEND);
				if (dateStart != null || dateEnd != null)
				{
					var fti = new FixedInterval(dateStart, dateEnd);
					feature.SetTag("FIXEDTIMEDEPENDENT", fti);
				}

				string timeStart = feature.GetStringAttribute(IHOAttribute.TIMSTA);
				string timeEnd = feature.GetStringAttribute(IHOAttribute.TIMEND);
				if (timeStart != null && timeEnd != null)
				{
					var pti = new PeriodicInterval(timeStart, timeEnd);
					feature.SetTag("PERIODICTIMEDEPENDENT", pti);
				}
				else if (timeEnd != null || timeStart != null)
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Feature records raise both maxima, while vector records raise only the record maximum.
		/// </summary>
		void GetMaxIdentifiers(IDataSet dataSet)
		{
			foreach (var featureRecord in dataSet.FeatureRecords)
			{
				if (this.MaxObjectIdentifier < featureRecord.ObjectId.FeatureIdentificationNumber)
					this.MaxObjectIdentifier = featureRecord.ObjectId.FeatureIdentificationNumber;
				if (this.MaxRecordIdentier < featureRecord.RecordId.RecordIdentificationNumber)
					this.MaxRecordIdentier = featureRecord.RecordId.RecordIdentificationNumber;
			}

			foreach (var vectorRecord in dataSet.VectorRecords)
			{
				if (this.MaxRecordIdentier < vectorRecord.RecordId.RecordIdentificationNumber)
					this.MaxRecordIdentier = vectorRecord.RecordId.RecordIdentificationNumber;
			}
		}

		/// <summary>
		/// Returns false and indexes nothing when PostCreate rejects the feature. Accepted area
		/// features of group 1 also go into group1Features, which Underlying searches.
		/// </summary>
		bool AddFeature(Feature feature, List<Feature> featureList)
		{
			bool added = false;
			if (this.PostCreate(feature))
			{
				if (feature.FeatureGroup == 1 && feature.GeometricPrimitive == GeometricPrimitive.area)
				{
					this.group1Features.Add(feature);
				}
				featureList.Add(feature);
				featureLookup[feature.Identifier] = feature;
				this.GenerateTimeDependency(feature);
				this.GatherStatistics(feature);
				added = true;
			}
			return added;
		}
		/// <summary>
		/// Adds DRVAL1 and DRVAL2 of depth areas to ContourValues. The set removes repeats, so
		/// areas 0–5 and 5–10 give {0, 5, 10}.
		/// </summary>
		void GatherStatistics(Feature f)
		{
			if (f.GeoObjectLabel == GeoObjectLabel.depthArea && f.GeometricPrimitive == GeometricPrimitive.area)
			{
				double doubleValue = 0.00;

				if (f.GetDoubleAttribute(IHOAttribute.DRVAL1, ref doubleValue))
					this.ContourValues.Add(doubleValue);
				if (f.GetDoubleAttribute(IHOAttribute.DRVAL2, ref doubleValue))
					this.ContourValues.Add(doubleValue);
			}
		}
		#region Update Application Member Functions

		/// <summary>
		/// Checks that update files arrive in sequence. Automatic updates must number
		/// BaseCellUpdateNumber+1, +2 and so on; a manual update must carry the last applied
		/// automatic number and the next manual set number. Once one check fails, cellValidity
		/// stays Missing, and later decodable updates are logged as out of sequence instead of
		/// applied.
		/// </summary>
		public void ApplyUpdates(S57Cell cell, Cache cache, List<S63ImportResult> results = null)
		{
			S57Cell.Validity cellValidity = S57Cell.Validity.Valid;
			int currentAutoUpdateNumber = BaseCellUpdateNumber + 1;
			int currentManualUpdateSetNumber = 1;
			int currentUpdateSetNumber = 0;
			string currentFileName = string.Empty;

			foreach (S57Cell.UpdateToApply updateToApply in cell.UpdatesToApply)
			{
				// The comparison ignores case; any other update type is treated as automatic.
				bool isManual = (string.Compare(updateToApply.UpdateType, "Manual", StringComparison.OrdinalIgnoreCase) == 0);
				if (!isManual)
				{
					currentUpdateSetNumber++;
					currentManualUpdateSetNumber = 1; // Reset to first Manual update in the series
				}

				currentFileName = Path.GetFileName(updateToApply.FilePath);
				int updateNumFromFilePath = BaseCellUpdateNumber;
				// The extension is split at 'm'. ".003" gives update 3, and ".003m2" gives update
				// 3 with manual set 2. With no extension the number stays BaseCellUpdateNumber.
				string[] fileNameInsets = Path.GetExtension(updateToApply.FilePath).Split('m');
				string updateSetMin = fileNameInsets[0];
				if (updateSetMin.Length > 1)
				{
					Int32.TryParse(updateSetMin.Substring(1), out updateNumFromFilePath);
				}

				if (isManual)
				{
					int updateSetMaj = 1;
					if (fileNameInsets.Length > 1)
					{
						Int32.TryParse(fileNameInsets[1], out updateSetMaj);
					}

					if (updateSetMaj != currentManualUpdateSetNumber)
						cellValidity = S57Cell.Validity.Missing;
					// A manual update belongs to the automatic update most recently applied, one
					// below the next expected number.
					if (updateNumFromFilePath != currentAutoUpdateNumber - 1)
						cellValidity = S57Cell.Validity.Missing;
				}
				else
				{
					if (updateNumFromFilePath != currentAutoUpdateNumber)
						cellValidity = S57Cell.Validity.Missing;
				}

				// A missing file marks both this update and the running validity as Missing.
				if (!File.Exists(updateToApply.FilePath)) // Missing file
				{
					updateToApply.Validity = S57Cell.Validity.Missing;
					cellValidity = S57Cell.Validity.Missing;
				}
				else
				{
					S57.S57Decoder decoder = new S57.S57Decoder();
					var cellFile = cell.LookupFileReference(updateToApply.FilePath);
					
					S63ErrorCode loadCode = cache.LoadCellFile(decoder, updateToApply.FilePath, cell, cellFile.CRC, results, isManual);
					if (cache.CheckCanDecode(loadCode))
					{
						S63ImportResult decodeResult = new S63ImportResult(string.Format("Decode update {0}", currentFileName), loadCode);
						if (results != null)
						{
							results.Add(decodeResult);
						}
						updateToApply.Validity = S57Cell.Validity.Valid;

						// Only apply updates if all previous updates are valid
						if (cellValidity == S57Cell.Validity.Valid)
						{
							// The counters advance only when an update is actually applied, so the
							// next file is checked against the next number.
							if (isManual)
								currentManualUpdateSetNumber++;
							else
								currentAutoUpdateNumber++;
							cache.UpdateENCRecordUpdate(cell.ENC, decoder.GeneralInfo);
						}
						else // Skip updates if one has already failed
						{
							cache.LogUpdate(currentFileName, "Update out of sequence", isManual, false);
							if (results != null)
							{
								results.Add(new S63ImportResult(string.Format("Apply update {0}", currentFileName), S63ErrorCode.SSE23));
							}
						}
					}
					else
					{
						// A load failure marks the whole cell Failed but does not change the
						// running cellValidity.
						cell.CellValidity = S57Cell.Validity.Failed;
						updateToApply.Validity = S57Cell.Validity.Failed;
						cache.LogUpdate(currentFileName, "Failed to load update file", isManual, false);
						S63ImportResult decodeResult = new S63ImportResult(string.Format("Apply update {0}", currentFileName), loadCode);
						if (results != null)
						{
							results.Add(decodeResult);
						}
					}
				}

			}
		}

		/// <summary>
		/// Appends every manual feature's identifier, cast to long, and then saves. Repeated calls
		/// add the same identifiers again.
		/// </summary>
		public void DeleteAllManualUpdatesFromDisplay()
		{
			foreach (var feature in this.ManualFeatures)
			{
				this.ManualFeaturesHideList.Add((long)feature.Identifier);
			}

			this.SaveManualFeaturesHideList();
		}

		/// <summary>
		/// Starts a fresh list, so an absent file yields an empty list. The read format follows
		/// FileVersion, not the file's contents.
		/// </summary>
		void LoadManualFeaturesHideList()
		{
			this.manualFeaturesHideList = new List<long>();
			if (File.Exists(this.ManualFeaturesHideListFilePath))
			{
				using (Stream stream = File.Open(this.ManualFeaturesHideListFilePath, FileMode.Open))
				{
					if (FileVersion <= 4) //use binary formatter
					{
						var binFormatter = new BinaryFormatter();
						binFormatter.Binder = new HideListBinder();
						this.manualFeaturesHideList = (List<long>)binFormatter.Deserialize(stream);
					}
					else
					{
						using (var reader = new BinaryReader(stream))
						{
							var count = reader.ReadInt32();
							for (var i = 0; i < count; i++)
							{
								var id = reader.ReadInt64();
								this.manualFeaturesHideList.Add(id);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Limits deserialisation to List&lt;long&gt;, long[] and long; any other type name throws
		/// SerializationException.
		/// </summary>
		sealed class HideListBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[System.Int64,", StringComparison.Ordinal))
					return typeof(List<long>);
				if (typeName == "System.Int64[]")
					return typeof(long[]);
				if (typeName == "System.Int64")
					return typeof(long);
				throw new SerializationException("Unexpected type in hide list: " + typeName);
			}
		}

		/// <summary>
		/// Reading the path creates the directory as a side effect. The name comes from DataSetName
		/// and EditionNumber, such as "name_3.txt".
		/// </summary>
		string ManualFeaturesHideListFilePath
		{
			get
			{
				string manualFeaturesHideListDir = cManualUpdatesHideListDirectory;
				if (!Directory.Exists(manualFeaturesHideListDir))
					Directory.CreateDirectory(manualFeaturesHideListDir);
				string fileName = string.Format("{0}_{1}.txt", this.DataSetName, this.EditionNumber);
				return Path.Combine(manualFeaturesHideListDir, fileName);
			}
		}
        private const string cManualUpdatesHideListDirectory = @"C:\VesselData\ManualUpdatesToHide";
		/// <summary>
		/// Loads first when the list is null, so existing entries on disk are kept. FileMode.Create
		/// truncates the file before the new content is written.
		/// </summary>
		public void SaveManualFeaturesHideList()
		{
			if (this.manualFeaturesHideList == null)
				this.LoadManualFeaturesHideList();
			using (Stream stream = File.Open(this.ManualFeaturesHideListFilePath, FileMode.Create))
			{
				if (FileVersion <= 4) //use binary formatter
				{
					var binFormatter = new BinaryFormatter();
					binFormatter.Serialize(stream, this.manualFeaturesHideList);
				}
				else
				{
					using (var writer = new BinaryWriter(stream))
					{
						writer.Write(this.manualFeaturesHideList.Count);
						foreach (var id in this.manualFeaturesHideList)
						{
							writer.Write(id);
						}
					}
				}
			}
		}

        /// <summary>
        /// Because of Conditional("DEBUG"), calls take place only in builds that define DEBUG; the
        /// method just counts features.
        /// </summary>
        [Conditional("DEBUG")]
        public void Dump() 
        {
            int i = 0;
            foreach (Feature feature in this.Features)
            {
                ++i;
            }
        }
        /// <summary>
        /// Writes only a numbered "Feature i: " prefix for each feature, then a single newline.
        /// </summary>
        [Conditional("DEBUG")]
        public void Dump(TextWriter writer)
        {
            int i = 0;
            foreach (Feature feature in this.Features)
            {
                writer.Write(string.Format("Feature {0}: ", i));
                ++i;
            }
            writer.WriteLine("");
        }
		#endregion
	}
}
