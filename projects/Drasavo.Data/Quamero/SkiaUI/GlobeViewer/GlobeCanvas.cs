/*
 * Draws globe layers and adorners onto a SkiaSharp surface, one Render call per frame, and keeps a
 * cached background so later frames can redraw only the overlays. Render drains the presenter's
 * per-layer queues in ascending key order and draws each item according to its type, optionally
 * through a centred perspective matrix. PaintState drives a small cycle. When the state is
 * RefreshByLayersComplete and the queues are empty, it becomes SaveToBackground; there a snapshot
 * without adorners and a full snapshot with adorners are taken, and the state moves to
 * ReadyForOverlay. In ReadyForOverlay, frames restore the saved image, shifted to the current
 * top-left and scaled when panning or stretching, and UpdateAdorners requests a cheap adorner
 * redraw from the snapshot without adorners.
 */
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using Drasavo.Data.Utils;
using Quamero.SkiaUI.S101ENCProvider;
using Drasavo.Data.General;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class GlobeCanvas : IGlobeCanvas
    {
        #region constructors
        /// <summary>
        /// Sets the shared static GlobeData.Version to 1 on every construction, so each new canvas
        /// resets it for all users of GlobeData, and starts with a fresh ResourceCache.
        /// </summary>
        public GlobeCanvas()
        {
            Quamero.GlobeViewer.GlobeView.GlobeData.Version = 1;
            ResourceCache = new ResourceCache();
        }
        #endregion

        #region public members
        public GlobePresenter GlobePresenter { get; set; }

        public IResourceCache ResourceCache { get; set; }


        public int LastLayerToRender { get; set; } = -1;
        /// <summary>
        /// -1 means no layer; ResetSaveToBackGround sets it back to -1 after each background save.
        /// </summary>
        public int LastLayerRendered { get; set; } = -1;

        public bool RenderOverlayOnly { get; set; }

        /// <summary>
        /// Tells the renderer not to save the background but render into the representative screen surface. (Relates to zoom gesture);
        /// </summary>
        public bool IsZoomPinching { get; set; }

        /// <summary>
        /// Tells the renderer not to render raster images.
        /// </summary>
        public bool UseVectorRenderingOnly { get; set; }

        /// <summary>
        /// Gets the state of the canvas bitmap.
        /// </summary>
        public CanvasPaintState PaintState { get; private set; }

        public bool UsePerspectiveView { get; set; }

        /// <summary>
        /// Changes the state.
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="toState"></param>
        /// <returns></returns>
        public bool ChangeState(CanvasPaintState fromState, CanvasPaintState toState)
        {
            {
                // Moves to toState only when the current state equals fromState, and returns
                // whether it did. A step that expects, say, SaveToBackground therefore does
                // nothing if another path already moved on. There is no lock, so the check and the
                // set are separate steps.
                if (PaintState == fromState)
                {
                    PaintState = toState;
                    return true;
                }
                else
                    return false;
            }
        }
        public bool UseRenderLoop { get; set; }
        public bool S57Found { get; set; }
        public bool S101Found { get; set; }
        /// <summary>
        /// Mean of the items-per-millisecond rates recorded at each background save, divided by the
        /// number of cycles that did rendering work.
        /// </summary>
        public double MeanRenderRate => meanRenderRatePerCylce;
        #endregion

        #region render method
        /// <summary>
        /// Allocates a new surface for imageInfo and renders into it; the inner Render finishes
        /// synchronously, so its task needs no awaiting. Ownership of the surface passes to the
        /// caller.
        /// </summary>
        public SKSurface Render(SKImageInfo imageInfo)
        {
            SKSurface surface = SKSurface.Create(imageInfo);
            Render(surface, imageInfo);
            return surface;
        }
        /// <summary>
        /// Running total of queued items counted at background saves; it is reset to 0 rather than
        /// allowed to overflow int.
        /// </summary>
        public int totalRenderCount;
        /// <summary>
        /// Snapshot of the surface taken after layers are drawn but before adorners, so adorners
        /// can be redrawn over it without re-rendering layers.
        /// </summary>
        private SKImage background_ENC_Only_Image;

        /// <summary>
        /// Processes the rendering loop.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="imageInfo"></param>
        /// <returns></returns>
        public Task<bool> Render(SKSurface surface, SKImageInfo imageInfo)
        {
            // Counts every call and wraps to 0 at long.MaxValue.
            totalRenderCycleCount++;
            if (totalRenderCycleCount == long.MaxValue)
            {
                totalRenderCycleCount = 0;
            }
            Stopwatch wallClock = new Stopwatch();
            wallClock.Start();

            SKMatrix perspMatrix = SKMatrix.CreateIdentity();
            // Only the y term of the homogeneous row is set, so after centring w = 1 - 0.002·(y -
            // cy): rows above the centre shrink and rows below it grow.
            perspMatrix.Persp1 = -0.002f; // tweak as desired

            float cx = (float)imageInfo.Width / 2f;
            float cy = (float)imageInfo.Height / 2f;

            // Center projection
            SKMatrix toCenter = SKMatrix.CreateTranslation(-cx, -cy);
            // PostConcat applies the left matrix first, so the composite moves the centre to the
            // origin, applies perspective, then moves back; the centre row (y = cy) keeps scale 1.
            toCenter = toCenter.PostConcat(perspMatrix);
            toCenter = toCenter.PostConcat(SKMatrix.CreateTranslation(cx, cy));




            // Becomes true only when queued items existed during this call; it is the task result.
            bool renderingWork = false;
            if (surface != null && surface.Canvas != null && Renderings != null)
            {
                try
                {
                    // Layers are drawn only in vector-only mode or after a threaded render. Other
                    // modes, such as panning, only restore the cached background through
                    // ProcessCanvasOverlays.
                    if (UseVectorRenderingOnly || GlobePresenter.LastRender == RenderingContext.Mode.Threaded)
                    {

                        // --- computation of the background bitmap
                        int renderCount = 0;
                        // The rendering branch runs whenever at least one item is waiting.
                        if (ToRenderCount > 0)
                        {
                            // New layer content invalidates adorner output, so every adorner is
                            // flagged before drawing.
                            SignalRefreshAdorners();
                            renderCycleWorkDoneCount++;
                            // On wrap the rate totals are reset too, so MeanRenderRate never mixes
                            // old totals with a restarted divisor.
                            if (renderCycleWorkDoneCount == long.MaxValue)
                            {
                                renderCycleWorkDoneCount = 0;
                                rendRate = 0;
                                meanRenderRateTotal = 0;
                            }

                            // Does nothing unless the static saveLayerImages flag is set.
                            DeleteLayerImages();
                            // Keys are layer numbers, and ascending order paints lower keys first
                            // so higher keys end up on top. The list is a snapshot, so layers
                            // added during the loop wait for the next call.
                            var orderedKeys= Renderings.Keys.OrderBy(x => x).ToList();
                            SKCanvas surfaceCanvas = surface.Canvas;
                            foreach (var key in orderedKeys)
                            {
                                // The limit only counts when GlobePresenter.UseThreadedRefresh is
                                // true; otherwise renderCount stays 0 and every queue is drained
                                // in this call. With it, up to cycleRenderLimit + 1 items are
                                // drawn, because the test allows equality before incrementing.
                                if (renderCount > cycleRenderLimit)
                                    break;
                                if (Renderings.TryGetValue(key, out ConcurrentQueue<ISkiaRendering> renderQueue))
                                {
                                    Stopwatch layerWatch = new Stopwatch();
                                    var queCount = renderQueue.Count;
                                    // Adds the queue length seen before dequeuing, so items held
                                    // back by the limit are still counted; this total feeds
                                    // rendRate at the next save.
                                    renderCyleCount += queCount;

                                    layerWatch.Start();
                                    while (renderQueue.Count > 0 && renderCount <= cycleRenderLimit)
                                    {
                                        if( renderQueue.TryDequeue(out ISkiaRendering rendering))
                                        {

                                            {
                                                if (GlobePresenter.UseThreadedRefresh)
                                                    renderCount++;
                                            }
                                            if (rendering != null)
                                            {
                                                // Presenter transforms are applied just before
                                                // drawing so each item is placed for the current
                                                // view.
                                                rendering.ApplyTransform(GlobePresenter.Transforms);
                                                try
                                                {
                                                    if (rendering is ScalableRendering scalableRendering)
                                                    {
                                                        if (UsePerspectiveView)
                                                        {
                                                            // Save and Restore keep the perspective matrix to
                                                            // this one item, so later items draw without it.
                                                            surfaceCanvas.Save();
                                                            surfaceCanvas.Concat(ref toCenter);      // apply perspective
                                                            scalableRendering.Render(surfaceCanvas);  // normal rendering
                                                            surfaceCanvas.Restore();
                                                        }
                                                        else
                                                        {
                                                            scalableRendering.Render(surfaceCanvas);
                                                        }

                                                        // Draws the selection rectangle after the item
                                                        // itself so it sits on top.
                                                        DoHighlight(surfaceCanvas, scalableRendering);

                                                    }
                                                    else if (rendering is S57SymbolRendering)
                                                        ((S57SymbolRendering)rendering).Render(surfaceCanvas);
                                                    else if (rendering is SKBitmapRendering bitmapRendering)
                                                        bitmapRendering.Render(surfaceCanvas);
                                                    else if (rendering is TextRendering)
                                                        ((TextRendering)rendering).Render(surfaceCanvas);
                                                    else if (rendering is ISkiaRendering rendering1)
                                                    {
                                                        // Items with their own pixel position are not drawn
                                                        // through the perspective matrix. Instead their
                                                        // anchor point is projected and they are scaled
                                                        // around it, so their shape is not skewed.
                                                        if (UsePerspectiveView)
                                                        {
                                                            if (rendering1 is ISkiaRenderingWithPosition rendering2)
                                                            {
                                                                PerspectiveProjectionResult result = MapPointToPerspective(toCenter, rendering2.PixelPoint);
                                                                // Overwrites the item's stored PixelPoint with the
                                                                // projected point.
                                                                rendering2.PixelPoint = result.Position;
                                                                surfaceCanvas.Save();
                                                                // Scales by 1/w around the projected point, for
                                                                // example about 0.71 for an item 200 px above the
                                                                // centre.
                                                                SKMatrix scaleMat = SKMatrix.CreateScale(result.Scale, result.Scale, result.Position.X, result.Position.Y);
                                                                surfaceCanvas.Concat(ref scaleMat);
                                                                ((ISkiaRendering)rendering2).Render(surfaceCanvas);
                                                                surfaceCanvas.Restore();

                                                            }
                                                            else
                                                            {
                                                                rendering1.Render(surfaceCanvas);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            rendering1.Render(surfaceCanvas);
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }


                                        }
                                    }
                                    layerWatch.Stop();
                                }
                            }
                            renderingWork = true;

                        }

                        // Once the state is RefreshByLayersComplete and the queues are empty, the
                        // next branch takes the snapshots in this same call.
                        if (PaintState == CanvasPaintState.RefreshByLayersComplete && ToRenderCount == 0)
                        {
                            ChangeState(CanvasPaintState.RefreshByLayersComplete, CanvasPaintState.SaveToBackground);
                        }

                        // --- Take a snapshot when rendering is done
                        if (PaintState == CanvasPaintState.SaveToBackground)
                        {
                            // Taken before RenderAdorners, so this image holds layers only.
                            TakeENCSnapShot(surface);
                              wallClock.Stop();
                              // The rate is items per millisecond of this call's wall time; for
                              // example, 5000 items in 50 ms gives 100. A 0 ms call keeps the
                              // previous rate. renderCyleCount accumulates over all calls since
                              // the last save, while the clock covers only this call.
                              if (wallClock.ElapsedMilliseconds > 0)
                                 rendRate = renderCyleCount / (double)wallClock.ElapsedMilliseconds;

                              if (rendTime + wallClock.ElapsedMilliseconds > double.MaxValue)
                                 rendTime = 0;
                              else
                                 rendTime += wallClock.ElapsedMilliseconds;

                              // The sum is done in long, so an int overflow is detected and the
                              // total reset to 0 instead of wrapping negative.
                              if ((long)totalRenderCount + renderCyleCount > int.MaxValue)
                                 totalRenderCount = 0;
                              else
                                 totalRenderCount += renderCyleCount;

                            meanRenderRateTotal += rendRate;
                            // renderCycleWorkDoneCount counts calls that found queued items, so
                            // this is the sum of save-time rates divided by that count.
                            meanRenderRatePerCylce = meanRenderRateTotal / renderCycleWorkDoneCount;

                            // Adorners are drawn onto the surface before SaveBackgroundImage, so
                            // the saved background includes them.
                            RenderAdorners(surface);

                            #region snap it
                            // Also moves the state to ReadyForOverlay.
                            SaveBackgroundImage(surface);
                            #endregion
                        }
                        // Update only adorners image.
                        else if (PaintState == CanvasPaintState.ReadyForOverlay)
                        {
                            // Runs first so that, if an adorner update was requested, the
                            // background is rebuilt before ProcessCanvasOverlays restores it.
                            UpdateAdornersOnly(surface);
                            ProcessCanvasOverlays(surface);
                        }


                    }
                    else
                    {
                        ProcessCanvasOverlays(surface);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the whole pass go to ExceptionHandler, and the call still
                    // returns a completed task.
                    new ExceptionHandler(ex);
                }
            }
            // All work is done synchronously, so the task is already completed when returned.
            return
                Task.FromResult(renderingWork);
        }

        /// <summary>
        /// Applies the full 3x3 matrix to one point by hand and returns the projected position with
        /// 1/w as a local scale. With toCenter and a height of 600 (cy = 300): at y = 300, w = 1
        /// and the point is unchanged; at y = 100, w = 1.4 and the scale is about 0.714; at y =
        /// 500, w = 0.6 and the scale is about 1.67. A point at x = cx keeps its x.
        /// </summary>
        private PerspectiveProjectionResult MapPointToPerspective(SKMatrix m, SKPoint point)
        {
            // Apply affine first (rotation, scale, translation)
            float x = point.X;
            float y = point.Y;

            // Manual apply: x' = m.ScaleX*x + m.SkewX*y + m.TransX, etc.
            float X = m.ScaleX * x + m.SkewX * y + m.TransX;
            float Y = m.SkewY * x + m.ScaleY * y + m.TransY;

            // Homogeneous scale
            float w = m.Persp0 * x + m.Persp1 * y + m.Persp2;
            // With toCenter, w reaches zero 500 px below the centre. There the point and scale 1
            // are returned without dividing, and only a zero or subnormal w takes this path.
            if (Math.Abs(w) < float.Epsilon)
                return new PerspectiveProjectionResult
                {
                    Position = new SKPoint(X, Y),
                    Scale = 1.0f
                };

            float invW = 1.0f / w;
            float X2 = X / w;
            float Y2 = Y / w;

            return new PerspectiveProjectionResult
            {
                Position = new SKPoint(X2, Y2),
                Scale = invW
            };
        }

        /// <summary>
        /// Flags every non-null adorner; an exception from one adorner's setter is ignored so the
        /// rest are still flagged.
        /// </summary>
        private void SignalRefreshAdorners()
        {
            if (Adorners != null)
            {
                foreach (var item in Adorners)
                {
                    if (item != null)
                    {
                        try
                        {
                            item.RefreshRequired = true;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws every non-null adorner except IAnimatedAdorner ones, which are kept out of the
        /// saved background. After drawing, RefreshRequired is cleared except on
        /// IsMonitoringAdorner items, which stay flagged. A failing adorner is skipped.
        /// </summary>
        private void RenderAdorners(SKSurface surface)
        {
            if (Adorners != null)
            {
                foreach (var item in Adorners)
                {
                    if (item != null)
                    {
                        try
                        {
                            if (!(item is IAnimatedAdorner))
                            {
                                item.Render(surface.Canvas);
                                if (!(item is IsMonitoringAdorner))
                                {
                                    item.RefreshRequired = false;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a request from UpdateAdorners by drawing the layers-only snapshot back and
        /// drawing the adorners on top. It then forces the state through SaveToBackground, so
        /// SaveBackgroundImage stores the result and returns the state to ReadyForOverlay. The
        /// request flag is cleared whether or not it was set.
        /// </summary>
        private void UpdateAdornersOnly(SKSurface surface)
        {
            if (updateAdorners)
            {
                surface.Canvas.DrawImage(background_ENC_Only_Image, new SKPoint(0, 0));
                RenderAdorners(surface);
                ChangeState(CanvasPaintState.ReadyForOverlay, CanvasPaintState.SaveToBackground);
                SaveBackgroundImage(surface);
            }
            updateAdorners = false;

        }

        /// <summary>
        /// Only sets a flag; the redraw happens in the next Render call while the state is
        /// ReadyForOverlay.
        /// </summary>
        public void UpdateAdorners()
        {
            updateAdorners = true;
        }

        /// <summary>
        /// Does nothing outside ReadyForOverlay. If no background exists, the surface is cleared
        /// and every non-null adorner is drawn directly, animated ones included, since
        /// RenderAdorners is not used here.
        /// </summary>
        private void ProcessCanvasOverlays(SKSurface surface)
        {
            if (PaintState == CanvasPaintState.ReadyForOverlay)
            {
                if (!RestoreBackGroundImage(surface))
                {
                    // No backround image exists
                    // But we can still render the overlays
                    surface.Canvas.Clear(SKColors.Transparent);
                    foreach (var item in Adorners)
                    {
                        if (item != null)
                            item.Render(surface.Canvas);
                    }
                }
            }
        }

        /// <summary>
        /// Only selected Polygon or Line shapes are highlighted. The top-left and bottom-right
        /// corners of their geographic bounds are converted to pixels, and the rectangle between
        /// them is drawn. Other shape kinds, or data contexts that are not ISelectable, draw
        /// nothing. Exceptions here are caught by the per-item catch in Render.
        /// </summary>
        private void DoHighlight(SKCanvas canvas, ScalableRendering scalableRendering)
        {
            var drv = scalableRendering.DrawingVisual;
            var selectable = drv.Shape.DataContext as ISelectable;
            if (selectable != null)
                if (selectable.IsSelected)
                {
                    if (drv.Shape is GlobeData.Polygon)
                    {
                        var poly = (GlobeData.Polygon)drv.Shape;
                        Vector2 tl = GlobePresenter.GetPixelPoint(
                            new GPoint(poly.Bounds.LeftLongitude, poly.Bounds.TopLatitude));
                        Vector2 br = GlobePresenter.GetPixelPoint(
                            new GPoint(poly.Bounds.RightLongitude, poly.Bounds.BottomLatitude));
                        var sTl = new SKPoint(tl.X, tl.Y);
                        var sBr = new SKPoint(br.X, br.Y);
                        var rect = new SKRect(sTl.X, sTl.Y, sBr.X, sBr.Y);
                        RectHighlighter.Draw(canvas, rect);
                    }

                    if (drv.Shape is GlobeData.Line)
                    {
                        var line = (GlobeData.Line) drv.Shape;
                        Vector2 tl = GlobePresenter.GetPixelPoint(
                            new GPoint(line.Bounds.LeftLongitude, line.Bounds.TopLatitude));
                        Vector2 br = GlobePresenter.GetPixelPoint(
                            new GPoint(line.Bounds.RightLongitude, line.Bounds.BottomLatitude));
                        var sTl = new SKPoint(tl.X, tl.Y);
                        var sBr = new SKPoint(br.X, br.Y);
                        var rect = new SKRect(sTl.X, sTl.Y, sBr.X, sBr.Y);
                        RectHighlighter.Draw(canvas, rect);
                    }
                }
        }

        /// <summary>
        /// Renders a full frame at the presenter's view size into a new surface and returns its
        /// image; the size is truncated to int.
        /// </summary>
        public SKImage TakeSnapShot()
        {
            int width = (int)this.GlobePresenter.ViewWidth;
            int height = (int)this.GlobePresenter.ViewHeight;
            var fastInfo = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            SKSurface surface = this.Render(fastInfo);
            return surface.Snapshot();
        }

        /// <summary>
        /// backgroundImage and tempTopLeft are saved together: the image, and the geographic
        /// top-left of the view when it was taken.
        /// </summary>
        private SKImage backgroundImage;
        private Drasavo.IO.Spatial.GPoint tempTopLeft;
        /// <summary>
        /// Converting the saved top-left to pixels under the current view gives the offset for
        /// drawing the old image, so after a 40 px pan to the right the image is drawn 40 px to the
        /// right. In Panning or Stretched mode it is also scaled by ScaleChange about ScaleOrigin.
        /// Returns true only when the image was drawn; with no image the surface is just cleared,
        /// and any exception returns false.
        /// </summary>
        public bool RestoreBackGroundImage(SKSurface surface)
        {
            try
            {
                if (backgroundImage != null)
                {
                    surface.Canvas.Save();
                    surface.Canvas.Clear(SKColors.Transparent);
                    Vector2 pixPoint = GlobePresenter.GetPixelPoint(tempTopLeft);
                    surface.Canvas.Translate(new SKPoint(pixPoint.X, pixPoint.Y));
                    if (GlobePresenter.LastRender == RenderingContext.Mode.Panning || GlobePresenter.LastRender == RenderingContext.Mode.Stretched)
                    {
                        var scale = GlobePresenter.ScaleChange;
                        Vector2 pivot = GlobePresenter.ScaleOrigin;
                        surface.Canvas.Scale(scale, scale, pivot.X, pivot.Y);

                    }
                    surface.Canvas.DrawImage(backgroundImage, new SKPoint(0, 0));
                    surface.Canvas.Restore();
                    return true;
                }
                else
                {
                    surface.Canvas.Clear(SKColors.Transparent);
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Acts only in SaveToBackground. The snapshot is stored unless vector-only rendering is on
        /// without the render loop, and the previous image is disposed first. Either way, the state
        /// then moves to ReadyForOverlay.
        /// </summary>
        public void SaveBackgroundImage(SKSurface surface)
        {
            if (PaintState == CanvasPaintState.SaveToBackground)
            {
                if (!UseVectorRenderingOnly || UseRenderLoop)
                {
                    if (backgroundImage != null)
                        backgroundImage.Dispose();
                    backgroundImage = surface.Snapshot();
                    tempTopLeft = this.GlobePresenter.TopLeft;

                }
                ResetSaveToBackGround();
            }
        }

        /// <summary>
        /// Replaces the layers-only snapshot and disposes the previous one.
        /// </summary>
        private void TakeENCSnapShot(SKSurface surface)
        {
            if (background_ENC_Only_Image != null)
                background_ENC_Only_Image.Dispose();
            background_ENC_Only_Image = surface.Snapshot();
        }


        /// <summary>
        /// Resets the per-save counters only when the transition actually happens.
        /// </summary>
        private void ResetSaveToBackGround()
        {
            if (ChangeState(CanvasPaintState.SaveToBackground, CanvasPaintState.ReadyForOverlay))
            {
                LastLayerRendered = -1;
                renderCyleCount=0;
            }
        }

        /// <summary>
        /// Queue items counted since the last background save; feeds rendRate.
        /// </summary>
        private int renderCyleCount;

        /// <summary>
        /// Creates a 256x256 surface on a new OpenGL GRContext, independent of the canvas state.
        /// </summary>
        public static SKSurface CreateSurface()
        {
            var info = new SKImageInfo(256, 256);
            return SKSurface.Create(GRContext.CreateGl(), false, info);
        }

        /// <summary>
        /// Sums the queue lengths at the moment of reading; producers can add items concurrently,
        /// so the value can change right after.
        /// </summary>
        public int ToRenderCount
        {
            get
            {
                int count = 0;
                foreach (ConcurrentQueue<ISkiaRendering> que in Renderings.Values)
                {
                    count += que.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// The queues belong to the presenter; their keys are layer numbers, which Render reads in
        /// ascending order.
        /// </summary>
        public ConcurrentDictionary<int, ConcurrentQueue<ISkiaRendering>> Renderings => GlobePresenter.FrameRenderings;

        private readonly HashSet<object> hitTestObjects = new HashSet<object>();

        public HashSet<object> HitTestObjects
        {
            get
            {
                return hitTestObjects;
            }
        }

        private ConcurrentBag<AdornerBase> adorners = new ConcurrentBag<AdornerBase>();
        private double rendRate;
        public double rendTime;

        /// <summary>
        /// Use this toUse for "immediate" updates
        /// </summary>
        public ConcurrentBag<AdornerBase> Adorners { get => adorners; }

        /// <summary>
        /// Method to add AdornerBase objects.
        /// </summary>
        /// <param name="adorner"></param>
        public void Add(AdornerBase adorner)
        {
            // Flags the new adorner for refresh before it becomes visible to the render pass.
            adorner.RefreshRequired = true;
            Adorners.Add(adorner);
        }

        /// <summary>
        /// Method to remove AdornerBase objects.
        /// </summary>
        /// <param name="adorner"></param>
        public void Remove(AdornerBase adorner)
        {
            // ConcurrentBag cannot remove a given item, so the bag is rebuilt without it. The bag
            // lists its items newest first, so they are added back oldest first to keep the order.
            var items = adorners.ToList();
            // Adorners returns whatever bag the field holds when read, so code already enumerating
            // the old bag still sees the removed item. If the adorner is absent, the bag is left
            // as it is.
            if (items.Remove(adorner))
                adorners = new ConcurrentBag<AdornerBase>(Enumerable.Reverse(items));
        }

        public int RenderingCount
        {
            get
            {
                // Number of layer keys, not queued items; ToRenderCount gives the item count.
                return Renderings.Count;
            }
        }

        private double meanRenderRateTotal;

        private double meanRenderRatePerCylce;

        /// <summary>
        /// Cap on items per Render call, counted only with threaded refresh.
        /// </summary>
        private int cycleRenderLimit = 10000;
        // ReSharper disable once InconsistentNaming
        private bool updateAdorners;
        /// <summary>
        /// Counts calls that found queued items and serves as the divisor for the mean render rate.
        /// </summary>
        public long renderCycleWorkDoneCount;
        public long totalRenderCycleCount;

        /// <summary>
        /// Static and false, so DeleteLayerImages deletes nothing unless this value is changed.
        /// </summary>
        private static bool saveLayerImages = false;

        /// <summary>
        /// When enabled, deletes every PNG in a fixed folder before a layer pass; errors go to
        /// ExceptionHandler.
        /// </summary>
        private static void DeleteLayerImages()
        {
            try
            {
                if (saveLayerImages)
                {
                    DirectoryInfo info = new DirectoryInfo(@"C:\\test");
                    FileInfo[] fileInfos = info.GetFiles(@"*.png");
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        fileInfo.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
        #endregion
    }
}
