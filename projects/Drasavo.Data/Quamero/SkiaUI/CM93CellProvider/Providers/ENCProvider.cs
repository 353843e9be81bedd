/*
 * Turns the feature models of cached chart cells into display shapes held in one globe layer per
 * display category, plus a separate layer for user marks. A refresh runs PrepareRefresh, then
 * RefreshCells, which for each loaded cell fetches its model and a per-cell CellDisplayCache,
 * filters the features, reuses cached shapes or symbolises points, lines and areas through the
 * ENCLookup, then adds overscale and coverage overlays. The Output methods place shapes into
 * layers by category and record them in the current cell's cache. Option, theme and lookup-table
 * events empty parts of those caches, so the next refresh symbolises the affected features again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using ClipperLib;

using Quamero.Data.CM93;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.S100;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.S101ENCProvider;

using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;

namespace Quamero.SkiaUI.CM93CellProvider.Providers
{
	/// <summary>
	/// Plays the globe layer provider, lookup client and caching layer roles at once; the
	/// per-refresh fields below are overwritten cell by cell, so calls made during RefreshCells see
	/// the state of the cell being processed.
	/// </summary>
	public class ENCProvider : IGlobeLayerProvider, IENCLookupClient, ICachingLayer
	{
		public GlobeData globeData;
		/// <summary>
		/// One layer per DisplayCategory, indexed by the category's numeric value; null until
		/// AddLayers runs, and most symbolisation paths index it without a null check, so AddLayers
		/// must come first.
		/// </summary>
		public ENCLayer[] layers;

		/// <summary>
		/// Summary of the cell currently being refreshed; AcceptFeature reads its per-feature
		/// bounds and adds any that are missing.
		/// </summary>
		protected Summary activeCellSummary;
		protected GBounds activeBounds;
		protected double activeScale;
		protected DateTime activeReferenceStartTime;
		protected DateTime activeReferenceEndTime;
		protected IRenderCache renderCache;
		/// <summary>
		/// Display cache of the cell currently being symbolised; RefreshCells and
		/// SymboliseManualModel switch it, and SymboliseList, ProcessOverscale and the Output
		/// methods write into whichever cache it holds.
		/// </summary>
		protected CellDisplayCache cellDisplayCache;
		protected CM93Cache cellCache;

		private Drasavo.Data.ENC.UsageBand usageBand;
		private GlobeData.Layer marksLayer;
		/// <summary>
		/// Set by PrepareRefresh; gates the overscale overlay in ProcessOverscale.
		/// </summary>
		private bool higherScaleLoaded;
		private bool lowestScaleDisplayed;
		/// <summary>
		/// Overscale ratios gathered during a refresh; null means no overscale was seen, which
		/// ReportOverscaleInfo reports as 1.0.
		/// </summary>
		private double? minOverscale;
		private double? maxOverscale;
		/// <summary>
		/// Counts of cells that produced output in this refresh, split by IsOfficial; reset in
		/// PrepareRefresh.
		/// </summary>
		private int officialCellCount;
		private int unofficialCellCount;

		private ENCLookup encLookup;
		private S52Options encOptions;

		protected List<CM93CellInfo> cells = new List<CM93CellInfo>();
		protected List<CM93CellInfo> renderedCells = new List<CM93CellInfo>();
		/// <summary>
		/// Coverage area features queued by AcceptFeature; ProcessOverscale treats them as grossly
		/// overscaled when the cell is expanded by cGrossOverscale or more.
		/// </summary>
		private readonly List<Feature> mcovr = new List<Feature>();
		/// <summary>
		/// Scale features tracked by AcceptFeature so that ProcessOverscale can compare their scale
		/// value with the view scale.
		/// </summary>
		private readonly List<Feature> mcscl = new List<Feature>();

		/// <summary>
		/// Ratio at or above which features join the grossly overscaled set, e.g. compilation scale
		/// 50000 viewed at 25000 gives 2.0 and qualifies.
		/// </summary>
		private const double cGrossOverscale = 2.0;

		#region S101 nonHO transition symbology

		/// <summary>
		/// Presenter for the boundary polygons drawn by SymboliseUnofficialBoundaries.
		/// </summary>
		private ThemedPresenter nonHOPresenter;

		#endregion

		internal delegate void CellBoundaryAvailabilityChanged(IS57ENC enc, Summary summary);
		/// <summary>
		/// The constructor assigns an empty handler, so it can be invoked without a null check.
		/// </summary>
		internal CellBoundaryAvailabilityChanged CellBoundaryChanged { get; set; }

		/// <summary>
		/// encOptions is assigned before the lookup is created and before ConnectCacheManagement
		/// runs, because both use it; the LookupManager setter also subscribes to the lookup's
		/// table change events.
		/// </summary>
		public ENCProvider(Drasavo.Data.ENC.UsageBand usageBand, GlobeController controller, CM93Cache cache, S52Options options)
		{
			this.usageBand = usageBand;
			globeData = controller.TheGlobe;
			cellCache = cache;
			encOptions = options;
			LookupManager = new ENCLookup(this, new ENCPresenterFactory(), encOptions);
			// With no filter, SymboliseList passes every feature on to the later checks.
			ClientFilter = null;
			nonHOPresenter = new ThemedPresenter(ENCTheme.ComplexPen("NONHODAT"));
			CellBoundaryChanged = (enc, summary) => { };
			ConnectCacheManagement();
		}

		#region L A Y E R   M A N A G E M E N T

		/// <summary>
		/// Drops the loaded cell list, empties every layer and resets the lookup; the per-cell
		/// display caches held in cellCache are not touched here.
		/// </summary>
		public virtual void ClearAll()
		{
			cells.Clear();
			if (layers != null)
			{
				foreach (ENCLayer layer in layers)
				{
					layer.Reset();
				}
			}
			encLookup.Reset();
		}

		/// <summary>
		/// Runs only while layers is null, so repeated calls add nothing. It creates one layer per
		/// DisplayCategory value 0 to 2, named from LayerPrefix, the usage band and the category,
		/// then adds the marks layer after them.
		/// </summary>
		public virtual void AddLayers()
		{
			if (layers == null)
			{
				int layerCount = 3;
				layers = new ENCLayer[layerCount];

				for (int gi = 0; gi < layerCount; gi++)
				{
					DisplayCategory dc = (DisplayCategory)gi;
					string cname = string.Format("{0}ENC_{1}_category_{2}",
													LayerPrefix,
													UsageBand,
													dc);
					// Enable layer if feature category is permitted
					Func<bool> enable = Options.CategoryVisibility[dc].Visible;
					// The visibility delegate is handed to the layer as a Func, so it is evaluated
					// when asked rather than fixed at creation.
					ENCLayer l = new ENCLayer(cname, enable, this);
					layers[gi] = l;
					l.ViewScaleMax = 0;
					l.ViewScaleMin = 0;
					l.CullPolygons = false;
					// Layers are added to the globe in category order, which StartIndex and
					// EndIndex read back through the first and last layer.
					globeData.AddLayer(l);
				}
				marksLayer = new GlobeData.Layer(string.Format("ENC {0} user highlights/selections", UsageBand));
				globeData.AddLayer(marksLayer);
			}
		}

		#endregion

		#region D A T A   N A V I G A T I O N

		public IEnumerable<CM93CellInfo> LoadedCells
		{
			get { return cells; }
		}

		/// <summary>
		/// Cells that accepted at least one feature during the last RefreshCells pass.
		/// </summary>
		public IEnumerable<CM93CellInfo> RenderedCells
		{
			get { return renderedCells; }
		}

		/// <summary>
		/// Exposes the live list, so cells added here are what RefreshCells iterates on the next
		/// pass.
		/// </summary>
		public List<CM93CellInfo> Cells
		{
			get { return cells; }
		}

		/// <summary>
		/// Sets up data structures before calling RefreshRectangle.
		/// </summary>
		/// <param name="higherScaleLoaded"></param>
		/// <param name="lowestScaleDisplayed"></param>
		public void PrepareRefresh(bool higherScaleLoaded, bool lowestScaleDisplayed)
		{
			// Everything reset here is accumulated across all cells during RefreshCells, so
			// skipping this call would merge overscale data, coverage queues, counts and rendered
			// cells from the previous pass.
			this.minOverscale = null;
			this.maxOverscale = null;
			this.mcovr.Clear();
			this.mcscl.Clear();
			this.higherScaleLoaded = higherScaleLoaded;
			this.lowestScaleDisplayed = lowestScaleDisplayed;
			this.officialCellCount = 0;
			this.unofficialCellCount = 0;
			this.renderedCells.Clear();
		}

		/// <summary>
		/// Reloads the viewable area.
		/// </summary>
		public virtual void RefreshCells(RenderingContext renderingContext, bool autoLoading = true)
		{
			// The view bounds and scale are captured once for the whole pass; AcceptFeature,
			// ProcessOverscale and IsTimeEnabled read these fields rather than the rendering
			// context.
			try
			{
				this.activeBounds = (GBounds)renderingContext.viewBounds;
				this.activeScale = renderingContext.ViewScale;
				// With no reference start the day is today, and with no end the window collapses
				// to the start, which IsTimeEnabled treats as a single date.
				this.activeReferenceStartTime = encOptions.ReferenceStartTime ?? DateTime.Today;
				this.activeReferenceEndTime = encOptions.ReferenceEndTime ?? activeReferenceStartTime;

				// A view scale of zero or less leaves Berthing as the display band.
				UsageBand displayBand = UsageBand.Berthing;
				if (activeScale > 0)
				{
					displayBand = Drasavo.Data.ENC.UsageBandInfo.FromScale(activeScale);
				}

				if (layers != null)
				{
					// make sure symbolised features don't contribute to extents afterwards
					foreach (ENCLayer layer in layers)
					{
						layer.Reset();
					}
				}

				// Layer change notifications are held for the whole pass and resumed in the
				// finally block, even if a cell throws.
				SuppressLayerChanges();
				// Iterate the active cell set
				foreach (CM93CellInfo cell in cells.ToArray())
				{
					// With auto loading on, a provider whose band has a higher numeric value than
					// the band derived from the view scale draws nothing in this pass.
					if ((autoLoading) && ((int)UsageBand > (int)displayBand))
					{
						continue;
					}

					// The summary is installed and the lookup is given this cell's static data
					// before symbolising, because AcceptFeature reads the summary for each feature
					// of this cell.
					Summary cellSummary = cellCache.GetSummaryIfPresent(cell);
					this.activeCellSummary = cellSummary;
					encLookup.StaticData = cellSummary.StaticData;

					IHOENCDataModel encModel = cellCache.GetModel(cell);
					// Cells whose model is absent or not yet populated are skipped for this pass,
					// with no counting and no overlays.
					if ((encModel != null) && encModel.IsPopulated)
					{
						// check for a display cache
						cellDisplayCache = cellCache.GetClientData<CellDisplayCache>(cell);
						if (cellDisplayCache == null)
						{
							// create a display cache
							cellDisplayCache = new CellDisplayCache(renderCache);
							// associate it with the enc cell
							cellCache.SetClientData<CellDisplayCache>(cell, cellDisplayCache);
						}

						// A scale change of more than one unit invalidates scale dependent output,
						// e.g. 20000 to 20001.5 purges it while 20000 to 20000.5 keeps it;
						// overloaded groups carrying SCAMIN or AREAMAX are dropped as well.
						if (Math.Abs(activeScale - cellDisplayCache.lastScale) > 1)
						{
							// purge any scale dependent render instructions
							if (cellDisplayCache.renderCache != null)
							{
								cellDisplayCache.renderCache.ClearScaleDependent();
							}
							ClearOverloadedScaleDependent(cellDisplayCache);
						}

						// Recorded after the check so the next pass compares against this scale.
						cellDisplayCache.lastScale = activeScale;

						Stopwatch timeToSymbolise = Stopwatch.StartNew();
						// A cell counts as rendered when any feature was accepted, even if all its
						// shapes came from the cache.
						if (SymboliseModel(encModel))
						{
							renderedCells.Add(cell);
							if (encModel.IsOfficial)
							{
								officialCellCount++;
							}
							else
							{
								unofficialCellCount++;
							}
						}
						// Overscale and scale region overlays run for every populated cell,
						// whether or not SymboliseModel accepted anything.
						ProcessOverscale(encModel);
						SymboliseScaleRegions(cell, encOptions);

						timeToSymbolise.Stop();
					}
				}
			}
			catch (Exception x)
			{
				// Errors go to ExceptionHandler, and the cells after the failing one are not
				// processed in this pass.
				new ExceptionHandler(x);
			}
			finally
			{
				ReactivateLayerChanges();
			}

		}

		public void ReportCellSources(out int official, out int unofficial)
		{
			// Counts reflect the RefreshCells pass since the last PrepareRefresh.
			official = officialCellCount;
			unofficial = unofficialCellCount;
		}

		public bool ReportOverscaleInfo(out double minFactor, out double maxFactor)
		{
			// Unset ratios are reported as 1.0; the return value tells whether either was set,
			// e.g. with only a scale feature at x = 3 both factors are 3 and it returns true.
			if (!minOverscale.HasValue) minFactor = 1.0; else minFactor = minOverscale.Value;
			if (!maxOverscale.HasValue) maxFactor = 1.0; else maxFactor = maxOverscale.Value;
			return maxOverscale.HasValue || minOverscale.HasValue;
		}

		#endregion

		#region O V E R S C A L E

		public List<Feature> GrosslyOverscaledFeatures
		{
			get { return grosslyOverscaled; }
		}

		protected void ProcessOverscale(IHOENCDataModel encModel)
		{
			// no overscale when active scale is higher than compilation
			bool expandingCurrentBand = (activeScale < encModel.CompilationScale);

			// A new list is created on each call, so GrosslyOverscaledFeatures holds only the
			// features of the last processed cell.
			grosslyOverscaled = new List<Feature>();
			if (expandingCurrentBand)
			{
				// The ratio is compilation scale over view scale, e.g. 50000 / 20000 = 2.5; as 2.5
				// is at least cGrossOverscale, every queued coverage feature is grossly
				// overscaled.
				maxOverscale = encModel.CompilationScale / activeScale;
				minOverscale = encModel.CompilationScale / activeScale;

				if (maxOverscale >= cGrossOverscale)
				{
					// add all explicit coverage features
					grosslyOverscaled.AddRange(mcovr);
				}
			}

			// for those, check the minimum scalebar value
			foreach (Feature f in mcscl)
			{
				// A feature without the scale attribute keeps 0, which is never above a positive
				// view scale, so it is passed over.
				int minPresentationScale = 0;
				f.GetIntegerAttribute(IHOAttribute.sbScale, ref minPresentationScale);
				if (activeScale < minPresentationScale)
				{
					// e.g. a scale value of 30000 at a view of 10000 gives x = 3, which widens the
					// running min and max; the feature joins the gross set only when the cell's
					// compilation scale did not already cause expansion.
					double x = (double)minPresentationScale / activeScale;

					if ((!maxOverscale.HasValue) || (maxOverscale < x)) maxOverscale = x;
					if ((!minOverscale.HasValue) || (minOverscale > x)) minOverscale = x;

					if ((!expandingCurrentBand) && (x >= cGrossOverscale))
					{
						grosslyOverscaled.Add(f);
					}
				}
			}

			// overscale triggers overlay display only when ECDIS settings allow and
			// a higher scale is loaded
			if ((Options.SymboliseOverScaleRegions) && (higherScaleLoaded))
			{
				// Each gross feature gets a display cache entry if it has none, then the shared
				// overscale pattern symbolisation is presented over its area.
				foreach (Feature overscaleFeature in grosslyOverscaled)
				{
					if (cellDisplayCache.GetSymbolisationShapes(overscaleFeature) == null)
					{
						// cache area info
						cellDisplayCache.AddFeature(overscaleFeature);
					}
					// apply symbolisation associated with feature - makes all features applicable to the lookup method
					Symbolisation modifer = MakeOverscaleOverlay();
					// generate symbolisation ready for output
					encLookup.PresentArea(overscaleFeature, modifer);
				}
			}
		}


		Symbolisation overscaleSymbolisation;
		/// <summary>
		/// Built once and reused by every call; rebuilt if the held instance has lost its pattern
		/// fill.
		/// </summary>
		private Symbolisation MakeOverscaleOverlay()
		{
			if ((overscaleSymbolisation == null) || (overscaleSymbolisation.PatternFill == null))
			{
				this.overscaleSymbolisation = new Symbolisation();
				this.overscaleSymbolisation.Priority = 3;
				this.overscaleSymbolisation.Category = DisplayCategory.Standard;
				this.overscaleSymbolisation.OverRadar = true;
				this.overscaleSymbolisation.ViewingGroup = "21030";
				this.overscaleSymbolisation.PatternFill = PatternFillInstruction.Direct("OVERSC01");
			}
			return overscaleSymbolisation;
		}
		#endregion

		#region S U R V E Y   C O V E R A G E   R E G I O N S

		ENCTheme.PenProvider scaleRegionPen;

		private ENCTheme.PenProvider ScaleregionPen
		{
			get
			{
				if (scaleRegionPen == null)
				{
					scaleRegionPen = ENCTheme.ScaledPen("SOLD-3", S52Brush.DNGHL);
				}
				return scaleRegionPen;
			}
		}

		ThemedPresenter scaleRegionPresenter;
		private ThemedPresenter ScaleRegionPresenter
		{
			get
			{
				if (scaleRegionPresenter == null)
				{
					scaleRegionPresenter = new ThemedPresenter(ScaleregionPen);
				}
				return scaleRegionPresenter;
			}
		}

		Symbolisation scaleRegionSymbolisation;
		/// <summary>
		/// Lazily built; its Standard category is what GetLayerIndex uses to place the scale region
		/// polygons.
		/// </summary>
		private Symbolisation ScaleRegionSymbolisation
		{
			get
			{
				if (scaleRegionSymbolisation == null)
				{
					scaleRegionSymbolisation = new Symbolisation();
					scaleRegionSymbolisation.Priority = 3;
					scaleRegionSymbolisation.OverRadar = true;
					scaleRegionSymbolisation.Category = DisplayCategory.Standard;
					scaleRegionSymbolisation.ViewingGroup = "21030";
				}
				return scaleRegionSymbolisation;
			}
		}

		protected void SymboliseScaleRegions(CM93CellInfo cell, S52Options options)
		{
			// Draws only when chart scale boundaries are visible; a non-blank data coverage line
			// string becomes a single polygon added to the Standard category layer.
			if (options.CategoryVisibility.ChartScaleBoundaries.IsVisible)
			{
				int layerIndex = GetLayerIndex(ScaleRegionSymbolisation);
				List<Shape> scales = new List<Shape>();

				S100_DataCoverage dataCoverage = cell.Discovery.DataCoverage;
				if (!string.IsNullOrWhiteSpace(dataCoverage.LineString))
				{
					List<GPoint> points = GPoint.CreatePointsFromLineString(dataCoverage.LineString);
					scales.Add(new Shape(ShapeType.Polygon, new GPoint[][] { points.ToArray() }));
				}

				foreach (Shape shape in scales)
				{
					ENCPolygon outputLine = ENCShapeBuilder.BuildAreaPolygon(shape);
					outputLine.Presenter = ScaleRegionPresenter;
					outputLine.LayerIndex = layerIndex;
					layers[layerIndex].AddPolygon(outputLine);
				}
				scales = null;
			} // switched off in S52Options         
		}

		#endregion

		#region U N O F F I C I A L   -   O F F I C I A L   B O U N D A R Y   C O V E R A G E   

		/// <summary>
		/// Highlight coverage->noncoverage boundaries.
		/// Applies only to official cells as applied determination of unofficial areas.
		/// </summary>
		public void SymboliseUnofficialBoundaries(IEnumerable<CM93CellInfo> higherBandCells, IEnumerable<GPoint> visibleRegion, bool renderNoCoverageInOfficial)
		{
			// When requested, the no-coverage areas of official rendered cells are drawn as
			// boundary polygons in the DisplayBase layer.
			if (renderNoCoverageInOfficial)
			{
				foreach (CM93CellInfo cell in renderedCells)
				{
					IHOENCDataModel model = cellCache.GetModel(cell);
					if (model.IsOfficial)
					{
						foreach (Feature f in model.Features)
						{
							if (f.GeoObjectLabel == GeoObjectLabel.CoverageAreaPolygon)
							{
								CATCOV eAreaNotCovered = CATCOV.Undefined;
								if ((f.GetEnumAttribute(IHOAttribute.attCATCOV, ref eAreaNotCovered)) && (eAreaNotCovered == CATCOV.NoCoverage))
								{
									ENCPolygon p = ENCShapeBuilder.BuildAreaPolygon(f);
									// Counter-clockwise perimeters are reversed so these polygons
									// are clockwise.
									if (!p.Perimeter.IsClockwise)
									{
										p = new ENCPolygon(p.Perimeter.CloneReverse());
									}
									p.Presenter = nonHOPresenter;

									// add to the relevant layer
									int layerIndex = GetLayerIndex(3, DisplayCategory.DisplayBase);
									// GetLayerIndex ignores the priority argument, so the layer is
									// chosen by DisplayBase alone.
									layers[layerIndex].AddPolygon(p);
								}
							}
						}
					}
				}
			}

			// skip work if we have no unofficial cells loaded
			if (unofficialCellCount == 0) return;
			Debug.WriteLine("\n>>>>>>>>>>>>> Checking for unofficial boundaries >>>>>>>>>>>>>\n");

			// assemble a collection of clipper polygons for coverage regions
			List<List<IntPoint>> higherCoverage = new List<List<IntPoint>>();
			// Higher band coverage is gathered from each given cell's summary, taking part 0 of
			// each scale region shape as a clipper ring.
			foreach (CM93CellInfo higher in higherBandCells)
			{
				Summary cellSummary = cellCache.GetSummaryIfPresent(higher);
				for (int i = 0; i < cellSummary.CoverageCount; i++)
				{
					List<IntPoint> pPoints = ENCShapeBuilder.GetClipperPolygon(cellSummary.ScaleRegionShapes[i].Part(0));
					higherCoverage.Add(pPoints);
				}
			}

			// generate a clipping polygon based om the current view
			List<IntPoint> cp = ENCShapeBuilder.GetClipperPolygon(visibleRegion);

			// for each unofficial cell being displayed, look for sectors in that cell's coverage area
			// which are not covered by coverage regions of a higher band
			foreach (CM93CellInfo cell in renderedCells)
			{
				// For official cells only the explicit no-coverage areas are drawn; the clipping
				// below is reserved for unofficial cells.
				IHOENCDataModel model = cellCache.GetModel(cell);
				if (model.IsOfficial)
				{
					// render issues for soft boundaries - by allowing Standard band boundardies, 
					// unofficial overhead cell boundaries are not rendered.
					// For S101 transitions most rendering is achieved by this mechanism
					foreach (Feature f in model.Features)
					{
						if (f.GeoObjectLabel == GeoObjectLabel.CoverageAreaPolygon)
						{
							CATCOV eAreaNotCovered = CATCOV.Undefined;
							if ((f.GetEnumAttribute(IHOAttribute.attCATCOV, ref eAreaNotCovered)) && (eAreaNotCovered == CATCOV.NoCoverage))
							{
								ENCPolygon p = ENCShapeBuilder.BuildAreaPolygon(f);
								if (!p.Perimeter.IsClockwise)
								{
									p = new ENCPolygon(p.Perimeter.CloneReverse());
								}
								p.Presenter = nonHOPresenter;

								// add to the relevant layer
								int layerIndex = GetLayerIndex(3, DisplayCategory.DisplayBase);
								layers[layerIndex].AddPolygon(p);
							}
						}
					}
					// explicit breaks have been rendered already
					continue;
				}
				else
				{
					// The cell's coverage rings are intersected with the visible region using
					// even-odd fill, so an area covered by two of this cell's rings counts as
					// outside.
					Clipper pv = new Clipper();
					Summary sargasso;

					// add all scale regions if this cell
					sargasso = cellCache.GetSummaryIfPresent(cell);
					for (int i = 0; i < sargasso.CoverageCount; i++)
					{
						List<IntPoint> sPoints = ENCShapeBuilder.GetClipperPolygon(sargasso.ScaleRegionShapes[i].Part(0));
						pv.AddPath(sPoints, PolyType.ptSubject, true);
					}
					pv.AddPath(cp, PolyType.ptClip, true);

					// first clip the subject area (standard band coverage) to the view
					List<List<IntPoint>> stdOverlap = new List<List<IntPoint>>();
					pv.Execute(ClipType.ctIntersection, stdOverlap, PolyFillType.pftEvenOdd);

					// remove regions occupied by any higher band coverage of interest
					Clipper mc = new Clipper();
					mc.AddPaths(stdOverlap, PolyType.ptSubject, true);
					foreach (List<IntPoint> ccp in higherCoverage)
					{
						mc.AddPaths(higherCoverage, PolyType.ptClip, true);
					}

					// form the result extracting it as a polytree to get hole relationship between polygons
					PolyTree resolvedIntersection = new PolyTree();
					// The difference uses non-zero fill on both sides, so any area under at least
					// one higher coverage ring is removed, e.g. a view strip half covered by a
					// higher cell leaves the uncovered half as the unofficial region.
					mc.Execute(ClipType.ctDifference, resolvedIntersection, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

					// only a hole tree will interest us at the polygon level
					if (resolvedIntersection.ChildCount > 0)
					{
						int layerIndex = GetLayerIndex(3, DisplayCategory.DisplayBase);
						foreach (PolyNode node in resolvedIntersection.Childs)
						{
							// do not need to handle children of any region, they will be another polygon feature, possibly with holes
							ENCPolygon r = ENCShapeBuilder.GetPolygonFromClipper(node);
							r.Presenter = nonHOPresenter;
							layers[layerIndex].AddPolygon(r);
						}
					}
				}
			}
		}

		#endregion

		#region P R O P E R T I E S

		public Drasavo.Data.ENC.UsageBand UsageBand
		{
			get { return usageBand; }
			set { usageBand = value; }
		}

		public GlobeData.Layer MarksLayer
		{
			get { return marksLayer; }
			set { marksLayer = value; }
		}

		public int LayerCount
		{
			get
			{
				// The extra one is the marks layer added after the category layers.
				return (layers.Count() + 1);
			}
		}

		public IsCoveredByS101 IsCoveredByS101
		{
			get;
			set;
		}

		public string LayerPrefix
		{
			get;
			set;
		} = "";

		/// <summary>
		/// Function filter on features.
		/// </summary>
		public Predicate<Feature> ClientFilter
		{
			get;
			set;
		}

		public ENCLookup LookupManager
		{
			get { return encLookup; }
			set
			{
				// Swapping the lookup moves the three table change subscriptions from the old
				// instance to the new one, so only the current lookup can clear this provider's
				// caches.
				if (encLookup != null)
				{
					encLookup.ActiveAreaTableChanged -= new EventHandler(AreasTableChanged);
					encLookup.ActiveLineTableChanged -= new EventHandler(LinesTableChanged);
					encLookup.ActivePointTableChanged -= new EventHandler(PointsTableChanged);
				}

				encLookup = value;

				if (encLookup != null)
				{
					encLookup.ActiveAreaTableChanged += new EventHandler(AreasTableChanged);
					encLookup.ActiveLineTableChanged += new EventHandler(LinesTableChanged);
					encLookup.ActivePointTableChanged += new EventHandler(PointsTableChanged);
				}
			}
		}

		// the portrayal options
		public S52Options Options
		{
			get { return encOptions; }
		}

		public int StartIndex
		{
			get
			{
				// Position of the first category layer in the globe's layer list.
				ENCLayer firstLayer = layers.FirstOrDefault();
				return globeData.IndexOf(firstLayer);
			}
		}

		public int EndIndex
		{
			get
			{
				ENCLayer lastLayer = layers.LastOrDefault();
				int index = globeData.IndexOf(lastLayer);

				return index + 2;
			}
		}

		public CellDisplayCache DisplayCache
		{
			get { return cellDisplayCache; }
			set { cellDisplayCache = value; }
		}

		public CM93Cache CellCache
		{
			get { return cellCache; }
		}

		/// <summary>
		/// Feature types that DisableLandDisplay adds to IgnoredFeatureTypes.
		/// </summary>
		private static readonly List<GeoObjectLabel> landFeatures;

		static ENCProvider()
		{
			landFeatures = new List<GeoObjectLabel>()
					{
						GeoObjectLabel.DepressionOrDryLand,
						GeoObjectLabel.DryLand,
						GeoObjectLabel.LandSpot,
						GeoObjectLabel.Hillock,
						GeoObjectLabel.Coastline
					};
		}

		/// <summary>
		/// Only land features will be ignored
		/// </summary>
		public void DisableLandDisplay()
		{
			foreach (GeoObjectLabel gl in landFeatures)
			{
				IgnoredFeatureTypes.Add(gl);
			}
		}

		/// <summary>
		/// Checked by AcceptFeature, so features of these types are rejected unless they are manual
		/// updates, which skip AcceptFeature.
		/// </summary>
		public HashSet<GeoObjectLabel> IgnoredFeatureTypes = new HashSet<GeoObjectLabel>();

		#endregion

		#region S Y M B O L I S A T I O N


		public IS101GlobeLayerProvider S101GlobeLayerProvider { get; set; }

		/// <summary>
		/// Replaced on each ProcessOverscale call.
		/// </summary>
		List<Feature> grosslyOverscaled = new List<Feature>();
		public List<Feature> MCOVR
		{
			get { return mcovr; }
		}

		/// <summary>
		/// Obtains the symbolised representation of a model, saving features and their resultant renderInstructions in a cache.
		/// </summary>
		public bool SymboliseModel(IHOENCDataModel encModel)
		{
			// reset symbol cache
			encLookup.PrepareForSymbolisation(encModel);
			// The lookup is prepared for this model, and its symbolisation cache is cleared before
			// each list so standard and manual features start from an empty lookup cache.
			ClearSymbolisationCache();

			bool rendered = SymboliseList(encModel, encModel.Features, false);
			ClearSymbolisationCache();
			// Manual features are symbolised second and bypass AcceptFeature; the result is true
			// if either list accepted anything.
			rendered |= SymboliseList(encModel, encModel.ManualFeatures, true);
			return rendered;
		}

		public bool SymboliseManualModel(IHOENCDataModel encModel, CellDisplayCache displayCache = null)
		{
			// Without a supplied cache a fresh one is used that is not attached to any cell in
			// cellCache.
			cellDisplayCache = displayCache ?? new CellDisplayCache(renderCache);
			return SymboliseModel(encModel);
		}

		protected bool IsTimeEnabled(Feature feature)
		{
			// A fixed interval hides the feature only when it is disabled at both ends of the
			// reference window, e.g. a feature enabled only on the end day still shows.
			VisibilityInterval interval = feature.GetTag("FIXEDTIMEDEPENDENT") as VisibilityInterval;
			if (interval != null)
			{
				if ((!interval.IsEnabledAt(activeReferenceStartTime)) && (!interval.IsEnabledAt(activeReferenceEndTime)))
				{
					return false;
				}
			}

			VisibilityInterval periodic = feature.GetTag("PERIODICTIMEDEPENDENT") as VisibilityInterval;
			// With a single reference date the periodic interval is tested at that date; with a
			// range it is cast to PeriodicInterval and tested over the whole range.
			if (activeReferenceStartTime == activeReferenceEndTime)
			{
				// periodic doesn't take one date (only implemented on times for now).
				if ((periodic != null) && (!periodic.IsEnabledAt(activeReferenceStartTime)))
				{
					return false;
				}
			}
			else
			{
				if ((periodic != null) && (!((PeriodicInterval)(object)periodic).IsEnabledAt(activeReferenceStartTime, activeReferenceEndTime)))
				{
					return false;
				}
			}
			return true;
		}

		protected virtual bool AcceptFeature(Feature feature)
		{
			try
			{
				// Deleted features are dropped unless update highlighting is on, in which case
				// they go on so they can be drawn with deletion symbols.
				if (!encOptions.HighlightUpdates)
				{
					if (feature.UpdateInstruction == UpdateInstruction.Delete) return false;
				}
				if (IgnoredFeatureTypes.Contains(feature.GeoObjectLabel)) return false;
				// never symbolise a coverage area feature
				if (feature.GeoObjectLabel == GeoObjectLabel.CoverageAreaPolygon)
				{
					// Defaulting to 2 means a coverage feature without the attribute is rejected
					// but not queued; only the value 1 is queued in mcovr.
					int eAreaNotCovered = 2;
					feature.GetIntegerAttribute(IHOAttribute.attCATCOV, ref eAreaNotCovered);
					if (eAreaNotCovered == 1) mcovr.Add(feature);
					return false;
				}
				if (feature.GeoObjectLabel == GeoObjectLabel.ScaleRMD)
				{
					// however, track it if it exists
					mcscl.Add(feature);
					return false;
				}

				// SCAMIN and AREAMAX tests are skipped for depth dependent features. Scales are
				// denominators, e.g. SCAMIN 50000 at a view of 60000 is rejected, and AREAMAX
				// 30000 at a view of 20000 is rejected.
				if (activeScale > -1)
				{
					if (!encLookup.IsDepthDependent(feature))
					{
						double minimumPresentationScale = -1;

						// SCAMIN suppression is ignored when depth dependency removes a feature anyway
						if (feature.GetDoubleAttribute(IHOAttribute.sScamin, ref minimumPresentationScale))
						{
							// With ScaminOverride set, a feature carrying SCAMIN is accepted at
							// once, bypassing the AREAMAX and bounds checks.
							if (Options.ScaminOverride)
							{
								return true;
							}
							else
							{
								if (minimumPresentationScale < activeScale) return false;
							}
						}

						double maximumPresentationScale = -1;
						if (feature.GetDoubleAttribute(IHOAttribute.sAreamax, ref maximumPresentationScale))
						{
							if (maximumPresentationScale > activeScale) return false;
						}
					}
				}


				// data in the wrong cell is not symbolised
				SummaryEntry hints = activeCellSummary.FromID(feature.Identifier);
				if (!hints.bounds.AreDefined)
				{
					hints.bounds = IHOENCDataModel.GetBounds(feature);
					activeCellSummary.AddBounds(feature.Identifier, hints.bounds);
				}

				if (hints.bounds.Intersects(activeBounds)) return true;
				if (hints.bounds.Clone(-360, 0).Intersects(activeBounds)) return true;
				if (hints.bounds.Clone(360, 0).Intersects(activeBounds)) return true;

				return false;
			}
			catch
			{
			}
			// Any exception during the checks leads to the feature being accepted.
			return true;
		}

		private bool SymboliseList(IHOENCDataModel encModel, IEnumerable<Feature> featureList, bool manualUpdates)
		{
			bool rendered = false;

			try
			{
				// Accepted features are collected so symbolisation overloads can be recorded after
				// the lookup has output its lines.
				List<Feature> accepted = new List<Feature>();

				int c = 0;
				foreach (Feature feature in featureList)
				{
					try
					{
						++c;

						// ignore given features
						if (encModel.Ignore.Contains(feature))
						{
							continue;
						}
						if (ClientFilter != null)
						{
							if (!ClientFilter(feature)) continue;
						}

						#region TIME DEPENDENCY - CLEANED AWAY BY ULTIMATE ASSOCIATED CELL

						// A feature outside the reference time window loses its cached shapes, so
						// a later window change rebuilds it.
						if (!IsTimeEnabled(feature))
						{
							cellDisplayCache.Remove(feature);
							continue;
						}
						#endregion

						// give filter option to daughter providers
						if (!manualUpdates)
						{
							if (!AcceptFeature(feature)) continue;
						}

						// include the feature in symbolisation set
						accepted.Add(feature);

						Stopwatch timeToSymbolise = Stopwatch.StartNew();

						// return outputed gis shapes and brushes for the feature - may be empty
						// if symbolisation for the feature is not available (line, area or point)
						HashSet<GlobeData.Shape> displayShapes = cellDisplayCache.GetSymbolisationShapes(feature);
						// Cached shapes are re-added to their recorded layers with the feature's
						// current display priority, skipping lookup work; a feature with no cache
						// entry falls through to full symbolisation.
						if (displayShapes != null)
						{
							List<GlobeData.Shape> newLayeredShapes = displayShapes.ToList();
							foreach (GlobeData.Shape shape in newLayeredShapes)
							{
								switch (shape)
								{

									case ENCPolygon polygon:
										polygon.DisplayPriority = feature.DisplayPriority;
										layers[polygon.LayerIndex].AddPolygon(polygon); break;

									case ENCLine line:
										line.DisplayPriority = feature.DisplayPriority;
										layers[line.LayerIndex].AddLine(line); break;

									case ENCPoints ptCollection:
										ptCollection.DisplayPriority = feature.DisplayPriority;
										layers[ptCollection.LayerIndex].AddPoints(ptCollection); break;

								}
							}
							continue;
						}

						#region SYMBOLISATION
						// The Output methods add shapes to this entry, so it must exist before
						// symbolising.
						cellDisplayCache.AddFeature(feature);
						bool affectsView = false;
						switch (feature.GeometricPrimitive)
						{
							case Quamero.Data.IHO.GeometricPrimitive.Point:
							affectsView = SymbolisePoint(feature, encModel); break;

							case Quamero.Data.IHO.GeometricPrimitive.Area:
							affectsView = SymboliseArea(feature, encModel); break;

							case Quamero.Data.IHO.GeometricPrimitive.Line:
							affectsView = SymboliseLine(feature, encModel); break;

							default: affectsView = false; break;

						}
						#endregion

						// Only features with visible output are registered in the dependency sets
						// that option change handlers clear; the rest drop their cache entry so
						// they are tried again on the next pass.
						if (affectsView)
						{
							// record fact that the display instructions are sensitive to depth changes
							if (encLookup.IsDepthDependent(feature))
							{
								cellDisplayCache.depthDependent.Add(feature);
							}

							if (encLookup.IsNationalTextFeature(feature))
							{
								cellDisplayCache.nationalTextFeatures.Add(feature);
							}

							if (IsDateDependentSymbolRequired(feature))
							{
								cellDisplayCache.dateDependentFeatures.Add(feature);
							}
						}
						else
						{
							cellDisplayCache.Remove(feature);
						}

						timeToSymbolise.Stop();
					}
					catch (Exception x)
					{
						string featureDesc = string.Format("Error symbolising feature {0} : {1}", feature.Identifier, x.Message);
						// A failing feature is added to the model's Ignore set, so later passes
						// skip it at the top of this loop.
						new ExceptionHandler(x, featureDesc);
						encModel.Ignore.Add(feature);
					}
				}

				// Pending line output in the lookup is flushed before overloads are recorded.
				encLookup.OutputLines();

				rendered = accepted.Count() > 0;

				accepted.ForEach(delegate (Feature feature)
				{
					// Record overloaded symbolisation dependency if present.
					AssociateWithSymbolisationOverloads(feature);
				});

				accepted.Clear();

				return rendered;
			}
			catch
			{
			}
			return rendered;
		}

		public void ClearSymbolisationCache()
		{
			encLookup.ClearSymbolisationCache();
		}

		private bool IsDateDependentSymbolRequired(Feature f)
		{
			// True when any attribute key is in the lookup's date-dependent attribute set; each
			// key is cast to IHOAttribute.
			foreach (object key in f.AttributeKeys)
			{
				if (ENCLookup.ImpliesDateDependentSymbol.Contains((IHOAttribute)key)) return true;
			}
			return false;
		}

		private bool SymbolisePoint(Feature ptFeature, IHOENCDataModel ihoModel)
		{
			// No lookup entry means the point is not symbolised; otherwise the returned
			// symbolisation is extended in place with highlight symbols before it is built.
			Symbolisation ptStyle = encLookup.PointsLookup.GetSymbolisation(ptFeature);
			if (ptStyle == null) return false;
			if ((Options.HighlightDateDependent) && (IsDateDependentSymbolRequired(ptFeature)))
			{
				ptStyle.Symbols.Add(new SymbolInstruction("SY(CHDATD01)"));
			}

			if (Options.HighlightUpdates)
			{
				// The latest update number across the whole model decides which features are
				// highlighted, e.g. with updates 1 to 4 only features added by update 4 are
				// marked; with a maximum of 0 nothing is marked.
				int maxUpdate = ihoModel.Features.Max(x => x.AddedByUpdateNumber);
				if ((maxUpdate > 0) && (ptFeature.AddedByUpdateNumber == maxUpdate))
				{
					SymbolInstruction sym;
					if (ptFeature.UpdateInstruction == UpdateInstruction.Delete)
					{
						sym = new SymbolInstruction("SY(CHRVDEL1)");
					}
					else
					{
						sym = new SymbolInstruction("SY(CHRVID01)");
					}
					ptStyle.Symbols.Add(sym);
				}
			}
			// For manual features the attribute string is used as an extra symbol instruction when
			// present; otherwise a symbol is picked from the delete or insert state and the
			// highlight option.
			if (ihoModel.ManualFeatures.Contains(ptFeature))
			{
				string sym = ptFeature.GetAttribute(192);
				if (!string.IsNullOrEmpty(sym))
				{
					ptStyle.Symbols.Add(new SymbolInstruction(sym));

					if (Options.HighlightUpdates)
					{
						if (sym.Contains("CHCRDEL1"))
						{
							ptStyle.Symbols.Add(new SymbolInstruction("SY(CHRVDEL1)"));
						}
						else
						{
							ptStyle.Symbols.Add(new SymbolInstruction("SY(CHRVID01)"));
						}
					}
				}
				else
				{
					SymbolInstruction sym1;
					if (ptFeature.UpdateInstruction == UpdateInstruction.Delete)
					{
						if (Options.HighlightUpdates)
						{
							sym1 = new SymbolInstruction("SY(CHRVDEL1)");
						}
						else
						{
							sym1 = new SymbolInstruction("SY(CHCRDEL1)");
						}
					}
					else
					{
						if (Options.HighlightUpdates)
						{
							sym1 = new SymbolInstruction("SY(CHRVID01)");
						}
						else
						{
							sym1 = new SymbolInstruction("SY(CHCRID01)");
						}
					}
					ptStyle.Symbols.Add(sym1);
				}
			}

			// Points that cannot become visible are not built and report false, so SymboliseList
			// drops their cache entry.
			bool result = encLookup.IsOrCouldBeVisible(ptFeature, ptStyle);
			if (result)
			{
				encLookup.BuildPointSymbolisation(ptFeature, ptStyle);
			}
			return result;
		}

		private bool SymboliseLine(Feature lineFeature, IHOENCDataModel encModel)
		{
			// The base style is built first, then a clone from CloneConfiguration receives the
			// update highlight instruction and is built as a second output for the same feature.
			Symbolisation lineStyle = encLookup.LinesLookup.GetSymbolisation(lineFeature);
			bool result = encLookup.IsOrCouldBeVisible(lineFeature, lineStyle);
			if (result)
			{
				if ((Options.HighlightDateDependent) && (IsDateDependentSymbolRequired(lineFeature)))
				{
					lineStyle.Symbols.Add(new SymbolInstruction("SY(CHDATD01)"));
				}
				encLookup.BuildLineSymbolisation(lineFeature, lineStyle);
				Symbolisation overlayStyle = lineStyle.CloneConfiguration();

				if (encModel.ManualFeatures.Contains(lineFeature))
				{
					string sym = lineFeature.GetAttribute(192);
					if (!string.IsNullOrEmpty(sym))
					{
						lineStyle.Symbols.Add(new SymbolInstruction(sym));
					}
				}
				else if (Options.HighlightUpdates)
				{
					int maxUpdate = encModel.Features.Max(x => x.AddedByUpdateNumber);
					if (((maxUpdate > 0) && (lineFeature.AddedByUpdateNumber == maxUpdate)) ||
						(encModel.ManualFeatures.Contains(lineFeature)))
					{
						if (lineFeature.UpdateInstruction == UpdateInstruction.Delete)
						{
							S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlayStyle);
						}
						else
						{
							S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlayStyle);
						}
					}
				}
				encLookup.BuildLineSymbolisation(lineFeature, overlayStyle);
			}
			return result;
		}

		private bool SymboliseArea(Feature areaFeature, IHOENCDataModel encModel)
		{
			// Follows the same pattern as SymboliseLine: the base area is built, then highlight
			// line and symbol instructions are parsed into a cloned configuration that is built as
			// an overlay.
			Symbolisation areaStyle = encLookup.AreaLookup.GetSymbolisation(areaFeature);
			bool result = encLookup.IsOrCouldBeVisible(areaFeature, areaStyle);
			if (result)
			{
				encLookup.BuildAreaSymbolisation(areaFeature, areaStyle);
				Symbolisation overlayModifier = areaStyle.CloneConfiguration();

				// Manual features take their symbol from the attribute string when present; with
				// highlighting on the overlay gets a line and symbol pair, otherwise the base
				// style gets one extra symbol. Without the string, the delete or insert state
				// picks the pair.
				if (encModel.ManualFeatures.Contains(areaFeature))
				{
					string sym = areaFeature.GetAttribute(192);
					if (!string.IsNullOrEmpty(sym))
					{
						areaStyle.Symbols.Add(new SymbolInstruction(sym));
						if (Options.HighlightUpdates)
						{
							if (sym.Contains("CHCRDEL1"))
							{
								S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlayModifier);
								S52LookupTable.ParseSymbologyInstruction("SY(CHRVDEL1)", overlayModifier);
							}
							else
							{
								S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlayModifier);
								S52LookupTable.ParseSymbologyInstruction("SY(CHRVID01)", overlayModifier);
							}
						}
						else
						{
							if (sym.Contains("CHCRDEL1"))
							{
								areaStyle.Symbols.Add(new SymbolInstruction("SY(CHRVDEL1)"));
							}
							else
							{
								areaStyle.Symbols.Add(new SymbolInstruction("SY(CHRVID01)"));
							}

						}
					}
					else
					{
						if (areaFeature.UpdateInstruction == UpdateInstruction.Delete)
						{
							if (Options.HighlightUpdates)
							{
								S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlayModifier);
								S52LookupTable.ParseSymbologyInstruction("SY(CHRVDEL1)", overlayModifier);
							}
							else
							{
								S52LookupTable.ParseSymbologyInstruction("LC(CHCRDEL1)", overlayModifier);
								S52LookupTable.ParseSymbologyInstruction("SY(CHCRDEL1)", overlayModifier);
							}
						}
						else
						{
							if (Options.HighlightUpdates)
							{
								S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlayModifier);
								S52LookupTable.ParseSymbologyInstruction("SY(CHRVID01)", overlayModifier);
							}
							else
							{
								S52LookupTable.ParseSymbologyInstruction("LC(CHCRID01)", overlayModifier);
								S52LookupTable.ParseSymbologyInstruction("SY(CHCRID01)", overlayModifier);
							}
						}
					}
				}
				else if (Options.HighlightUpdates)
				{
					int maxUpdate = encModel.Features.Max(x => x.AddedByUpdateNumber);
					if (((maxUpdate > 0) && (areaFeature.AddedByUpdateNumber == maxUpdate)) ||
						(encModel.ManualFeatures.Contains(areaFeature)))
					{
						if (areaFeature.UpdateInstruction == UpdateInstruction.Delete)
						{
							S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlayModifier);
							S52LookupTable.ParseSymbologyInstruction("SY(CHRVDEL1)", overlayModifier);
						}
						else
						{
							S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlayModifier);
							S52LookupTable.ParseSymbologyInstruction("SY(CHRVID01)", overlayModifier);
						}
					}
				}

				// The date-dependent marker goes on the overlay, not on the base area.
				if ((Options.HighlightDateDependent) && (IsDateDependentSymbolRequired(areaFeature)))
				{
					S52LookupTable.ParseSymbologyInstruction("SY(CHDATD01)", overlayModifier);
				}
				encLookup.BuildAreaSymbolisation(areaFeature, overlayModifier);
			}
			return result;
		}



		/// <summary>
		/// Will present SY and partial LS instructions in a means that only preserves libilinear dimensions
		/// </summary>
		public virtual void OutputPoint(Feature feature, ENCPoints points, Symbolisation symbolisation)
		{
			// Each Output method records the feature under its visibility controls, sets the
			// shape's scale limits, places it in the layer for its category and adds it to the
			// feature's cache entry.
			AssociateWithDisplayOptions(feature, symbolisation);
			ApplyShapeScale(feature, points, symbolisation);
			// with live SCAMIN has no impact on layer configuration
			int li = GetLayerIndex(symbolisation);
			points.LayerIndex = li;
			layers[li].AddPoints(points);
			points.DataContext = feature;
			cellDisplayCache.GetSymbolisationShapes(feature).Add(points);
		}

		public virtual void OutputPoints(Feature feature, ENCPoints text, Symbolisation symbolisation)
		{
			AssociateWithDisplayOptions(feature, symbolisation);
			ApplyShapeScale(feature, text, symbolisation);
			// with live SCAMIN has no impact on layer configuration
			int li = GetLayerIndex(8, symbolisation.Category);
			text.LayerIndex = li;
			layers[li].AddPoints(text);
			text.DataContext = feature;
			cellDisplayCache.GetSymbolisationShapes(feature).Add(text);
		}

		public virtual void OutputLine(Feature feature, ENCLine line, Symbolisation symbolisation)
		{
			// Unlike the other Output methods, a null symbolisation here outputs nothing, and a
			// missing cache entry is tolerated.
			if (symbolisation != null)
			{
				AssociateWithDisplayOptions(feature, symbolisation);
				ApplyShapeScale(feature, line, symbolisation);
				// with live SCAMIN has no impact on layer configuration
				int li = GetLayerIndex(symbolisation);

				line.LayerIndex = li;
				layers[li].AddLine(line);
				line.DataContext = feature;
				HashSet<GlobeData.Shape> shapes = cellDisplayCache.GetSymbolisationShapes(feature);
				if (shapes != null)
				{
					shapes.Add(line);
				}
			}
		}

		public virtual void OutputArea(Feature feature, ENCPolygon polygon, Symbolisation symbolisation)
		{
			AssociateWithDisplayOptions(feature, symbolisation);
			ApplyShapeScale(feature, polygon, symbolisation);
			// with live SCAMIN has no impact on layer configuration
			int li = GetLayerIndex(symbolisation);
			polygon.LayerIndex = li;
			layers[li].AddPolygon(polygon);
			polygon.DataContext = feature;
			cellDisplayCache.GetSymbolisationShapes(feature).Add(polygon);
		}

		private int GetLayerIndex(Symbolisation symbolisation)
		{
			return GetLayerIndex(symbolisation.Priority, symbolisation.Category);
		}

		private int GetLayerIndex(int priority, DisplayCategory category)
		{
			// Priority is not used: the index is the category's numeric value, which matches the
			// layer order set up by AddLayers.
			return (int)category;
		}

		private void SuppressLayerChanges()
		{
			for (int i = 0; i < layers.Length; i++)
			{
				layers[i].SuppressModify();
			}
		}

		private void ReactivateLayerChanges()
		{
			for (int i = 0; i < layers.Length; i++)
			{
				layers[i].ReactivateModify();
			}
		}

		protected void AssociateWithDisplayOptions(Feature feature, Symbolisation symbolisation)
		{
			if (symbolisation != null)
			{
				// Records the feature against each visibility control name; DisplayCategoryChanged
				// later clears exactly these features when that control changes.
				foreach (VisibilityControl vc in symbolisation.VisibilityOptions)
				{
					HashSet<Feature> control;
					if (!cellDisplayCache.categories.TryGetValue(vc.Name, out control))
					{
						// New VC control name starts with empty set
						control = new HashSet<Feature>();
						cellDisplayCache.categories[vc.Name] = control;
					}
					control.Add(feature);
				}
			}
		}

		protected void ApplyShapeScale(Feature feature, IScaleDependent shape, Symbolisation symbolisation)
		{
			if (symbolisation != null)
			{
				// override takes priority and is associated with the
				// derived symbolisation
				if (symbolisation.SCAMINOverride != null)
				{
					shape.MinScale = symbolisation.SCAMINOverride.Value;
				}
				else
				{
					double dscamin = 0;
					if (feature.GetDoubleAttribute(IHOAttribute.sScamin, ref dscamin))
					{
						shape.MinScale = dscamin;
					}
				}

				// AREAMAX is applied whether or not a SCAMIN override was used.
				double dareamax = 0;
				if (feature.GetDoubleAttribute(IHOAttribute.sAreamax, ref dareamax))
				{
					shape.MaxScale = dareamax;
				}

				// nice simple override option
				if (Options.ScaminOverride)
				{
					// The option replaces both limits whatever the attributes held.
					shape.MinScale = int.MaxValue;
					shape.MaxScale = 0;
				}

			}
		}

		protected void AssociateWithSymbolisationOverloads(Feature feature)
		{
			// Features sharing an overloaded style id are grouped in the cache so one change can
			// invalidate the whole group.
			ulong? styleid = encLookup.HasOverloadedSymbolisation(feature);
			if (styleid != null)
			{
				cellDisplayCache.AddSymbolisationOverload(styleid.Value, feature);
			}
		}


		#region CACHE MANAGEMENT

		private void ConnectCacheManagement()
		{
			// Subscriptions are made only when a cell cache was given; the handlers walk its
			// per-cell display caches.
			if (cellCache != null)
			{
				ENCTheme.ThemeChanged += new ThemeChangeEventHandler(HandleThemeChanged);
				encOptions.CategoryVisibility.DisplayCategoryChanged += new EventHandler<VisibilityChangedArgs>(DisplayCategoryChanged);
				encOptions.TextGroupVisibility.TextGroupChanged += new EventHandler<VisibilityChangedArgs>(DisplayCategoryChanged);
				encOptions.DepthChanged += new EventHandler(DepthChanged);
				encOptions.NationalTextChanged += new EventHandler(NationalTextChanged);
				encOptions.DateDependentChanged += new EventHandler(DateDependentChanged);
			}
		}

		private void HandleCellCacheCleaned(object sender, CacheClearEventArgs args)
		{
			// Empties the display cache carried as client data of a cleared cell; client data of
			// other types is ignored.
			CellDisplayCache dc = args.ClientData as CellDisplayCache;
			if (dc != null)
			{
				dc.Clear();
			}
		}

		private void HandleThemeChanged(string newTheme)
		{
			// A theme change empties the shared render cache.
			if (renderCache != null) renderCache.Clear();
		}


		// only preallocated layers used
		private void DisplayCategoryChanged(object sender, VisibilityChangedArgs args)
		{
			// A change to the Standard or Other control clears every overloaded group in every
			// cell, while any other control clears only the features recorded under its name by
			// AssociateWithDisplayOptions.
			if ((args.ChangedControl == encOptions.CategoryVisibility.Standard) || (args.ChangedControl == encOptions.CategoryVisibility.Other))
			{
				// category has ramifications for many - symbolisation based on lower scale
				foreach (CM93CellInfo info in cells)
				{
					CellDisplayCache displayCache = cellCache.GetClientData<CellDisplayCache>(info);
					if (displayCache != null)
					{
						foreach (KeyValuePair<ulong, HashSet<Feature>> pair in displayCache.overloadedSymbolisations)
						{
							ClearCache(displayCache, pair.Value);
						}
					}
				}
			}
			else
			{
				foreach (CM93CellInfo info in cells)
				{
					CellDisplayCache displayCache = cellCache.GetClientData<CellDisplayCache>(info);
					HashSet<Feature> featureSet;
					if ((displayCache != null) && (displayCache.categories.TryGetValue(args.ChangedControl.Name, out featureSet)))
					{
						ClearCache(displayCache, featureSet);
					}
				}
			}
		}

		// only preallocated layers used
		private void DepthChanged(object sender, EventArgs args)
		{
			// Clears the depth dependent features gathered in SymboliseList for each loaded cell
			// that has a display cache; the next refresh symbolises them again and refills the
			// set.
			foreach (CM93CellInfo info in cells)
			{
				CellDisplayCache displayCache = cellCache.GetClientData<CellDisplayCache>(info);
				if (displayCache != null)
				{
					ClearCache(displayCache, displayCache.depthDependent);
				}
			}
		}

		// only preallocated layers used
		private void NationalTextChanged(object sender, EventArgs args)
		{
			// Same pattern, applied to the national text features.
			foreach (CM93CellInfo info in cells)
			{
				CellDisplayCache displayCache = cellCache.GetClientData<CellDisplayCache>(info);
				if (displayCache != null)
				{
					ClearCache(displayCache, displayCache.nationalTextFeatures);
				}
			}
		}

		private void DateDependentChanged(object sender, EventArgs args)
		{
			foreach (CM93CellInfo info in cells)
			{
				CellDisplayCache displayCache = cellCache.GetClientData<CellDisplayCache>(info);
				if (displayCache != null)
				{
					ClearCache(displayCache, displayCache.dateDependentFeatures);
				}
			}
		}

		protected void PointsTableChanged(object sender, EventArgs args)
		{
			// A point table change discards point and text presenters and the cached output of
			// every point feature.
			encLookup.Presenters.Points.Clear();
			encLookup.Presenters.Text.Clear();
			ClearCache(Quamero.Data.IHO.GeometricPrimitive.Point);
		}

		protected void LinesTableChanged(object sender, EventArgs args)
		{
			encLookup.Presenters.Lines.Clear();
			// A line table change also runs the point handler, so points and text are rebuilt too.
			PointsTableChanged(sender, args);
			ClearCache(Quamero.Data.IHO.GeometricPrimitive.Line);
		}

		protected void AreasTableChanged(object sender, EventArgs args)
		{
			// Clears all presenters, not only the area ones, but removes cached output for area
			// features only.
			encLookup.Presenters.Clear();
			ClearCache(Quamero.Data.IHO.GeometricPrimitive.Area);
		}

		private void ClearCache(Quamero.Data.IHO.GeometricPrimitive featureType)
		{
			// iterate through active display cell caches
			foreach (CM93CellInfo info in cells)
			{
				CellDisplayCache displayCache = cellCache.GetClientData<CellDisplayCache>(info);
				if (displayCache != null)
				{
					// Cells for which TestForModel returns null are skipped.
					IHOENCDataModel encModel = cellCache.TestForModel(info);
					if (encModel != null)
					{
						foreach (Feature f in encModel.Features)
						{
							if (f.GeometricPrimitive == featureType)
							{
								displayCache.Remove(f);
							}
						}
					}
				}
			}
		}

		private void ClearCache(CellDisplayCache displayCache, HashSet<Feature> dirty)
		{
			// remove info plus any dependent overloaded feature styles
			foreach (Feature f in dirty)
			{
				// A feature with an overloaded style removes every feature registered under its
				// style id rather than just itself. The dirty set is emptied afterwards and is
				// refilled as features are symbolised again.
				ulong? hasOverlaod = encLookup.HasOverloadedSymbolisation(f);
				if (hasOverlaod != null)
				{
					IEnumerable<Feature> overloadList = displayCache.SymbolisationOverloads(hasOverlaod.Value);
					if (overloadList != null)
					{
						foreach (Feature o in overloadList)
						{
							displayCache.Remove(o);
						}
					}
				}
				else
				{
					displayCache.Remove(f);
				}
			}
			dirty.Clear();
		}

		private void ClearOverloadedScaleDependent(CellDisplayCache displayCache)
		{
			// A whole overload group is removed if any member has SCAMIN or AREAMAX, e.g. a group
			// of five where one member has SCAMIN loses all five.
			foreach (HashSet<Feature> featureSet in displayCache.overloadedSymbolisations.Values)
			{
				bool cacheLift = false;
				foreach (Feature f in featureSet)
				{
					if (
						(f.GetStringAttribute(IHOAttribute.sAreamax) != null) ||
						(f.GetStringAttribute(IHOAttribute.sScamin) != null)
						)
					{
						cacheLift = true;
						break;
					}
				}
				if (cacheLift)
				{
					foreach (Feature f in featureSet)
					{
						displayCache.Remove(f);
					}
				}
			}
		}



		public IRenderCache Cache
		{
			get
			{
				return renderCache;
			}
			set
			{
				// Assignment takes effect only while no render cache is held, so once set it
				// cannot be replaced.
				if (renderCache == null)
				{
					renderCache = value;
				}
			}
		}

		#endregion

		#endregion

		#region R U N   T I M E   I N F O R M A T I O N

		public int LineCount
		{
			get
			{
				// Totals cover the category layers only, not the marks layer, and are 0 before
				// AddLayers.
				int lineCount = 0;
				if (layers != null)
				{
					foreach (ENCLayer layer in layers)
					{
						lineCount += layer.LineCount;
					}
				}
				return lineCount;
			}
		}
		public int PolygonCount
		{
			get
			{
				int polygonCount = 0;
				if (layers != null)
				{
					foreach (ENCLayer layer in layers)
					{
						polygonCount += layer.PolygonCount;
					}
				}
				return polygonCount;
			}
		}

		public int PointCount
		{
			get
			{
				int pointCount = 0;
				if (layers != null)
				{
					foreach (ENCLayer layer in layers)
					{
						pointCount += layer.Points.Count();
					}
				}
				return pointCount;
			}
		}

		#endregion
	}
}
