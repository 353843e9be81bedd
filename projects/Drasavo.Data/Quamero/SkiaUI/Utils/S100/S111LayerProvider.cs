/*
 * Displays surface current readings from S-111 cells as symbols on a dedicated globe layer.
 * RefreshCells picks the auto-load or manual-load cell list and resets the layer. For each cell it
 * either draws readings from a grid already decoded into SurfaceCurrentDictionary or queues the
 * cell for decoding. ProcessCompileQueueAsync drains the compile queue on a background task,
 * decodes grids into that shared dictionary and evicts grids not listed in CellsToLoad, so a newly
 * decoded grid is drawn only on a later RefreshCells. DisplayReadings thins the readings by map
 * scale and hands each kept one to an S111SymbolPresenter.
 */
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S100.S111;
using Quamero.Data.S101;
using Quamero.Data.S111;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.IO.NMEA;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using System.Windows;

namespace Quamero.SkiaUI.Utils.S100
{
    /// <summary>
    /// S111LayerProvider.
    /// </summary>
    public class S111LayerProvider : S100LayerProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="S111LayerProvider"/> class.
        /// </summary>
        public S111LayerProvider(S100CellManager s100CellManager) : base(s100CellManager)
        {
            // Keyed by cell BaseFileName; the background task in ProcessCompileQueueAsync writes
            // and removes entries while the refresh path reads them, so access must tolerate
            // concurrency.
            this.SurfaceCurrentDictionary = new ConcurrentDictionary<string, SurfaceCurrentGrid>();
        }

        /// <inheritdoc/>
        public override void AddLayers()
        {
            // The layer is created only on the first call, so repeated calls do not register a
            // second layer in Layers or on the globe.
            if (s100Layer == null)
            {
                s100Layer = new Layer(nameof(S111Layer));
                s100Layer.ViewScaleMax = 0;
                s100Layer.ViewScaleMin = 0;
                s100Layer.CullPolygons = false;
                Layers.Add(s100Layer);
                GlobeController.TheGlobe.AddLayer(s100Layer);
            }
        }

        /// <summary>
        /// Refreshes the cells displayed.
        /// </summary>
        public virtual void RefreshCells(GBounds bounds, bool autoLoading = true)
        {
            // Only one of the two lists is used per refresh and the other is emptied below, so
            // switching AutoLoad discards the cells gathered for the previous mode.
            var cells = this.AutoLoad ? this.AutoLoadCells : this.ManualLoadCells;
            // Clearing the layer first means only readings added during this refresh remain on
            // screen.
            this.S111Layer.Reset();
            if (AutoLoad)
            {
                this.ManualLoadCells.Clear();
            }
            else
            {
                this.AutoLoadCells.Clear();
            }

            foreach (var cell in cells)
            {
                SurfaceCurrentGrid surfaceCurrent;
                // A cached grid is drawn at once; an uncached cell is queued and appears only on a
                // later refresh, after the background decode has stored its grid.
                if (this.SurfaceCurrentDictionary.TryGetValue(cell.BaseFileName, out surfaceCurrent))
                {
                    this.DisplayReadings(surfaceCurrent);
                }
                else
                {
                    this.TryQueueCell(cell);
                }

                // Called once per cell, so refreshing several cells starts several background
                // tasks; they share the queue through TryDequeue, so each queued cell is taken by
                // only one task.
                this.ProcessCompileQueueAsync();
            }
        }

        /// <summary>
        /// Gets or sets the dictionary of surface current dictionary keyed filename.
        /// </summary>
        public ConcurrentDictionary<string, SurfaceCurrentGrid> SurfaceCurrentDictionary { get; set; }

        /// <summary>
        /// Gets the S111Layer.
        /// </summary>
        public Layer S111Layer => s100Layer;

        /// <inheritdoc/>
        public override void ProcessCompileQueueAsync()
        {
            // Work runs on a thread-pool task, so the method returns before any decoding finishes.
            Task.Run(() =>
            {
                while (this.CompileQueue.Count > 0)
                {
                    if (this.CompileQueue.TryDequeue(out S100CellInfo cell))
                    {
                        // Only S111CellInfo items are decoded; other dequeued items are dropped.
                        if (cell is S111CellInfo s111Cell)
                        {
                            // Skips decoding when another task or an earlier run has already
                            // stored this file's grid.
                            if (!this.SurfaceCurrentDictionary.ContainsKey(cell.BaseFileName))
                            {
                                var surfaceCurrent = S111Decoder.LoadFromFile(cell.BaseFileName);
                                this.SurfaceCurrentDictionary[cell.BaseFileName] = surfaceCurrent;
                            }
                        }
                    }
                }

                // An empty CellsToLoad skips eviction, so all cached grids survive; otherwise
                // every cached grid whose key is absent from CellsToLoad is removed.
                if (this.CellsToLoad.Count > 0)
                {
                    // remove any cells not in the list to load
                    var keys = this.SurfaceCurrentDictionary.Keys;

                    // Keys on a ConcurrentDictionary is a snapshot, so the TryRemove calls inside
                    // the loop do not disturb the enumeration.
                    foreach (var key in keys)
                    {
                        if (!CellsToLoad.ContainsKey(key))
                        {
                            this.SurfaceCurrentDictionary.TryRemove(key, out SurfaceCurrentGrid cell);
                        }
                    }
                }

                // CellsToLoad is cleared after each run, so its contents govern a single eviction
                // pass.
                this.CellsToLoad.Clear();
            });
        }

