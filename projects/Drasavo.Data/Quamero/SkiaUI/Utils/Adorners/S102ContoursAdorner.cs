/*
 * Draws the contour lines of each active S-102 cell over the globe view when the adorner is
 * enabled and ShowS102SafetyContour is on. For each cell, contours read by S102Service are
 * projected once with a Mercator projection into an SKPath cached by contour file path. Each frame
 * a copy of that path is transformed by the current view matrix and stroked with the shared pen.
 * After drawing, the cache keeps only the paths used in that frame and disposes the rest.
 */
using Drasavo.Data;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S102;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.S100;
using Quamero.SkiaUI.Utils.S100.S102;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public delegate List<List<GM_Point>> GetS102Contours();

    /// <summary>
    /// Renders S-102 safety contour lines as a line-only adorner.
    /// </summary>
    public class S102ContoursAdorner : AdornerBase
    {

        private readonly S100CellManager s100CellManager;
        /// <summary>
        /// Holds projected, untransformed paths keyed by contour file path. The entries are owned
        /// here and disposed when CleanCache drops them.
        /// </summary>
        private Dictionary<string, SKPath> pathCache = new Dictionary<string, SKPath>();

        public S102ContoursAdorner(IGISView gISView, S100CellManager s100CellManager) : base(gISView)
        {
            this.s100CellManager = s100CellManager;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the S-102 safety contour should be shown.
        /// </summary>
        public bool ShowS102SafetyContour { get; set; } = false;

        /// <summary>
        /// Renders the S-102 safety contour lines onto the SKCanvas.
        /// </summary>
        /// <param name="sKCanvas">The canvas to draw the S-102 safety contour on.</param>
        public override void Render(SKCanvas sKCanvas)
        {
            if (!this.IsEnabled || !this.ShowS102SafetyContour)
            {
                return;
            }

            // Keeps only active cells that are S102CellInfo instances, so the cast in Select never
            // yields null.
            var s102Cells = s100CellManager.S102LayerProvider.ActiveCells
                .Where(c => c is Quamero.Data.S102.S102CellInfo)
                .Select(c => c as Quamero.Data.S102.S102CellInfo)
                .ToList();

            if (s102Cells == null || s102Cells.Count == 0)
                return;

            // An exception while plotting is passed to ExceptionHandler instead of leaving Render.
            // CleanCache is then skipped for that frame.
            try
            {
                this.PlotS102SafetyContours(sKCanvas, s102Cells);
            }
            catch (Exception e)
            {
                new Drasavo.Data.General.ExceptionHandler(e);
            }
        }
        
        public void PlotS102SafetyContours(SKCanvas skCanvas, List<S102CellInfo> cells)
        {
            // The matrix maps the projected coordinates stored in the cached paths to canvas
            // pixels for the current full view, so cached geometry does not depend on the view.
            var canvasMatrix = MediaConverter.Matrix(base.GISView.Full);
            // The pen style SOLD-2 with the CSTLN brush from the shared pen provider is used for
            // every contour.
            var penStyle = AdornerHelper.PenProvider.Invoke("SOLD-2", S52Brush.CSTLN);

            // Collects the cache keys drawn in this frame, and CleanCache keeps exactly these.
            var currentPaths = new List<string>();
            for (int e = 0; e < cells.Count; e++)
            {
                var cellInfo = cells[e];
                var cellMeta = new S102ImageMeta(cellInfo.BasePath, S102ArtefactType.S102Contour, false, false);

                // WLA and the timestamp are set before FilePath is read as the cache key.
                if (s100CellManager.HaveTimestamp)
                {
                    cellMeta.IsWLA = true;
                    cellMeta.Timestamp = s100CellManager.Timestamp;
                }

                if (!pathCache.TryGetValue(cellMeta.FilePath, out var path))
                {
                    path = BuildPath(cellMeta);
                    // A cell whose contours fail to load is neither drawn nor cached, so it is
                    // tried again on the next render.
                    if (path == null)
                        continue;

                    pathCache[cellMeta.FilePath] = path;
                }

                currentPaths.Add(cellMeta.FilePath);
                // A copy is transformed so that the cached path stays in projected units and can
                // be reused after the view changes. The copy is disposed after drawing.
                using (var renderPath = new SKPath(path))
                {
                    renderPath.Transform(ref canvasMatrix);
                    skCanvas.DrawPath(renderPath, penStyle);
                }
            }

            CleanCache(currentPaths);
        }



        /// <summary>
        /// Returns one path holding all contours of the file in projected coordinates, or null
        /// after reporting the error if reading or building fails.
        /// </summary>
        private SKPath BuildPath(S102ImageMeta cellMeta)
        {
            try
            {
                var contours = S102Service.ReadContours(cellMeta.FilePath);
                var pathLocal = new SKPath();
                var projection = new MercatorProjection();

                for (int contourNo = 0; contourNo < contours.Count; contourNo++)
                {
                    var segList = contours[contourNo];
                    // A contour with fewer than two points cannot form a line and is dropped.
                    if (segList.Count < 2)
                        continue;

                    // Create and close contour
                    var first = projection.Project(segList[0].GPoint);
                    pathLocal.MoveTo((float)first.x, (float)first.y);
                    var last = first;

                    for (int idx = 1; idx < segList.Count; idx++)
                    {
                        last = projection.Project(segList[idx].GPoint);
                        pathLocal.LineTo((float)last.x, (float)last.y);
                    }

                    // A contour whose last point lies within 2.0 projected units of its first is
                    // closed as a ring. For example, endpoints 1.5 apart are closed, while
                    // endpoints 3 apart stay open.
                    if (last.DistanceTo(first) < 2.0)
                        pathLocal.Close();
                }

                return pathLocal;
            }
            catch (Exception e)
            {
                new Drasavo.Data.General.ExceptionHandler(e, "Error building S-102 contour path");
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the cache from only the keys drawn this frame, then disposes every old path
        /// that was not carried over. Each key must already be in pathCache, which
        /// PlotS102SafetyContours ensures, and a duplicate key just rewrites the same entry.
        /// </summary>
        private void CleanCache(List<string> currentCells)
        {
            var newCache = new Dictionary<string, SKPath>();
            var oldCache = pathCache;
            for (var i = 0; i < currentCells.Count; i++)
            {
                var filePath = currentCells[i];
                newCache[filePath] = pathCache[filePath];
            }

            pathCache = newCache;

            // Dispose if the SKPath entries are now out of the cache
            foreach (var kvp in oldCache)
            {
                if (!newCache.ContainsKey(kvp.Key))
                    kvp.Value.Dispose();
            }
        }

    }

}
