/*
 * Keeps the S-102 bathymetry, S-104 water level, S-111 surface current, UDC and S-100 GML layer
 * providers in step with the globe view, and tracks a shared forecast time-step index. On every
 * pre-render event it records the frame context, rebuilds each provider's auto-load list from
 * database queries against the visible bounds and scale, and then tells every provider to refresh.
 * Manually chosen cells live in separate lists that survive these rebuilds. Point queries read
 * values from the cached data models, and image pregeneration is triggered by events raised from
 * the database manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data.ENC;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;
using Quamero.Data.S102;
using Quamero.Data.S104;
using Quamero.Data.S111;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;

namespace Quamero.SkiaUI.Utils.S100
{
    /// <summary>
    /// Frame-driven coordinator: state here is rebuilt on each render, so fields like
    /// currentContext and mapScale reflect the most recent frame only.
    /// </summary>
    public class S100CellManager : IGlobeLayerProvider
    {
        public          bool                      ShowAllTimeStamps;
        public          bool                      Preview;
        /// <summary>
        /// Forecast step index, where -1 means no step is selected (see HaveTimestamp); the
        /// stepping methods treat 1 as the first step.
        /// </summary>
        public          int                       Timestamp = -1;
        public          int                       TimeInterval = 1;
        /// <summary>
        /// Upper bound that IncrementTimestamp wraps at.
        /// </summary>
        public          int                       TimestampsCount = 96;
        private         S102LayerProvider         s102LayerProvider;
        private         S104LayerProvider         s104LayerProvider;
        private         S111LayerProvider         s111LayerProvider;
        private         UDCLayerProvider          uDCLayerProvider;
        private         S100GMLLayerProvider      s100GMLLayerProvider;
        private         SkiaHelperExtensions      skiaHelper;
        private         S100ReadingsAt            readings;
        /// <summary>
        /// Set by PrepareForRender; null until the first frame, which is why ViewBounds falls back
        /// to the whole world.
        /// </summary>
        private         RenderingContext          currentContext;
        private         S100_DatabaseManager      s100_DatabaseManager;
        private         GlobeController           controller;
        /// <summary>
        /// Scale denominator copied from the frame context at the start of RefreshCells and the
        /// point searches.
        /// </summary>
        private         double                    mapScale;
        private         S100AppSettings           appSettings;
        public          ISchedule                 Schedule { get; set; }
        public          SkiaHelperExtensions      SkiaHelper => skiaHelper;
        public          IGISView                  GISView => GlobeController.GlobePresenter;

        /// <summary>
        /// The database manager must be assigned before AddLayers, because AddLayers builds
        /// database paths from its WorkingFolder. S102LayerProvider exists only after AddLayers, so
        /// the S-101 manager can be attached to it only afterwards.
        /// </summary>
        public S100CellManager(GlobeController controller, S101ENCManager s101_ENCManager, IS57ENCManager s57Manager = null, bool autoLoad = true)
        {
            this.controller               = controller;
            s100_DatabaseManager          = s101_ENCManager.S100_DatabaseManager;
            AutoLoad                      = autoLoad;
            skiaHelper                    = s101_ENCManager.SkiaHelperExtension;
            AddLayers();
            SetQueryPresenter(controller.GlobePresenter);
            S102LayerProvider.S101ENCManager = s101_ENCManager;
            s100_DatabaseManager.OnGenerateS102Image += PregenerateS102Images;
            s100_DatabaseManager.OnCompileENC         += s101_ENCManager.S101Cache.LuaProcessor.ProcessENC;
            s100_DatabaseManager.OnGenerateS102Images += PregenerateS102Images;
            // Only real ENC usage bands forward manual-update events; the non-ENC, reserved, AIO,
            // radar and paper bands are skipped.
            if (s57Manager != null)
                foreach (UsageBand band in Enum.GetValues(typeof(UsageBand)))
                    switch (band)
                    {
                        case UsageBand.NonENC: continue;
                        case UsageBand.RESERVED4: case UsageBand.AIO: case UsageBand.RADAR: case UsageBand.Paper: continue;
                        default:
                            s57Manager.GetLayerProviderByUsageBand((int)band).RegisterManualUpdateRefresh += RegisterManualUpdateRefresh;
                            break;
                    }
        }

        /// <summary>
        /// Routes an auto-selected cell to the matching provider's auto-load list; any other cell
        /// type is dropped without effect.
        /// </summary>
        private void AddCell(S100CellInfo cellInfo)
        {
            if (cellInfo is S102CellInfo s102CellInfo)
            {
                S102LayerProvider.AutoLoadCells.Add(s102CellInfo);
                return;
            }

            if (cellInfo is S104CellInfo s104CellInfo)
            {
                S104LayerProvider.AutoLoadCells.Add(s104CellInfo);
                return;
            }

            if (cellInfo is S111CellInfo s111CellInfo)
            {
                S111LayerProvider.AutoLoadCells.Add(s111CellInfo);
            }
        }

        /// <summary>
        /// Every provider's manual list is cleared first, so at most one manually chosen cell
        /// exists at any time. The receiving provider has auto-load turned off. Any non-null cell
        /// info of another type goes to the UDC provider.
        /// </summary>
        public void AddManual(S100CellInfo cellInfo)
        {
            ClearManuallyLoadedCells();
            if (cellInfo is S102CellInfo s102CellInfo)
            {
                S102LayerProvider.AutoLoad = false;
                S102LayerProvider.ManualLoadCells.Add(s102CellInfo);

                return;
            }

            if (cellInfo is S104CellInfo s104CellInfo)
            {
                S104LayerProvider.AutoLoad = false;
                S104LayerProvider.ManualLoadCells.Add(s104CellInfo);
                return;
            }

            if (cellInfo is S111CellInfo s111CellInfo)
            {
                S111LayerProvider.AutoLoad = false;
                S111LayerProvider.ManualLoadCells.Add(s111CellInfo);
                return;
            }

            if (cellInfo != null)
            {
                UDCLayerProvider.AutoLoad = false;
                UDCLayerProvider.ManualLoadCells.Add(cellInfo);
            }
        }
        /// <summary>
        /// Union of the S-102, S-104 and S-111 auto and manual lists, with duplicates removed by
        /// the HashSet; UDC cells are not included.
        /// </summary>
        public IEnumerable<ICellInfo>    LoadedCells
        {
            get
            {
                HashSet<ICellInfo> allLoadedCells = new HashSet<ICellInfo>();
                foreach (var cell in S102LayerProvider.AutoLoadCells)
                {
                    allLoadedCells.Add(cell);
                }
                foreach (var cell in S104LayerProvider.AutoLoadCells)
                {
                    allLoadedCells.Add(cell);
                }
                foreach (var cell in S111LayerProvider.AutoLoadCells)
                {
                    allLoadedCells.Add(cell);
                }
                foreach (var cell in S102LayerProvider.ManualLoadCells)
                {
                    allLoadedCells.Add(cell);
                }
                foreach (var cell in S104LayerProvider.ManualLoadCells)
                {
                    allLoadedCells.Add(cell);
                }
                foreach (var cell in S111LayerProvider.ManualLoadCells)
                {
                    allLoadedCells.Add(cell);
                }
                return allLoadedCells;
            }
        }
        public bool                      AutoLoad { get; set; }
        /// <summary>
        /// The settings' auto-load switches (off without the S-100 licence) decide whether S-101
        /// and the S-102/104/111 providers load their cells by themselves.
        /// </summary>
        public S100AppSettings           AppSettings
        {
            get => appSettings;
            set
            {
                appSettings = value;
                S102LayerProvider.S101ENCManager.AutoLoad = value.S101AutoLoad;
                S102LayerProvider.AutoLoad = value.S102AutoLoad;
                S104LayerProvider.AutoLoad = value.S104AutoLoad;
                S111LayerProvider.AutoLoad = value.S111AutoLoad;
            }
        }
        /// <summary>
        /// Needs Schedule to be set; a default PreViewDateTime yields -1, meaning no step.
        /// </summary>
        public void                      SetScheduleNearestTimeStamp()
        {
            Timestamp = GetScheduleTimeStamp(Schedule.PreViewDateTime);
        }
        /// <summary>
        /// Returns the 1-based position of the first S-104 stamp, in enumeration order, that lies
        /// no more than 15 minutes before viewTime, or -1 if none does. With stamps 10:00 and 10:30
        /// and viewTime 10:40, the differences are 40 and 10 minutes, so the result is 2. A stamp
        /// later than viewTime gives a negative difference and also matches.
        /// </summary>
        public int GetScheduleTimeStamp(DateTime viewTime)
        {
            int i = 1;
            if (viewTime.Equals(default(DateTime)))
                return -1;
            foreach (var timeStamp in S104LayerProvider.Timestamps.Values)
            {
                if (viewTime.Subtract(timeStamp).TotalMinutes <= 15)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
        /// <summary>
        /// Looks the current step up in the S-104 timestamp table and falls back to the present UTC
        /// time when that step is not in the table.
        /// </summary>
        public DateTime                  GetDateTime()
        {
            if (S104LayerProvider.Timestamps.TryGetValue(Timestamp, out DateTime dateTime))
                return dateTime;
            return DateTime.UtcNow;
        }
        public bool                      HaveTimestamp => Timestamp != -1;
        /// <summary>
        /// At or past TimestampsCount it wraps to 1. Otherwise a negative value is first raised to
        /// 0, then TimeInterval is added, so -1 becomes 1 when the interval is 1. With an interval
        /// of 4, step 95 becomes 99, and the next call wraps it to 1.
        /// </summary>
        public void                      IncrementTimestamp()
        {
            if (Timestamp >= TimestampsCount)
                Timestamp = 1;
            else
            {
                if (Timestamp < 0)
                    Timestamp = 0;
                Timestamp += TimeInterval;
            }
        }
        /// <summary>
        /// Returns false when the step is already 1, so callers can tell whether anything changed.
        /// </summary>
        public bool                      ResetTimestamp()
        {
            if (Timestamp == 1)
                return false;
            Timestamp = 1;
            return true;
        }
        /// <summary>
        /// Runs on every pre-render through PrepareForRender. The S-102 auto and manual cells are
        /// copied before ClearAll empties the auto-load lists, because the cache-eviction pass
        /// below needs the previous selection.
        /// </summary>
        public void     RefreshCells()
        {
            mapScale = currentContext.ViewScale;
            List<S100CellInfo> allLoadedCells = S102LayerProvider.AutoLoadCells.ToList();
            foreach (S100CellInfo s100cell in S102LayerProvider.ManualLoadCells)
            {
                allLoadedCells.Add(s100cell);
            }
            ClearAll();
            GBounds currentViewBounds  = ViewBounds;
            string[] productTypeString = new[] { "S-102" };
            // S100_DataLoadingAlgorithm reduces the datasets found in the view to the coverages
            // suited to the current scale, and only those become S-102 cells.
            var cellInfos = S100_DatabaseManager.FindByBounds(productTypeString, currentViewBounds);
            var cellAlgorithm = new S100_DataLoadingAlgorithm();
            if (cellInfos.Count > 0)
            {
                var execlusionZones = cellAlgorithm.SelectDataCoverages(cellInfos, mapScale, currentViewBounds);
                foreach (S100_DatasetDiscovery s100_DatasetDiscovery in execlusionZones)
                {
                    string dir = s100_DatabaseManager.GetBaseFilePath(s100_DatasetDiscovery);
                    S102CellInfo s102CellInfo = new S102CellInfo(s100_DatasetDiscovery, dir);
                    AddCell(s102CellInfo);
                }
            }
            // The snapshot taken before ClearAll is compared with the new S-102 auto-load set and
            // the manual set by BaseFileName. Only cells that fell out of the view have their cache cleared; cells
            // still selected keep their cached data. The cast to S102CellInfo holds because the
            // snapshot is built only from S-102 lists.
            for (int i = allLoadedCells.Count - 1; i >= 0; i--)
            {
                var cell = allLoadedCells[i];
                if (S102LayerProvider.AutoLoadCells.FirstOrDefault(c => c.BaseFileName == cell.BaseFileName) == null
                    && S102LayerProvider.ManualLoadCells.FirstOrDefault(c => c.BaseFileName == cell.BaseFileName) == null)
                {
                    S102.S102Cache.ClearCellCache((S102CellInfo)cell);
                }
            }
            string[] s104ProductTypeString = new[] { "S-104", "S-111" };
            var tidalCellInfos = S100_DatabaseManager.FindByBounds(s104ProductTypeString, currentViewBounds);
            // Tidal products load only when ScaleIsGreaterThan is true, meaning the scale
            // denominator is at most 500000. A view at 1:250000 loads them, and a view at
            // 1:1000000 does not.
            var tidalThreshold = 500000;
            if (ScaleIsGreaterThan(tidalThreshold))
                foreach (S100_DatasetDiscovery s100CellInfo in tidalCellInfos)
                {
                    // The checks are independent, so a dataset whose product type string names
                    // both products is added to both providers.
                    if(s100CellInfo.ProductTypeString.Contains("S-104"))
                    {
                        string dir             = s100_DatabaseManager.GetBaseFilePath(s100CellInfo);
                        S104CellInfo s104CellInfo = new S104CellInfo(s100CellInfo, dir);
                        AddCell(s104CellInfo);
                    }
                    if (s100CellInfo.ProductTypeString.Contains("S-111"))
                    {
                        string dir = s100_DatabaseManager.GetBaseFilePath(s100CellInfo);
                        S111CellInfo s111CellInfo = new S111CellInfo(s100CellInfo, dir);
                        AddCell(s111CellInfo);
                    }
                }
            // Providers refresh only after all auto-load lists are rebuilt, and the shared S-100
            // cache is cleaned last.
            RefreshLayers(currentViewBounds);
            s100_DatabaseManager.S100Cache.Clean();
        }
        public bool             SearchPointIsEnabled { get; set; }
        public S100ReadingsAt             Readings => readings;
        /// <summary>
        /// Always replaces the Readings object, which then holds only the coordinates when
        /// searching is disabled. OnPointSearch fires in either case. If several cells of one
        /// product cover the point, the last one enumerated sets that reading. Without a dateTime,
        /// each model returns its reading without a time index.
        /// </summary>
        public S100ReadingsAt             SearchPoint(GPoint gPoint, DateTime? dateTime = default)
        {
            readings = new S100ReadingsAt {Longitude = gPoint.x, Latitude = gPoint.y};
            if (SearchPointIsEnabled)
            {
                mapScale          = currentContext.ViewScale;
                string[] productTypeString = new[] { "S-102", "S-104", "S-111" };
                var      cellInfos = S100_DatabaseManager.FindByPoint(productTypeString, gPoint);

                foreach (var cell in cellInfos)
                {
                    ICellDataModel val = S100_DatabaseManager.S100Cache.GetModel(cell);
                    if (val is BathymetricSurface bS101Model)
                    {
                        readings.BathymetricSurface = bS101Model.BathymetryCoverage.GetReadingAt(gPoint.x, gPoint.y);
                        continue;
                    }
                    if (val is WaterLevel waterLevel)
                    {
                        if(dateTime == null)
                            readings.WaterLevel = waterLevel.GetReadingAt(gPoint.x, gPoint.y);
                        else
                        {
                            // The model converts the requested time into its own step index before
                            // it takes the reading.
                            int timestamp = waterLevel.GetIndex(dateTime.Value);
                            readings.WaterLevel = waterLevel.GetReadingAt(gPoint.x, gPoint.y, timestamp);
                        }
                        continue;
                    }
                    if (val is SurfaceCurrentGrid currentLayer)
                    {
                        if (dateTime == null)
                            readings.SurfaceCurrent = currentLayer.GetReadingAt(gPoint.x, gPoint.y);
                        else
                        {
                            int timestamp = currentLayer.GetIndex(dateTime.Value);
                            readings.SurfaceCurrent = currentLayer.GetReadingAt(gPoint.x, gPoint.y, timestamp);
                        }
                        continue;
                    }
                }
            }
            OnPointSearch?.Invoke();
            return readings;
        }
        public S102DisplaySettings S102DisplaySettings { get; set; }
        /// <summary>
        /// Builds its own result object and leaves the Readings property unchanged. For each
        /// requested step, the first cell that supplies a water level or current keeps it, because
        /// existing keys are skipped; bathymetry, in contrast, is taken from the last cell. A
        /// failure in one cell is reported and does not stop the loop.
        /// </summary>
        public S100ReadingsAtForecast       SearchPointForecast(GPoint gPoint, int[] timestamps)
        {
            S100ReadingsAtForecast readings = new S100ReadingsAtForecast { Longitude = gPoint.x, Latitude = gPoint.y };
                mapScale = currentContext.ViewScale;
                string[] productTypeString = new[] {"S-102", "S-104", "S-111"};
                var      cellInfos = S100_DatabaseManager.FindByPoint(productTypeString, gPoint);

                foreach (var cell in cellInfos)
                {
                    try
                    {
                        var val = S100_DatabaseManager.S100Cache.GetModel(cell);
                        if (val is BathymetricSurface bS101Model)
                        {
                            readings.BathymetricSurface = bS101Model.BathymetryCoverage.GetReadingAt(gPoint.x, gPoint.y);
                            continue;
                        }

                        if (val is WaterLevel waterLevel)
                        {
                            // The record time range and interval are copied from the first water
                            // level model only.
                            if (readings.DateTimeOfFirstRecord == null)
                            {
                                readings.DateTimeOfFirstRecord  = waterLevel.DateTimeOfFirstRecord;
                                readings.DateTimeOfLastRecord   = waterLevel.DateTimeOfLastRecord;
                                readings.TimeRecordIntervalSeconds = waterLevel.TimeRecordIntervalSeconds;
                            }
                            foreach (var timeStamp in timestamps)
                            {
                                if(!readings.WaterLevels.TryGetValue(timeStamp, out var prev))
                                {
                                    var reading = waterLevel.GetReadingAt(gPoint.x, gPoint.y, timeStamp);
                                    readings.WaterLevels.Add(timeStamp, reading);
                                }
                            }

                            continue;
                        }

                        if (val is SurfaceCurrentGrid currentLayer)
                        {
                            foreach (var timeStamp in timestamps)
                            {
                                if (!readings.SurfaceCurrents.TryGetValue(timeStamp, out var prev))
                                {
                                    var reading = currentLayer.GetReadingAt(gPoint.x, gPoint.y, timeStamp);
                                    readings.SurfaceCurrents.Add(timeStamp, reading);
                                }
                            }
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        new ExceptionHandler(ex, $"Error getting forecast readings: {ex.Message}");
                        continue; 
                    }
                }
            return readings;
        }
        /// <summary>
        /// Returns the first non-null reading among the loaded water level models, in dictionary
        /// enumeration order, or null when none covers the point.
        /// </summary>
        public S104Reading GetWaterLevelAdjustment(GPoint gPoint, int? timestamp = null)
        {
            S104Reading reading = null;
            foreach (var wl in S104LayerProvider.WaterLevelDictionary.Values)
            {
                reading = wl.GetReadingAt(gPoint.x, gPoint.y, timestamp);
                if (reading != null)
                    break;
            }
            return reading;
        }

        /// <summary>
        /// Returns an empty array when no water level model is loaded; otherwise it returns the
        /// steps of the first model enumerated.
        /// </summary>
        public int[] GetWaterLevelAdjustmentTimeStamps()
        {
            if (S104LayerProvider.WaterLevelDictionary.Count == 0)
                return new int[0];
            return S104LayerProvider.WaterLevelDictionary.Values.FirstOrDefault().GetTimeStamps();
        }

        public event Action OnPointSearch;
        /// <summary>
        /// With reset, returns whether the step actually moved back to 1. Otherwise it always steps
        /// forward and returns true.
        /// </summary>
        public bool            LoadNext(bool reset = false)
        {
            if (reset)
                return ResetTimestamp();
            IncrementTimestamp();
            return true;
        }
        public void            SetTimestamp(int timestamp) => Timestamp = timestamp;

        /// <summary>
        /// Does nothing unless pregeneration is enabled in AppSettings. The S-104 model is decoded
        /// and cached under its base file name only if it is not loaded yet, so the image creation
        /// can use it. The step is set to 1 during generation and restored in the finally block,
        /// even when generation fails.
        /// </summary>
        public async Task PregenerateS102Images(S100_DatasetDiscovery s102ds, S100_DatasetDiscovery s104ds)
        {
            if (AppSettings.IsPreGenerateS102WLAEnabled)
            {
                int savedTimestamp = Timestamp;
                try
                {
                    var dir            = s100_DatabaseManager.GetBaseFilePath(s104ds);
                    var s104CellInfo   = new S104CellInfo(s104ds, dir);

                    if (!S104LayerProvider.WaterLevelDictionary.ContainsKey(s104CellInfo.BaseFileName)) // Not loaded yet
                    {
                        var waterLevelFile = new S104Decoder();
                        var s104wl         = waterLevelFile.LoadFromFile(s104CellInfo.BaseFileName);
                        S104LayerProvider.WaterLevelDictionary[s104CellInfo.BaseFileName] = s104wl;
                    }
                    var s102Path = s100_DatabaseManager.GetBaseFilePath(s102ds);
                    S102CellInfo s102CellInfo = new S102CellInfo(s102ds, s102Path);
                    ResetTimestamp();
                    await S102LayerProvider.CreateS102WlaImages(s102CellInfo);
                }
                catch (Exception e)
                {
                    new ExceptionHandler(e, "Error generating S-102 WLA images");
                }
                finally
                {
                    Timestamp = savedTimestamp;
                }
            }
        }
        /// <summary>
        /// Unlike the two-dataset overload, this one does not check AppSettings. It uses the same
        /// save, reset to 1 and restore handling of the step.
        /// </summary>
        public async Task PregenerateS102Images(S100_DatasetDiscovery s102ds)
        {
            string dir = s100_DatabaseManager.GetBaseFilePath(s102ds);
            S102CellInfo s102CellInfo = new S102CellInfo(s102ds, dir);
            int savedTimestamp = Timestamp;
            try
            {
                ResetTimestamp();
                await S102LayerProvider.CreateS102Images(s102CellInfo);
            }
            catch (Exception e)
            {
                new ExceptionHandler(e, "Error generating S-102 images");
            }
            finally
            {
                Timestamp = savedTimestamp;
            }
        }
        /// <summary>
        /// True when the current scale denominator is at most the given value, meaning the map is
        /// at that scale or more zoomed in.
        /// </summary>
        private bool   ScaleIsGreaterThan(Int32 scaleDenominator)
        {
            return mapScale <= scaleDenominator;
        }
        /// <summary>
        /// Every provider is handed the same bounds, and listeners are notified only after all
        /// providers have been refreshed.
        /// </summary>
        private async Task                         RefreshLayers(GBounds currentViewBounds)
        {
            S104LayerProvider.RefreshCells(currentViewBounds, true);
            S102LayerProvider.RefreshCells(currentViewBounds, true);
            S111LayerProvider.RefreshCells(currentViewBounds, true);
            UDCLayerProvider.RefreshCells(currentViewBounds,  true);
            S100GMLLayerProvider.RefreshCells(currentViewBounds);
            DoCellAutoloadComplete();
        }
        /// <summary>
        /// Clears only the auto-load lists, so manually chosen cells remain. Resets every layer and
        /// removes S-57 overlays from the UDC provider.
        /// </summary>
        private void   ClearAll()
        {
            S102LayerProvider.AutoLoadCells.Clear();
            S104LayerProvider.AutoLoadCells.Clear();
            S111LayerProvider.AutoLoadCells.Clear();
            UDCLayerProvider.AutoLoadCells.Clear();
            S102LayerProvider.S102Layer.Reset();
            S104LayerProvider.S104Layer.Reset();
            S111LayerProvider.S111Layer.Reset();
            UDCLayerProvider.UDCLayer.Reset();
            S100GMLLayerProvider.S100Layer.Reset();
            ClearS57OverlayLoadedCells();
        }
        private void   ClearManuallyLoadedCells()
        {
            S102LayerProvider.ManualLoadCells.Clear();
            S104LayerProvider.ManualLoadCells.Clear();
            S111LayerProvider.ManualLoadCells.Clear();
            UDCLayerProvider.ManualLoadCells.Clear();
        }
        private void   ClearS57OverlayLoadedCells()
        {
            UDCLayerProvider.ClearS57Overlays();
        }
        /// <summary>
        /// Each provider receives this manager so it can reach shared state such as the database
        /// manager and the step index.
        /// </summary>
        public void                        AddLayers()
        {
            s102LayerProvider = new S102LayerProvider(this);
            s102LayerProvider.AddLayers();
            new S100_DatabaseReadWriter(S100Paths.DbPath(s100_DatabaseManager.WorkingFolder, null));
            // UDC
            var udcDb = new S100_DatabaseReadWriter(S100Paths.DbPath(s100_DatabaseManager.WorkingFolder, "UDC"));
            uDCLayerProvider = new UDCLayerProvider(this, udcDb);
            uDCLayerProvider.AddLayers();
            // S-111
            s111LayerProvider = new S111LayerProvider(this);
            s111LayerProvider.AddLayers();
            // S-104
            s104LayerProvider = new S104LayerProvider(this);
            s104LayerProvider.AddLayers();
            // S-100 GML
            s100GMLLayerProvider = new S100GMLLayerProvider(this);
            s100GMLLayerProvider.AddLayers();
        }
        /// <summary>
        /// Reorders the frame's view bounds into the GBounds argument order: left, bottom, right,
        /// top. Returns the whole world before any frame has been rendered.
        /// </summary>
        public GBounds                     ViewBounds
        {
            get
            {
                if (currentContext == null)
                    return GBounds.World;
                return new GBounds(currentContext.viewBounds.LeftLongitude, currentContext.viewBounds.BottomLatitude,
                                   currentContext.viewBounds.RightLongitude, currentContext.viewBounds.TopLatitude);
            }
        }
        public S100_DatabaseManager        S100_DatabaseManager => s100_DatabaseManager;
        public GlobeController             GlobeController => controller;
        public S102LayerProvider           S102LayerProvider => s102LayerProvider;
        public S104LayerProvider           S104LayerProvider => s104LayerProvider;
        public S111LayerProvider           S111LayerProvider => s111LayerProvider;
        public UDCLayerProvider            UDCLayerProvider  => uDCLayerProvider;
        public S100GMLLayerProvider        S100GMLLayerProvider  => s100GMLLayerProvider;

        public
            Action                        OnCellAutoloadComplete
        { get; set; }
        public
            void                          DoCellAutoloadComplete()
        {
            OnCellAutoloadComplete?.Invoke();
        }
        private void                          SetQueryPresenter(ILayerQueryHost queryHost)
        {
            queryHost.PreRender += PrepareForRender;
        }

        /// <summary>
        /// The usage band argument is not used; a manual update is added to the UDC provider only
        /// when the database manager finds one for the path.
        /// </summary>
        public void RegisterManualUpdateRefresh(UsageBand a, string manualUpdatePath)
        {
            var udcds01 = s100_DatabaseManager.GetManualUpdate(manualUpdatePath, "UPDC");
            if(udcds01 != null)
                uDCLayerProvider.Add(udcds01);
        }

        /// <summary>
        /// Hooked to the presenter's PreRender, so each frame stores its context before
        /// RefreshCells reads the scale and bounds from it.
        /// </summary>
        private void                          PrepareForRender(object sender, PreRenderEventArgs args)
        {
            currentContext = args.FrameContext;
            RefreshCells();
        }
    }
}
