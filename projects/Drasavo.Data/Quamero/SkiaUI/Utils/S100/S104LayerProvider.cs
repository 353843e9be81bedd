/*
 * Shows S-104 water levels on the globe as point symbols or height labels. RefreshCells clears
 * S104Layer, draws the current time stamp's readings for each active cell whose decoded data is
 * already in WaterLevelDictionary, queues the rest and starts ProcessCompileQueueAsync. That
 * method decodes queued files on a pool thread and drops entries not listed in CellsToLoad. It
 * does not draw, so newly decoded cells appear on a later RefreshCells. Timestamps and
 * TimestampsCount derive the time axis from the first cached WaterLevel.
 */
using Drasavo.Data;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S104;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Quamero.SkiaUI.Utils.S100
{
    public class S104LayerProvider : S100LayerProvider
    {
        public S104LayerProvider(S100CellManager s100CellManager) : base(s100CellManager)
        {
            WaterLevelDictionary = new ConcurrentDictionary<string, WaterLevel>();
        }

        /// <summary>
        /// Creates the S104 layer and adds it to the globe.
        /// </summary>
        public override void AddLayers()
        {
            if (s100Layer == null)
            {
                s100Layer = new Layer("S104Layer");
                s100Layer.ViewScaleMax = 0;
                s100Layer.ViewScaleMin = 0;
                s100Layer.CullPolygons = false;
                Layers.Add(s100Layer);
                GlobeController.TheGlobe.AddLayer(s100Layer);
            }
        }

        /// <summary>
        /// Method to update all loaded cells - only supports S104Cells (at this time).
        /// </summary>
        /// <param name="bounds">The map bounds.</param>
        /// <param name="autoLoading">Use autoLoading or manual cached cells.</param>
        public virtual void RefreshCells(GBounds bounds, bool autoLoading = true)
        {
            // The set is chosen from the AutoLoad property, and the set not in use is emptied.
            var actives = AutoLoad ? AutoLoadCells : ManualLoadCells;

            // clear out opposite cell cache
            if (AutoLoad)
            {
                ManualLoadCells.Clear();
            }
            else
            {
                AutoLoadCells.Clear();
            }

            // let's just clear and rebuild.
            S104Layer.Reset();

            foreach (var cell in actives)
            {
                // A cached WaterLevel is drawn at once; an uncached cell is only queued here and
                // is drawn by a later refresh once decoding has filled the dictionary.
                if (WaterLevelDictionary.TryGetValue(cell.BaseFileName, out var waterLevel))
                {
                    DisplayReadings(waterLevel);
                }
                else
                {
                    // queue it if we don't've cached data.
                    TryQueueCell(cell);
                }
            }
            ProcessCompileQueueAsync();
        }


        /// <summary>
        /// Need this to re-draw when toggling heights and warnings.
        /// </summary>
        public ConcurrentDictionary<string, WaterLevel> WaterLevelDictionary { get; set; }

        /// <summary>
        /// Taken from whichever entry enumerates first; null when nothing is cached.
        /// </summary>
        public int? TimestampsCount
        {
            get
            {
                if (WaterLevelDictionary.Count > 0)
                {
                    return WaterLevelDictionary.First().Value.Values.Count;
                }
                else
                {
                    return null;
                }
            }
        }

        public Dictionary<int, DateTime> Timestamps
        {
            get
            {
                Dictionary<int, DateTime> dict = new Dictionary<int, DateTime>();

                if (WaterLevelDictionary.Count > 0)
                {
                    var wl = WaterLevelDictionary.FirstOrDefault();
                    // Integer division turns the interval into whole minutes, e.g. 3600 s gives
                    // 60, so index 2 maps to the first record plus 120 minutes.
                    int increment = wl.Value.TimeRecordIntervalSeconds / 60;

                    string format = "yyyyMMdd'T'HHmmss'Z'";
                    // ParseExact throws if the first record's text does not match the format; an
                    // empty dictionary returns an empty map.
                    var firstTime = DateTime.ParseExact(wl.Value.DateTimeOfFirstRecord, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

                    for (int scale = 0; scale < TimestampsCount; scale++)
                    {
                        DateTime ts = firstTime.AddMinutes(increment * scale);
                        dict.Add(scale, ts);
                    }
                }
                return dict;
            }
        }

        public Layer S104Layer
        {
            get { return s100Layer; }
        }

        /// <summary>
        /// Adds the readings of the current timestamp that lie in view to the layer, culled by map scale.
        /// </summary>
        /// <param name="waterLevel"></param>
        private void DisplayReadings(WaterLevel waterLevel)
        {
            var readings = waterLevel.GetReadings(S100CellManager.Timestamp);
            if (readings != null)
            {
                // One presenter is shared by every point of this cell; labels are shown only when
                // the time stamp index is above 0, otherwise the symbol is drawn.
                S104SymbolPresenter presenter = new S104SymbolPresenter(SkiaHelper);
                presenter.ShowReadings = this.S100CellManager.Timestamp > 0;

                int counter = 0;
                int cull = GetCullValue();
                int pointsAdded = 0;
                // Fill values are skipped before counting, so only every cull-th real reading is
                // considered; e.g. with cull 4 the 4th, 8th, 12th… valid readings are tested
                // against the view bounds.
                foreach (var reading in readings)
                {
                    if (reading.waterLevelHeight != WaterLevel.FillValue)
                    {
                        counter++;
                        if (counter == cull)
                        {
                            if (GlobeController.GlobePresenter.RenderingContext.viewBounds.Contains(reading.GeogPosition.Latitude, reading.GeogPosition.Longitude))
                            {
                                pointsAdded++;
                                var tp = new TextPoint(reading.GeogPosition.Point) { Text = reading.waterLevelHeight.ToString() };
                                var tps = new PointCollection("TidalData", 1);
                                tps[0] = tp;
                                tps.Presenter = presenter;

                                S104Layer.AddPoints(tps);
                            }
                            // The counter restarts whether or not the reading was in view.
                            counter = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thinning grows with map scale: up to 50000 draws every reading, up to 125000 every 2nd,
        /// up to 500000 every 4th, beyond that every 8th; e.g. scale 100000 gives 2.
        /// </summary>
        private int GetCullValue()
        {
            if (GlobeController.GlobePresenter.MapScale <= 50000)
            {
                return 1;
            }
            if (GlobeController.GlobePresenter.MapScale <= 125000)
            {
                return 2;
            }
            if (GlobeController.GlobePresenter.MapScale <= (500000))
            {
                return 4;
            }
            return 8;
        }

        /// <summary>
        /// Queues dictionary of KV<string cellPath, waterLevel? decodedReadings> for display in UI, removes old cells.
        /// </summary>
        public override void ProcessCompileQueueAsync()
        {
            Task.Run(() =>
            {
                // Only S-104 cells not already in the dictionary are decoded, so a file is decoded
                // once until it is pruned.
                while (CompileQueue.Count > 0)
                {
                    if (CompileQueue.TryDequeue(out S100CellInfo cell))
                    {
                        if (cell is S104CellInfo s104Cell)
                        {
                            if (!WaterLevelDictionary.ContainsKey(s104Cell.BaseFileName))
                            {
                                S104Decoder decoder = new S104Decoder();
                                var waterLevel = decoder.LoadFromFile(s104Cell.BaseFileName);
                                WaterLevelDictionary[s104Cell.BaseFileName] = waterLevel;
                            }
                        }
                    }
                }

                // remove old cells
                if (CellsToLoad.Count > 0)
                {
                    foreach (var key in WaterLevelDictionary.Keys)
                    {
                        if (!CellsToLoad.ContainsKey(key))
                        {
                            WaterLevel wl;
                            WaterLevelDictionary.TryRemove(key, out wl);
                        }
                    }
                }

                CellsToLoad.Clear();
            });
        }
    }
}
