using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;

using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data.IHO;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class ENCLookup 
    {
        /// <summary>
        /// Shared by every instance in the process. AddOverloadTags pre-increments it, so the first
        /// overload group gets key 1 and the next gets 2; neither Reset nor ClearSymbolisationCache
        /// sets it back.
        /// </summary>
        private static ulong overloadID = 0;
        /// <summary>
        /// Null until PrepareForSymbolisation runs. While it is null, the Build methods throw
        /// InvalidOperationException and IsOrCouldBeVisible returns false.
        /// </summary>
        private IHOENCDataModel encModel;
        /// <summary>
        /// Built in PrepareForSymbolisation from the model and StaticData. The depth query and
        /// hazard classification in OBSTRN07, WRECKS05 and UDWHAZ04 go through it, so those
        /// procedures need a prepared instance.
        /// </summary>
        private Drasavo.Data.S52.SymbolisationHelper helper;
        /// <summary>
        /// Replaced each time ActivePointTable is set. PointsLookup exposes it, and SYMINS02 reads
        /// it to find the viewing group of a corrected point feature.
        /// </summary>
        private S52LookupTable pointsTable;
        /// <summary>
        /// Replaced by ActiveLineTable. PresentLines also queries it for the other features on a
        /// shared edge to decide whether this feature's midpoint symbols are suppressed.
        /// </summary>
        private S52LookupTable linesTable;
        /// <summary>
        /// Replaced by ActiveAreaTable, which may load a table by a raw resource name rather than
        /// by an "Area-" tag.
        /// </summary>
        private S52LookupTable areaTable;
        /// <summary>
        /// Holds the tag without its prefix: "Simplified" stands for the resource
        /// "Point-Simplified".
        /// </summary>
        private string activePoints;
        private string activeAreas;
        private string activeLines;
        // Buffering for possibly overloaded lines
        private List<PendingLine> pendingLines = new List<PendingLine>();
        /// <summary>
        /// Maps a spatial identifier to the pending line currently drawn on that edge. EnqueueLine
        /// consults it, so only one primary line per edge survives until OutputLines.
        /// </summary>
        private Dictionary<ulong, PendingLine> primarySymbolisations = new Dictionary<ulong, PendingLine>();
        /// <summary>
        /// Kept apart from the primary map so that the offset secondary shape on an edge competes
        /// only with other secondary shapes there, not with the plain line drawn on the same edge.
        /// </summary>
        private Dictionary<ulong, PendingLine> secondarySymbolisations = new Dictionary<ulong, PendingLine>();
        /// <summary>
        /// Receives every output shape. Points and areas are handed over at once, while lines
        /// arrive only when OutputLines runs, except the sector legs that LIGHTS05B sends directly.
        /// </summary>
        private IENCLookupClient lookupClient;

        /// <summary>
        /// Read throughout for visibility toggles, depths and display options. SAFETY_CONTOUR is
        /// copied into selectedSafetyContour only in PrepareForSymbolisation.
        /// </summary>
        private Drasavo.Data.S52.S52Options encOptions;

        /// <summary>
        /// Assigning the three active tables through their setters loads each lookup table from the
        /// embedded resources immediately. The tags used here are among the five that the static
        /// constructor requires, so these loads find their resources. No handlers can be attached
        /// yet, so the change events raised here reach nobody.
        /// </summary>
        public ENCLookup(IENCLookupClient lookupClient, IPresenterFactory presenterFactory, Drasavo.Data.S52.S52Options options) {
            if (lookupClient == null) {
                throw new ArgumentNullException("lookupClient");
            }
            if (presenterFactory == null) {
                throw new ArgumentNullException("presenterFactory");
            }
            if (options == null) {
                throw new ArgumentNullException("options");
            }
            this.lookupClient = lookupClient;
            this.encOptions = options;
            PresenterFactory = presenterFactory;
            ActivePointTable = "Simplified";
            ActiveLineTable = "Standard";
            ActiveAreaTable = "Plain";
            StaticData = new StaticData();
            // Leaves the instance unprepared, so any Build call made before
            // PrepareForSymbolisation throws.
            encModel = null;
        }

        /// <summary>
        /// Handed to each SectoredLightPresenter built in LIGHTS05B; nothing else here reads it.
        /// </summary>
        public Quamero.GlobeViewer.GlobeView.IGISView GISView { get; set; }

        /// <summary>
        /// Keyed by symbolisation keys so that features with identical keyed symbolisations can
        /// share one presenter. PresentPoint and PresentArea only read it, while PresentLines both
        /// reads and writes it.
        /// </summary>
        private PresenterCache presenterCache { get; set; } = new PresenterCache();

        /// <summary>
        /// Clears the cached presenters and the set of depth edges already handled. The model,
        /// helper, safety contour and buffered lines are kept, so lines pending from before the
        /// call are still emitted by OutputLines.
        /// </summary>
        public void Reset()
        {
            presenterCache.Clear();
            depthSpatialsSeen.Clear();
        }

        /// <summary>
        /// Must run before any Build call for a model, and the order matters. The helper is rebuilt
        /// for the new model, and the safety contour is re-read from the options, so a later change
        /// of SAFETY_CONTOUR takes effect only on the next call. The depth-edge set and the
        /// presenter cache are then emptied so that edges and presenters from a previous model are
        /// not reused. Buffered lines are not touched here; ClearSymbolisationCache empties them.
        /// </summary>
        public void PrepareForSymbolisation(IHOENCDataModel model) {
            this.encModel = model;
            helper = new Drasavo.Data.S52.SymbolisationHelper(model, StaticData);
            selectedSafetyContour = encOptions.SAFETY_CONTOUR;
            depthSpatialsSeen.Clear();
            presenterCache.Clear();
            model.ClearGShapes();
        }

        /// <summary>
        /// Replacing the cache sends every later read and write of cached presenters to the new
        /// object.
        /// </summary>
        public PresenterCache Presenters
        {
            get { return presenterCache; }
            set { presenterCache = value; }
        }

        public IHOENCDataModel ENCModel { get { return encModel; } }

        /// <summary>
        /// Needed to place area-centre symbols. Without it, AddSymbolToAreaCentre outputs nothing
        /// and centred area symbols get no extra visibility check.
        /// </summary>
        public Quamero.SkiaUI.GlobeViewer.GlobePresenter GlobePresenter { get; set; }

        public S52LookupTable PointsLookup { get { return pointsTable; } }

        public S52LookupTable LinesLookup { get { return linesTable; } }

        public S52LookupTable AreaLookup { get { return areaTable; } }

        /// <summary>
        /// Raised after the new table has been loaded, so handlers already see that table through
        /// PointsLookup.
        /// </summary>
        public event EventHandler ActivePointTableChanged;

        public event EventHandler ActiveLineTableChanged;

        public event EventHandler ActiveAreaTableChanged;

        /// <summary>
        /// The tag is checked against pointTables before anything changes, so an unknown tag throws
        /// and the old table stays in place. For example, "Paper" loads the resource "Point-Paper".
        /// </summary>
        public string ActivePointTable {
            get { return activePoints; }
            set {
                if (!pointTables.Contains(value)) {
                    throw new ArgumentException("Given point table tag does not exist: " + value);
                }
                activePoints = value;
                pointsTable = LoadTable($"Point-{activePoints}");
                ActivePointTableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Follows the same pattern as points. With only the built-in resources, the single valid
        /// tag is "Standard"; each extra "Line-" resource adds one more.
        /// </summary>
        public string ActiveLineTable {
            get { return activeLines; }
            set {
                if (!lineTables.Contains(value)) {
                    throw new ArgumentException("Given line table tag does not exist: " + value);
                }
                activeLines = value;
                linesTable = LoadTable($"Line-{activeLines}");
                ActiveLineTableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unlike the point and line setters, this one accepts any value. A known tag such as
        /// "Symbolised" loads "Area-Symbolised". Any other value is taken as a full resource base
        /// name and loaded as it is, so "lookup" resolves to "&lt;assembly
        /// name&gt;.Lookups.lookup.lut".
        /// </summary>
        public string ActiveAreaTable {
            get { return activeAreas; }
            set {
                activeAreas = value;
                // Ignore availability of tables to allow for lookup.lut requested files
                if (areaTables.Contains(value)) {
                    areaTable = LoadTable($"Area-{activeAreas}");
                } else {
                    areaTable = LoadTable(activeAreas);
                }
                ActiveAreaTableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handed to the helper built in PrepareForSymbolisation. Replacing it later does not
        /// affect a helper that already exists.
        /// </summary>
        public StaticData StaticData { get; set; }

        public IPresenterFactory PresenterFactory { get; set; }

        /// <summary>
        /// Tests only whether the feature's label is in the static depthDependent set.
        /// </summary>
        public bool IsDepthDependent(Feature feature) {
            return depthDependent.Contains(feature.GeoObjectLabel);
        }

        /// <summary>
        /// True as soon as the feature has any national attribute entry.
        /// </summary>
        public bool IsNationalTextFeature(Feature feature) {
            return feature.Nationals.Count > 0;
        }

        /// <summary>
        /// The tests run in order. A missing symbolisation or model gives false. A feature on the
        /// manual hide list is hidden unless update highlighting is on. Otherwise the category
        /// toggle decides.
        /// </summary>
        public bool IsOrCouldBeVisible(Feature feature, Symbolisation symbolisation) {
            if (symbolisation == null) {
                return false;
            }
            if (encModel == null) {
                return false;
            }
            if (this.encModel.ManualFeaturesHideList.Contains((long)feature.Identifier)) {
                if (!encOptions.HighlightUpdates) {
                    return false;
                }
            }
            // The indexer is given the symbolisation's category, so every category that can occur
            // must have an entry in CategoryVisibility.
            var visible = encOptions.CategoryVisibility[symbolisation.Category].IsVisible;
            if (symbolisation.Conditional == null) {
                return visible;
            }
            // While a conditional procedure is still attached, labels in categorisationNotFixed
            // report visible whatever the toggle says, because UDWHAZ04 can later move such a
            // feature to DisplayBase or Standard.
            return categorisationNotFixed.Contains(feature.GeoObjectLabel) || visible;
        }

        /// <summary>
        /// Returns the key that AddOverloadTags stored on the feature, or null when the feature
        /// never shared an edge with another queued line.
        /// </summary>
        public ulong? HasOverloadedSymbolisation(Feature feature) {
            return feature.GetTag(OverloadedSymbolisation, null) as ulong?;
        }

        /// <summary>
        /// The conditional procedure runs first because it rewrites the symbolisation's
        /// instructions, priority and category. DisplayPriority is copied afterwards, so a priority
        /// raised by the procedure (UDWHAZ04 sets 8) is the one the feature ends up with.
        /// </summary>
        public void BuildPointSymbolisation(Feature feature, Symbolisation symbolisation) {
            if (feature == null) {
                throw new ArgumentNullException("feature");
            }
            if (symbolisation == null) {
                throw new ArgumentNullException("symbolisation");
            }
            if (encModel == null) {
                throw new InvalidOperationException("encModel");
            }
            ExecuteConditional(feature, symbolisation);
            if (symbolisation.HasInstructions) {
                PresentPoint(feature, symbolisation);
            }
            feature.DisplayPriority = symbolisation.Priority;
        }

        /// <summary>
        /// Follows the same order as the point case. Lines are not output here; PresentLines
        /// buffers them until OutputLines.
        /// </summary>
        public void BuildLineSymbolisation(Feature feature, Symbolisation symbolisation) {
            if (feature == null) {
                throw new ArgumentNullException("feature");
            }
            if (symbolisation == null) {
                throw new ArgumentNullException("symbolisation");
            }
            if (encModel == null) {
                throw new InvalidOperationException("encModel");
            }
            ExecuteConditional(feature, symbolisation);
            if (symbolisation.HasInstructions) {
                PresentLines(feature, feature.IsLocatedBy, symbolisation);
            }
            feature.DisplayPriority = symbolisation.Priority;
        }

        /// <summary>
        /// Follows the same order as the point case. The area fill goes straight to the client,
        /// while the boundary lines go to the line buffer.
        /// </summary>
        public void BuildAreaSymbolisation(Feature feature, Symbolisation symbolisation) {
            if (feature == null) {
                throw new ArgumentNullException("feature");
            }
            if (symbolisation == null) {
                throw new ArgumentNullException("symbolisation");
            }
            if (encModel == null) {
                throw new InvalidOperationException("encModel");
            }
            ExecuteConditional(feature, symbolisation);
            if (symbolisation.HasInstructions) {
                PresentArea(feature, symbolisation);
            }
            feature.DisplayPriority = symbolisation.Priority;
        }

        /// <summary>
        /// Conditional is cleared before dispatch so that a procedure which re-enters a Build
        /// method, as SYMINS02 does, cannot run the same procedure again. Key is emptied so the
        /// feature-specific result is neither read from nor matched against cached presenters,
        /// unless the procedure sets a key again (AIOPRE01 does). DEPARE03 is served by DEPARE02,
        /// SLCONS03 and SLCONS04 share one routine, and so do TOPMAR01 and TOPMAR02. A process name
        /// with no case leaves the symbolisation as the table gave it.
        /// </summary>
        private void ExecuteConditional(Feature feature, Symbolisation symbolisation) {
            if (symbolisation.Conditional != null) {
                var process = symbolisation.Conditional.Process;
                symbolisation.Conditional = null;
                symbolisation.Key = "";
                switch (process) {
                    case CSP.DEPARE03:
                        DEPARE02(feature, symbolisation);
                        break;
                    case CSP.DEPCNT03:
                        DEPCNT03(feature, symbolisation);
                        break;
                    case CSP.LIGHTS06:
                        LIGHTS06(feature, symbolisation);
                        break;
                    case CSP.OBSTRN07:
                        OBSTRN07(feature, symbolisation);
                        break;
                    case CSP.QUAPOS01:
                        QUAPOS01(feature, symbolisation);
                        break;
                    case CSP.RESARE04:
                        RESARE04(feature, symbolisation);
                        break;
                    case CSP.RESTRN01:
                        RESTRN01(feature, symbolisation);
                        break;
                    case CSP.SLCONS03:
                    case CSP.SLCONS04:
                        SLCONS04(feature, symbolisation);
                        break;
                    case CSP.SOUNDG03:
                        SOUNDG03(feature, symbolisation);
                        break;
                    case CSP.SYMINS02:
                        SYMINS02(feature, symbolisation);
                        break;
                    case CSP.TOPMAR01:
                    case CSP.TOPMAR02:
                        TOPMAR01(feature, symbolisation);
                        break;
                    case CSP.WRECKS05:
                        WRECKS05(feature, symbolisation);
                        break;
                    case CSP.AIOPRE01:
                        AIOPRE01(feature, symbolisation);
                        break;
                    
                }
            }
        }

        /// <summary>
        /// Symbols and text are handled independently. For each, a new presenter is built when
        /// there are instructions and either the key is empty or the cache has no entry. A cache
        /// hit reuses the cached presenter and drops the instructions. New presenters are not
        /// written to the cache here. For example, Key "X" with a cached text presenter and two
        /// text instructions reuses that presenter and clears both instructions.
        /// </summary>
        void PresentPoint(Feature feature, Symbolisation symbolisation) {
            if (!symbolisation.HasPointInstructions) {
                return;
            }
            var shape = ENCShapeBuilder.GetPointShape(feature);
            SymbolPresenter symbols = null;
            // With zero symbols the else branch runs and clears the list, and symbols stays null,
            // so no point shape is output.
            if (symbolisation.SymbolCount > 0 && (String.IsNullOrEmpty(symbolisation.Key) || !presenterCache.Points.TryGetValue(symbolisation.Key, out symbols))) {
                var symbolPresenter = PresenterFactory.Point(feature, encOptions);
                LoadPresenterWithSymbols(feature, symbolPresenter, symbolisation);
                symbols = symbolPresenter;
            }
            else {
                // Reached on a cache hit or when there are no symbols. The pending sounding is
                // dropped along with the symbols so that it is not merged later.
                symbolisation.Symbols.Clear();
                symbolisation.Sounding = null;
            }
            if (symbols != null) {
                shape.Presenter = symbols;
                lookupClient.OutputPoint(feature, shape, symbolisation);
            }
            // Text shares the point positions but goes out as a separate shape with its own
            // presenter, through OutputPoints rather than OutputPoint.
            SymbolPresenter www = null;
            if (symbolisation.Text.Count > 0 && (String.IsNullOrEmpty(symbolisation.Key) || !presenterCache.Text.TryGetValue(symbolisation.Key, out www))) {
                var textPresenter = PresenterFactory.Text(feature, encOptions);
                LoadPresenterWithText(feature, textPresenter, symbolisation);
                www = textPresenter;
            }
            else {
                symbolisation.Text.Clear();
            }
            if (www != null) {
                // Built from the same Points as the symbol shape, so the text sits at the feature
                // position.
                var textShape = new ENCPoints(feature.Identifier, shape.Points);
                textShape.Presenter = www;
                lookupClient.OutputPoints(feature, textShape, symbolisation);
            }
            // Runs even when neither symbols nor text were output, so a feature whose point
            // content was empty can still get the info or document marker.
            AddAnyInfoSymbol(feature, shape);
        }

        /// <summary>
        /// The document marker takes precedence. A feature with both kinds of attribute gets only
        /// the document marker here, whereas PresentArea adds both.
        /// </summary>
        private void AddAnyInfoSymbol(Feature feature, ENCPoints referencePoints) {
            if (IsDocumentSymbolRequired(feature)) {
                // Cloned because LoadPresenterWithSymbols empties the Symbols list it loads from;
                // using the static template directly would leave it empty after the first feature.
                AddSymbol(feature, referencePoints, documentSymbolSymbolisation.Clone());
            } else if (IsInfoSymbolRequired(feature)) {
                AddSymbol(feature, referencePoints, infoSymbolSymbolisation.Clone());
            }
        }

        /// <summary>
        /// Visibility is added twice to this presenter: once inside LoadPresenterWithSymbols and
        /// again by the explicit call. The shape also gets the feature as DataContext, which the
        /// other point paths here do not set.
        /// </summary>
        private void AddSymbol(Feature feature, ENCPoints referencePoints, Symbolisation symbolisation) {
            SymbolPresenter symbols = PresenterFactory.Point(feature, encOptions);
            LoadPresenterWithSymbols(feature, symbols, symbolisation);
            AddVisibilityCheck(feature, symbols , symbolisation);
            ENCPoints shape = new ENCPoints(feature.Identifier, referencePoints.Points);
            shape.Presenter = symbols;
            shape.DataContext = feature;
            lookupClient.OutputPoint(feature, shape, symbolisation);
        }

        /// <summary>
        /// One presenter is shared by every midpoint shape. Besides the viewing-group check, it is
        /// tied to the FeatureCentredPoints toggle. BuildLine turns the feature's links into
        /// ENCLine pieces, and each piece gets one midpoint shape.
        /// </summary>
        private void AddSymbolToLineMidPoint(Feature feature, Symbolisation symbolisation) {
            SymbolPresenter symbols = PresenterFactory.LineMidpoint(feature, encOptions);
            AddVisibilityCheck(feature, symbols, symbolisation);
            symbols.AddVisibility(new Quamero.GlobeViewer.GlobeView.PresenterBase.VisibilityQuery(encOptions.CategoryVisibility.FeatureCentredPoints.Visible));
            LoadPresenterWithSymbols(feature, symbols, symbolisation);
            LoadPresenterWithText(feature, symbols, symbolisation);
            var midPoints = ENCShapeBuilder.BuildLine(feature.IsLocatedBy);
            int len = midPoints.Count();
            for (int i = 0; i < len; i++) {
                ENCLine midPoint = midPoints[i];
                ENCLineMidpoint midPointShape = new ENCLineMidpoint(feature.Identifier, midPoint);
                midPointShape.Presenter = symbols;
                lookupClient.OutputPoint(feature, midPointShape, symbolisation);
            }
        }

        /// <summary>
        /// Built with both symbols and text. If GlobePresenter is null, the presenter is still
        /// built but no shape reaches the client.
        /// </summary>
        private void AddSymbolToAreaCentre(Feature feature, ENCPolygon polygon, Symbolisation symbolisation) {
            SymbolPresenter symbols = PresenterFactory.AreaCentre(feature, encOptions);
            AddVisibilityCheck(feature, symbols, symbolisation);
            symbols.AddVisibility(new Quamero.GlobeViewer.GlobeView.PresenterBase.VisibilityQuery(encOptions.CategoryVisibility.FeatureCentredPoints.Visible));
            LoadPresenterWithSymbols(feature, symbols, symbolisation);
            LoadPresenterWithText(feature, symbols, symbolisation);
            if (GlobePresenter != null) {
                var midPoint = new ENCAreaCentre(feature.Identifier, polygon, GlobePresenter);
                midPoint.Presenter = symbols;
                lookupClient.OutputPoint(feature, midPoint, symbolisation);
            }
        }
        
        /// <summary>
        /// Wraps a single link so that conditional procedures can present each link of a feature
        /// with its own line style.
        /// </summary>
        void PresentLine(Feature feature, SpatialLink link, Symbolisation symbolisation) {
            List<SpatialLink> links = new List<SpatialLink>();
            links.Add(link);
            PresentLines(feature, links, symbolisation);
        }
        
        /// <summary>
        /// The steps are: pick or build the primary line presenter, optionally build a secondary
        /// one, emit point and text content at the line midpoints, add info or document markers
        /// unless an area boundary is being drawn, then buffer one shape per unmasked link through
        /// EnqueueLine. isAreaLine is true only when PresentArea calls this for a boundary, because
        /// areas place those markers at their centre instead.
        /// </summary>
        void PresentLines(Feature feature, List<SpatialLink> links, Symbolisation symbolisation, bool isAreaLine = false) {
            
            ThemedPresenter primary = null, secondary = null;
            ENCTheme.PenProvider pen = null;
            // For example, a LINE feature with Key "K" and complex symbol "CHCRID01" gives
            // "LINEKCHCRID01". Because the primitive name always leads, key is never empty, so the
            // store below always runs. With an empty Key the cache is not read, but the entry is
            // still overwritten.
            var key = symbolisation.ComplexLine == null ? feature.GeometricPrimitive.ToString() + symbolisation.Key : feature.GeometricPrimitive.ToString() + symbolisation.Key + symbolisation.ComplexLine.Symbol;
            if (String.IsNullOrEmpty(symbolisation.Key) || !presenterCache.Lines.TryGetValue(key, out primary)) {
                ENCTheme.PenProvider penSource = new ENCTheme.PenProvider(ENCTheme.NullPen);
                // A stamped presenter is used when the theme has a stamped rendering of the
                // complex symbol; otherwise the complex symbol is drawn with a complex pen.
                bool stamped = false;
                if (symbolisation.ComplexLine != null) {
                    stamped = ENCTheme.IsStampedLineAvailable(symbolisation.ComplexLine.Symbol);
                    if (!stamped) {
                        penSource = ENCTheme.ComplexPen(symbolisation.ComplexLine.Symbol);
                    }
                }
                else if (symbolisation.SimpleLine != null) {
                    penSource = ENCTheme.ScaledPen(symbolisation.SimpleLine.Style, symbolisation.SimpleLine.Colour);
                }
                // primary is created only when a stamped symbol exists or a pen other than the
                // null pen was chosen. Otherwise it stays null, and the method returns before
                // queueing any line, once the point content and markers are done.
                if (stamped || penSource != new ENCTheme.PenProvider(ENCTheme.NullPen)) {
                    if (stamped) {
                        primary = new StampedLinePresenter(symbolisation.ComplexLine.Symbol);
                    }
                    else {
                        primary = PresenterFactory.Line(feature, encOptions, penSource);
                    }
                    AddVisibilityCheck(feature, primary, symbolisation);
                }
                // A null primary is cached too, so a later cache hit with that key also yields no
                // line.
                if (!String.IsNullOrEmpty(key)) {
                    presenterCache.Lines[key] = primary;
                }
            }
            // Only the five symbol names listed in IsSecondaryLine take this path. INDHLT02 also
            // gets a separate orange SOLD-1 presenter for the secondary shape, while the primary
            // presenter draws the normal shape.
            bool isScondaryLine = IsSecondaryLine(feature, symbolisation);
            if (isScondaryLine) {
                if (symbolisation.ComplexLine != null && symbolisation.ComplexLine.Symbol.Equals("INDHLT02")) {
                    pen = ENCTheme.ScaledPen("SOLD-1", Drasavo.Data.S52.S52Brush.ORANGE);
                    secondary = PresenterFactory.Line(feature, encOptions, pen);
                    AddVisibilityCheck(feature, secondary, symbolisation);
                }
            }
            // Cleared once the presenters are chosen. The same symbolisation object is later held
            // by each pending line and passed to the client.
            symbolisation.SimpleLine = null;
            symbolisation.ComplexLine = null;
            // Midpoint content gets its own presenter, which has the FeatureCentredPoints toggle
            // in addition to the viewing-group check.
            if (symbolisation.HasPointInstructions) {
                SymbolPresenter symbols = PresenterFactory.LineMidpoint(feature, encOptions);
                AddVisibilityCheck(feature, symbols, symbolisation);
                symbols.AddVisibility(new Quamero.GlobeViewer.GlobeView.PresenterBase.VisibilityQuery(encOptions.CategoryVisibility.FeatureCentredPoints.Visible));
                bool load = true;
                // Only the first link whose spatial belongs to more than one feature is examined.
                // If any other feature there gets a line symbolisation with a higher priority from
                // the active line table, this feature's symbols and text are not loaded, and its
                // midpoints carry an empty presenter. For example, this feature at priority 5 and
                // a neighbour at 6 give load = false.
                var sharedLink = links.Where(x => x.spatial.Features.Count > 1).FirstOrDefault();

                // A null spatial is how the absence of a shared link is detected here.
                if (sharedLink.spatial != null) {
                    var features = sharedLink.spatial.Features;
                    foreach (var tmpFeature in features) {
                        if (tmpFeature.Identifier != feature.Identifier) {
                            var sym = linesTable.GetSymbolisation(tmpFeature);
                            if (sym != null && sym.Priority > symbolisation.Priority) {
                                load = false;
                                break;
                            }
                        }
                    }
                }
                if (load) {
                    LoadPresenterWithSymbols(feature, symbols, symbolisation);
                    LoadPresenterWithText(feature, symbols, symbolisation);
                }
                // RDOCAL puts one marker near the middle of a multi-link line. middlePoint uses
                // Math.Round with its default round-half-to-even rule: 3 links give 1.5 → 2, 5
                // links give 2.5 → 2, and 4 links give 2. The counter runs over the built line
                // pieces, so the piece at that position gets the marker. A single link gives no
                // marker.
                if (feature.GeoObjectLabel == GeoObjectLabel.RDOCAL) {
                    double middlePoint = Math.Round(links.Count / 2d);
                    var reduction = 0;
                    var points = ENCShapeBuilder.BuildLine(links);
                    foreach (var midPoint in points) {
                        if (links.Count > 1) {
                            reduction = reduction + 1;
                            if (reduction == middlePoint) {
                                var midPointShape = new ENCLineMidpoint(feature.Identifier, midPoint);
                                midPointShape.Presenter = symbols;
                                lookupClient.OutputPoint(feature, midPointShape, symbolisation);
                            }
                        }
                    }
                }
                else {
                    var midPoints = ENCShapeBuilder.BuildLine(links);
                    foreach (var midPoint in midPoints) {
                        var midPointShape = new ENCLineMidpoint(feature.Identifier, midPoint);
                        midPointShape.Presenter = symbols;
                        lookupClient.OutputPoint(feature, midPointShape, symbolisation);
                    }
                }
                // Emptied so the pending lines, which hold this symbolisation, carry no point
                // content.
                symbolisation.Symbols.Clear();
                symbolisation.Text.Clear();
            }
            // Areas skip this block because PresentArea places these markers at the area centre.
            if (!isAreaLine) {
                if (IsDocumentSymbolRequired(feature)) {
                    AddSymbolToLineMidPoint(feature, documentSymbolSymbolisation.Clone());
                } else if (IsInfoSymbolRequired(feature)) {
                    AddSymbolToLineMidPoint(feature, infoSymbolSymbolisation.Clone());
                }
            }
            // Without a line presenter nothing is buffered. The point content and markers above
            // are already out.
            if (primary == null) {
                return;
            }
            // Masked links are skipped. A secondary line that has a separate presenter queues two
            // shapes per link: the plain shape into the primary map and the offset shape into the
            // secondary map. Without a separate presenter, only the offset shape is queued, drawn
            // with the primary presenter.
            for (var i = 0; i < links.Count(); i++) {
                var link = links[i];
                var spatialIdentifier = link.spatial.Identifier;
                if (!link.isMasked) {
                    if (isScondaryLine) {
                        ENCLine secondaryLine = null;
                        if (secondary != null) {
                            secondaryLine = ENCShapeBuilder.GetLineShape(link);
                            EnqueueLine(feature, secondaryLine, primary, symbolisation, spatialIdentifier, primarySymbolisations);
                            secondaryLine = ENCShapeBuilder.GetSecondaryLineShape(link);
                            EnqueueLine(feature, secondaryLine, secondary, symbolisation, spatialIdentifier, secondarySymbolisations);
                        } else {
                            secondaryLine = ENCShapeBuilder.GetSecondaryLineShape(link);
                            EnqueueLine(feature, secondaryLine, primary, symbolisation, spatialIdentifier, secondarySymbolisations);
                        }
                    }
                    else {
                        var line = ENCShapeBuilder.GetLineShape(link);
                        EnqueueLine(feature, line, primary, symbolisation, spatialIdentifier, primarySymbolisations);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fill presenters are read from the area cache by key, but new ones are not stored here.
        /// The fill and pattern instructions are cleared before the boundary is drawn, so the
        /// PresentLines call near the end sees only the line instructions. The area shape itself is
        /// output last, after its centre symbols.
        /// </summary>
        public void PresentArea(Feature feature, Symbolisation symbolisation) {
            ThemedPresenter presenter = null;
            var presentationShape = ENCShapeBuilder.GetAreaShape(feature);
            if (String.IsNullOrEmpty(symbolisation.Key) || !presenterCache.Areas.TryGetValue(symbolisation.Key, out presenter)) {
                ENCTheme.BrushProvider brushSource = new ENCTheme.BrushProvider(ENCTheme.NullBrush);
                if (symbolisation.PatternFill != null) {
                    // A pattern takes precedence over a plain fill. The fill colour, if any, is
                    // passed to the pattern as a string, and is an empty string when there is no
                    // colour fill.
                    string colour = symbolisation.ColourFill != null ? symbolisation.ColourFill.Colour.ToString() : "";
                    brushSource = ENCTheme.Pattern(symbolisation.PatternFill.Pattern, colour);
                }
                else if (symbolisation.ColourFill != null) {
                    brushSource = ENCTheme.Brush(symbolisation.ColourFill.Colour, symbolisation.ColourFill.Transparency);
                }
                // As with lines, a presenter exists only when a brush other than the null brush
                // was chosen; otherwise only the boundary and the centre content are output.
                if (brushSource != new ENCTheme.BrushProvider(ENCTheme.NullBrush)) {
                    presenter = PresenterFactory.Area(feature, encOptions, brushSource, new ENCTheme.PenProvider(ENCTheme.NullPen));
                    AddVisibilityCheck(feature, presenter, symbolisation);
                }
            }
            symbolisation.PatternFill = null;
            symbolisation.ColourFill = null;
            // Besides the usual checks, centre content gets a check from
            // CentredSymbolVisiblityChecker when GlobePresenter is set.
            if (symbolisation.HasPointInstructions) {
                SymbolPresenter symbols = PresenterFactory.AreaCentre(feature, encOptions);
                AddVisibilityCheck(feature, symbols, symbolisation);
                symbols.AddVisibility(new Quamero.GlobeViewer.GlobeView.PresenterBase.VisibilityQuery(encOptions.CategoryVisibility.FeatureCentredPoints.Visible));
                LoadPresenterWithSymbols(feature, symbols, symbolisation);
                LoadPresenterWithText(feature, symbols, symbolisation);
                var midPoint = new ENCAreaCentre(feature.Identifier, presentationShape, GlobePresenter);
                midPoint.Presenter = symbols;
                AddVisibilityCheckForCentredSymbol(feature, midPoint);
                // A presenter with loaded symbols goes out through OutputPoint, and one with only
                // text goes through OutputPoints.
                if (symbols.Symbols.Count > 0) {
                    lookupClient.OutputPoint(feature, midPoint, symbolisation);
                } else {
                    lookupClient.OutputPoints(feature, midPoint, symbolisation);
                }
                symbolisation.Symbols.Clear();
                symbolisation.Text.Clear();
            }
            // Unlike points and lines, an area can get all three markers: date-dependent (only
            // when HighlightDateDependent is on), document and info, each at the centre with its
            // own presenter.
            if (IsDateDependentSymbolRequired(feature)) {
                AddSymbolToAreaCentre(feature, presentationShape, DateDependentSymbolSymbolisation.Clone());
            }
            if (IsDocumentSymbolRequired(feature)) {
                AddSymbolToAreaCentre(feature, presentationShape, documentSymbolSymbolisation.Clone());
            }
            if (IsInfoSymbolRequired(feature)) {
                AddSymbolToAreaCentre(feature, presentationShape, infoSymbolSymbolisation.Clone());
            }
            // The boundary lines come from the same symbolisation, so the SimpleLine or
            // ComplexLine set by the table or a procedure draws the outline. They are buffered, so
            // the client receives the area fill before the boundary.
            PresentLines(feature, feature.IsLocatedBy, symbolisation, true);
            if (presenter != null) {
                presentationShape.Presenter = presenter;
                lookupClient.OutputArea(feature, presentationShape, symbolisation);
            }
        }

        /// <summary>
        /// A pending sounding's symbols are appended first and the sounding is then dropped, so a
        /// sounding is loaded only once. Symbol names with no theme data are skipped silently. The
        /// presenter's Symbol ends up holding the last found symbol's name. Symbols is emptied at
        /// the end so the same instructions cannot be loaded twice.
        /// </summary>
        void LoadPresenterWithSymbols(Feature feature, SymbolPresenter presenter, Symbolisation symbolisation) {
            if (symbolisation.Sounding != null) {
                symbolisation.Symbols.AddRange(symbolisation.Sounding.Symbols);
                symbolisation.Sounding = null;
            }
            for (int i = 0; i < symbolisation.Symbols.Count; i++) {
                SymbolInstruction instr = symbolisation.Symbols[i];
                var symbolData = ENCTheme.SymbolData(instr.Symbol);
                if (symbolData != null) {
                    // An unrotated symbol gets an identity rotation.
                    var transformMatrix = SkiaSharp.SKMatrix.CreateRotationDegrees(0f);
                    if (instr.IsRotated) {
                        transformMatrix = SkiaSharp.SKMatrix.CreateRotationDegrees((float)instr.GetRotation(feature));
                        // Starts from whatever the presenter already held, so once any rotated
                        // symbol without fixed rotation is loaded, the flag stays false for the
                        // rest of the loop.
                        presenter.IsRotationInvariant = presenter.IsRotationInvariant && instr.IsFixedRotation;
                    }
                    presenter.AddSymbols(symbolData, transformMatrix);
                    presenter.Symbol = instr.Symbol;
                }
            }
            AddVisibilityCheck(feature, presenter, symbolisation);
            symbolisation.Symbols.Clear();
        }

        /// <summary>
        /// Only an exact FormattedTextInstruction gets the national-language flag; every other text
        /// type, subclasses included, uses GetText. Text that resolves to null is skipped, and Text
        /// is emptied at the end.
        /// </summary>
        void LoadPresenterWithText(Feature feature, SymbolPresenter presenter, Symbolisation symbolisation) {
            for (int i = 0;i < symbolisation.Text.Count; i++) {
                var instr = symbolisation.Text[i];
                string txt = null;
                if (instr.GetType() == typeof(FormattedTextInstruction)) {
                    txt = ((FormattedTextInstruction)instr).GetInstructionText(feature, encOptions.DisplayNationalLanguage);
                }
                else {
                    txt = instr.GetText(feature);
                }
                if (txt != null) {
                    presenter.AddText(new ENCText(txt, instr));
                    // Any loaded text makes the presenter rotation invariant, whatever the symbols
                    // set earlier.
                    presenter.IsRotationInvariant = true;
                    // Each loaded text adds its text group's toggle to the symbolisation, so the
                    // same toggle can be added several times.
                    symbolisation.VisibilityOptions.Add(encOptions.TextGroupVisibility[instr.Display]);
                }
            }
            AddVisibilityCheck(feature, presenter, symbolisation);
            symbolisation.Text.Clear();
        }

        /// <summary>
        /// Every presenter gets the viewing-group toggle found for the symbolisation, and
        /// meta-feature labels also get the MetaFeatures toggle. Calling this twice on one
        /// presenter adds the queries twice.
        /// </summary>
        void AddVisibilityCheck(Feature feature, IAggregatedVisibility presenter, Symbolisation symbolisation) {
            presenter.AddVisibility(new Quamero.GlobeViewer.GlobeView.PresenterBase.VisibilityQuery(encOptions.CategoryVisibility.FindCheck(symbolisation.ViewingGroup).Visible));
            if (metaFeatures.Contains(feature.GeoObjectLabel)) {
                presenter.AddVisibility(new Quamero.GlobeViewer.GlobeView.PresenterBase.VisibilityQuery(encOptions.CategoryVisibility.MetaFeatures.Visible));
            }
        }

        /// <summary>
        /// The cast assumes the centre's presenter is a SymbolPresenter, which holds for its one
        /// caller in PresentArea.
        /// </summary>
        void AddVisibilityCheckForCentredSymbol(Feature feature, ENCAreaCentre centroid)
        {
            if (GlobePresenter != null) {
                var checker = new CentredSymbolVisiblityChecker(feature, centroid, GlobePresenter);
                ((SymbolPresenter)centroid.Presenter).AddVisibility(new Quamero.GlobeViewer.GlobeView.PresenterBase.VisibilityQuery(checker.IsVisible));
            }
        }

        /// <summary>
        /// True when any attribute key of the feature is in impliesInfoSymbol.
        /// </summary>
        private bool IsInfoSymbolRequired(Feature f) {
            foreach (IHOAttribute att in f.AttributeKeys) {
                if (impliesInfoSymbol.Contains(att)) {
                    return true;
                }
            }
            return false;
        }

        private bool IsDocumentSymbolRequired(Feature f) {
            foreach (IHOAttribute att in f.AttributeKeys) {
                if (impliesDocumentSymbol.Contains(att)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The attribute scan happens only when HighlightDateDependent is on; otherwise the result
        /// is false.
        /// </summary>
        private bool IsDateDependentSymbolRequired(Feature f) {
            if (encOptions.HighlightDateDependent) {
                foreach (IHOAttribute att in f.AttributeKeys) {
                    if (ImpliesDateDependentSymbol.Contains(att)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the complex line's symbol name as a plain string. A symbolisation without a
        /// complex line is never secondary.
        /// </summary>
        bool IsSecondaryLine(Feature feature, Symbolisation symbolisation) {
            if (symbolisation.ComplexLine == null) {
                return false;
            }
            return symbolisation.ComplexLine.Symbol == "CHCRDEL1" ||
                   symbolisation.ComplexLine.Symbol == "CHCRID01" ||
                   symbolisation.ComplexLine.Symbol == "INDHLT02" ||
                   symbolisation.ComplexLine.Symbol == "CHRVID02" ||
                   symbolisation.ComplexLine.Symbol == "CHRVDEL2";
        }

        /// <summary>
        /// When lines compete on one edge, a higher Priority replaces the queued line, equal
        /// Priority lets the lower Category value win, and a full tie keeps the first line. For
        /// example, queued at 5 and new at 6 gives a replacement. Both features are tagged as
        /// overloaded whichever wins. The PendingLine object is changed in place, so its place in
        /// pendingLines stays at its first arrival.
        /// </summary>
        void EnqueueLine(Feature feature, ENCLine line, Quamero.GlobeViewer.GlobeView.GlobeObjectPresenter presenter, Symbolisation symbolisation, ulong spatialID, Dictionary<ulong, PendingLine> existingSymbolisations) {
            PendingLine pending;
            if (existingSymbolisations.TryGetValue(spatialID, out pending)) {
                // Decide whether to keep the existing presenter. We first consider the DisplayPriority,
                // falling back to the DisplayCategory otherwise.
                bool shouldChange = symbolisation.Priority > pending.symbolisation.Priority;
                if (!shouldChange && symbolisation.Priority == pending.symbolisation.Priority) {
                    shouldChange = symbolisation.Category < pending.symbolisation.Category;
                }
                AddOverloadTags(pending.feature, feature);
                if (shouldChange) {
                    line.Presenter = presenter;
                    pending.line = line;
                    pending.symbolisation = symbolisation;
                    pending.feature = feature;
                }
            }
            else {
                line.Presenter = presenter;
                var pnd = new PendingLine(feature, line, symbolisation);
                pendingLines.Add(pnd);
                existingSymbolisations[spatialID] = pnd;
            }
        }

        /// <summary>
        /// The existing feature's key is reused when it has one. For example, when A and B collide
        /// on one edge, both get key 1; if C then collides with A, C gets 1 too. If the overloading
        /// feature already carried another key, that key is overwritten.
        /// </summary>
        void AddOverloadTags(Feature existing, Feature overloading) {
            var overloadKey = HasOverloadedSymbolisation(existing);
            if (!overloadKey.HasValue) {
                // If the existing feature doesn't have a key start a new one
                overloadKey = ++overloadID;
                // Pre-increment, so the first key handed out is 1.
                existing.SetTag(OverloadedSymbolisation, overloadKey);
            }
            // Use the same key for both features
            overloading.SetTag(OverloadedSymbolisation, overloadKey);
        }

        /// <summary>
        /// The same object is held by pendingLines and by one of the maps, so when EnqueueLine
        /// updates its fields, OutputLines emits the change.
        /// </summary>
        private class PendingLine
        {
            public PendingLine(Feature feature, ENCLine line, Symbolisation symbolisation) {
                this.feature = feature;
                this.line = line;
                this.symbolisation = symbolisation;
            }

            public Feature feature;
            public ENCLine line;
            public Symbolisation symbolisation;
        }

        /// <summary>
        /// Emits in order of first arrival per edge and shape kind. Nothing is cleared here, so
        /// calling this twice emits twice unless ClearSymbolisationCache runs in between.
        /// </summary>
        public void OutputLines() {
            for (int i = 0; i < pendingLines.Count; i++) {
                var d = pendingLines[i];
                lookupClient.OutputLine(d.feature, d.line, d.symbolisation);
            }
        }

        /// <summary>
        /// Resets only the line buffer and its two maps. Overload keys already set on features
        /// stay.
        /// </summary>
        public void ClearSymbolisationCache() {
            pendingLines.Clear();
            primarySymbolisations.Clear();
            secondarySymbolisations.Clear();
        }

        #region Conditional symbology procedures

        /// <summary>
        /// Procedure names as they appear in symbolisation conditionals; ExecuteConditional matches
        /// them by string.
        /// </summary>
        private static class CSP
        {
            public const string DEPARE03 = "DEPARE03";
            public const string DEPCNT03 = "DEPCNT03";
            public const string LIGHTS06 = "LIGHTS06";
            public const string OBSTRN07 = "OBSTRN07";
            public const string QUAPOS01 = "QUAPOS01";
            public const string RESARE04 = "RESARE04";
            public const string RESTRN01 = "RESTRN01";
            public const string SLCONS03 = "SLCONS03";
            public const string SLCONS04 = "SLCONS04";
            public const string SOUNDG03 = "SOUNDG03";
            public const string SYMINS02 = "SYMINS02";
            public const string TOPMAR01 = "TOPMAR01";
            public const string TOPMAR02 = "TOPMAR02";
            public const string WRECKS05 = "WRECKS05";
            public const string DATCVR02 = "DATCVR02";
            public const string AIOPRE01 = "AIOPRE01";
        }

        /// <summary>
        /// Emits one sounding per 3D point. The depth text is made with one decimal in the
        /// invariant culture and then trimmed: for 10 ≤ z &lt; 31 a trailing ".0" is dropped, and
        /// from 31 up the last two characters are always dropped. For example, 12.0 → "12", 12.5 →
        /// "12.5", 45.7 → "45" and 3.0 → "3.0". Each point gets its own presenter and a one-point
        /// shape whose latitude comes from y and longitude from x.
        /// </summary>
        private void SOUNDG03(Feature callingFeature, Symbolisation symbolisation) {
            var shape = Drasavo.Data.IHO.IHOENCDataModel.GetShape(callingFeature, null);
            for (var i = 0; i < shape.Points3.Length; i++) {
                var point = shape.Points3[i];
                var valsou = point.z.ToString("f1", CultureInfo.InvariantCulture);
                if (point.z >= 10 && point.z < 31) {
                    if (valsou.EndsWith(".0")) {
                        valsou = valsou.Substring(0, valsou.Length - 2);
                    }
                }
                else if (point.z >= 31) {
                    valsou = valsou.Substring(0, valsou.Length - 2);
                }
                var sounding = SNDFRM04(callingFeature, symbolisation, valsou);
                symbolisation.Symbols.AddRange(sounding.Symbols);
                // LoadPresenterWithSymbols empties Symbols on each pass, so the soundings of
                // earlier points do not pile up on the shared symbolisation.
                var symbols = PresenterFactory.Point(callingFeature, encOptions);
                LoadPresenterWithSymbols(callingFeature, symbols, symbolisation);
                var pSounding = new ENCPoints(callingFeature.Identifier, 1);
                pSounding[0] = new Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(point.y, point.x);
                pSounding.Presenter = symbols;
                lookupClient.OutputPoint(callingFeature, pSounding, symbolisation);
            }
        }
        
        /// <summary>
        /// ORIENT keeps -10000 as a marker when absent, and VALNMR defaults to 9. Flood, spot and
        /// strip lights add a single symbol and return, leaving presentation to the caller's
        /// PresentPoint. Directional or moiré lights get a bearing line only when ORIENT was set. A
        /// light without COLOUR is treated as magenta.
        /// </summary>
        private void LIGHTS06(Feature callingFeature, Symbolisation symbolisation) {
            double orientation = -10000.0;
            bool orientationSet = callingFeature.GetDoubleAttribute(IHOAttribute.ORIENT, ref orientation);
            double valnmr = 9.0;
            callingFeature.GetDoubleAttribute(IHOAttribute.VALNMR, ref valnmr);
            bool showBearingLine = false;
            var category = new HashSet<CATLIT>();
            bool valueSet = callingFeature.GetEnumAttribute(IHOAttribute.CATLIT, ref category);
            if (valueSet) {
                if (category.Contains(CATLIT.FLOOD)
                    || category.Contains(CATLIT.SPOT))
                {
                    symbolisation.Symbols.Add(SymbolInstruction.Direct("LIGHTS82"));
                    return;
                }
                if (category.Contains(CATLIT.STRIP))
                {
                    symbolisation.Symbols.Add(SymbolInstruction.Direct("LIGHTS81"));
                    return;
                }
                if (category.Contains(CATLIT.DIRECTIONAL) ||
                    category.Contains(CATLIT.MOIRE))
                {
                    showBearingLine = orientationSet;
                }
            }
            var colour = new HashSet<COLOUR>();
            valueSet = callingFeature.GetEnumAttribute(IHOAttribute.COLOUR, ref colour);
            if (!valueSet)
            {
                colour.Add(COLOUR.MAGENTA);
            }
            LightPresenter lo = null;
            double sector1 = -10000.0;
            double sector2 = -10000.0;
            var sector1Set = callingFeature.GetDoubleAttribute(IHOAttribute.SECTR1, ref sector1);
            var sector2Set = callingFeature.GetDoubleAttribute(IHOAttribute.SECTR2, ref sector2);
            // If either sector limit is missing, the light goes to the all-round routine whatever
            // the other limit holds.
            if (!sector1Set || !sector2Set) {
                lo = LIGHTS05A(callingFeature, symbolisation, colour, category, orientation, valnmr);
            }else{
                lo = LIGHTS05B(callingFeature, symbolisation, sector1, sector2, colour, category, valnmr);
            }
            if (showBearingLine) {
                // Drawn on whichever presenter the sub-routine returned: major, plain or sectored.
                lo.AddBearingLine(orientation, valnmr);
            }
            lo.flagThis = true;
            // The light presenter is output here with whatever symbol instruction the sub-routine
            // added. Text follows as its own shape, as in PresentPoint.
            LoadPresenterWithSymbols(callingFeature, lo, symbolisation);
            ENCPoints shape = ENCShapeBuilder.GetPointShape(callingFeature);
            shape.Presenter = lo;
            lookupClient.OutputPoint(callingFeature, shape, symbolisation);
            if (symbolisation.Text.Count > 0) {
                SymbolPresenter tlo = PresenterFactory.Text(callingFeature, encOptions);
                LoadPresenterWithText(callingFeature, tlo, symbolisation);
                tlo.flagThis = true;
                var textShape = new ENCPoints(callingFeature.Identifier, shape.Points);
                textShape.Presenter = tlo;
                lookupClient.OutputPoints(callingFeature, textShape, symbolisation);
            }
            AddAnyInfoSymbol(callingFeature, shape);
        }

        /// <summary>
        /// A major light needs VALNMR ≥ 10, must not be aero or air-obstruction, and must not be
        /// Morse; it gets a MajorLightPresenter with the chosen colour. Any other light gets a
        /// plain presenter with a flare symbol: red gives LIGHTS11, otherwise green gives LIGHTS12,
        /// otherwise white, orange or yellow-with-blue gives LIGHTS13, and anything else gives
        /// LITDEF11. For example, yellow alone gives LITDEF11. Both paths add the description text.
        /// </summary>
        private LightPresenter LIGHTS05A(Feature callingFeature, Symbolisation symbolisation, HashSet<COLOUR> colour, HashSet<CATLIT> catlit, double orientation, double valnmr) {
            LightPresenter lo;

            bool displayHazard=false;
            LITCHR charact=LITCHR.NONE;
            callingFeature.GetEnumAttribute(IHOAttribute.LITCHR, ref charact);
            
            if (valnmr >= 10.0 &&
                !catlit.Contains(CATLIT.AERO) &&
                !catlit.Contains(CATLIT.AIR_OBSTRUCTION) &&
                charact!=LITCHR.MORSE)
            {
                // Major Light, ON SHORE
                
                var maj_color = SelectColourNameByColourValue(colour.Contains(COLOUR.WHITE), colour);
                
                // No symbol instruction is added on this path; the presenter draws the light
                // itself.
                lo=new MajorLightPresenter(encOptions,maj_color,26);
                
            } else {
                lo = new LightPresenter(encOptions);
                // The hazard flag is used only for non-major lights, where it sets the flare
                // orientation to 45 and shifts the text.
                if (CoincidentNonSectoredLights(callingFeature)){
                    displayHazard=colour.Contains(COLOUR.WHITE)||colour.Contains(COLOUR.YELLOW)||colour.Contains(COLOUR.ORANGE);
                }
    	        string symbol="LITDEF11";
                bool hasWhite=colour.Contains(COLOUR.WHITE);
                if (hasWhite && colour.Contains(COLOUR.RED))
                {
                    symbol="LIGHTS11";
                }
                else if (colour.Contains(COLOUR.RED))
                {
                    symbol="LIGHTS11";
                }
                else if (hasWhite && colour.Contains(COLOUR.GREEN))
                {
                    symbol="LIGHTS12";
                }
                else if (colour.Contains(COLOUR.GREEN))
                {
                    symbol="LIGHTS12";
                }
                else if (hasWhite|| colour.Contains(COLOUR.ORANGE)
                         || (colour.Contains(COLOUR.YELLOW)
                             && colour.Contains(COLOUR.BLUE)))
                {
                    symbol="LIGHTS13";
                }
                // A directional light with ORIENT adds a formatted bearing text. Without ORIENT,
                // the symbol becomes the unknown marker at orientation 0. All-round lights use 45
                // when flagged as a hazard and 135 otherwise.
                if (catlit.Contains(CATLIT.DIRECTIONAL) ||
                    catlit.Contains(CATLIT.MOIRE))
                {
                    if (orientation!=-10000.0) {
                        var ts="TE('%03.0lf deg','ORIENT',3,3,3,'15110',3,1,CHBLK,23)";
                        var textInstruction=new FormattedTextInstruction(ts);
                        symbolisation.Text.Add(textInstruction);
                    } else {
                        symbol=UnknownSymbol;
                        orientation=0;
                    }
                }
                else // All-round lamp
                {
                    orientation = displayHazard?45:135;
                }
                symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol, orientation));
            }
            string mainDisplayString=LITDSN01(callingFeature, symbolisation, catlit, colour);
            string s = "";
            // The two text layouts differ only in the two slots filled below. Without a hazard the
            // result is "TX('<desc>',3,2,3,'15110',2,0,CHBLK,23)"; a hazard puts 1 and -1 in those
            // slots.
            string ds = "TX('" + mainDisplayString + "',3,{0},3,'15110',2,{1},CHBLK,23)";
            
            if (displayHazard) {
                s=String.Format(ds,1,-1);
            }else{
                s=String.Format(ds,2,0);
            }

            // Added on both paths, after any bearing text.
            symbolisation.Text.Add(new TextInstruction(s));

            return lo;
        }

        /// <summary>
        /// A SECTR1 sentinel collapses both limits to 0, giving a zero arc, and a SECTR2 sentinel
        /// gives the unknown marker. A wrapped sector is unrolled: 300 to 60 becomes 300 to 420, an
        /// arc of 120. A zero arc is drawn like an all-round light, using cRegularSectorRadius in
        /// the major case.
        /// </summary>
        private LightPresenter LIGHTS05B(Feature callingFeature, Symbolisation symbolisation, double sector1, double sector2, HashSet<COLOUR> colour, HashSet<CATLIT> catlit, double valnmr)
        {
            if (sector1 == -10000.0) {
                sector1 = 0;
                sector2 = 0;
            }
            if (sector2 == -10000.0) {
                symbolisation.Symbols.Add(SymbolInstruction.Direct(UnknownSymbol));
                return new LightPresenter(encOptions);
            }
        
            if (sector2 < sector1) {
                sector2 += 360;
            }
            bool hasWhite = colour.Contains(COLOUR.WHITE);
            double sectorArc = sector2 - sector1;
            // An arc within a millionth of a degree counts as zero, which includes the collapsed
            // sentinel case of 0 to 0.
            if (Math.Abs(sectorArc) < 0.000001) {
                var charact=LITCHR.NONE;
                callingFeature.GetEnumAttribute(IHOAttribute.LITCHR, ref charact);
                if (valnmr >= 10.0 &&
                    !catlit.Contains(CATLIT.AERO) &&
                    !catlit.Contains(CATLIT.AIR_OBSTRUCTION) &&
                    charact!=LITCHR.MORSE)
                {
                    // Major Light, ON SHORE
                    var lmaj_color=Drasavo.Data.S52.S52Brush.CHMGD;
                    if (hasWhite && colour.Contains(COLOUR.RED))
                    {
                        lmaj_color=Drasavo.Data.S52.S52Brush.RED_2;
                    }
                    else if (colour.Contains(COLOUR.RED))
                    {
                        lmaj_color=Drasavo.Data.S52.S52Brush.RED_2;
                    }
                    else if (hasWhite && colour.Contains(COLOUR.GREEN))
                    {
                        lmaj_color=Drasavo.Data.S52.S52Brush.GREEN_2;
                    }
                    else if (colour.Contains(COLOUR.GREEN))
                    {
                        lmaj_color=Drasavo.Data.S52.S52Brush.GREEN_2;
                    }
                    else if (hasWhite|| colour.Contains(COLOUR.ORANGE)
                             || colour.Contains(COLOUR.YELLOW))
                    {
                        lmaj_color=Drasavo.Data.S52.S52Brush.DEEP_YELLOW;
                    }
                    // No description text is added on this path, unlike the major-light path in
                    // LIGHTS05A.
                    return new MajorLightPresenter(encOptions, lmaj_color, cRegularSectorRadius);
                }

                string symbol="LITDEF11";
                if (hasWhite && colour.Contains(COLOUR.RED))
                {
                    symbol="LIGHTS11";
                }
                else if (colour.Contains(COLOUR.RED))
                {
                    symbol="LIGHTS11";
                }
                else if (hasWhite && colour.Contains(COLOUR.GREEN))
                {
                    symbol="LIGHTS12";
                }
                else if (colour.Contains(COLOUR.GREEN))
                {
                    symbol="LIGHTS12";
                }
                else if (hasWhite|| colour.Contains(COLOUR.ORANGE)
                         || (colour.Contains(COLOUR.YELLOW) && colour.Contains(COLOUR.BLUE)))
                {
                    symbol="LIGHTS13";
                }
                // Fixed orientation of 135, as for non-hazard all-round lights in LIGHTS05A.
                symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol, 135));
                string mainDisplayString=LITDSN01(callingFeature, symbolisation, catlit, colour);
                var s="TX('"+ mainDisplayString + "',3,2,3,'15110',2,0,CHBLK,23)";
                symbolisation.Text.Add(new TextInstruction(s));
                return new LightPresenter(encOptions);
            }

            // FULL_SECTORS is registered as a visibility option, so the symbolisation records its
            // dependence on that toggle. When the toggle is on, the sector legs are drawn as a
            // dashed line; when it is off, the presenter gets fixed legs of 25 instead.
            SectoredLightPresenter sectoredLightPresenter = new SectoredLightPresenter(encOptions, sector1, sector2);
            sectoredLightPresenter.GISView = GISView;
            symbolisation.VisibilityOptions.Add(encOptions.FULL_SECTORS);
            if (encOptions.FULL_SECTORS.IsVisible) {
                // The origin is the first coordinate of the first link's spatial.
                var origin = new Drasavo.Data.Navigation.GeogPosition(callingFeature.IsLocatedBy[0].spatial.CoordinateList2D.FirstOrDefault());
                var originTextPoint = new Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(origin.Latitude, origin.Longitude);
                var pos = new Drasavo.Data.Navigation.GeogPosition(origin.Latitude, origin.Longitude, true);
                // Adding 180 reverses the sector bearing, so each leg runs from the light along
                // the reverse direction, with VALNMR as the offset distance.
                pos.GCOffsetBy(sector1 + 180, valnmr);
                var startPoint = new Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(pos.Latitude, pos.Longitude);
                var pos1 = new Drasavo.Data.Navigation.GeogPosition(origin.Latitude, origin.Longitude, true);
                pos1.GCOffsetBy(sector2 + 180, valnmr);
                var endPoint = new Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint((float)pos1.Latitude, (float)pos1.Longitude);
                var builder = new Quamero.GlobeViewer.GlobeView.LineBuilder();
                builder.AddPoint(startPoint);
                builder.AddPoint(originTextPoint);
                // The end leg is dropped when another feature on the same spatial starts its
                // sector within 1 degree of this sector's end, so adjacent sectors share one leg.
                // For example, sector2 of 420 normalises to 60, and a neighbour with SECTR1 60.5
                // differs by 0.5, so there is no end leg. Neighbours without SECTR1 keep -10000
                // and never match.
                var extend = true;
                var features = callingFeature.IsLocatedBy[0].spatial.Features;
                foreach (var foundfeature in features) {
                    if (foundfeature != callingFeature) {
                        double otherSector1 = -10000.0;
                        foundfeature.GetDoubleAttribute(IHOAttribute.SECTR1, ref otherSector1);
                        // The unrolled end is brought back below 360 before it is compared with
                        // the neighbour's raw SECTR1.
                        var sectorStart = sector2 < 360 ? sector2 : sector2 - 360;
                        var difference = Math.Abs(sectorStart - otherSector1);
                        if (difference < 1) {
                            extend = false;
                            break;
                        }
                    }
                }
                if (extend) {
                    builder.AddPoint(endPoint);
                }
                builder.ComputeBounds();
                var l = new ENCLine(builder);
                l.Presenter = new ThemedPresenter(ENCTheme.ScaledPen("DASH-1", Drasavo.Data.S52.S52Brush.CHBLK));
                // The legs bypass the line buffer and go straight to the client.
                lookupClient.OutputLine(callingFeature, l, symbolisation);
            } else {
                sectoredLightPresenter.SetFixedLegs(25);
            }
            // A wider overlapping sector on a touching light pushes this arc out to 25 instead of
            // 20. The other range is shifted by 360 when it lies wholly before or after this one.
            // For example, this sector is 90 to 180 (arc 90) and the other is 350 to 100, which
            // unrolls to 350 to 460; it starts after 180, so it shifts to -10 to 100. TestRanges
            // finds 90 inside (-10, 100), and the arc of 110 is wider than 90, so the arc is
            // extended.
            var extendedArc = false;
            var toStart = IHOENCDataModel.GetAllTouching(callingFeature.IsLocatedBy[0].spatial, callingFeature).Where(f => f.GeoObjectLabel == GeoObjectLabel.LIGHTS);
            foreach (var light in toStart) {
                double check_sector1 = -10000.0;
                light.GetDoubleAttribute(IHOAttribute.SECTR1, ref check_sector1);
                double check_sector2 = -10000.0;
                light.GetDoubleAttribute(IHOAttribute.SECTR2, ref check_sector2);
                // Lights missing either limit are ignored. Each other sector is unrolled the same
                // way as this one.
                if (check_sector1 != -10000.0 && check_sector2 != -10000.0) {
                    if (check_sector2 < check_sector1) {
                        check_sector2 += 360;
                    }
                    var overlap = false;
                    if (check_sector2 < sector1) {
                        overlap = TestRanges(sector1, sector2, check_sector1 + 360, check_sector2 + 360);
                    } else if (check_sector1 > sector2) {
                        overlap = TestRanges(sector1, sector2, check_sector1 - 360, check_sector2 - 360);
                    } else {
                        overlap = TestRanges(sector1, sector2, check_sector1, check_sector2);
                    }
                    // Only a strictly wider overlapping sector extends the arc; equal width does
                    // not.
                    if (overlap && check_sector2 - check_sector1 > sectorArc) {
                        extendedArc = true;
                        break;
                    }
                }
            }

            // Obscured, partly obscured or faint lights get an outline arc. Other lights get an
            // arc filled with the colour chosen by SelectColourNameByColourValue.
            var lightVisibility=new HashSet<LITVIS>();
            callingFeature.GetEnumAttribute(IHOAttribute.LITVIS, ref lightVisibility);
            if (lightVisibility.Contains(LITVIS.OBSC)
                || lightVisibility.Contains(LITVIS.PART)
                || lightVisibility.Contains(LITVIS.FAINT))
            {
                sectoredLightPresenter.SetLineArc(extendedArc ? 25 : 20);
            } else {
                Drasavo.Data.S52.S52Brush arc_fill_color = SelectColourNameByColourValue(hasWhite, colour);
                sectoredLightPresenter.SetFilledArc(arc_fill_color,extendedArc ? 25 : 20);
            }
            return sectoredLightPresenter;
        }

        /// <summary>
        /// The result is cached on the feature under the tag "LIGHTS06", so later calls skip the
        /// search. It is true when any touching LIGHTS feature lacks SECTR1 or SECTR2. With no
        /// touching lights the result is false, and that is cached too.
        /// </summary>
        bool CoincidentNonSectoredLights(Feature lightFeature) {
            var tag=lightFeature.GetTag("LIGHTS06",null);
            if(tag!=null)
            {
                return (bool)tag;
            }
            // Uses the first link's spatial, so the light must have at least one link.
            var spatial = lightFeature.IsLocatedBy[0].spatial;
            var result = false;
            var features = IHOENCDataModel.GetAllTouching(spatial, lightFeature).Where(f => f.GeoObjectLabel == GeoObjectLabel.LIGHTS);
            foreach (var found in features) {
                tag=lightFeature.GetTag("LIGHTS06", null);
                if (tag != null) {
                    result = (bool)tag;
                    break;
                }
                result = found.GetStringAttribute(IHOAttribute.SECTR1, null) == null || found.GetStringAttribute(IHOAttribute.SECTR2, null) == null;
                if (result) {
                    break;
                }
            }
            // Stored even when false, so the search runs only once per feature.
            lightFeature.SetTag("LIGHTS06", result);
            return result;
        }

        /// <summary>
        /// Uses open intervals, so a range that starts exactly where the other starts does not
        /// count as overlapping. For example, (0, 90) with (0, 45) gives false, and (0, 90) with
        /// (30, 120) gives true.
        /// </summary>
        private bool TestRanges(double start1, double end1, double start2, double end2) {
            return ((start2 > start1 && start2 < end1) || (start1 > start2 && start1 < end2));
        }

        /// <summary>
        /// Red wins over green, green wins over white, orange or yellow (which give deep yellow),
        /// and a set with none of these gives CHMGD. For example, white with green gives GREEN_2,
        /// and white alone gives DEEP_YELLOW.
        /// </summary>
        private Drasavo.Data.S52.S52Brush SelectColourNameByColourValue(bool hasWhite, HashSet<COLOUR> colour) {
            Drasavo.Data.S52.S52Brush fillCode = Drasavo.Data.S52.S52Brush.CHMGD;
            if (hasWhite && colour.Contains(COLOUR.RED)) {
                fillCode=Drasavo.Data.S52.S52Brush.RED_2;
            } else if (colour.Contains(COLOUR.RED)) {
                fillCode=Drasavo.Data.S52.S52Brush.RED_2;
            } else if (hasWhite && colour.Contains(COLOUR.GREEN)) {
                fillCode=Drasavo.Data.S52.S52Brush.GREEN_2;
            } else if (colour.Contains(COLOUR.GREEN)) {
                fillCode=Drasavo.Data.S52.S52Brush.GREEN_2;
            } else if (hasWhite|| colour.Contains(COLOUR.ORANGE)
                     || colour.Contains(COLOUR.YELLOW))
            {
                fillCode=Drasavo.Data.S52.S52Brush.DEEP_YELLOW;
            }
            return fillCode;
        }

        /// <summary>
        /// Builds the light description in a fixed order: category word, character, signal groups,
        /// colour letters, a space, then period, height and range with the suffixes s, m and M,
        /// then the status words. For example, a directional flashing light with SIGGRP "(2)",
        /// white, SIGPER 10, HEIGHT 12 and VALNMR 15 gives "Dir  Fl(2)W 10s12m15M". Height and
        /// range are formatted in the current culture.
        /// </summary>
        private string LITDSN01(Feature callingFeature, Symbolisation symbolisation, HashSet<CATLIT> catlit, HashSet<COLOUR> colour)
        {       
            string mainDisplayString = LITDSN01_CATLIT(catlit);
            var charact = LITCHR.NONE;
            callingFeature.GetEnumAttribute(IHOAttribute.LITCHR, ref charact);
            // The indexer throws for any LITCHR value that is missing from LITCHRAbbreviations.
            string character=LITCHRAbbreviations[charact];
            var siggrp = callingFeature.GetStringAttribute(IHOAttribute.SIGGRP, null);
            var nSiggroup = LITDSN01_SIGGRP(siggrp);
            var sigCount = nSiggroup.Count;    
            var nColourCode = LITDSN01_COLOUR(colour);
            var colourCount = nColourCode.Count;
            var status = new HashSet<STATUS>();
            callingFeature.GetEnumAttribute(IHOAttribute.STATUS, ref status);
            var nStatus = LITDSN01_STATUS(status);
            var statusCount = nStatus.Count;
            // Separates the category word from the character. "Dir " already ends in a space, so
            // directional lights get two spaces.
            if (mainDisplayString.Length > 0) {
                mainDisplayString += " ";
            }
            if (sigCount == 0 ) {
                mainDisplayString+=character;
            } else {
                // Composite characters are split on "+": "Fl+LFl" with the groups "(2)(1)" gives
                // "Fl(2)+LFl2", because after the plus only the second character of the first
                // group is appended. Simple characters append every group except "()".
                var arrChar=character.Split('+');
                if (arrChar.Length>1){
                    mainDisplayString+=arrChar[0];
                    // A group written as "()" is left out of the text.
                    if(nSiggroup[0]!="()"){
                        mainDisplayString+=nSiggroup[0];
                    }
                    mainDisplayString=mainDisplayString+"+"+arrChar[1]+nSiggroup[0][1];
                }else{
                    mainDisplayString+=character; 
                    for(int i=0;i<sigCount;i++){
                        if(nSiggroup[i]!="()"){
                            mainDisplayString=mainDisplayString+nSiggroup[i];
                        }
                    }
                }
            }

            // The colour letters follow the HashSet's enumeration order, which HashSet does not
            // define.
            for (var i = 0; i < colourCount; i++) {
                mainDisplayString = mainDisplayString + nColourCode[i];
            }

            // This space always separates the colours from the numeric part, even when nothing
            // numeric follows.
            mainDisplayString = mainDisplayString + " ";

            // -10000 marks an absent attribute, and only positive values are printed. SIGPER is
            // truncated to whole seconds (7.8 → "7s"), HEIGHT is printed without decimals (12.4 →
            // "12m"), and VALNMR uses plain double text (15 → "15M").
            var sigPer = -10000.0;
            callingFeature.GetDoubleAttribute(IHOAttribute.SIGPER, ref sigPer);
            if (sigPer > 0) {
                mainDisplayString = mainDisplayString + ((int)sigPer).ToString() + "s";
            }

            var hgt = -10000.0;
            callingFeature.GetDoubleAttribute(IHOAttribute.HEIGHT, ref hgt);
            
            if (hgt > 0) {
                mainDisplayString = mainDisplayString + hgt.ToString("f0") + "m";
            }

            var valnmr = -10000.0;
            callingFeature.GetDoubleAttribute(IHOAttribute.VALNMR, ref valnmr);
            if (valnmr > 0) {
                mainDisplayString = mainDisplayString + valnmr.ToString() + "M";
            }

            for (var i = 0; i < statusCount; i++) {
                if (nStatus[i].Length > 0) {
                    mainDisplayString = mainDisplayString + " " + nStatus[i];
                }
            }
            
            return mainDisplayString;
        }

        /// <summary>
        /// Directional wins when both categories are present, and neither gives an empty string.
        /// </summary>
        private string LITDSN01_CATLIT(HashSet<CATLIT> catlit) {
            string mainDisplayString="";
            if (catlit.Contains(CATLIT.DIRECTIONAL)) {
                mainDisplayString="Dir ";
            }
            else if (catlit.Contains(CATLIT.AIR_OBSTRUCTION)){
                mainDisplayString="Aero ";
            }
            return mainDisplayString;
        }

        /// <summary>
        /// Splits at each closing parenthesis: "(2)(1)" gives ["(2)", "(1)"]. Characters after the
        /// last ")" are dropped, so "(2)(1" gives ["(2)"]. A null or empty value gives an empty
        /// list.
        /// </summary>
        private List<String> LITDSN01_SIGGRP(String siggrp) {
            var arr = new List<String>();
            if (!String.IsNullOrEmpty(siggrp)) {
                string signalString="";
                foreach(var c in siggrp) {
                    signalString=signalString+c;
                    if(c==')'){
                        arr.Add(signalString);
                        signalString="";
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// Other colours add an empty string, so they count but print nothing. A continue inside
        /// the switch moves on to the next colour, the same as break would here.
        /// </summary>
        private List<string> LITDSN01_COLOUR(HashSet<COLOUR> colour) {
            var arr = new List<String>();
            foreach(var c in colour){
                switch(c){
                    case COLOUR.WHITE:
                        arr.Add("W");
                        continue;
                    case COLOUR.RED:
                        arr.Add("R");
                        continue;
                    case COLOUR.GREEN:
                        arr.Add("G");
                        continue;
                    case COLOUR.YELLOW:
                        arr.Add("Y");
                        continue;
                    case COLOUR.BLUE:
                        arr.Add("B");
                        continue;
                    default:
                        arr.Add("");
                        break;
                }
            }
            return arr;
        }

        /// <summary>
        /// Other statuses add empty strings, which LITDSN01 skips by checking their length.
        /// </summary>
        List<String> LITDSN01_STATUS(HashSet<STATUS> status) {
            var arr = new List<String>();
            foreach (var c in status) {
                switch (c){
                    case STATUS.OCCAS:
                        arr.Add("(occas)");
                        continue;
                    case STATUS.TEMP:
                        arr.Add("(temp)");
                        continue;
                    case STATUS.PRIV:
                        arr.Add("(priv)");
                        continue;
                    case STATUS.RADAR:
                        arr.Add("Y");
                        continue;
                    default:
                        arr.Add("");
                        break;
                }
            }
            return arr;
        }

        /// <summary>
        /// A VALSOU from the depth query sets the viewing group and builds the sounding. UDWHAZ04
        /// may then change the category, priority and viewing group before the geometry-specific
        /// routine runs. A primitive other than point, line or area throws.
        /// </summary>
        private void OBSTRN07(Feature callingFeature, Symbolisation symbolisation) {
			SoundingInstruction sndfrm04 = null;
			Drasavo.Data.S52.DepthQueryResult depthQuery = helper.QueryDepth(callingFeature);
			// HasVALSOU comes from the depth query, while the OBSTRN06 routines read VALSOU from
			// the feature attribute directly.
			if (depthQuery.HasVALSOU) {
                symbolisation.ViewingGroup = "34051";
                sndfrm04 = SNDFRM04(callingFeature, symbolisation, depthQuery.valsou);
            }
            SymbolInstruction udwhaz04 = UDWHAZ04(callingFeature, symbolisation, depthQuery);
            switch (callingFeature.GeometricPrimitive)
            {
                case GeometricPrimitive.POINT:
                    OBSTRN06Point(callingFeature, symbolisation, udwhaz04, sndfrm04, depthQuery.catobs, depthQuery.watlev);
                    break;
                case GeometricPrimitive.LINE:
                    OBSTRN06Line(callingFeature, symbolisation, udwhaz04, sndfrm04);
                    break;
                case GeometricPrimitive.AREA:
                    OBSTRN06Area(callingFeature, symbolisation, udwhaz04, sndfrm04, depthQuery.catobs, depthQuery.watlev);
                    break;
                default:
                   throw new ArgumentException("Calling feature " + callingFeature + " is NULL", "callingFeature");
            }
        }

        /// <summary>
        /// An isolated danger short-circuits: only that symbol and the low-accuracy marker are
        /// shown, with no sounding. Otherwise VALSOU is compared with cRegularSectorRadius (20). At
        /// or below it, the symbol depends on the label, CATOBS and WATLEV; above it, DANGER02 is
        /// used with the sounding. For example, UWTROC with VALSOU 5 and WATLEV COVERS gives
        /// UWTROC04 without a sounding, and VALSOU 25 gives DANGER02 with one. Without VALSOU, only
        /// floating obstructions keep the sounding.
        /// </summary>
        private void OBSTRN06Point(Feature callingFeature, Symbolisation symbolisation, SymbolInstruction udwhaz04, SoundingInstruction sndfrm04, CATOBS catobs, WATLEV watlev) {
            SymbolInstruction quapnt02 = QUAPNT02(callingFeature, symbolisation);
            if (udwhaz04 != null) {
                symbolisation.Symbols.Add(udwhaz04);
                if (quapnt02 != null) {
                    symbolisation.Symbols.Add(quapnt02);
                }
                PresentPoint(callingFeature, symbolisation);
                return;
            }

            bool hasDepth = false;
            String symbol = UnknownSymbol;
            double valsouVal = -10000.0;
            if (callingFeature.GetDoubleAttribute(IHOAttribute.VALSOU, ref valsouVal)) {
                if (valsouVal <= cRegularSectorRadius) {
                    if (callingFeature.GeoObjectLabel == GeoObjectLabel.UWTROC) {
                        switch (watlev)
                        {
                            case WATLEV.COVERS:
                            case WATLEV.AWASH:
                                symbol = "UWTROC04";
                                hasDepth = false;
                                break;
                            default:
                                symbol = "DANGER01";
                                hasDepth = true;
                                break;
                        }
                    } else if (catobs == CATOBS.FLOATING) {
                        symbol = "DANGER01";
                        hasDepth = true;
                    } else {
                        switch (watlev)
                        {
                            case WATLEV.PARTLY_SUBMERGED:
                            case WATLEV.ALWAYS_DRY:
                                symbol = "OBSTRN11";
                                hasDepth = false;
                                break;
                            case WATLEV.COVERS:
                            case WATLEV.AWASH:
                                symbol = "DANGER03";
                                hasDepth = true;
                                break;
                            default:
                                symbol = "DANGER01";
                                hasDepth = true;
                                break;
                        }
                    }
                } else {
                    symbol = "DANGER02";
                    hasDepth = true;
                }
            } else {
                if (callingFeature.GeoObjectLabel == GeoObjectLabel.UWTROC) {
                    symbol = (watlev == WATLEV.ALWAYS_SUBMERGED ? "UWTROC03" : "UWTROC04");
                } else if (catobs == CATOBS.FLOATING) {
                    symbol = "OBSTRN01";
                    hasDepth = true;
                } else {
                    switch (watlev) {
                        case WATLEV.PARTLY_SUBMERGED:
                        case WATLEV.ALWAYS_DRY:
                            symbol = "OBSTRN11";
                            break;
                        case WATLEV.COVERS:
                        case WATLEV.AWASH:
                            symbol = "OBSTRN03";
                            break;
                        default:
                            symbol = "OBSTRN01";
                            break;
                    }
                }
            }
            // The sounding is attached only when hasDepth is set; LoadPresenterWithSymbols later
            // merges its symbols.
            symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
            if (hasDepth) {
                symbolisation.Sounding = sndfrm04;
            }
            if (quapnt02 != null) {
                symbolisation.Symbols.Add(quapnt02);
            }
            PresentPoint(callingFeature, symbolisation);
        }        

        /// <summary>
        /// Each link gets its own cloned configuration and line. Low-accuracy edges (QUAPOS 2 to 9)
        /// get LOWACC41 when there is a hazard and LOWACC31 otherwise. Other edges are dotted when
        /// hazardous; otherwise they are dotted when VALSOU is at most 20 or missing, and dashed
        /// above 20. The hazard symbol or the sounding is then left on the original symbolisation
        /// for PresentLines to place at the midpoints.
        /// </summary>
        private void OBSTRN06Line(Feature callingFeature, Symbolisation symbolisation, SymbolInstruction udwhaz04, SoundingInstruction sndfrm04) {
            var links = callingFeature.IsLocatedBy;
            for (var c = 0; c < links.Count; c++) {
                var link = links[c];
                var subSymbolisation = symbolisation.CloneConfiguration();
                var qualityOfData = 0;
                link.spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref qualityOfData);
                if (qualityOfData >= 2 && qualityOfData <= 9) {
                    var quality = udwhaz04 != null ? "LOWACC41" : "LOWACC31";
                    subSymbolisation.ComplexLine = ComplexLineInstruction.Direct(quality);
                    PresentLine(callingFeature, link, subSymbolisation);
                } else if (udwhaz04 != null) {
                    subSymbolisation.SimpleLine = SimpleLineInstruction.Direct("DOTT-2", Drasavo.Data.S52.S52Brush.CHBLK);
                    PresentLine(callingFeature, link, subSymbolisation);
                } else {
                    string style;
                    // int.MaxValue is only a starting value; when VALSOU is missing, the style is
                    // chosen without it.
                    double valsou = int.MaxValue;
                    if (callingFeature.GetDoubleAttribute(IHOAttribute.VALSOU, ref valsou)) {
                        style = valsou <= cRegularSectorRadius ? "DOTT-2" : "DASH-2";
                    } else {
                        style = "DOTT-2";
                    }
                    subSymbolisation.SimpleLine = SimpleLineInstruction.Direct(style, Drasavo.Data.S52.S52Brush.CHBLK);
                    PresentLine(callingFeature, link, subSymbolisation);
                }
            }
            if (udwhaz04 != null) {
                symbolisation.Symbols.Add(udwhaz04);
            } else {
                // The sounding is kept only when the VALSOU attribute is present as text.
                if (callingFeature.GetStringAttribute(IHOAttribute.VALSOU, null) != null) {
                    symbolisation.Sounding = sndfrm04;
                }
            }
        }

        /// <summary>
        /// A hazard gives a foul-area pattern on DEPVS with a dotted outline, and the area is
        /// presented here. Otherwise the caller presents it. With VALSOU, the outline style follows
        /// the threshold of 20 and the sounding is kept. Without VALSOU, a floating obstruction
        /// gets the pattern and a dotted outline, and other obstructions get fill and outline
        /// chosen by WATLEV.
        /// </summary>
        private void OBSTRN06Area(Feature callingFeature, Symbolisation symbolisation, SymbolInstruction udwhaz04, SoundingInstruction sndfrm04, CATOBS catobs, WATLEV watlev) {
            SymbolInstruction quapnt02 = QUAPNT02(callingFeature, symbolisation);
			
            if (udwhaz04 != null) {
                symbolisation.PatternFill = PatternFillInstruction.Direct("FOULAR01");
                symbolisation.ColourFill = ColourFillInstruction.Direct(Drasavo.Data.S52.S52Brush.DEPVS);
                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DOTT-2", Drasavo.Data.S52.S52Brush.CHBLK);
                symbolisation.Symbols.Add(udwhaz04);
                if (quapnt02 != null) {
                    symbolisation.Symbols.Add(quapnt02);
                }
                PresentArea(callingFeature, symbolisation);
            } else {
                double valsouVal = -10000.0;
                if (callingFeature.GetDoubleAttribute(IHOAttribute.VALSOU, ref valsouVal)) {
                    if (valsouVal <= cRegularSectorRadius) {
                        symbolisation.SimpleLine = SimpleLineInstruction.Direct("DOTT-2", Drasavo.Data.S52.S52Brush.CHBLK);
                    } else {
                        symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CHGRD);
                    }
                    symbolisation.Sounding = sndfrm04;
                } else {
                    if (catobs == CATOBS.FLOATING) {			
                        symbolisation.PatternFill = PatternFillInstruction.Direct("FOULAR01");
                        symbolisation.SimpleLine = SimpleLineInstruction.Direct("DOTT-2", Drasavo.Data.S52.S52Brush.CHBLK);
                    } else {	
                        symbolisation.Sounding = null;
                        switch (watlev)
                        {
                            case WATLEV.PARTLY_SUBMERGED:
                            case WATLEV.ALWAYS_DRY:
                                symbolisation.ColourFill = ColourFillInstruction.Direct(Drasavo.Data.S52.S52Brush.CHBRN);
                                symbolisation.SimpleLine = SimpleLineInstruction.Direct("SOLD-2", Drasavo.Data.S52.S52Brush.CSTLN);
                                break;
                            case WATLEV.COVERS:
                                symbolisation.ColourFill = ColourFillInstruction.Direct(Drasavo.Data.S52.S52Brush.DEPIT);
                                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CSTLN);
                                break;
                            default:
                                symbolisation.ColourFill = ColourFillInstruction.Direct(Drasavo.Data.S52.S52Brush.DEPVS);
                                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DOTT-2", Drasavo.Data.S52.S52Brush.CHBLK);
                                break;
                        }
                    }
                }
                if (quapnt02 != null) {
                    symbolisation.Symbols.Add(quapnt02);
                }
            }
        }

        /// <summary>
        /// Lines are handled per link by QUALIN01. Points and areas get LOWACC01 when QUAPNT02
        /// reports poor accuracy.
        /// </summary>
        private void QUAPOS01(Feature callingFeature, Symbolisation symbolisation) {
            if (callingFeature.GeometricPrimitive == GeometricPrimitive.LINE) {
                QUALIN01(callingFeature, symbolisation);
                return;
            }
            SymbolInstruction quapnt02 = QUAPNT02(callingFeature, symbolisation);
            if (quapnt02 != null) {
                symbolisation.Symbols.Add(quapnt02);
            }
        }

        /// <summary>
        /// The same symbolisation is reused for every link. PresentLines clears its line
        /// instruction each time, and the next pass sets a new one. QUAPOS 2 to 9 gives LOWACC21;
        /// otherwise a radar-conspicuous coastline gets SOLD-3 in CHMGF and every other line gets
        /// SOLD-1 in CSTLN.
        /// </summary>
        private void QUALIN01(Feature callingFeature, Symbolisation symbolisation) {
            var links = callingFeature.IsLocatedBy;
            for (var c = 0; c < links.Count; c++) {
                var link = links[c];
                var spatial = link.spatial;
                var qualityOfData = 0;
                spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref qualityOfData);
                if (qualityOfData >= 2 && qualityOfData <= 9) {
                    symbolisation.ComplexLine = ComplexLineInstruction.Direct("LOWACC21");
                    PresentLine(callingFeature, link, symbolisation);
                } else {
                    if(callingFeature.GeoObjectLabel==GeoObjectLabel.COALNE){
                        var radarConspicuous = new CONRAD();
                        callingFeature.GetEnumAttribute(IHOAttribute.CONRAD, ref radarConspicuous);
                        if(radarConspicuous==CONRAD.RADAR_CONSPICUOUS){
                            symbolisation.SimpleLine = SimpleLineInstruction.Direct("SOLD-3", Drasavo.Data.S52.S52Brush.CHMGF);
                            PresentLine(callingFeature, link, symbolisation);
                        }else{
                            symbolisation.SimpleLine = SimpleLineInstruction.Direct("SOLD-1", Drasavo.Data.S52.S52Brush.CSTLN);
                            PresentLine(callingFeature, link, symbolisation);
                        }
                    }else {
                        symbolisation.SimpleLine = SimpleLineInstruction.Direct("SOLD-1", Drasavo.Data.S52.S52Brush.CSTLN);
                        PresentLine(callingFeature, link, symbolisation);
                    }
                }
            }
        }    

        /// <summary>
        /// The option is registered before the test, so the symbolisation records its dependence on
        /// the toggle even while the toggle is off. Only the first link that carries QUAPOS
        /// decides. For example, with links having no QUAPOS, then QUAPOS 4, then QUAPOS 1, the
        /// value 4 is in 2 to 9, so the result is LOWACC01.
        /// </summary>
        private SymbolInstruction QUAPNT02(Feature callingFeature, Symbolisation symbolisation) {
            symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.LowAccuracySymbols);
            if (!encOptions.CategoryVisibility.LowAccuracySymbols.IsVisible) {
                return null;
            }
            bool decentAccuracy = true;
            var links = callingFeature.IsLocatedBy;
            for (var c = 0; c < links.Count; c++) {
                var link = links[c];
                var qualityOfData = 0;
                if (link.spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref qualityOfData)) {
                    // The loop breaks here, so later links are not read.
                    decentAccuracy = qualityOfData < 2 || qualityOfData > 9;
                    break;
                }
            }
            if (!decentAccuracy) {
                return SymbolInstruction.Direct("LOWACC01");
            }
            return null;
        }

        /// <summary>
        /// Points and lines or areas take different routes; other primitives get nothing.
        /// </summary>
        private void SLCONS04(Feature callingFeature, Symbolisation symbolisation) {
            if (callingFeature.GeometricPrimitive == GeometricPrimitive.POINT) {
                SLCONS04Point(callingFeature, symbolisation);
                return;
            }
            if (callingFeature.GeometricPrimitive == GeometricPrimitive.LINE || callingFeature.GeometricPrimitive == GeometricPrimitive.AREA)
            {
                SLCONS04LinesAndAreas(callingFeature, symbolisation);
            }
        }

        /// <summary>
        /// Reads QUAPOS from the first link only.
        /// </summary>
        private void SLCONS04Point(Feature callingFeature, Symbolisation symbolisation)
        {
            var spatial = callingFeature.IsLocatedBy[0].spatial;
            var qualityOfData = 0;
            spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref qualityOfData);
            if (qualityOfData >= 2 && qualityOfData <= 9) {
                symbolisation.Symbols.Add(SymbolInstruction.Direct("LOWACC01"));
            }
        }

        /// <summary>
        /// Low-accuracy links reuse the shared symbolisation with LOWACC21. Other links take the
        /// line, symbols and text that the SLCONS03 table gives for this feature, on a cloned
        /// configuration so that the shared symbolisation keeps its state.
        /// </summary>
        private void SLCONS04LinesAndAreas(Feature callingFeature, Symbolisation symbolisation)
        {
            var links = callingFeature.IsLocatedBy;
            for (var c = 0; c < links.Count; c++) {
                var link = links[c];
                var spatial = link.spatial;
                var qualityOfData = 0;
                spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref qualityOfData);
                if (qualityOfData >= 2 && qualityOfData <= 9) {
                    symbolisation.ComplexLine = ComplexLineInstruction.Direct("LOWACC21");
                    PresentLine(callingFeature, link, symbolisation);
                } else {
                    var subSigmbolisation = symbolisation.CloneConfiguration();
                    var likeOtherFeature = slconsTable.GetSymbolisation(callingFeature);
                    subSigmbolisation.ComplexLine = likeOtherFeature.ComplexLine;
                    subSigmbolisation.SimpleLine = likeOtherFeature.SimpleLine;
                    subSigmbolisation.Symbols.AddRange(likeOtherFeature.Symbols);
                    subSigmbolisation.Text.AddRange(likeOtherFeature.Text);
                    PresentLine(callingFeature, link, subSigmbolisation);
                }	
            }
        }

        /// <summary>
        /// Builds the digit symbols for a contour label. rawDepth must parse in the invariant
        /// culture, or Double.Parse throws, and values outside 0 to 99999 give null. Traced
        /// examples: "5.5" gives SAFCON05 and SAFCON65, "12" gives SAFCON12 and SAFCON21, and "150"
        /// gives SAFCON90, SAFCON05 and SAFCON81. Digits are emitted from the least significant
        /// upward.
        /// </summary>
        private SoundingInstruction SAFCON01(Feature callingFeature, Symbolisation symbolisation, string rawDepth) {
            var depth = Double.Parse(rawDepth, CultureInfo.InvariantCulture);
            if (depth < 0 || depth > 99999) {
                return null;
            }
            var instr = new SoundingInstruction(depth);
            var symbolPrefix = "SAFCON";
            var wholePart = new List<int>();
            uint divisor;
            var decimalSeparator = SplitDecimal(rawDepth, wholePart, out divisor);
            if (depth < 10) {
                // Below 10, the single digit gets its "0" prefix here rather than through
                // AddSymbols.
                instr.Symbols.Add(SymbolInstruction.Direct(symbolPrefix + "0" + wholePart[0]));
                if (decimalSeparator) {
                    // With a decimal, "5.5" gives 60 + 5, so the symbol is SAFCON65.
                    instr.Symbols.Add(SymbolInstruction.Direct(symbolPrefix + (60 + divisor)));
                }
            } else if (depth < 31) {
                AddSymbols(instr, symbolPrefix, wholePart, 20, 10);
                if (decimalSeparator) {
                    instr.Symbols.Add(SymbolInstruction.Direct(symbolPrefix + (50 + divisor)));
                }
            } else if (depth < 100) {
                AddSymbols(instr, symbolPrefix, wholePart, 20, 10);
            } else if (depth < 1000) {
                AddSymbols(instr, symbolPrefix, wholePart, 80, 0, 90);
            } else if (depth < 10000) {
                AddSymbols(instr, symbolPrefix, wholePart, 30, 20, 10, 70);
            } else if (depth < 100000) {
                AddSymbols(instr, symbolPrefix, wholePart, 40, 30, 20, 10, 70);
            }
            return instr;
        }

        /// <summary>
        /// digits[c] is paired with bases[c], walking from the last digit back, and each sum is
        /// padded to two digits, so digit 5 with base 0 gives "05". bases must have at least as
        /// many entries as digits, or the index throws.
        /// </summary>
        void AddSymbols(SoundingInstruction sounding, string prefix, List<int> digits, params int[] bases) {
            for (var c = digits.Count - 1; c >= 0; c--) {
                var symbol = prefix + (digits[c] + bases[c]).ToString("d2");
                sounding.Symbols.Add(SymbolInstruction.Direct(symbol));
            }
        }

        /// <summary>
        /// Returns whether a decimal point was present. digits receives the integer part, most
        /// significant digit first, and fraction receives the text after the point as a whole
        /// number. For example, "12.5" gives [1,2], 5 and true; "5.05" gives [5], 5 and true; "7"
        /// gives [7], 0 and false; "-3.5" gives [3], 5 and true, because the sign is dropped.
        /// </summary>
        bool SplitDecimal(string number, List<int> digits, out uint fraction) {
            var decimalSeparator = true;
            fraction = 0;
            try {
                // Text written with a decimal comma is accepted: "12,5" becomes "12.5".
                if (number.Contains(",")) {
                    number = number.Replace(",", ".");
                }
                var pos = number.IndexOf('.');
                int rawNumber = 0;
                if (pos < 0) {
                    decimalSeparator = false;
                    rawNumber = Math.Abs(Int32.Parse(number));
                    fraction = 0;
                } else {
                    if (pos == 0) {
                        rawNumber = 0;
                    } else {
                        rawNumber = Math.Abs(Int32.Parse(number.Substring(0, pos)));
                    }
                    if (pos == number.Length - 1) {
                        fraction = 0;
                    } else {
                        fraction = UInt32.Parse(number.Substring(pos + 1));
                    }
                }
                // The do-while loop means 0 still yields one digit, [0].
                do {
                    digits.Add(rawNumber % 10);
                    rawNumber = rawNumber / 10;
                } while (rawNumber > 0);

                digits.Reverse();
            }
            catch (Exception ex) {
                var handler = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return decimalSeparator;
        }

        /// <summary>
        /// Returns null when the text does not parse. A depth at or below SAFETY_DEPTH uses the
        /// SOUNDS prefix; a deeper one uses SOUNDG. Swept or echo-sounder depths add a B1 symbol. A
        /// retrieved status or an inexact QUASOU adds C2; failing those, a low-accuracy QUAPOS on
        /// the first link also adds C2. The digit symbols come last.
        /// </summary>
        private SoundingInstruction SNDFRM04(Feature callingFeature, Symbolisation symbolisation, string rawDepth) {
            SoundingInstruction sndfrm04 = null;
            double valsou;
            if (double.TryParse(rawDepth, NumberStyles.Number, CultureInfo.InvariantCulture, out valsou)) {
                string symbol = valsou <= encOptions.SAFETY_DEPTH ? "SOUNDS" : "SOUNDG";
                sndfrm04 = new SoundingInstruction(valsou);
                sndfrm04.IsShallow = symbol == "SOUNDS";
                HashSet<STATUS> status = null;
                HashSet<TECSOU> tecsou = null;
                HashSet<QUASOU> quasou = null;
                if (callingFeature.GetEnumAttribute(IHOAttribute.TECSOU, ref tecsou)) {
                    if (tecsou.Contains(TECSOU.SWEEP) ||
                        tecsou.Contains(TECSOU.ECHO_SOUNDER))
                    {
                        sndfrm04.Symbols.Add(SymbolInstruction.Direct(symbol + "B1"));
                    }
                }
                var inexactNumber = false;
                if (callingFeature.GetEnumAttribute(IHOAttribute.STATUS, ref status)) {
                    inexactNumber = status.Contains(STATUS.RETRIEVED);
                }
                // A retrieved status already forces C2, so QUASOU is not read in that case.
                if (!inexactNumber) {
                    if (callingFeature.GetEnumAttribute(IHOAttribute.QUASOU, ref quasou)) {
                        if (quasou.Contains(QUASOU.LT_NO_DPTH)
                            || quasou.Contains(QUASOU.LE_NO_DPTH)
                            || quasou.Contains(QUASOU.GT_NO_DPTH)
                            || quasou.Contains(QUASOU.DEPTH_UNKNOWN)
                            || quasou.Contains(QUASOU.DOUBTFUL_SOUNDING))
                        {
                            inexactNumber = true;
                        }
                    }
                }
                if (inexactNumber) {
                    sndfrm04.Symbols.Add(SymbolInstruction.Direct(symbol + "C2"));
                } else {
                    var spatial = callingFeature.IsLocatedBy[0].spatial;
                    var qualityOfData = 0;
                    spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref qualityOfData);
                    if (qualityOfData >= 2 && qualityOfData <= 9) {
                        sndfrm04.Symbols.Add(SymbolInstruction.Direct(symbol + "C2"));
                    }
                }
                SNDFRM04ABC(callingFeature, symbolisation, sndfrm04, rawDepth, symbol);
            }
            return sndfrm04;
        }

        /// <summary>
        /// A negative depth adds an A1 symbol, and SplitDecimal drops the sign for the digits.
        /// Below 10, two symbols always follow, the second built from the fraction even when there
        /// is none: "3.4" gives SOUNDG13 and SOUNDG54, and "3" gives SOUNDG13 and SOUNDG50. In
        /// other ranges, "12.5" gives SOUNDG12, SOUNDG21 and SOUNDG55, and "45" gives SOUNDG05 and
        /// SOUNDG14.
        /// </summary>
        private void SNDFRM04ABC(Feature callingFeature, Symbolisation symbolisation, SoundingInstruction sounding, string rawDepth, string symbol_prefix) {
            double depthVal = Double.Parse(rawDepth, CultureInfo.InvariantCulture);
            if (depthVal<0.0) {
                sounding.Symbols.Add(SymbolInstruction.Direct(symbol_prefix+"A1"));
            }
            var wholePart = new List<int>();
            uint divisor;
            var decimalSeparator = SplitDecimal(rawDepth, wholePart, out divisor);
            if (depthVal < 10) {
                sounding.Symbols.Add(SymbolInstruction.Direct(symbol_prefix + "1"+ wholePart[0]));
                sounding.Symbols.Add(SymbolInstruction.Direct(symbol_prefix + (50 + divisor)));
        
            } else if (depthVal < 31) {
                AddSymbols(sounding, symbol_prefix, wholePart, 20, 10);
                if(decimalSeparator){
                    sounding.Symbols.Add(SymbolInstruction.Direct(symbol_prefix + (50 + divisor)));
                }
            }else if (depthVal < 100) {
                AddSymbols(sounding, symbol_prefix, wholePart, 10, 0);
            }else if (depthVal < 1000) {
                AddSymbols(sounding, symbol_prefix, wholePart, 20, 10, 0);
            } else if (depthVal < 10000) {
                AddSymbols(sounding, symbol_prefix, wholePart, 20, 10, 0, 40);
            } else{
                AddSymbols(sounding, symbol_prefix, wholePart, 30, 20, 10, 0, 40);
            }
        }

        /// <summary>
        /// Each hazard case rewrites the category and viewing group. The below-water cases also
        /// raise the priority to 8, draw over radar and return ISODGR01, and the case in own-ship
        /// safe water also sets SCAMINOverride to int.MaxValue. The shallow-water cases depend on
        /// the IsolatedDangerInShallowWater toggle, which is registered first. Any result other
        /// than NoHazard tags the feature "ISOHAZARD", even when no symbol is returned.
        /// </summary>
        private SymbolInstruction UDWHAZ04(Feature callingFeature, Symbolisation symbolisation, Drasavo.Data.S52.DepthQueryResult depthQuery) {
            SymbolInstruction result = null;
            // The classification uses selectedSafetyContour, so it reflects the contour captured
            // by PrepareForSymbolisation.
            Drasavo.Data.S52.UnderwaterHazard threat = helper.UnderwaterHazardType(callingFeature, selectedSafetyContour, depthQuery);
            switch (threat) {
                case Drasavo.Data.S52.UnderwaterHazard.AboveWaterInOwnShipSafeWater:
                    symbolisation.Category = Drasavo.Data.S52.DisplayCategory.DisplayBase;
                    symbolisation.ViewingGroup = "14050";
                    break;
                case Drasavo.Data.S52.UnderwaterHazard.BelowWaterInOwnShipSafeWater:
                    symbolisation.Category = Drasavo.Data.S52.DisplayCategory.DisplayBase;
                    symbolisation.ViewingGroup = "14010";
                    symbolisation.SCAMINOverride = int.MaxValue;
                    symbolisation.Priority = 8;
                    symbolisation.OverRadar = true;
                    result = SymbolInstruction.Direct("ISODGR01");
                    break;
                case Drasavo.Data.S52.UnderwaterHazard.AboveWaterInShallowWater:
                    symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.IsolatedDangerInShallowWater);
                    if (encOptions.CategoryVisibility.IsolatedDangerInShallowWater.IsVisible) {
                        symbolisation.Category = Drasavo.Data.S52.DisplayCategory.Standard;
                        symbolisation.ViewingGroup = "24050";
                    }
                    break;
                case Drasavo.Data.S52.UnderwaterHazard.BelowWaterInShallowWater:
                    symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.IsolatedDangerInShallowWater);
                    if (encOptions.CategoryVisibility.IsolatedDangerInShallowWater.IsVisible) {
                        symbolisation.Category = Drasavo.Data.S52.DisplayCategory.Standard;
                        symbolisation.Priority = 8;
                        symbolisation.OverRadar = true;
                        symbolisation.ViewingGroup = "24020";
                        result = SymbolInstruction.Direct("ISODGR01");
                    }
                    break;
                case Drasavo.Data.S52.UnderwaterHazard.NoHazard:
                        break;
                default:
                    break;
            }
            if (threat != Drasavo.Data.S52.UnderwaterHazard.NoHazard){
                callingFeature.SetTag("ISOHAZARD", true);
            }
            return result;
        }

        /// <summary>
        /// DRVAL1 defaults to -1 and DRVAL2 to DRVAL1 + 0.01, so a missing DRVAL2 sits just above
        /// DRVAL1: DRVAL1 of 5 alone gives 5 and 5.01. The seabed fill comes first. A dredged area
        /// then gets its pattern, dashed outline and restriction symbol. The safety-contour test on
        /// DRVAL1 runs last.
        /// </summary>
        private void DEPARE02(Feature callingFeature, Symbolisation symbolisation)
        {
            double drval1 = -1.0;
            callingFeature.GetDoubleAttribute(IHOAttribute.DRVAL1, ref drval1);
            double drval2 = drval1+0.01;
            callingFeature.GetDoubleAttribute(IHOAttribute.DRVAL2, ref drval2);
            SEABED01(callingFeature, symbolisation, drval1, drval2);
            if (callingFeature.GeoObjectLabel == GeoObjectLabel.DRGARE) {
                symbolisation.PatternFill = PatternFillInstruction.Direct("DRGARE01");
                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-1", Drasavo.Data.S52.S52Brush.CHGRF);
                HashSet<RESTRN> restrictions = null;
                if (callingFeature.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions)) {
                    RESCSP02(callingFeature, symbolisation, restrictions);
                }
            }
            DEPARE02A(callingFeature, symbolisation, drval1);
        }

        /// <summary>
        /// Each edge is judged once per preparation: through depthSpatialsSeen, the first depth
        /// area to reach a shared edge decides for both sides. A contour is drawn when a touching
        /// DEPCNT has VALDCO equal to the safety contour, or when this area and its neighbour fall
        /// on opposite sides of the contour. For example, with a safety contour of 30, this DRVAL1
        /// of 30 (deep side) and a neighbour DRVAL1 of 10 (shallow side) set both flags, so the
        /// contour is drawn.
        /// </summary>
        private void DEPARE02A(Feature callingFeature, Symbolisation symbolisation, double drVal1) {
            var links = callingFeature.IsLocatedBy;
            for (var c = 0; c < links.Count; c++) {
                var link = links[c];
				var spatial = link.spatial;
				// The identifier is added before the edge is evaluated, so later features skip the
				// edge even when no contour is drawn for it.
				if (!depthSpatialsSeen.Contains(spatial.Identifier)) {
                    depthSpatialsSeen.Add(spatial.Identifier);
                    var shouldDrawLine = false;
                    var shouldDrawSafetyContour = false;
                    var isMetaContour = false;
                    // On this area's own side, a DRVAL1 below the contour counts as shallow, and
                    // at or above it counts as deep.
                    if (drVal1 < selectedSafetyContour) {
                        shouldDrawLine = true;
                    } else {
                        shouldDrawSafetyContour = true;
                    }
					string valdco = null;
					var all = IHOENCDataModel.GetAllTouching(spatial, callingFeature);
					var valdcof = all.Where(f => f.GeoObjectLabel == GeoObjectLabel.DEPCNT).FirstOrDefault();
					if (valdcof != null) {
						// A DEPCNT without VALDCO reads as "0.0". Double.Parse below throws on any
						// text that is not an invariant number.
						valdco = valdcof.GetStringAttribute(IHOAttribute.VALDCO, "0.0");
					}
					// Equal within a millionth counts as a match: VALDCO "30.0" with a contour of
					// 30 draws the contour whatever the neighbours are.
					if (valdco != null && Math.Abs(Double.Parse(valdco, CultureInfo.InvariantCulture) - selectedSafetyContour) < 0.000001) {
						isMetaContour = true;
					} else {
						// Only the first depth or dredged area among the touching features is
						// compared.
						var dredgedArea = all.Where(f => f.GeometricPrimitive == GeometricPrimitive.AREA && (f.GeoObjectLabel == GeoObjectLabel.DEPARE || f.GeoObjectLabel == GeoObjectLabel.DRGARE)).FirstOrDefault();
						if (dredgedArea != null) {
							double drVal1ToCompare = -1.0;
							dredgedArea.GetDoubleAttribute(IHOAttribute.DRVAL1, ref drVal1ToCompare);
							if (drVal1ToCompare < selectedSafetyContour) {
								shouldDrawLine = true;
							}
							else {
								shouldDrawSafetyContour = true;
							}
						}
						else {
							// Group-1 land or unsurveyed area marks the shallow side, unless a
							// shoreline construction also touches the edge.
							var shouldFail = false;
							foreach (var authorInformation in all) {
								if (authorInformation.FeatureGroup == 1 && (authorInformation.GeoObjectLabel == GeoObjectLabel.LNDARE || authorInformation.GeoObjectLabel == GeoObjectLabel.UNSARE)) {
									shouldFail = true;
									break;
								}
							}
							if (shouldFail) {
								var shouldPass = false;
								foreach (var othernFeature in all) {
									if (othernFeature.GeoObjectLabel == GeoObjectLabel.SLCONS) {
										shouldPass = true;
										break;
									}
								}
								if (!shouldPass) {
									shouldDrawLine = true;
								}
							}
						}
					}
                    if (!isMetaContour) {
                        if (shouldDrawLine && shouldDrawSafetyContour) {
                            isMetaContour = true;
                        }
                    }
                    // The contour gets its own configuration: drawn over radar at priority 8 in
                    // the base category, dashed when QUAPOS on the edge is 2 to 9 and solid
                    // otherwise, and labelled through SAFCON01 only when label display is on and a
                    // VALDCO was found.
                    if (isMetaContour) {
                        var otherSymbolisation = symbolisation.CloneConfiguration();
                        otherSymbolisation.SCAMINOverride = int.MaxValue;
                        otherSymbolisation.OverRadar = true;
                        otherSymbolisation.ViewingGroup = encOptions.CategoryVisibility.SafetyContourFromConditional.Name;
                        otherSymbolisation.Priority = 8;
                        otherSymbolisation.Category = Drasavo.Data.S52.DisplayCategory.DisplayBase;
                        int quapos = -1;
                        spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref quapos);
						var style = quapos >= 2 && quapos <= 9 ? "DASH-2" : "SOLD-2";
                        otherSymbolisation.SimpleLine = SimpleLineInstruction.Direct(style, Drasavo.Data.S52.S52Brush.DEPSC);
                        otherSymbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.SafetyContourLabels);
                        if (encOptions.CategoryVisibility.SafetyContourLabels.IsVisible && valdco != null) {
                            // SAFCON01 returns null outside 0 to 99999, and then no label is
                            // drawn.
                            otherSymbolisation.Sounding = SAFCON01(callingFeature, symbolisation, valdco);
                        }
                        PresentLine(callingFeature, link, otherSymbolisation);
                    }
                }
            }
        }

        /// <summary>
        /// A missing or empty VALDCO becomes "0.0", so every contour can be labelled. Each link
        /// gets a cloned configuration with a dashed or solid line chosen by QUAPOS, and a label
        /// only when ContourLabels is visible.
        /// </summary>
        private void DEPCNT03(Feature callingFeature, Symbolisation symbolisation) {
            string valdco = callingFeature.GetStringAttribute(IHOAttribute.VALDCO, null);
            if (String.IsNullOrEmpty(valdco)) {
                valdco = "0.0";
            }
            var links = callingFeature.IsLocatedBy;
            for (int c = 0; c < links.Count; c++) {
                var link = links[c];
                var spatial = link.spatial;
                Symbolisation other = symbolisation.CloneConfiguration();
                int quapos = -1;
                spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref quapos);
                if (quapos >= 2 && quapos <= 9) {
                    other.SimpleLine = SimpleLineInstruction.Direct("DASH-1", Drasavo.Data.S52.S52Brush.DEPCN);
                } else {
                    other.SimpleLine = SimpleLineInstruction.Direct("SOLD-1", Drasavo.Data.S52.S52Brush.DEPCN);
                }
                other.VisibilityOptions.Add(encOptions.CategoryVisibility.ContourLabels);
                if (encOptions.CategoryVisibility.ContourLabels.IsVisible) {
                    other.Sounding = SAFCON01(callingFeature, symbolisation, valdco);
                }
                PresentLine(callingFeature, link, other);
            }
        }
        
        /// <summary>
        /// Restrictions are tested in a fixed order, and the first matching group picks the
        /// sub-procedure: entry, then anchoring, then fishing or trawling, then vessel-activity
        /// restrictions. Any remaining restrictions give INFARE51 for the dredging, diving,
        /// construction, exploration, drilling or artifact group, and RSRDEF51 otherwise. A feature
        /// without RESTRN is classified by CATREA alone in RESARE04E. The boundary is the
        /// symbolised complex line when SymbolisedAreaBoundaries is visible and a dashed CHMGD line
        /// otherwise.
        /// </summary>
        private void RESARE04(Feature callingFeature, Symbolisation symbolisation) {
            HashSet<CATREA> catrea=new HashSet<CATREA>();
            callingFeature.GetEnumAttribute(IHOAttribute.CATREA, ref catrea);
            HashSet<RESTRN> restrictions=new HashSet<RESTRN>();
            if (callingFeature.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions)) {
                if (restrictions.Contains(RESTRN.ENTRY_PROHIBITED)
                    || restrictions.Contains(RESTRN.ENTRY_RESTRICTED)
                    || restrictions.Contains(RESTRN.AREA_TO_BE_AVOIDED))
                {
                    RESARE04A(callingFeature, symbolisation, restrictions, catrea);
                    return;
                }
                if (restrictions.Contains(RESTRN.ANCHORING_PROHIBITED)
                    || restrictions.Contains(RESTRN.ANCHORING_RESTRICTED))
                {
                    RESARE03B(callingFeature, symbolisation, restrictions, catrea);
                    return;
                }
	            if (restrictions.Contains(RESTRN.FISHING_PROHIBITED)
	                || restrictions.Contains(RESTRN.FISHING_RESTRICTED) 
	                || restrictions.Contains(RESTRN.TRAWLING_PROHIBITED)
	                || restrictions.Contains(RESTRN.TRAWLING_RESTRICTED))
	            {
                    RESARE04C(callingFeature, symbolisation, restrictions, catrea);
		            return;
	            }
	            if (restrictions.Contains(RESTRN.NO_WAKE) 
	                || restrictions.Contains(RESTRN.DISCHARGING_PROHIBITED) 
	                || restrictions.Contains(RESTRN.DISCHARGING_RESTRICTED)
	                || restrictions.Contains(RESTRN.TRANSHIPMENT_PROHIBITED)
	                || restrictions.Contains(RESTRN.STOPPING_PROHIBITED)
	                || restrictions.Contains(RESTRN.SPEED_RESTRICTED))
	            {
                    RESARE04D(callingFeature, symbolisation, restrictions, catrea);
		            return;
	            }
	            string s = UnknownSymbol;
                if (restrictions.Contains(RESTRN.DREDGING_PROHIBITED)
                    || restrictions.Contains(RESTRN.DREDGING_RESTRICTED) 
                    || restrictions.Contains(RESTRN.DIVING_PROHIBITED) 
                    || restrictions.Contains(RESTRN.DIVING_RESTRICTED) 
                    || restrictions.Contains(RESTRN.CONSTRUCTION_PROHIBITED) 
                    || restrictions.Contains(RESTRN.EXPLORATION_PROHIBITED) 
                    || restrictions.Contains(RESTRN.EXPLORATION_RESTRICTED) 
                    || restrictions.Contains(RESTRN.DRILLING_PROHIBITED) 
                    || restrictions.Contains(RESTRN.DRILLING_RESTRICTED) 
                    || restrictions.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED))
                {
					s = "INFARE51";
				} else {
					s = "RSRDEF51";
				}
				// Unlike the sub-procedures, this branch leaves Priority as the table set it.
				symbolisation.Symbols.Add(SymbolInstruction.Direct(s));
                symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.SymbolisedAreaBoundaries);
                if (encOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible) {
                    symbolisation.ComplexLine = ComplexLineInstruction.Direct("CTYARE51");
                } else {
        	        symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CHMGD);
                }
				return;
			}
            RESARE04E(callingFeature, symbolisation, catrea);
        }
        
        /// <summary>
        /// Entry restrictions: another listed restriction, or a CATREA from the first zone list,
        /// gives ENTRES61. The dredging-to-artifact restriction list or the reserve CATREA list
        /// gives ENTRES71. Anything else gives ENTRES51. The boundary follows the same toggle as in
        /// RESARE04, and Priority becomes 6.
        /// </summary>
        private void RESARE04A(Feature callingFeature, Symbolisation symbolisation, HashSet<RESTRN> restrn, HashSet<CATREA> catrea) {
            String symbol=UnknownSymbol;
            if (restrn.Contains(RESTRN.ANCHORING_PROHIBITED) || restrn.Contains(RESTRN.ANCHORING_RESTRICTED)
            || restrn.Contains(RESTRN.FISHING_PROHIBITED) || restrn.Contains(RESTRN.FISHING_RESTRICTED) || restrn.Contains(RESTRN.TRAWLING_PROHIBITED) || restrn.Contains(RESTRN.TRAWLING_RESTRICTED)
            || restrn.Contains(RESTRN.NO_WAKE) || restrn.Contains(RESTRN.DISCHARGING_PROHIBITED) || restrn.Contains(RESTRN.DISCHARGING_RESTRICTED)
            || restrn.Contains(RESTRN.TRANSHIPMENT_PROHIBITED) || restrn.Contains(RESTRN.DRAGGING_PROHIBITED) || restrn.Contains(RESTRN.STOPPING_PROHIBITED)
            || restrn.Contains(RESTRN.LANDING_PROHIBITED) || restrn.Contains(RESTRN.SPEED_RESTRICTED))
            {
                symbol="ENTRES61";
            }else if(catrea.Contains(CATREA.OFFSHORE_SAFETY_ZONE) || catrea.Contains(CATREA.DEGAUSSING_RANGE) || catrea.Contains(CATREA.MILITARY_AREA) 
                || catrea.Contains(CATREA.NAVAID_SAFETY_ZONE) || catrea.Contains(CATREA.MINEFIELD) || catrea.Contains(CATREA.SWIMMING_AREA) 
                || catrea.Contains(CATREA.WAITING_AREA) || catrea.Contains(CATREA.DREDGING_AREA) || catrea.Contains(CATREA.NO_WAKE_AREA) 
                || catrea.Contains(CATREA.SWINGING_AREA) || catrea.Contains(CATREA.WATER_SKIING_AREA))
            {
                   symbol="ENTRES61";
            }else if(restrn.Contains(RESTRN.DREDGING_PROHIBITED) || restrn.Contains(RESTRN.DREDGING_RESTRICTED) || restrn.Contains(RESTRN.DIVING_PROHIBITED) 
                ||restrn.Contains(RESTRN.DIVING_RESTRICTED) ||restrn.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrn.Contains(RESTRN.EXPLORATION_PROHIBITED)
                ||restrn.Contains(RESTRN.EXPLORATION_RESTRICTED)||restrn.Contains(RESTRN.DRILLING_PROHIBITED) ||restrn.Contains(RESTRN.DRILLING_RESTRICTED) 
                ||restrn.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED))
            {
                symbol="ENTRES71";
            }else if(catrea.Contains(CATREA.NATURE_RESERVE) || catrea.Contains(CATREA.BIRD_SANCTUARY) || catrea.Contains(CATREA.GAME_RESERVE)
               ||catrea.Contains(CATREA.SEAL_SANCTUARY) ||catrea.Contains(CATREA.HISTORIC_WRECK_AREA) 
               ||catrea.Contains(CATREA.RESEARCH_AREA)||catrea.Contains(CATREA.FISH_SANCTUARY)||catrea.Contains(CATREA.ECOLOGICAL_RESERVE))
            {
                symbol="ENTRES71";
            } else {
                symbol="ENTRES51";
            }
            symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
            symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.SymbolisedAreaBoundaries);
            if (encOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible) {
                symbolisation.ComplexLine = ComplexLineInstruction.Direct("ENTRES51");
            } else {
                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CHMGD);
            }
            symbolisation.Priority=6;
        }
        
        /// <summary>
        /// Follows the same scheme as RESARE04A with the anchoring symbols; the anchoring
        /// restrictions themselves do not count. For example, anchoring with fishing gives
        /// ACHRES61, anchoring with a nature-reserve category gives ACHRES71, and anchoring alone
        /// gives ACHRES51.
        /// </summary>
        private void RESARE03B(Feature callingFeature, Symbolisation symbolisation, HashSet<RESTRN> restrn, HashSet<CATREA> catrea) {
            String symbol=UnknownSymbol;

            if (restrn.Contains(RESTRN.FISHING_PROHIBITED) || restrn.Contains(RESTRN.FISHING_RESTRICTED) 
                || restrn.Contains(RESTRN.TRAWLING_PROHIBITED) || restrn.Contains(RESTRN.TRAWLING_RESTRICTED) 
                || restrn.Contains(RESTRN.NO_WAKE) || restrn.Contains(RESTRN.DISCHARGING_PROHIBITED) || restrn.Contains(RESTRN.DISCHARGING_RESTRICTED) 
                || restrn.Contains(RESTRN.TRANSHIPMENT_PROHIBITED) || restrn.Contains(RESTRN.DRAGGING_PROHIBITED) || restrn.Contains(RESTRN.STOPPING_PROHIBITED) 
                || restrn.Contains(RESTRN.LANDING_PROHIBITED) || restrn.Contains(RESTRN.SPEED_RESTRICTED))
            {
                symbol="ACHRES61";
            }else if(catrea.Contains(CATREA.OFFSHORE_SAFETY_ZONE) || catrea.Contains(CATREA.DEGAUSSING_RANGE) || catrea.Contains(CATREA.MILITARY_AREA) 
                || catrea.Contains(CATREA.NAVAID_SAFETY_ZONE) || catrea.Contains(CATREA.MINEFIELD) || catrea.Contains(CATREA.SWIMMING_AREA) 
                || catrea.Contains(CATREA.WAITING_AREA) || catrea.Contains(CATREA.DREDGING_AREA) || catrea.Contains(CATREA.NO_WAKE_AREA) 
                || catrea.Contains(CATREA.SWINGING_AREA) || catrea.Contains(CATREA.WATER_SKIING_AREA))
            {
                symbol="ACHRES61";
            }else if(restrn.Contains(RESTRN.DREDGING_PROHIBITED) || restrn.Contains(RESTRN.DREDGING_RESTRICTED) || restrn.Contains(RESTRN.DIVING_PROHIBITED) 
                ||restrn.Contains(RESTRN.DIVING_RESTRICTED) ||restrn.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrn.Contains(RESTRN.EXPLORATION_PROHIBITED)
                ||restrn.Contains(RESTRN.EXPLORATION_RESTRICTED) ||restrn.Contains(RESTRN.DRILLING_PROHIBITED) ||restrn.Contains(RESTRN.DRILLING_RESTRICTED) 
                ||restrn.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED))
            {
                symbol="ACHRES71";
            }else if(catrea.Contains(CATREA.NATURE_RESERVE) || catrea.Contains(CATREA.BIRD_SANCTUARY) || catrea.Contains(CATREA.GAME_RESERVE) 
                ||catrea.Contains(CATREA.SEAL_SANCTUARY) ||catrea.Contains(CATREA.HISTORIC_WRECK_AREA) 
                ||catrea.Contains(CATREA.RESEARCH_AREA) ||catrea.Contains(CATREA.FISH_SANCTUARY) ||catrea.Contains(CATREA.ECOLOGICAL_RESERVE))
            {
                symbol="ACHRES71";
            } else {
                symbol="ACHRES51";
            }
            symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
            symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.SymbolisedAreaBoundaries);
            if (encOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible) {
                symbolisation.ComplexLine = ComplexLineInstruction.Direct("ACHRES51");
            } else {
                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CHMGD);
            }
            symbolisation.Priority=6;
        }
        
        /// <summary>
        /// Follows the same scheme for fishing and trawling, where the other vessel-activity
        /// restrictions or the zone categories give FSHRES61.
        /// </summary>
        private void RESARE04C(Feature callingFeature, Symbolisation symbolisation, HashSet<RESTRN> restrn, HashSet<CATREA> catrea) {
            String symbol=UnknownSymbol;
            if (restrn.Contains(RESTRN.NO_WAKE) || restrn.Contains(RESTRN.DISCHARGING_PROHIBITED) || restrn.Contains(RESTRN.DISCHARGING_RESTRICTED) 
                ||restrn.Contains(RESTRN.TRANSHIPMENT_PROHIBITED) || restrn.Contains(RESTRN.DRAGGING_PROHIBITED) ||restrn.Contains(RESTRN.STOPPING_PROHIBITED) 
                ||restrn.Contains(RESTRN.LANDING_PROHIBITED) ||restrn.Contains(RESTRN.SPEED_RESTRICTED))
            {
                symbol="FSHRES61";
            }
            else if(catrea.Contains(CATREA.OFFSHORE_SAFETY_ZONE) || catrea.Contains(CATREA.DEGAUSSING_RANGE) || catrea.Contains(CATREA.MILITARY_AREA) 
                ||catrea.Contains(CATREA.NAVAID_SAFETY_ZONE) ||catrea.Contains(CATREA.MINEFIELD) ||catrea.Contains(CATREA.SWIMMING_AREA) 
                ||catrea.Contains(CATREA.WAITING_AREA) ||catrea.Contains(CATREA.DREDGING_AREA) ||catrea.Contains(CATREA.NO_WAKE_AREA) 
                ||catrea.Contains(CATREA.SWINGING_AREA) ||catrea.Contains(CATREA.WATER_SKIING_AREA))
            {
                symbol="FSHRES61";
            }
            else if(restrn.Contains(RESTRN.DREDGING_PROHIBITED) || restrn.Contains(RESTRN.DREDGING_RESTRICTED) || restrn.Contains(RESTRN.DIVING_PROHIBITED) 
                ||restrn.Contains(RESTRN.DIVING_RESTRICTED) ||restrn.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrn.Contains(RESTRN.EXPLORATION_PROHIBITED)
                ||restrn.Contains(RESTRN.EXPLORATION_RESTRICTED) ||restrn.Contains(RESTRN.DRILLING_PROHIBITED) ||restrn.Contains(RESTRN.DRILLING_RESTRICTED) 
                ||restrn.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED))
            {
                symbol="FSHRES71";
            }else if(catrea.Contains(CATREA.NATURE_RESERVE) || catrea.Contains(CATREA.BIRD_SANCTUARY) || catrea.Contains(CATREA.GAME_RESERVE) 
                ||catrea.Contains(CATREA.SEAL_SANCTUARY) ||catrea.Contains(CATREA.HISTORIC_WRECK_AREA) 
                ||catrea.Contains(CATREA.RESEARCH_AREA) ||catrea.Contains(CATREA.FISH_SANCTUARY) ||catrea.Contains(CATREA.ECOLOGICAL_RESERVE))
            {
                symbol="FSHRES71";
            }else{
                symbol="FSHRES51";
            }
            symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
            symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.SymbolisedAreaBoundaries);
            if (encOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible) {
                symbolisation.ComplexLine = ComplexLineInstruction.Direct("FSHRES51");
            } else {
                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CHMGD);
            }
            symbolisation.Priority=6;
        }
        
        /// <summary>
        /// There are only two outcomes: the dredging-to-artifact restrictions or the reserve
        /// categories give CTYARE71, and anything else gives CTYARE51.
        /// </summary>
        private void RESARE04D(Feature callingFeature, Symbolisation symbolisation, HashSet<RESTRN> restrn, HashSet<CATREA> catrea) {
            String symbol=UnknownSymbol;

            if (restrn.Contains(RESTRN.DREDGING_PROHIBITED) || restrn.Contains(RESTRN.DREDGING_RESTRICTED) 
                ||restrn.Contains(RESTRN.DIVING_PROHIBITED) || restrn.Contains(RESTRN.DIVING_RESTRICTED) 
                ||restrn.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrn.Contains(RESTRN.EXPLORATION_PROHIBITED) || restrn.Contains(RESTRN.EXPLORATION_RESTRICTED) 
                || restrn.Contains(RESTRN.DRILLING_PROHIBITED) || restrn.Contains(RESTRN.DRILLING_RESTRICTED) 
                || restrn.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED))
            {
                symbol="CTYARE71";
            }else if(catrea.Contains(CATREA.NATURE_RESERVE) || catrea.Contains(CATREA.BIRD_SANCTUARY) || catrea.Contains(CATREA.GAME_RESERVE) 
                || catrea.Contains(CATREA.SEAL_SANCTUARY) || catrea.Contains(CATREA.HISTORIC_WRECK_AREA) 
                || catrea.Contains(CATREA.RESEARCH_AREA) || catrea.Contains(CATREA.FISH_SANCTUARY) || catrea.Contains(CATREA.ECOLOGICAL_RESERVE))
            {
                symbol="CTYARE71";
            }else{
                symbol="CTYARE51";
            }
            symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
            symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.SymbolisedAreaBoundaries);
            if (encOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible) {
                symbolisation.ComplexLine = ComplexLineInstruction.Direct("CTYARE51");
            } else {
                symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CHMGD);
            }
            symbolisation.Priority=6;
        }
        
        /// <summary>
        /// Used when there are no restrictions. A zone category gives CTYARE71 when a reserve
        /// category is also present and CTYARE51 otherwise. A reserve category alone gives
        /// INFARE51, and neither gives RSRDEF51.
        /// </summary>
        private void RESARE04E(Feature callingFeature, Symbolisation symbolisation, HashSet<CATREA> catrea) {
            String symbol=UnknownSymbol;
            if (catrea.Contains(CATREA.OFFSHORE_SAFETY_ZONE) || catrea.Contains(CATREA.DEGAUSSING_RANGE) || catrea.Contains(CATREA.MILITARY_AREA) 
                || catrea.Contains(CATREA.NAVAID_SAFETY_ZONE) ||catrea.Contains(CATREA.MINEFIELD) 
                ||catrea.Contains(CATREA.SWIMMING_AREA) ||catrea.Contains(CATREA.WAITING_AREA) || catrea.Contains(CATREA.DREDGING_AREA) 
                || catrea.Contains(CATREA.NO_WAKE_AREA) || catrea.Contains(CATREA.SWINGING_AREA) 
                || catrea.Contains(CATREA.WATER_SKIING_AREA))
            {
                if (catrea.Contains(CATREA.NATURE_RESERVE) || catrea.Contains(CATREA.BIRD_SANCTUARY) || catrea.Contains(CATREA.GAME_RESERVE) 
                    || catrea.Contains(CATREA.SEAL_SANCTUARY) ||catrea.Contains(CATREA.HISTORIC_WRECK_AREA) 
                    ||catrea.Contains(CATREA.RESEARCH_AREA) ||catrea.Contains(CATREA.FISH_SANCTUARY) ||catrea.Contains(CATREA.ECOLOGICAL_RESERVE)) {
                    symbol="CTYARE71";
                }else{
                    symbol="CTYARE51";
                }
            }
			else if(catrea.Contains(CATREA.NATURE_RESERVE) || catrea.Contains(CATREA.BIRD_SANCTUARY) || catrea.Contains(CATREA.GAME_RESERVE) 
				|| catrea.Contains(CATREA.SEAL_SANCTUARY) || catrea.Contains(CATREA.HISTORIC_WRECK_AREA) 
				|| catrea.Contains(CATREA.RESEARCH_AREA) || catrea.Contains(CATREA.FISH_SANCTUARY) || catrea.Contains(CATREA.ECOLOGICAL_RESERVE))
			{
				symbol="INFARE51";
			}else{
                symbol="RSRDEF51";
            }
            symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
            symbolisation.VisibilityOptions.Add(encOptions.CategoryVisibility.SymbolisedAreaBoundaries);
            if (encOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible) {
                symbolisation.ComplexLine = ComplexLineInstruction.Direct("CTYARE51");
            } else {
        	    symbolisation.SimpleLine = SimpleLineInstruction.Direct("DASH-2", Drasavo.Data.S52.S52Brush.CHMGD);
            }
            symbolisation.Priority=6;
        }
        
        /// <summary>
        /// Adds a restriction symbol only when RESTRN is present; the boundary and priority are
        /// left unchanged.
        /// </summary>
        private void RESTRN01(Feature callingFeature, Symbolisation symbolisation) {
            HashSet<RESTRN> restrictions = null;
            if (callingFeature.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions)) {
                RESCSP02(callingFeature, symbolisation, restrictions);
			}
		}

        /// <summary>
        /// TWO_SHADES and SHALLOW_PATTERN are registered as options because the result depends on
        /// them. With two shades, deeper than the safety contour gives DEPDW, 0 up to the contour
        /// gives DEPVS, and below 0 gives DEPIT. Four shades use DEEP_CONTOUR, the safety contour
        /// and SHALLOW_CONTOUR. The deep tests differ at the edge: with a contour of 30, a minimum
        /// of exactly 30 is DEPVS with two shades but DEPMD with four.
        /// </summary>
        private void SEABED01(Feature callingFeature, Symbolisation symbolisation, double drVal1, double drVal2) {
            bool showDepthPatterns = true;
            symbolisation.VisibilityOptions.Add(encOptions.TWO_SHADES);
            
            double minValue = Math.Min(drVal1, drVal2);
            Drasavo.Data.S52.S52Brush colour = Drasavo.Data.S52.S52Brush.DEPIT;
            if (encOptions.TWO_SHADES.IsVisible) {
                if (minValue > selectedSafetyContour) {
                    colour = Drasavo.Data.S52.S52Brush.DEPDW;
                    showDepthPatterns = false;
                } else if (minValue >= 0) {
                    colour = Drasavo.Data.S52.S52Brush.DEPVS;
                }
            } else {
                if (minValue >= encOptions.DEEP_CONTOUR) {
                    colour = Drasavo.Data.S52.S52Brush.DEPDW;
                    showDepthPatterns = false;
                } else if (minValue >= selectedSafetyContour) {
                    colour = Drasavo.Data.S52.S52Brush.DEPMD;
                    showDepthPatterns = false;
                } else if (minValue >= encOptions.SHALLOW_CONTOUR) {
                    colour = Drasavo.Data.S52.S52Brush.DEPMS;
                } else if (minValue >= 0) {
                   colour = Drasavo.Data.S52.S52Brush.DEPVS;
                }
            }
            symbolisation.ColourFill = ColourFillInstruction.Direct(colour);
            symbolisation.VisibilityOptions.Add(encOptions.SHALLOW_PATTERN);
            // The diamond pattern is kept only on the shallow colours, and only when
            // SHALLOW_PATTERN is visible.
            if (showDepthPatterns && encOptions.SHALLOW_PATTERN.IsVisible) {
                symbolisation.PatternFill = PatternFillInstruction.Direct("DIAMOND1");
            }
        }

        /// <summary>
        /// Picks a symbol only. The first matching group among entry, anchoring, fishing/trawling
        /// and vessel-activity restrictions chooses the family, and a further restriction inside
        /// that family picks the 61 or 71 variant. For example, anchoring prohibited with diving
        /// prohibited gives ACHRES71.
        /// </summary>
        private void RESCSP02(Feature callingFeature, Symbolisation symbolisation, HashSet<RESTRN> restrictions) {
			String symbol=UnknownSymbol;
            if (restrictions.Contains(RESTRN.ENTRY_PROHIBITED) || restrictions.Contains(RESTRN.ENTRY_RESTRICTED) || restrictions.Contains(RESTRN.AREA_TO_BE_AVOIDED)) {
                if(restrictions.Contains(RESTRN.ANCHORING_PROHIBITED) ||restrictions.Contains(RESTRN.ANCHORING_RESTRICTED) || restrictions.Contains(RESTRN.FISHING_PROHIBITED) 
                   || restrictions.Contains(RESTRN.FISHING_RESTRICTED) || restrictions.Contains(RESTRN.TRAWLING_PROHIBITED) 
                   || restrictions.Contains(RESTRN.TRAWLING_RESTRICTED) || restrictions.Contains(RESTRN.NO_WAKE) || restrictions.Contains(RESTRN.DISCHARGING_PROHIBITED) 
                   || restrictions.Contains(RESTRN.DISCHARGING_RESTRICTED) || restrictions.Contains(RESTRN.TRANSHIPMENT_PROHIBITED) 
                   || restrictions.Contains(RESTRN.DRAGGING_PROHIBITED) ||restrictions.Contains(RESTRN.STOPPING_PROHIBITED) || restrictions.Contains(RESTRN.LANDING_PROHIBITED) 
                   || restrictions.Contains(RESTRN.SPEED_RESTRICTED))
                {
                    symbol="ENTRES61";
                }else if(restrictions.Contains(RESTRN.DREDGING_PROHIBITED) || restrictions.Contains(RESTRN.DREDGING_RESTRICTED) || restrictions.Contains(RESTRN.DIVING_PROHIBITED) 
                    || restrictions.Contains(RESTRN.DIVING_RESTRICTED) 
                    || restrictions.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrictions.Contains(RESTRN.EXPLORATION_PROHIBITED) || restrictions.Contains(RESTRN.EXPLORATION_RESTRICTED) 
                    || restrictions.Contains(RESTRN.DRILLING_PROHIBITED) || restrictions.Contains(RESTRN.DRILLING_RESTRICTED) ||restrictions.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED))
                {
                    symbol="ENTRES71";
                }else {
                    symbol="ENTRES51";
                }
            }
            else if(restrictions.Contains(RESTRN.ANCHORING_PROHIBITED) ||restrictions.Contains(RESTRN.ANCHORING_RESTRICTED)) {
                if(restrictions.Contains(RESTRN.FISHING_PROHIBITED) ||restrictions.Contains(RESTRN.FISHING_RESTRICTED) 
                   ||restrictions.Contains(RESTRN.TRAWLING_PROHIBITED)||restrictions.Contains(RESTRN.TRAWLING_RESTRICTED) 
                   ||restrictions.Contains(RESTRN.NO_WAKE) ||restrictions.Contains(RESTRN.DISCHARGING_PROHIBITED) 
                   ||restrictions.Contains(RESTRN.DISCHARGING_RESTRICTED) ||restrictions.Contains(RESTRN.TRANSHIPMENT_PROHIBITED) ||restrictions.Contains(RESTRN.DRAGGING_PROHIBITED) 
                   ||restrictions.Contains(RESTRN.STOPPING_PROHIBITED) ||restrictions.Contains(RESTRN.LANDING_PROHIBITED) 
                   ||restrictions.Contains(RESTRN.SPEED_RESTRICTED))
                {
                    symbol="ACHRES61";
                }
                else if(restrictions.Contains(RESTRN.DREDGING_PROHIBITED) 
                        ||restrictions.Contains(RESTRN.DREDGING_RESTRICTED) ||restrictions.Contains(RESTRN.DIVING_PROHIBITED) ||restrictions.Contains(RESTRN.DIVING_RESTRICTED) 
                        ||restrictions.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrictions.Contains(RESTRN.EXPLORATION_PROHIBITED) ||restrictions.Contains(RESTRN.EXPLORATION_RESTRICTED) 
                        ||restrictions.Contains(RESTRN.DRILLING_PROHIBITED) ||restrictions.Contains(RESTRN.DRILLING_RESTRICTED) 
                        ||restrictions.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED)){
                    symbol="ACHRES71";
                }else{
                    symbol="ACHRES51";
                }
            }
            else if(restrictions.Contains(RESTRN.FISHING_PROHIBITED) ||restrictions.Contains(RESTRN.FISHING_RESTRICTED) ||restrictions.Contains(RESTRN.TRAWLING_PROHIBITED) ||restrictions.Contains(RESTRN.TRAWLING_RESTRICTED)) {
                if(restrictions.Contains(RESTRN.NO_WAKE) ||restrictions.Contains(RESTRN.DISCHARGING_PROHIBITED) ||restrictions.Contains(RESTRN.DISCHARGING_RESTRICTED) 
                   ||restrictions.Contains(RESTRN.TRANSHIPMENT_PROHIBITED) ||restrictions.Contains(RESTRN.STOPPING_PROHIBITED) 
                   ||restrictions.Contains(RESTRN.LANDING_PROHIBITED) ||restrictions.Contains(RESTRN.SPEED_RESTRICTED)) {
                    symbol="FSHRES61";
                }else if(restrictions.Contains(RESTRN.DREDGING_PROHIBITED) ||restrictions.Contains(RESTRN.DREDGING_RESTRICTED) ||restrictions.Contains(RESTRN.DIVING_PROHIBITED) 
                         || restrictions.Contains(RESTRN.DIVING_RESTRICTED) ||restrictions.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrictions.Contains(RESTRN.EXPLORATION_PROHIBITED) 
                         ||restrictions.Contains(RESTRN.EXPLORATION_RESTRICTED) ||restrictions.Contains(RESTRN.DRILLING_PROHIBITED) ||restrictions.Contains(RESTRN.DRILLING_RESTRICTED) 
                         ||restrictions.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED)){
                    symbol="FSHRES71";
                }
                else{
                    symbol="FSHRES51";
                }
            }
            else if(restrictions.Contains(RESTRN.NO_WAKE) ||restrictions.Contains(RESTRN.DISCHARGING_PROHIBITED) ||restrictions.Contains(RESTRN.DISCHARGING_RESTRICTED) 
                    ||restrictions.Contains(RESTRN.TRANSHIPMENT_PROHIBITED) ||restrictions.Contains(RESTRN.STOPPING_PROHIBITED) ||restrictions.Contains(RESTRN.SPEED_RESTRICTED))
            {
                if(restrictions.Contains(RESTRN.DREDGING_PROHIBITED) ||restrictions.Contains(RESTRN.DREDGING_RESTRICTED) ||restrictions.Contains(RESTRN.DIVING_PROHIBITED) 
                   || restrictions.Contains(RESTRN.DIVING_RESTRICTED) ||restrictions.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrictions.Contains(RESTRN.EXPLORATION_PROHIBITED) 
                   ||restrictions.Contains(RESTRN.EXPLORATION_RESTRICTED) ||restrictions.Contains(RESTRN.DRILLING_PROHIBITED) ||restrictions.Contains(RESTRN.DRILLING_RESTRICTED) 
                   ||restrictions.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED))
                {
                    symbol="CTYARE71";
                }else{
                    symbol="CTYARE51";
                }
            }
            else if(restrictions.Contains(RESTRN.DREDGING_PROHIBITED) ||restrictions.Contains(RESTRN.DREDGING_RESTRICTED) ||restrictions.Contains(RESTRN.DIVING_PROHIBITED) 
                    ||restrictions.Contains(RESTRN.DIVING_RESTRICTED) ||restrictions.Contains(RESTRN.CONSTRUCTION_PROHIBITED) ||restrictions.Contains(RESTRN.EXPLORATION_PROHIBITED) 
                    ||restrictions.Contains(RESTRN.EXPLORATION_RESTRICTED) || restrictions.Contains(RESTRN.DRILLING_PROHIBITED) ||restrictions.Contains(RESTRN.DRILLING_RESTRICTED) 
                    ||restrictions.Contains(RESTRN.ARTIFACT_REMOVAL_PROHIBITED)){
                symbol="INFARE51";
            }
            else{
                symbol="RSRDEF51";
            }
			symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
        }

        /// <summary>
        /// The SYMINS text is cut at the first double quote and parsed into a clone of the
        /// configuration. A nested SYMINS02 is dropped so that it cannot call itself. A manual
        /// correction naming a CHCR symbol borrows the viewing group of the corrected feature and
        /// draws at priority 8 over radar. The clone then goes through the matching Build method,
        /// so its own conditional and presentation happen here; afterwards, the outer Build call
        /// sets DisplayPriority from the outer symbolisation.
        /// </summary>
        private void SYMINS02(Feature callingFeature, Symbolisation symbolisation) {
            if (callingFeature.GetStringAttribute(IHOAttribute.SYMINS, null) != null) {
                var instruction = callingFeature.GetStringAttribute(IHOAttribute.SYMINS, null).Split('\"')[0];
                if (!String.IsNullOrEmpty(instruction)) {
                    Symbolisation subSymbolisation = symbolisation.CloneConfiguration();
                    S52LookupTable.ParseSymbologyInstruction(instruction, subSymbolisation);
                    if (subSymbolisation.Conditional != null && subSymbolisation.Conditional.Process==CSP.SYMINS02) {
                        subSymbolisation.Conditional=null;
                    }

                    var sourceIndication = callingFeature.GetStringAttribute(IHOAttribute.SORIND, "");
                    if (sourceIndication.Contains("correction") && instruction.Contains("(CHCR"))
                    {
                        // The regex takes the trailing digits after "Manual correction/<word>/":
                        // "Manual correction/ab/42" gives 42. A match that does not parse as
                        // UInt64 leaves correctedFeature null.
                        var match = reCLSDEFFeature.Match(sourceIndication);
                        Feature correctedFeature = null;
                        if (match.Success) {
                            UInt64 allegedPrimaryID=0;
                            var success=UInt64.TryParse(match.Groups[1].Value, out allegedPrimaryID);
	                        if (success) {
	                            correctedFeature = encModel.FindFeatureObject(allegedPrimaryID);
                            }
                        }
                        if (correctedFeature != null) {
                            subSymbolisation.Priority = 8;
                            subSymbolisation.OverRadar = true;
                            Symbolisation correction = null;
                            // A feature of any other primitive leaves correction null, so only the
                            // priority and over-radar flag change.
                            switch(correctedFeature.GeometricPrimitive)
                            {
                                case GeometricPrimitive.AREA:
                                    correction = AreaLookup.GetSymbolisation(correctedFeature);
                                    break;
                                case GeometricPrimitive.LINE:
                                    correction = LinesLookup.GetSymbolisation(correctedFeature);
                                    break;
                                case GeometricPrimitive.POINT:
                                    correction = PointsLookup.GetSymbolisation(correctedFeature);
                                    break;
                            }
                            if (correction != null) {
                                subSymbolisation.ViewingGroup = correction.ViewingGroup;
                            }    
                        }
                    }

                    switch (callingFeature.GeometricPrimitive)
                    {
                        case GeometricPrimitive.POINT:
                            BuildPointSymbolisation(callingFeature, subSymbolisation);
                            break;
                        case GeometricPrimitive.LINE:
                            BuildLineSymbolisation(callingFeature, subSymbolisation);
                            break;
                        case GeometricPrimitive.AREA:
                            BuildAreaSymbolisation(callingFeature, subSymbolisation);
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Without TOPSHP, the unknown marker is used. The host is the first structure point
        /// feature sharing a spatial: buoys, light floats and light vessels select the floating
        /// table, and beacons select the fixed table. When no host is found, the fixed table is
        /// used. A shape missing from the chosen table gets TMARDEF2 or TMARDEF1.
        /// </summary>
        private void TOPMAR01(Feature callingFeature, Symbolisation symbolisation) {
			TOPSHP topshp = new TOPSHP();
			String symbol = UnknownSymbol;
            if (callingFeature.GetEnumAttribute<TOPSHP>(IHOAttribute.TOPSHP, ref topshp)) {
				var isBuoyancy = false;
                var removable = false;
                foreach (var link in callingFeature.IsLocatedBy) {
                    var features = link.spatial.Features;
                    foreach (var feat in features) {
                        if (feat == callingFeature) {
                            continue;
                        }
                        // Only point features count as hosts, and the first buoy-like or
                        // beacon-like one ends both loops.
                        if (feat.GeometricPrimitive == GeometricPrimitive.POINT) {
                            switch (feat.GeoObjectLabel) {
                                case GeoObjectLabel.BOYCAR:
                                case GeoObjectLabel.BOYINB:
                                case GeoObjectLabel.BOYISD:
                                case GeoObjectLabel.BOYLAT:
                                case GeoObjectLabel.BOYSAW:
                                case GeoObjectLabel.BOYSPP:
                                case GeoObjectLabel.LITFLT:
                                case GeoObjectLabel.LITVES:
                                    isBuoyancy = true;
                                    removable = true;
                                    break;
                                case GeoObjectLabel.BCNCAR:
                                case GeoObjectLabel.BCNISD:
                                case GeoObjectLabel.BCNLAT:
                                case GeoObjectLabel.BCNSAW:
                                case GeoObjectLabel.BCNSPP:
                                    isBuoyancy = false;
                                    removable = true;
                                    break;
                            }
                            if (removable) {
                                break;
                            }
                        }
                    }
                    if (removable) {
                        break;
                    }
                }
                if (isBuoyancy) {
                    if (!TOPMAR01Floating.TryGetValue(topshp, out symbol)) {
                        symbol = "TMARDEF2";
                    }
                } else {
                    if (!TOPMAR01Static.TryGetValue(topshp, out symbol)) {
                        symbol = "TMARDEF1";
                    }
                }
            }
            symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
        }

        /// <summary>
        /// Point wrecks: a hazard gives ISODGR01 plus the accuracy marker; a known depth gives
        /// DANGER01 at or below 20 and DANGER02 above, with the sounding; otherwise CATWRK and
        /// WATLEV choose the wreck symbol. Line and area wrecks draw each link: LOWACC41 for poor
        /// QUAPOS, dotted when hazardous, dotted or dashed by the threshold of 20 when the depth is
        /// known, and otherwise by WATLEV in CSTLN. After that, a known depth adds the hazard or
        /// the sounding, and an unknown depth adds a fill chosen by WATLEV.
        /// </summary>
        private void WRECKS05(Feature callingFeature, Symbolisation symbolisation) {
            SoundingInstruction sndfrm04 = null;
            Drasavo.Data.S52.DepthQueryResult depthQuery = helper.QueryDepth(callingFeature);
            if (depthQuery.HasVALSOU) {
                symbolisation.ViewingGroup = "34051";
                sndfrm04 = SNDFRM04(callingFeature, symbolisation, depthQuery.valsou);
            }
            SymbolInstruction udwhaz04 = UDWHAZ04(callingFeature, symbolisation, depthQuery);
            SymbolInstruction quapnt02 = QUAPNT02(callingFeature, symbolisation);
            if (callingFeature.GeometricPrimitive == GeometricPrimitive.POINT) {
                if (udwhaz04 != null) {
                    symbolisation.Symbols.Add(udwhaz04);
                    if (quapnt02 != null) {
                        symbolisation.Symbols.Add(quapnt02);
                    }
                    return;
                }
                if (depthQuery.HasVALSOU) {
                    string dangerSymbol = depthQuery.depth_value <= cRegularSectorRadius ? "DANGER01" : "DANGER02";
                    symbolisation.Symbols.Add(SymbolInstruction.Direct(dangerSymbol));
                    if (quapnt02 != null) {
                        symbolisation.Symbols.Add(quapnt02);
                    }
                    symbolisation.Sounding = sndfrm04;
                    return;
                }
                string symbol = "";
                CATWRK catwrk = depthQuery.catwrk;
                WATLEV watlev = depthQuery.watlev;
                // For example, DANGEROUS with ALWAYS_SUBMERGED gives WRECKS05, HULL_SHOWING gives
                // WRECKS01 whatever WATLEV is, and an unmatched CATWRK with WATLEV COVERS gives
                // WRECKS01.
                if (catwrk == CATWRK.NON_DANGEROUS && watlev == WATLEV.ALWAYS_SUBMERGED) {
                    symbol = "WRECKS04";
                } else if (catwrk == CATWRK.DANGEROUS && watlev == WATLEV.ALWAYS_SUBMERGED) {
                    symbol = "WRECKS05";
                } else if (catwrk == CATWRK.MAST_SHOWING || catwrk == CATWRK.HULL_SHOWING) {
                    symbol = "WRECKS01";
                } else if (watlev == WATLEV.PARTLY_SUBMERGED || watlev == WATLEV.ALWAYS_DRY || watlev == WATLEV.AWASH || watlev == WATLEV.COVERS) {
                    symbol = "WRECKS01";
                } else {
                    symbol = "WRECKS05";
                }
                symbolisation.Symbols.Add(SymbolInstruction.Direct(symbol));
                if (quapnt02 != null) {
                    symbolisation.Symbols.Add(quapnt02);
                }
            } else {
                var links = callingFeature.IsLocatedBy;
                for (var c = 0; c < links.Count; c++) {
                    var link = links[c];
                    var spatial = link.spatial;
                    var subSymbolisation = symbolisation.CloneConfiguration();
                    var qualityOfData = 0;
                    spatial.GetIntegerAttribute(IHOAttribute.QUAPOS, ref qualityOfData);
                    if (qualityOfData >= 2 && qualityOfData <= 9) {
                        subSymbolisation.ComplexLine = ComplexLineInstruction.Direct("LOWACC41");
                        PresentLine(callingFeature, link, subSymbolisation);
                    } else {
                        string style = "";
                        Drasavo.Data.S52.S52Brush lineColour = Drasavo.Data.S52.S52Brush.CHBLK;
                        if (udwhaz04 != null) {
                            style = "DOTT-2";
                        } else if (depthQuery.HasVALSOU) {
                            style = depthQuery.depth_value <= cRegularSectorRadius ? "DOTT-2" : "DASH-2";
                        } else {
                            lineColour = Drasavo.Data.S52.S52Brush.CSTLN;
                            switch (depthQuery.watlev) {
                                case WATLEV.PARTLY_SUBMERGED:
                                case WATLEV.ALWAYS_DRY:
                                    style = "SOLD-2";
                                    break;
                                case WATLEV.COVERS:
                                    style = "DASH-2";
                                    break;
                                default:
                                    style = "DOTT-2";
                                    break;
                            }
                        }
                        subSymbolisation.SimpleLine = SimpleLineInstruction.Direct(style, lineColour);
                        PresentLine(callingFeature, link, subSymbolisation);
                    }
                }
                if (depthQuery.HasVALSOU) {
                    if (udwhaz04 != null) {
                        symbolisation.Symbols.Add(udwhaz04);
                    } else {
                        symbolisation.Sounding = sndfrm04;
                    }
                    if (quapnt02 != null) {
                        symbolisation.Symbols.Add(quapnt02);
                    }
                } else {
                    Drasavo.Data.S52.S52Brush fill;
                    switch (depthQuery.watlev) {
                        case WATLEV.PARTLY_SUBMERGED:
                        case WATLEV.ALWAYS_DRY:
                            fill = Drasavo.Data.S52.S52Brush.CHBRN;
                            break;
                        case WATLEV.COVERS:
                            fill = Drasavo.Data.S52.S52Brush.DEPIT;
                            break;
                        default:
                            fill = Drasavo.Data.S52.S52Brush.DEPVS;
                            break;
                    }
                    symbolisation.ColourFill = ColourFillInstruction.Direct(fill);
                    if (udwhaz04 != null) {
                        symbolisation.Symbols.Add(udwhaz04);
                    }
                    if (quapnt02 != null) {
                        symbolisation.Symbols.Add(quapnt02);
                    }
                }
            }
        }

        /// <summary>
        /// An OBJNAM containing "(P)" gives a brown boundary with the A_PRELIM pattern. "(EP)"
        /// gives a yellow boundary with A_ENCPRELIM and rewrites the feature's label to AIOPRE.
        /// Anything else, or no name at all, gives the unknown complex line with A_UNKNOWN. The Key
        /// is set again after ExecuteConditional cleared it, for example to "AIOPRE01-A_PRELIM", so
        /// features with the same outcome can match a cached area presenter.
        /// </summary>
        private void AIOPRE01(Feature callingFeature, Symbolisation symbolisation) {
            SimpleLineInstruction instruction = null;
			String suffix = "A_UNKNOWN";
            var status = true;
            var objectName = callingFeature.GetStringAttribute(IHOAttribute.OBJNAM, null);
            if (!String.IsNullOrEmpty(objectName)) {
                if (objectName.Contains("(P)"))
                {                
                    suffix = "A_PRELIM";
                    instruction = SimpleLineInstruction.Direct("A_BOUNDARY-1", Drasavo.Data.S52.S52Brush.BROWN);
                }else if (objectName.Contains("(EP)"))
                {
                    suffix = "A_ENCPRELIM";
                	instruction = SimpleLineInstruction.Direct("A_BOUNDARY-1", Drasavo.Data.S52.S52Brush.YELLOW); 
                    // This changes the feature itself, so later label tests on it see AIOPRE.
                    callingFeature.GeoObjectLabel = GeoObjectLabel.AIOPRE;
                }else {
                    status = false;
                }
            } else {
                status = false;
            }
            if (status) {
                symbolisation.SimpleLine = instruction;
            } else {
                symbolisation.ComplexLine = ComplexLineInstruction.Direct(UnknownSymbol);
                suffix = "A_UNKNOWN";
            }
            symbolisation.PatternFill = PatternFillInstruction.Direct(suffix);
            symbolisation.Key = "AIOPRE01-" + suffix;
        }

        #endregion

        #region Display groups

        Predicate<Feature> YES = f => { return true; };
        Predicate<Feature> NO = f => { return false; };

        #endregion


        #region Static instance contents

        /// <summary>
        /// The fallback symbol for every branch that cannot decide on one.
        /// </summary>
        public const string UnknownSymbol="QUESMRK1";

        /// <summary>
        /// Filled by the static constructor; the instance setters validate tags against these
        /// lists.
        /// </summary>
        private static List<String> pointTables;
        private static List<String> lineTables;
        private static List<String> areaTables;

        /// <summary>
        /// Exposes the list itself as an IEnumerable, holding tags without the "Point-" prefix.
        /// </summary>
        public static IEnumerable<String> PointTables {
            get {
                return pointTables;
            }
        }

        public static IEnumerable<String> LineTables {
            get {
                return lineTables;
            }
        }

        public static IEnumerable<String> AreaTables {
            get {
                return areaTables;
            }
        }

        /// <summary>
        /// Resource names ending in "lut" are reduced to base names:
        /// "&lt;assembly&gt;.Lookups.Area-Custom.lut" becomes "Area-Custom". The five built-in
        /// tables must exist, or type initialisation fails. Built-in tags come first in a fixed
        /// order, and each extra "Point-", "Line-" or "Area-" resource is appended without its
        /// prefix, for example "Custom". Other names such as "SLCONS03" are not listed but remain
        /// loadable by name. Static field initialisers run before this body, so the marker
        /// templates below already exist.
        /// </summary>
        static ENCLookup() {
            var encAss = typeof(ENCLookup).Assembly;
            var allLookups = encAss.GetManifestResourceNames().
            Where(name => name.Length >= 3 && name.Substring(name.Length - 3, 3) == "lut").
            Select(name => name.Replace(encAss.GetName().Name + ".Lookups.", "").Replace(".lut", ""));
            String[] expectedModels = { "Point-Paper", "Point-Simplified", "Line-Standard", "Area-Plain", "Area-Symbolised" };
            foreach (var model in expectedModels) {
                if (!allLookups.Contains(model)) {
                    throw new InvalidDataException(model + ".lut not in resources");
                }
            }
            pointTables = new List<string>()
            {
                "Simplified",
                "Paper",
            };
            lineTables = new List<string>()
            {
                "Standard"
            };
            areaTables = new List<string>()
            {
                "Plain",
                "Symbolised",
            };
            // The built-in names are removed first so they are not appended a second time.
            List<String> rest = new List<String>(allLookups);
            rest.Remove("Point-Simplified");
            rest.Remove("Point-Paper");
            rest.Remove("Line-Standard");
            rest.Remove("Area-Plain");
            rest.Remove("Area-Symbolised");
            foreach (var model in rest) {
                if (model.StartsWith("Point-")) {
                    pointTables.Add(model.Replace("Point-", ""));
                } else if (model.StartsWith("Line-")) {
                    lineTables.Add(model.Replace("Line-", ""));
                } else if (model.StartsWith("Area-")) {
                    areaTables.Add(model.Replace("Area-", ""));
                }
            }
            // The SLCONS03 table is shared by all instances and is used by SLCONS04LinesAndAreas.
            slconsTable = LoadTable("SLCONS03");

            // These templates are cloned at each use because loading empties their Symbols lists.
            infoSymbolSymbolisation.Category = Drasavo.Data.S52.DisplayCategory.DisplayBase;
            infoSymbolSymbolisation.Priority = 8;
            infoSymbolSymbolisation.OverRadar = true;
            infoSymbolSymbolisation.ViewingGroup = "31030";
            infoSymbolSymbolisation.Symbols.Add(SymbolInstruction.Direct("INFORM01"));

            documentSymbolSymbolisation.Category = Drasavo.Data.S52.DisplayCategory.DisplayBase;
            documentSymbolSymbolisation.Priority = 8;
            documentSymbolSymbolisation.OverRadar = true;
            documentSymbolSymbolisation.ViewingGroup = "31031";
            documentSymbolSymbolisation.Symbols.Add(SymbolInstruction.Direct("INFORM01"));

            DateDependentSymbolSymbolisation.Category = Drasavo.Data.S52.DisplayCategory.DisplayBase;
            DateDependentSymbolSymbolisation.Priority = 8;
            DateDependentSymbolSymbolisation.OverRadar = true;
            DateDependentSymbolSymbolisation.ViewingGroup = "31032";
            DateDependentSymbolSymbolisation.Symbols.Add(SymbolInstruction.Direct("CHDATD01"));
        }

        /// <summary>
        /// The resource name is "&lt;assembly name&gt;.Lookups.&lt;baseName&gt;.lut".
        /// GetManifestResourceStream returns null when no such resource exists. Each call builds a
        /// new table, so setting the same active tag twice loads the table again.
        /// </summary>
        private static S52LookupTable LoadTable(string baseName) {
            var assembly = typeof(ENCLookup).Assembly;
            var pointSrc = string.Join(".", assembly.GetName().Name, "Lookups", baseName, "lut");
            var pointsLookupTable = new S52LookupTable();
            // The stream is disposed once the table has read it.
            using (Stream stream=assembly.GetManifestResourceStream(pointSrc)) {
                pointsLookupTable.LoadTable(stream);
            }
            return pointsLookupTable;
        }

        #endregion

        /// <summary>
        /// Features with these labels get the MetaFeatures toggle in AddVisibilityCheck, on top of
        /// their viewing group.
        /// </summary>
        public static HashSet<GeoObjectLabel> metaFeatures = new HashSet<GeoObjectLabel>()
        {
            GeoObjectLabel.M_ACCY,
            GeoObjectLabel.M_HDAT,
            GeoObjectLabel.M_HOPA,
            GeoObjectLabel.M_PROD,
            GeoObjectLabel.M_QUAL,
            GeoObjectLabel.M_SDAT,
            GeoObjectLabel.M_SREL,
            GeoObjectLabel.M_UNIT,
            GeoObjectLabel.M_VDAT
        };

        #region Lookup Helpers

        /// <summary>
        /// Top-mark symbols for floating hosts, looked up by TOPMAR01.
        /// </summary>
        static Dictionary<TOPSHP, String> TOPMAR01Floating = new Dictionary<TOPSHP, string>
        {
            { TOPSHP.CONE_POINT_UP, "TOPMAR02" },
            { TOPSHP.CONE_POINT_DOWN, "TOPMAR04" },
            { TOPSHP.SPHERE, "TOPMAR10" },
            { TOPSHP.TWO_SPHERES,  "TOPMAR12" },
            { TOPSHP.CYLINDER,  "TOPMAR13" },
            { TOPSHP.BOARD,  "TOPMAR14" },
            { TOPSHP.X_SHAPE,  "TOPMAR65" },
            { TOPSHP.UPRIGHT_CROSS,  "TOPMAR17" },
            { TOPSHP.CUBE_POINT_UP,  "TOPMAR16" },
            { TOPSHP.TWO_CONES_POINT_TO_POINT,  "TOPMAR08" },
            { TOPSHP.TWO_CONES_BASE_TO_BASE,  "TOPMAR07" },
            { TOPSHP.RHOMBUS,  "TOPMAR14" },
            { TOPSHP.TWO_CONES_POINTS_UP,  "TOPMAR05" },
            { TOPSHP.TWO_CONES_POINTS_DOWN,  "TOPMAR06" },
            { TOPSHP.BESOM_POINT_UP,  "TMARDEF2" },
            { TOPSHP.BESOM_POINT_DOWN,  "TMARDEF2" },
            { TOPSHP.FLAG,  "TMARDEF2" },
            { TOPSHP.SPHERE_OVER_RHOMBUS,  "TOPMAR10" },
            { TOPSHP.SQUARE,  "TOPMAR13" },
            { TOPSHP.RECTANGLE_HORIZONTAL,  "TOPMAR14" },
            { TOPSHP.RECTANGLE_VERTICAL,  "TOPMAR13" },
            { TOPSHP.TRAPEZIUM_UP,  "TOPMAR14" },
            { TOPSHP.TRAPEZIUM_DOWN,  "TOPMAR14" },
            { TOPSHP.TRIANGLE_POINT_UP,  "TOPMAR02" },
            { TOPSHP.TRIANGLE_POINT_DOWN,  "TOPMAR04" },
            { TOPSHP.CIRCLE,  "TOPMAR10" },
            { TOPSHP.TWO_UPRIGHT_CROSSES,  "TOPMAR17" },
            { TOPSHP.T_SHAPE,  "TOPMAR18" },
            { TOPSHP.TRIANGLE_UP_OVER_CIRCLE,  "TOPMAR02" },
            { TOPSHP.UPRIGHT_CROSS_OVER_CIRCLE,  "TOPMAR17" },
            { TOPSHP.RHOMBUS_OVER_CIRCLE,  "TOPMAR14" },
            { TOPSHP.CIRCLE_OVER_TRIANGLE_UP,  "TOPMAR10" },
            { TOPSHP.OTHER,  "TMARDEF2" }
        };

        /// <summary>
        /// Top-mark symbols for fixed hosts, also used when no host is found.
        /// </summary>
        static Dictionary<TOPSHP, String> TOPMAR01Static = new Dictionary<TOPSHP, string>
        {
            { TOPSHP.CONE_POINT_UP, "TOPMAR22" },
            { TOPSHP.CONE_POINT_DOWN, "TOPMAR24" },
            { TOPSHP.SPHERE, "TOPMAR30" },
            { TOPSHP.TWO_SPHERES,  "TOPMAR32" },
            { TOPSHP.CYLINDER,  "TOPMAR33" },
            { TOPSHP.BOARD,  "TOPMAR34" },
            { TOPSHP.X_SHAPE,  "TOPMAR85" },
            { TOPSHP.UPRIGHT_CROSS,  "TOPMAR86" },
            { TOPSHP.CUBE_POINT_UP,  "TOPMAR36" },
            { TOPSHP.TWO_CONES_POINT_TO_POINT,  "TOPMAR28" },
            { TOPSHP.TWO_CONES_BASE_TO_BASE,  "TOPMAR27" },
            { TOPSHP.RHOMBUS,  "TOPMAR14" },
            { TOPSHP.TWO_CONES_POINTS_UP,  "TOPMAR25" },
            { TOPSHP.TWO_CONES_POINTS_DOWN,  "TOPMAR26" },
            { TOPSHP.BESOM_POINT_UP,  "TOPMAR88" },
            { TOPSHP.BESOM_POINT_DOWN,  "TOPMAR87" },
            { TOPSHP.FLAG,  "TMARDEF1" },
            { TOPSHP.SPHERE_OVER_RHOMBUS,  "TOPMAR30" },
            { TOPSHP.SQUARE,  "TOPMAR33" },
            { TOPSHP.RECTANGLE_HORIZONTAL,  "TOPMAR34" },
            { TOPSHP.RECTANGLE_VERTICAL,  "TOPMAR33" },
            { TOPSHP.TRAPEZIUM_UP,  "TOPMAR34" },
            { TOPSHP.TRAPEZIUM_DOWN,  "TOPMAR34" },
            { TOPSHP.TRIANGLE_POINT_UP,  "TOPMAR22" },
            { TOPSHP.TRIANGLE_POINT_DOWN,  "TOPMAR24" },
            { TOPSHP.CIRCLE,  "TOPMAR30" },
            { TOPSHP.TWO_UPRIGHT_CROSSES,  "TOPMAR86" },
            { TOPSHP.T_SHAPE,  "TOPMAR89" },
            { TOPSHP.TRIANGLE_UP_OVER_CIRCLE,  "TOPMAR22" },
            { TOPSHP.UPRIGHT_CROSS_OVER_CIRCLE,  "TOPMAR86" },
            { TOPSHP.RHOMBUS_OVER_CIRCLE,  "TOPMAR14" },
            { TOPSHP.CIRCLE_OVER_TRIANGLE_UP,  "TOPMAR30" },
            { TOPSHP.OTHER,  "TMARDEF1" }
        };

        /// <summary>
        /// Loaded once by the static constructor.
        /// </summary>
        private static S52LookupTable slconsTable;

        /// <summary>
        /// Abbreviations printed by LITDSN01. A "+" marks a two-part character, which LITDSN01
        /// splits.
        /// </summary>
        private static Dictionary<LITCHR, string> LITCHRAbbreviations = new Dictionary<LITCHR, string>{
            {LITCHR.NONE, ""},
            {LITCHR.FIXED, "F"},
            {LITCHR.FLASHING, "Fl"},
            {LITCHR.LONG_FLASHING, "LFl"},
            {LITCHR.QUICK, "Q"},
            {LITCHR.VERY_QUICK, "VQ"},
            {LITCHR.ULTRA_QUICK, "UQ"},
            {LITCHR.ISOPHASED, "Iso"},
            {LITCHR.OCCULTING, "Oc"},
            {LITCHR.INTERRUPTED_QUICK, "IQ"},
            {LITCHR.INTERRUPTED_VERY_QUICK, "IVQ"},
            {LITCHR.INTERRUPTED_ULTRA_QUICK, "IUQ"},
            {LITCHR.MORSE, "Mo"},
            {LITCHR.FIXED_FLASH, "FFl"},
            {LITCHR.FLASH_LONG_FLASH, "Fl+LFl"},
            {LITCHR.OCCULTING_FLASH, "AlOc Fl"},
            {LITCHR.FIXED_LONG_FLASH, "FLFl"},
            {LITCHR.ALTERNATING_OCCULTING, "Aloc"},
            {LITCHR.ALTERNATING_LONG_FLASH, "AlLFl"},
            {LITCHR.ALTERNATING_FLASH, "AlFl"},
            {LITCHR.ALTERNATING_GROUP, "Al"},
            {LITCHR.TWO_FIXED_VERTICAL, "!21!"},
            {LITCHR.TWO_FIXED_HORIZONTAL, "!22!"},
            {LITCHR.THREE_FIXED_VERTICAL, "!23!"},
            {LITCHR.THREE_FIXED_HORIZONTAL, "!24!"},
            {LITCHR.QUICK_LONG_FLASH, "Q+LFl\0"},
            {LITCHR.VERY_QUICK_LONG_FLASH, "VQ+LFl"},
            {LITCHR.ULTRA_QUICK_LONG_FLASH, "UQ+LFl"},
            {LITCHR.ALTERNATING, "Al"},
            {LITCHR.FIXED_ALTERNATING_FLASH, "AlF Fl"}
        };

        #endregion

        #region Overloading support
        // In S52 several features can overload each other. This controls the visibility of that overloaded symbology.

        private const string OverloadedSymbolisation = "ENCLookup.Overloaded";

        #endregion

        #region Info and document symbolisation

        /// <summary>
        /// Any of these attributes makes PresentPoint, PresentLines and PresentArea add the
        /// INFORM01 marker.
        /// </summary>
        static readonly HashSet<IHOAttribute> impliesInfoSymbol = new HashSet<IHOAttribute>()
        {
            IHOAttribute.INFORM,
            IHOAttribute.NINFOM,
        };

        static readonly Symbolisation infoSymbolSymbolisation = new Symbolisation();

        /// <summary>
        /// Document attributes. On points and lines they take precedence over the info marker.
        /// </summary>
        static readonly HashSet<IHOAttribute> impliesDocumentSymbol = new HashSet<IHOAttribute>()
        {
            IHOAttribute.TXTDSC,
            IHOAttribute.NTXTDS,
            IHOAttribute.PICREP,
        };

        static readonly Symbolisation documentSymbolSymbolisation = new Symbolisation();

        /// <summary>
        /// Consulted only when HighlightDateDependent is on, and only for areas.
        /// </summary>
        public static readonly HashSet<IHOAttribute> ImpliesDateDependentSymbol = new HashSet<IHOAttribute>()
        {
            IHOAttribute.PERSTA,
            IHOAttribute.PEREND,
            IHOAttribute.DATSTA,
            IHOAttribute.DATEND,
        };
		
		/// <summary>
		/// Public and mutable; PresentArea clones it for each use.
		/// </summary>
		public static readonly Symbolisation DateDependentSymbolSymbolisation = new Symbolisation();
		
        #endregion

        #region Stamped lines

        /// <summary>
        /// Read only by IsDepthDependent.
        /// </summary>
        static HashSet<GeoObjectLabel> depthDependent = new HashSet<GeoObjectLabel>()
        {
            GeoObjectLabel.DEPARE,
            GeoObjectLabel.DRGARE,
            GeoObjectLabel.OBSTRN,
            GeoObjectLabel.UWTROC,
            GeoObjectLabel.WRECKS,
            GeoObjectLabel.SOUNDG,
            GeoObjectLabel.DEPCNT
        };

        /// <summary>
        /// Read by IsOrCouldBeVisible while a conditional procedure is still pending.
        /// </summary>
        static HashSet<GeoObjectLabel> categorisationNotFixed = new HashSet<GeoObjectLabel>()
        {
            GeoObjectLabel.DEPARE,
            GeoObjectLabel.DRGARE,
            GeoObjectLabel.OBSTRN,
            GeoObjectLabel.UWTROC,
            GeoObjectLabel.WRECKS
        };

        /// <summary>
        /// Stays 30 until PrepareForSymbolisation copies SAFETY_CONTOUR. DEPARE02A, SEABED01 and
        /// UDWHAZ04 compare against it.
        /// </summary>
        private double selectedSafetyContour = 30;

        /// <summary>
        /// Used as the major-light radius in LIGHTS05B and as the depth threshold in the OBSTRN and
        /// WRECKS routines.
        /// </summary>
        public const double cRegularSectorRadius = 20;
        public const double cExtendedSectorRadius = 25;

        /// <summary>
        /// The pattern is anchored at the end, so the digits must close the SORIND text.
        /// </summary>
        private static Regex reCLSDEFFeature = new Regex(@"Manual correction/\w+/(\d+)$");

        /// <summary>
        /// Spatial identifiers whose safety contour has already been decided; Reset and
        /// PrepareForSymbolisation empty it.
        /// </summary>
        HashSet<ulong> depthSpatialsSeen = new HashSet<ulong>();
        #endregion
    }
}