        void DisplayReadings(SurfaceCurrentGrid surfaceCurrent)
        {
            // Readings are taken for the cell manager's current Timestamp; a null list draws
            // nothing.
            var readingList = surfaceCurrent.GetReadings(this.S100CellManager.Timestamp);
            if (readingList != null)
            {
                var symbolPresenter = new S111SymbolPresenter(this.SkiaHelper);
                int count = 0;
                // A cull value N keeps every Nth valid reading: with N = 4, valid readings 4, 8,
                // 12 and so on are drawn and the rest are skipped.
                var cull = this.GetCullValue();
                foreach (var reading in readingList)
                {
                    var bounds = this.GlobeController.GlobePresenter.RenderingContext.viewBounds;
               
                    // A reading counts only when its speed is not NaN and both speed and direction
                    // lie strictly above the grid's FillValue; rejected readings do not advance
                    // the counter.
                    if (!float.IsNaN(reading.surfaceCurrentSpeed) && reading.surfaceCurrentDirection > surfaceCurrent.FillValue &&  reading.surfaceCurrentSpeed > surfaceCurrent.FillValue
                        && reading.surfaceCurrentDirection != surfaceCurrent.FillValue && reading.surfaceCurrentSpeed != surfaceCurrent.FillValue)
                    {
                        count++;
                        if (count == cull)
                        {
                            bounds.Contains(reading.GeogPosition.Latitude, reading.GeogPosition.Longitude);
                            

                            // Each kept reading becomes its own one-point collection with the
                            // reading as DataContext, which S111SymbolPresenter needs to colour,
                            // rotate and label the symbol.
                            var point = new TextPoint(reading.GeogPosition.Point);
                            point.DataContext = reading;
                            var points = new PointCollection("TidalData", 1);
                            points[0] = point;
                            points.Presenter = symbolPresenter;
                            points.DataContext = reading;
                            this.S111Layer.AddPoints(points);
                            // Resetting after each draw restarts the count toward the next Nth
                            // reading.
                            count = 0;
                        }
                    }
                }
            }
        }

        void DisplayReadingsPortrayal(SurfaceCurrentGrid surfaceCurrentGrid)
        {
            // Builds an S100 dataset from the grid, writes it as XML, runs the XSL portrayal rules
            // over it and decodes the resulting drawing instructions.
            S111DataSet dataSet = new S111DataSet(surfaceCurrentGrid, 1);

            try
            {
                string drawingIsntructionsLocation = string.Empty;
                string dataSetLocation = string.Empty;

                var xmlDoc = dataSet.CreateXMLDoc();
                // The dataset XML goes to S100\S-111 under the working folder and the drawing
                // instructions go to its PortrayalCache subfolder, which is created on demand;
                // both file names are fixed, so each call overwrites the previous files.
                string xmlFolder = S100DatabaseManager.WorkingFolder + "\\S100\\S-111";
                string portrayalCacheFolder = Path.Combine(xmlFolder, "PortrayalCache");
                if (!Directory.Exists(portrayalCacheFolder))
                {
                    Directory.CreateDirectory(portrayalCacheFolder);
                }

                string productCode = "S-111";

                drawingIsntructionsLocation = Path.Combine(portrayalCacheFolder, productCode + "_" + "DrawingInstructions" + ".xml");
                dataSetLocation = Path.Combine(xmlFolder, productCode + "_" + "DataSet" + ".xml");
                xmlDoc.Save(dataSetLocation);

                S100XSLRulesProcessor.RunTransformation(xmlFolder, drawingIsntructionsLocation, dataSetLocation);
                var drawingInstructions = new S100_DrawingInstructionsDataSetDecoder().Decode(drawingIsntructionsLocation);
            }
            catch (Exception error)
            {
                // Any failure while writing, transforming or decoding is passed to
                // ExceptionHandler instead of propagating.
                new ExceptionHandler(error);
            }

            var presenter = new S100Presenter(this.SkiaHelper, this.GlobeController.GlobePresenter);
        }

        private int GetCullValue()
        {
            // Up to a scale of 50000 every reading is drawn, up to 125000 every 4th, and beyond
            // that every 8th; for example, a MapScale of 100000 returns 4.
            if (this.GlobeController.GlobePresenter.MapScale <= 50000)
            {
                return 1;
            }

            if (this.GlobeController.GlobePresenter.MapScale <= 125000)
            {
                return 4;
            }

            if (this.GlobeController.GlobePresenter.MapScale > 125000)
            {
                return 8;
            }

            return 8;
        }
    }
}
