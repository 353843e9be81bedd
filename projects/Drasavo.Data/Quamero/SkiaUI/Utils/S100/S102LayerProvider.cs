/*
 * Shows S-102 bathymetry cells as raster images on the globe. RefreshCells picks the active cell
 * set and hands each S-102 cell to Load, which chooses static images or WLA images for the current
 * time stamp depending on whether the cell manager has time stamps. Images already in memory are
 * drawn at once, images found on disk are read on a pool thread, and missing or outdated ones go
 * into cellsToDo. ProcessCompileQueueAsync is a background loop that renders one queued cell per
 * pass, invokes OnRefresh, and prunes queued cells and cell caches that are no longer active.
 */
using Drasavo.Data;
using Drasavo.Data.ENC;
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Newtonsoft.Json.Linq;
using Quamero.Data.S100;
using Quamero.Data.S102;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils.S100.S102;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Quamero.SkiaUI.Utils.S100
{
    public class S102LayerProvider : S100LayerProvider
    {
        /// <summary>
        /// Set by Load for each cell and read later by the background loop to choose between static
        /// and WLA rendering, so the mode of the most recently loaded cell decides how every queued
        /// cell is rendered.
        /// </summary>
        private bool isWLAMode = false;
        /// <summary>
        /// Cells waiting for image rendering, keyed by BaseFileName; TryAdd means a cell already
        /// queued is not added twice.
        /// </summary>
        private ConcurrentDictionary<string, S102CellInfo> cellsToDo = new ConcurrentDictionary<string, S102CellInfo>();
        public S102LayerProvider(S100CellManager s100CellManager) : base(s100CellManager)
        {
            this.S100CellManager = s100CellManager;
            // Starts on the auto-load set; RefreshCells switches it according to AutoLoad.
            ActiveCells = this.AutoLoadCells;
        }

        /// <summary>
        /// This is constructed when adding an s102provider.
        /// It manages all usageBands of ENC.
        /// See S100Settings.AddS102LayerProvider().
        /// </summary>
        public S101ENCManager S101ENCManager { get; set; }

        public S102DisplaySettings S102DisplaySettings
        {
            get { return S100CellManager.S102DisplaySettings; }
        }

        public Layer S102Layer
        {
            get { return s100Layer; }
        }

        public Action OnRefresh { get; set; }

        public Func<int> OnGetInterOperability { get; set; }

        public OnGetMonitoredRegion OnGetMonitoredRegion { get; set; }

        /// <summary>
        /// Currently visible cells.
        /// </summary>
        public ConcurrentBag<S100CellInfo> ActiveCells { get; set; }

        /// <summary>
        /// Creates the layer only once, so repeated calls keep the same layer on the globe; both
        /// view scale limits are set to 0.
        /// </summary>
        public override void AddLayers()
        {
            if (s100Layer == null)
            {
                s100Layer = new Layer("S102Layer");
                s100Layer.ViewScaleMax = 0;
                s100Layer.ViewScaleMin = 0;
                s100Layer.CullPolygons = false;
                Layers.Add(s100Layer);
                GlobeController.TheGlobe.AddLayer(s100Layer);
            }
        }

        /// <summary>
        /// Method to update all loaded cells - only supports S102Cells.
        /// </summary>
        /// <param name="bounds">The map bounds.</param>
        /// <param name="autoLoading">Use autoLoading or manual cached cells.</param>
        public virtual void RefreshCells(GBounds bounds, bool autoLoading = true)
        {
            // The set is chosen from the AutoLoad property, and the set not in use is emptied so
            // only one set holds cells at a time.
            ActiveCells = AutoLoad ? AutoLoadCells : ManualLoadCells;
            if (AutoLoad)
            {
                ManualLoadCells.Clear();
            }
            else
            {
                AutoLoadCells.Clear();
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();
            foreach (var item in ActiveCells)
            {
                // Cells of other kinds in the active set are skipped.
                if (item is S102CellInfo cell)
                {
                    Load(cell);
                }
            }

            sw.Stop();
        }

        /// <summary>
        /// Rendering runs synchronously on the calling thread; the returned task is already
        /// complete.
        /// </summary>
        public Task CreateS102Images(S102CellInfo cell)
        {
            S102Service.CreateS102Image(cell, S100CellManager, S102DisplaySettings);
            return Task.CompletedTask;
        }

        public async Task CreateS102WlaImages(S102CellInfo cell)
        {
            await S102Service.Create102WlaImages(cell, S100CellManager, S102DisplaySettings);
        }

        private void Load(S102CellInfo cell)
        {
            // Unless all time stamps are shown, the manager is snapped to the schedule's nearest
            // time stamp before the mode is chosen, so the WLA lookup uses that time stamp.
            if (!S100CellManager.ShowAllTimeStamps && S100CellManager.Schedule != null)
            {
                _ = S100CellManager.Schedule.PreViewDateTime;
                S100CellManager.SetScheduleNearestTimeStamp();
            }

            InitializeCompileQueue();

            // When time stamps are available, Use WLA
            if (!S100CellManager.HaveTimestamp)
            {
                isWLAMode = false;
                LoadS102Image(cell);
                S102Service.CancelAllProcesses();
            }
            else
            {
                isWLAMode = true;
                LoadS102WlaImage(cell);
            }
        }

        public override void TryQueueCell(S100CellInfo cell)
        {
            // The cell is stored with an 'as' cast under its BaseFileName.
            cellsToDo.TryAdd(cell.BaseFileName, cell as S102CellInfo);
        }

        private void LoadS102Image(S102CellInfo cell)
        {
            // Nothing is loaded or queued while ProcessingQueue is false.
            if (!ProcessingQueue)
                return;

            //image meta
            bool use3d = S100CellManager.AppSettings.Use3DBathymetryImage;
            // Each cell has two images, "_base" and "_nogo"; ProcessImageMeta acts on the State
            // and Image that the cache lookup leaves on each meta.
            var baseMeta = new S102ImageMeta(cell.BasePath, "_base", use3d);
            var noGoMeta = new S102ImageMeta(cell.BasePath, "_nogo", use3d);

            S102Cache.Load(baseMeta, cell, S102DisplaySettings);
            S102Cache.Load(noGoMeta, cell, S102DisplaySettings);

            ProcessImageMeta(cell, baseMeta, noGoMeta);
        }



        private void LoadS102WlaImage(S102CellInfo cell)
        {
            if (!ProcessingQueue)
                return;

            // image meta
            bool use3d = S100CellManager.AppSettings.Use3DBathymetryImage;
            // The WLA metas carry the current time stamp so that the image for that time is looked
            // up, not the static one.
            int timestamp = S100CellManager.Timestamp;
            var baseMeta = new S102ImageMeta(cell.BasePath, "_base", use3d) { IsWLA = true, Timestamp = timestamp };
            var noGoMeta = new S102ImageMeta(cell.BasePath, "_nogo", use3d) { IsWLA = true, Timestamp = timestamp };

            S102Cache.LoadWla(baseMeta, cell, S102DisplaySettings);
            S102Cache.LoadWla(noGoMeta, cell, S102DisplaySettings);

            // Passing true makes LoadFromDisk store the images in the cell's per-time-stamp cache.
            ProcessImageMeta(cell, baseMeta, noGoMeta, true);
        }


        /// <summary>
        /// Checks run in this order: if either image is NOT_FOUND or SETTINGS_CHANGED, the cell is
        /// queued for rendering and nothing is drawn now; otherwise, if either must be read from
        /// disk, both are resolved on a pool thread; otherwise the in-memory images are used. When
        /// both images exist they are merged into one overlay, otherwise each non-null image is
        /// added on its own.
        /// </summary>
        private void ProcessImageMeta(S102CellInfo cell, S102ImageMeta baseMeta, S102ImageMeta noGoMeta, bool isTsImage = false)
        {
            if (baseMeta.State == RequestState.SETTINGS_CHANGED || baseMeta.State == RequestState.NOT_FOUND ||
                noGoMeta.State == RequestState.SETTINGS_CHANGED || noGoMeta.State == RequestState.NOT_FOUND)
            {
                //if not cached, or changed, add to queue for render
                TryQueueCell(cell);
            }
            else if (baseMeta.State == RequestState.LOAD_FROM_DISK || noGoMeta.State == RequestState.LOAD_FROM_DISK)
            {
                // Disk reads run off the caller's thread, so AddImageLayer is called from a pool
                // thread in this branch.
                Task.Run(() =>
                {
                    if (baseMeta.State == RequestState.LOAD_FROM_DISK)
                    {
                        baseMeta.Image = LoadFromDisk(baseMeta.FilePath, cell, isTsImage);
                    }
                    if (noGoMeta.State == RequestState.LOAD_FROM_DISK)
                    {
                        noGoMeta.Image = LoadFromDisk(noGoMeta.FilePath, cell, isTsImage);
                    }

                    if (baseMeta.Image != null && noGoMeta.Image != null)
                    {
                        SKImage overlayImage = S102Service.OverlayImages(baseMeta.Image, noGoMeta.Image);
                        AddImageLayer(overlayImage, cell);
                    }
                    else
                    {
                        if (baseMeta.Image != null)
                        {
                            AddImageLayer(baseMeta.Image, cell);
                        }
                        if (noGoMeta.Image != null)
                        {
                            AddImageLayer(noGoMeta.Image, cell);
                        }
                    }
                });
            }
            else if (baseMeta.Image != null && noGoMeta.Image != null)
            {
                SKImage overlayImage = S102Service.OverlayImages(baseMeta.Image, noGoMeta.Image);
                AddImageLayer(overlayImage, cell);
            }
            else
            {
                if (baseMeta.Image != null)
                {
                    AddImageLayer(baseMeta.Image, cell);
                }
                if (noGoMeta.Image != null)
                {
                    AddImageLayer(noGoMeta.Image, cell);
                }
            }
        }

        /// <summary>
        /// A loaded image is kept in memory under its file path, in the cell's time-stamp cache for
        /// WLA images or in the flat S102Images map otherwise, so the next lookup finds it without
        /// disk access; a null result is not cached.
        /// </summary>
        private SKImage LoadFromDisk(string path, S102CellInfo cell, bool isTsImage)
        {
            var image = S102Cache.LoadImage(path);
            if (image != null)
            {
                if (isTsImage)
                {
                    S102Cache.GetCellCache(cell.BasePath).ImagesByTimeStamp[path] = image;
                }
                else
                {
                    S102Cache.S102Images[path] = image;
                }
            }
            return image;
        }

        private void AddImageLayer(SKImage sKImage, S102CellInfo cell)
        {
            try
            {                
                // The cell file's bathymetry metadata is read on each call to get the corner
                // coordinates the image is stretched between.
                S102Decoder decoder = new S102Decoder();
                var coverage = decoder.GetBathymetryMetadata(cell.BaseFileName);
                var topLeft = coverage.GBounds.TopLeft;
                TextPoint textPoint_left = new TextPoint((float)topLeft.y, (float)topLeft.x);
                var bottomRight = coverage.GBounds.BottomRight;
                TextPoint textPoint_right = new TextPoint((float)bottomRight.y, (float)bottomRight.x);

                Image image = new Image(new ImageInfo(cell.BasePath,
             textPoint_left.Projected, textPoint_right.Projected))
                { TextPoint = textPoint_left, TextPointTo = textPoint_right, StretchToFit = true };

                SKBitmap bitmap = SKBitmap.FromImage(sKImage);

                SKPaint data = new SKPaint();

                // Stays 0 when the cell has no discovery metadata, which sends the image straight
                // to S102Layer.
                int usage = 0;
                if (cell.S100_DatasetDiscovery != null)
                {
                    usage = S100_DataLoadingAlgorithm.GetUsageBandFromMinScale(cell.S100_DatasetDiscovery.DataCoverage.MinimumDisplayScale);
                }
                // Defaults to 1 when no callback is set, and only a value above 1 allows placing
                // the image into an ENC layer.
                int interopability = 1;
                if (OnGetInterOperability != null)
                {
                    interopability = OnGetInterOperability();
                }
                // Use this usage band if interoperability is set to a value greater than 1
                if (interopability > 1 && usage > 0 && usage <= 6)
                {
                    bool found = false;
                    UsageBand key = UsageBand.Berthing;
                    // The usage band only gates this branch; the search always starts at Berthing
                    // and walks down to band 1, attaching the image to the first layer of the
                    // first ENC provider that has cells loaded.
                    for (int i = (int)UsageBand.Berthing; i > 0 /* 0 is None */; i--)
                    {
                        key = (UsageBand)i;
                        var provider = this.S101ENCManager.LayerProviders[key];
                        if (provider.Cells.Count > 0)
                        {
                            provider.Layer[0]?.AddImage(image, new SkiaGlobeImagePresenter(bitmap, data));
                            found = true;
                            break;
                        }
                    }
                    // Falls back to the S-102 layer when no ENC usage band has loaded cells.
                    if (!found)
                    {
                        S102Layer.AddImage(image, new SkiaGlobeImagePresenter(bitmap, data));
                    }
                }
                else
                {
                    S102Layer.AddImage(image, new SkiaGlobeImagePresenter(bitmap, data));
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or placing the image is passed to ExceptionHandler
                // and the image is not shown.
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Each pass renders at most one queued cell, prunes, hides progress, blocks for 500 ms and
        /// then calls itself, so once started the loop keeps running on pool threads.
        /// </summary>
        public override void ProcessCompileQueueAsync()
        {            
            // Somehow needed to prevent 'Thread is running or terminated; it cannot restart.' at OpenRequests.
            Task.Run(async () =>
            {
                S100_DatabaseManager.ShowProgress();
                if (cellsToDo.Count > 0)
                {
                    // Any key may be picked; TryRemove guards against another thread having
                    // already taken it.
                    var key = cellsToDo.Keys.FirstOrDefault();
                    if (cellsToDo.TryRemove(key, out var cell))
                    {
                        NotifyProgressChanged("Creating S102 images - " + cell.Name, 0);

                        // The mode is read when the cell is processed, not when it was queued.
                        if (!isWLAMode)
                        {
                            try
                            {
                                await CreateS102Images(cell);
                                OnRefresh.Invoke();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(ex.Message);
                            }
                        }
                        else
                        {
                            try
                            {
                                await S102Service.Create102WlaImages(cell, S100CellManager, S102DisplaySettings);
                                OnRefresh.Invoke();
                            }
                            catch (OperationCanceledException)
                            {
                                cellsToDo.Clear();
                                OnRefresh.Invoke();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(ex.Message);
                            }
                        }
                    }
                }

                var actives = AutoLoad ? AutoLoadCells : ManualLoadCells;
                // Pruning runs only when the active set is not empty; queued cells and cell caches
                // whose key contains no active cell name are removed.
                if (actives.Count > 0)
                {
                    foreach (var item in cellsToDo.Keys)
                    {
                        if (!IsInView(item, actives))
                        {
                            S102CellInfo test;
                            cellsToDo.TryRemove(item, out test);
                        }
                    }
                    foreach (var item in S102Cache.CellCaches.Keys)
                    {
                        if (!IsInView(item, actives))
                        {
                            S102CellCache test;
                            S102Cache.CellCaches.TryRemove(item, out test);
                        }
                    }
                }
                S100_DatabaseManager.HideProgress();
                Task.Delay(500).Wait();

                this.ProcessCompileQueueAsync();
            });
        }

        /// <summary>
        /// Returns true as soon as any cell's Name occurs anywhere within the key, and false for an
        /// empty bag.
        /// </summary>
        private bool IsInView(string key, ConcurrentBag<S100CellInfo> cells)
        {
            foreach (var item in cells)
            {
                if (key.Contains(item.Name))
                {
                    return true;
                }
            }
            return false;
        }


        private void NotifyProgressChanged(string message, int progress)
        {
            // Does nothing when the cell manager has no database manager.
            S100CellManager.S100_DatabaseManager?.NotifyProgressChanged(this, new ProgressChangedEventArgs(progress, message));
        }
    }
}
