/*
 * Decides which CM93 cells are shown and passes them to one layer provider per usage band, 1 to 6.
 * It hooks the presenter's PreRender event, and on every frame it clears all layers. In the
 * alternative projection mode it then rebuilds the auto-loaded list from the database when
 * AutoLoad is on, adds the auto, manual and overlay cells to their band providers, and refreshes
 * each band that received cells. Every frame ends by firing OnCellAutoloadComplete and ageing and
 * trimming the shared cache.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.Data.CM93.Data;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93CellManager
    {
        private static readonly int[] cm93Bands = { 1, 2, 3, 4, 5, 6 };

        /// <summary>
        /// Cell names that AddCell refuses to show.
        /// </summary>
        internal static HashSet<string> BANNED = new HashSet<string>();

        private readonly CM93Cache cache;

        private RenderingContext currentContext;

        private readonly GlobeController controller;

        private readonly S100_DatabaseManager s100_DatabaseManager;

        private readonly CellLoadDetails cellsLoadDetails = new CellLoadDetails();

        private bool autoLoad;

        private GBounds currentViewBounds;

        private double mapScale;

        public Dictionary<int, CM93LayerProvider> LayerProviders = new Dictionary<int, CM93LayerProvider>();

        public CM93CellManager(GlobeController controller, CM93Cache cache, S100_DatabaseManager s100_DatabaseManager, S52Options s52Options)
        {
            this.controller = controller;
            this.s100_DatabaseManager = s100_DatabaseManager;
            this.cache = cache;
            foreach (var b in cm93Bands)
            {
                LayerProviders[b] = new CM93LayerProvider((UsageBand)b, controller, cache, s52Options);
            }

            SetQueryPresenter(GlobeController.GlobePresenter);
        }

        public CM93Cache Cache => cache;

        public GlobeController GlobeController => controller;

        /// <summary>
        /// Turning auto-loading on clears the cache, every load list including the manual cells,
        /// and all layers; turning it off clears nothing.
        /// </summary>
        public bool AutoLoad
        {
            get
            {
                return autoLoad;
            }

            set
            {
                autoLoad = value;
                if (value)
                {
                    ClearAll();
                }
            }
        }


        

        public Action OnCellAutoloadComplete { get; set; }

        public void DoCellAutoloadComplete()
        {
            OnCellAutoloadComplete?.Invoke();
        }

        /// <summary>
        /// Returns world bounds until the first frame has supplied a rendering context.
        /// </summary>
        public GBounds ViewBounds
        {
            get
            {
                if (currentContext == null)
                {
                    return GBounds.World;
                }

                return new GBounds(currentContext.viewBounds.LeftLongitude, currentContext.viewBounds.BottomLatitude, currentContext.viewBounds.RightLongitude, currentContext.viewBounds.TopLatitude);
            }
        }

        /// <summary>
        /// Manual cells are kept only while AutoLoad is off.
        /// </summary>
        public void ClearAll()
        {
            Cache.Clear();
            CellLoadDetails.AutoLoadedCells.Clear();
            if (AutoLoad)
            {
                CellLoadDetails.ManualLoadedCells.Clear();
            }

            CellLoadDetails.ManualUpdateOverlays.Clear();
            ClearENC();
        }

        public void ClearENC()
        {
            foreach (var layer in LayerProviders.Values)
            {
                layer.ClearAll();
            }
        }

        /// <summary>
        /// Replaces any previous manual cell, so at most one is kept.
        /// </summary>
        public void AddManual(CM93CellInfo cell)
        {
            CellLoadDetails.ManualLoadedCells.Clear();
            CellLoadDetails.ManualLoadedCells.Add(cell);
        }

        /// <summary>
        /// Returns an empty set unless AutoLoad is on. Each S101 name is reduced to characters 3–4
        /// plus 7–12; for example, ABCDEFGHIJKLMN gives DEHIJKLM. Substring throws for names
        /// shorter than 13 characters.
        /// </summary>
        public HashSet<string> IsCoveredByS101(GBounds bounds, int usageBand)
        {
            var results = new HashSet<string>();

            if (AutoLoad)
            {
                foreach (var result in S100_DatabaseManager.FindS101ByBounds(bounds, usageBand))
                {
                    var s52Cname = result.CellName.Substring(3, 2) + result.CellName.Substring(7, 6);
                    results.Add(s52Cname);
                }
            }

            return results;
        }
        
        public void DisableLand()
        {
            foreach (var layer in LayerProviders.Values)
            {
                layer.DisableLandDisplay();
            }
        }

        /// <summary>
        /// Runs on every PreRender after currentContext has been set; the layers and the auto list
        /// are rebuilt from scratch on each frame.
        /// </summary>
        private void RefreshCells()
        {
            mapScale = currentContext.ViewScale;
            currentViewBounds = new GBounds(currentContext.viewBounds.LeftLongitude, currentContext.viewBounds.BottomLatitude, currentContext.viewBounds.RightLongitude, currentContext.viewBounds.TopLatitude);

            ClearENC();
            CellLoadDetails.AutoLoadedCells.Clear();

            // Outside this mode no cells are added, but the completion callback and cache cleaning
            // still run.
            if (currentContext.mode == RenderingContext.Mode.AltProjection)
            {
                if (AutoLoad)
                {
                    IEnumerable<S100_DatasetDiscovery> unfiltereds = S100_DatabaseManager.FindProductByBounds(ViewBounds, "CM93");
                    // The loading algorithm narrows the candidates by scale and view; results that
                    // are not CM93 are ignored.
                    foreach (var item in new S100_DataLoadingAlgorithm().SelectDataCoverages(unfiltereds, mapScale, currentViewBounds))
                    {
                        if (item is CM93DatasetDiscovery cm93Item)
                        {
                            var cell = new CM93CellInfo(cm93Item);
                            CellLoadDetails.AutoLoadedCells.Add(cell);
                        }
                    }
                }

                foreach (var cell in CellLoadDetails.AutoLoadedCells)
                {
                    AddCell(cell);
                }

                foreach (var cell in CellLoadDetails.ManualLoadedCells)
                {
                    AddCell(cell);
                }

                foreach (var cell in CellLoadDetails.ManualUpdateOverlays)
                {
                    AddCell(cell);
                }

                // Bands without cells are skipped.
                foreach (var cm93Band in cm93Bands)
                {
                    if (LayerProviders.TryGetValue(cm93Band, out var bandProvider) && (bandProvider.Cells.Count > 0))
                    {
                        bandProvider.PrepareRefresh(false, false);
                        bandProvider.RefreshCells(currentContext, AutoLoad);
                    }
                }

            }

            DoCellAutoloadComplete();
            cache.Clean();
        }

        private void SetQueryPresenter(ILayerQueryHost queryHost)
        {
            queryHost.PreRender += PrepareForRender;
        }

        /// <summary>
        /// Stores the frame's context before refreshing, because RefreshCells reads it.
        /// </summary>
        private void PrepareForRender(object sender, PreRenderEventArgs args)
        {
            currentContext = args.FrameContext;
            RefreshCells();
        }



        public S100_DatabaseManager S100_DatabaseManager => s100_DatabaseManager;

        public CellLoadDetails CellLoadDetails => cellsLoadDetails;

        public IGISView GISView => GlobeController.GlobePresenter;

        /// <summary>
        /// A cell is added only if its band has a provider, its name is not banned and the band
        /// does not already hold it, so a cell that appears in several lists is shown once.
        /// </summary>
        private void AddCell(CM93CellInfo cell)
        {
            int usageBand = (int)cell.UsageBand;
            if (LayerProviders.ContainsKey((int)cell.UsageBand) && !BANNED.Contains(cell.CellName) && !LayerProviders[usageBand].Cells.ContainsKey(cell.CellName))
            {
                cell.CellData = true;
                LayerProviders[usageBand].AddCell(cell);
            }
        }
    }
}
