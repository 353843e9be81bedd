using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;

using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// Holds the view of one globe: its centre (projected), scale, rotation and size. It converts
    /// between pixel, projected and geographic points, moves the view (pan, zoom, rotate) and
    /// refreshes the layers into FrameRenderings, the per-layer queues the canvas draws.
    /// Projected coordinates are those of GlobeData.Projection (metres, y to the north); pixels
    /// run from the top-left corner of the view.
    /// </summary>
    public partial class GlobePresenter : IGISView, ILayerPresenter, IGlobeNavigation, ILayerQueryHost
    {
        // --- constants
        /// <summary>
        /// Key space per layer in FrameRenderings: key = layer index * LayerKeySpan + display
        /// priority, so the canvas draws layers in order and priorities inside a layer.
        /// </summary>
        public const int LayerKeySpan = 100;
        private const double PanFraction = 0.25;
        private const double RotationStep = 10.0;
        private const double MaxLatitude = 85.0;

        // --- fields
        private readonly IGlobeViewer globeViewer;
        private readonly GlobeData globeData;
        private readonly ZoomLevels zoomLevels;
        private readonly VisualsFactory visualsFactory = new VisualsFactory();
        private readonly Transforms transforms = new Transforms();
        private readonly object refreshLock = new object();

        private GPoint centreProjected;
        /// <summary>
        /// Pixels per projected unit.
        /// </summary>
        private double pixelsPerUnit = 1.0;
        private double worldRotation;
        private Vector2 screenOrigin;
        private bool screenOriginSet;
        private int refreshRequests;

        // --- constructor
        public GlobePresenter(IGlobeViewer globeViewer, GlobeData globeData, ZoomLevels zoomLevels)
        {
            this.globeViewer = globeViewer;
            this.globeData = globeData;
            this.zoomLevels = zoomLevels ?? ZoomLevels.Defaults();
            FrameRenderings = new ConcurrentDictionary<int, ConcurrentQueue<ISkiaRendering>>();
            UseThreadedRefresh = true;
            ScaleChange = 1.0f;
            LastRender = RenderingContext.Mode.None;

            if (globeViewer?.Canvas != null)
            {
                globeViewer.Canvas.GlobePresenter = this;
            }

            centreProjected = new GPoint(0, 0);
            SetScaleAtCentre(this.zoomLevels.CurrentScale);
            UpdateTransforms();
        }

        // ---------------------------------------------------------------------------------------
        // --- events and delegates
        public event EventHandler<PreRenderEventArgs> PreRender;
        public event EventHandler<DynamicActionEventArgs> DynamicActionStarting;
        public event EventHandler<DynamicActionEventArgs> DynamicActionEnding;

        /// <summary>
        /// Asks the host to repaint the canvas.
        /// </summary>
        public UpdateUIEventHandler OnUpdateUI { get; set; }
        public Action OnChangeScale { get; set; }
        public FindByCellsBounds OnFindByCellsBounds { get; set; }
        public Action OnClearENCFindByBounds { get; set; }
        public Action OnStartPan { get; set; }
        public Action OnEndPan { get; set; }
        /// <summary>
        /// Raised before a zoom with the scale the view is leaving.
        /// </summary>
        public Action<double> OnBeginZoom { get; set; }
        public Action OnEndZoom { get; set; }
        public Func<GeogPosition> GetOwnShipPosition { get; set; }
        /// <summary>
        /// For the host to show the properties of items picked on the chart.
        /// </summary>
        public event DisplayGISItemProperties DisplayGISItemProperties;

        // ---------------------------------------------------------------------------------------
        // --- properties
        public IGlobeViewer GlobeViewer => globeViewer;
        public IGlobeCanvas Canvas => globeViewer?.Canvas;
        public ILayerManager LayerManager => globeData;
        public ZoomLevels ZoomLevels => zoomLevels;

        public ConcurrentDictionary<int, ConcurrentQueue<ISkiaRendering>> FrameRenderings { get; private set; }

        public Transforms Transforms => transforms;

        /// <summary>
        /// What produced the current frame: Threaded after a layer refresh has queued new
        /// renderings, Panning or Stretched while a gesture only moves the saved picture.
        /// </summary>
        public RenderingContext.Mode LastRender { get; set; }

        /// <summary>
        /// When set, RefreshLayers builds the renderings on a worker task and asks for a repaint
        /// when done; otherwise it returns with FrameRenderings filled.
        /// </summary>
        public bool UseThreadedRefresh { get; set; }

        public bool UseRenderLoop
        {
            get { return Canvas != null && Canvas.UseRenderLoop; }
            set
            {
                if (Canvas != null)
                    Canvas.UseRenderLoop = value;
            }
        }

        /// <summary>
        /// Stretch of the saved picture during a pinch, about ScaleOrigin (1 when not pinching).
        /// </summary>
        public float ScaleChange { get; set; }
        public Vector2 ScaleOrigin { get; set; }

        /// <summary>
        /// Pixel position of the last click or touch, for hit tests.
        /// </summary>
        public Vector2 HitTestPoint { get; set; }

        /// <summary>
        /// Width in pixels of a popup panel the host shows over the right edge of the view.
        /// </summary>
        public double PopupWidth { get; set; }

        public double ViewWidth => globeViewer != null && globeViewer.Width > 0 ? globeViewer.Width : 1;
        public double ViewHeight => globeViewer != null && globeViewer.Height > 0 ? globeViewer.Height : 1;

        /// <summary>
        /// Scale denominator at the centre of the view (1 : ViewScale).
        /// </summary>
        public double ViewScale
        {
            get
            {
                double screenMetresPerPixel = SystemInfo.Primary.PixelsToMetres(1);
                double groundPerProjected = Math.Cos(CentreLatitude * Math.PI / 180.0);
                return groundPerProjected / (pixelsPerUnit * screenMetresPerPixel);
            }
        }

        /// <summary>
        /// ViewScale rounded to a whole number, as shown to the user.
        /// </summary>
        public double MapScale => Math.Round(ViewScale);

        /// <summary>
        /// Current zoom level, 1-based, snapped to the nearest level after a free fit.
        /// </summary>
        public int ZoomLevel => zoomLevels.CurrentLevel;

        /// <summary>
        /// Rotation of the map on the screen in degrees, clockwise.
        /// </summary>
        public double WorldRotation
        {
            get { return worldRotation; }
            set
            {
                worldRotation = NormaliseAngle(value);
                UpdateTransforms();
            }
        }

        public double RotationTransform => worldRotation;
        public double ScaleTransform => pixelsPerUnit;
        public Matrix3x2 Full => transforms.full;

        public RenderingContext RenderingContext { get; private set; }

        public GPoint TopLeft => GetGeographicPoint(0, 0);

        /// <summary>
        /// The middle pixel of the view.
        /// </summary>
        public Vector2 ScreenCentre => new Vector2((float)(ViewWidth / 2.0), (float)(ViewHeight / 2.0));

        public GPoint GeographicCentrePoint => GlobeData.Projection.Deproject(centreProjected);

        /// <summary>
        /// Geographic extent of the view (the box around its four corners).
        /// </summary>
        public GBounds Bounds
        {
            get
            {
                GPoint[] corners = GetViewCorners();
                double left = corners.Min(c => c.x), right = corners.Max(c => c.x);
                double top = corners.Max(c => c.y), bottom = corners.Min(c => c.y);
                return new GBounds(left, bottom, right, top);
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- conversions
        public GPoint GetGeographicPoint(double x, double y)
        {
            return GlobeData.Projection.Deproject(PixelToProjected(x, y));
        }

        public GPoint GetGeographicPoint(Vector2 pixelPoint)
        {
            return GetGeographicPoint(pixelPoint.X, pixelPoint.Y);
        }

        public Vector2 GetPixelPoint(GPoint geographicPoint)
        {
            return ProjectedToPixel(GlobeData.Projection.Project(geographicPoint));
        }

        public Vector2 GetOffsetPixelPoint(GPoint geographicPoint)
        {
            Vector2 p = GetPixelPoint(geographicPoint);
            double offset = globeViewer != null ? globeViewer.UIOffsetX : 0;
            return new Vector2(p.X + (float)offset, p.Y);
        }

        public Vector2 GetProjectedPoint(Vector2 pixelPoint)
        {
            GPoint p = PixelToProjected(pixelPoint.X, pixelPoint.Y);
            return new Vector2((float)p.x, (float)p.y);
        }

        public Vector2 GetPixelPointFromProjected(GPoint projectedPoint)
        {
            return ProjectedToPixel(projectedPoint);
        }

        public Vector2 GetPixelPointFromProjected(Vector2 projectedPoint)
        {
            return ProjectedToPixel(new GPoint(projectedPoint.X, projectedPoint.Y));
        }

        /// <summary>
        /// The view in pixels: left 0, right the width, bottom 0 and top the height.
        /// </summary>
        public GBounds GetPixelBounds()
        {
            return new GBounds(0, 0, ViewWidth, ViewHeight);
        }

        public GBounds GetProjectedBounds()
        {
            var corners = new[]
            {
                PixelToProjected(0, 0), PixelToProjected(ViewWidth, 0),
                PixelToProjected(ViewWidth, ViewHeight), PixelToProjected(0, ViewHeight)
            };
            return new GBounds(corners.Min(c => c.x), corners.Min(c => c.y), corners.Max(c => c.x), corners.Max(c => c.y));
        }

        /// <summary>
        /// Length in pixels of a radius in metres drawn at 'centre'.
        /// </summary>
        public double GetPixelRadius(GPoint centre, double radius)
        {
            double cosLat = Math.Cos(centre.y * Math.PI / 180.0);
            if (cosLat < 1e-6)
                cosLat = 1e-6;
            return radius / cosLat * pixelsPerUnit;
        }

        private Vector2 ProjectedToPixel(GPoint projected)
        {
            double dx = (projected.x - centreProjected.x) * pixelsPerUnit;
            double dy = -(projected.y - centreProjected.y) * pixelsPerUnit;
            double a = worldRotation * Math.PI / 180.0;
            double cos = Math.Cos(a), sin = Math.Sin(a);
            double px = dx * cos - dy * sin + ViewWidth / 2.0;
            double py = dx * sin + dy * cos + ViewHeight / 2.0;
            return new Vector2((float)px, (float)py);
        }

        private GPoint PixelToProjected(double x, double y)
        {
            double rx = x - ViewWidth / 2.0;
            double ry = y - ViewHeight / 2.0;
            double a = worldRotation * Math.PI / 180.0;
            double cos = Math.Cos(a), sin = Math.Sin(a);
            double dx = rx * cos + ry * sin;
            double dy = -rx * sin + ry * cos;
            return new GPoint(centreProjected.x + dx / pixelsPerUnit, centreProjected.y - dy / pixelsPerUnit);
        }

        private double CentreLatitude => GlobeData.Projection.Deproject(centreProjected).y;

        private GPoint[] GetViewCorners()
        {
            return new[]
            {
                GetGeographicPoint(0, 0), GetGeographicPoint(ViewWidth, 0),
                GetGeographicPoint(ViewWidth, ViewHeight), GetGeographicPoint(0, ViewHeight)
            };
        }

        /// <summary>
        /// full = translation (to the centre) * scale (y flipped) * rotation * origin (to the
        /// middle of the view), applied to projected points.
        /// </summary>
        private void UpdateTransforms()
        {
            transforms.translation = Matrix3x2.CreateTranslation((float)-centreProjected.x, (float)-centreProjected.y);
            transforms.scale = Matrix3x2.CreateScale((float)pixelsPerUnit, (float)-pixelsPerUnit);
            transforms.RotationAngle = worldRotation;
            transforms.origin = Matrix3x2.CreateTranslation((float)(ViewWidth / 2.0), (float)(ViewHeight / 2.0));
            // The translation is folded in double precision, since projected metres times the
            // scale exceed float precision at large scales.
            Matrix3x2 scaleRotate = transforms.scale * transforms.rotation;
            Vector2 offset = new Vector2(
                (float)(-centreProjected.x * scaleRotate.M11 - centreProjected.y * scaleRotate.M21 + ViewWidth / 2.0),
                (float)(-centreProjected.x * scaleRotate.M12 - centreProjected.y * scaleRotate.M22 + ViewHeight / 2.0));
            scaleRotate.Translation = offset;
            transforms.full = scaleRotate;
        }

        // ---------------------------------------------------------------------------------------
        // --- view state
        private void SetScaleAtCentre(double scale)
        {
            if (scale <= 0)
                return;
            double screenMetresPerPixel = SystemInfo.Primary.PixelsToMetres(1);
            double groundPerProjected = Math.Cos(CentreLatitude * Math.PI / 180.0);
            pixelsPerUnit = groundPerProjected / (scale * screenMetresPerPixel);
        }

        private void SetCentre(GPoint projected)
        {
            IProjection projection = GlobeData.Projection;
            double west = projection.WesternLimit, east = projection.EasternLimit;
            double x = projected.x;
            double width = east - west;
            // Longitudes past the dateline wrap back into the world.
            if (width > 0)
            {
                while (x > east)
                    x -= width;
                while (x < west)
                    x += width;
            }
            double limitY = projection.Project(0, MaxLatitude).y;
            double y = Math.Max(-limitY, Math.Min(limitY, projected.y));
            centreProjected = new GPoint(x, y);
        }

        public void SetWorldOrigin(GPoint worldPoint)
        {
            SetCentre(GlobeData.Projection.Project(worldPoint));
            UpdateTransforms();
        }

        public void SetProjectedOrigin(GPoint projectedPoint)
        {
            SetCentre(projectedPoint);
            UpdateTransforms();
        }

        /// <summary>
        /// Sets the pixel the view rotates and stretches about (e.g. where a rotate drag starts).
        /// </summary>
        public void SetScreenOrigin(Vector2 screenPoint)
        {
            screenOrigin = screenPoint;
            screenOriginSet = true;
            ScaleOrigin = screenPoint;
        }

        public void RecentreGeographic(GPoint geographicPoint, bool refresh)
        {
            SetWorldOrigin(geographicPoint);
            if (refresh)
                RefreshLayers();
        }

        public void MoveTo(GeogPosition position)
        {
            if (position != null)
                RecentreGeographic(position.Point, true);
        }

        /// <summary>
        /// Fits the box from topLeft to bottomRight (longitude x, latitude y) into the view. With
        /// the aspect ratio kept, the whole box shows; otherwise its width fills the view.
        /// </summary>
        public void SetView(GPoint topLeft, GPoint bottomRight, bool refresh, bool maintainAspectRatio)
        {
            double oldScale = ViewScale;
            double right = bottomRight.x;
            // A box drawn across the dateline runs eastwards past 180.
            if (right < topLeft.x)
                right += 360.0;
            double top = Math.Min(MaxLatitude, Math.Max(topLeft.y, bottomRight.y));
            double bottom = Math.Max(-MaxLatitude, Math.Min(topLeft.y, bottomRight.y));

            IProjection projection = GlobeData.Projection;
            GPoint tl = projection.Project(topLeft.x, top);
            GPoint br = projection.Project(right, bottom);
            double dx = Math.Abs(br.x - tl.x);
            double dy = Math.Abs(tl.y - br.y);

            SetCentre(new GPoint((tl.x + br.x) / 2.0, (tl.y + br.y) / 2.0));
            double kx = dx > 0 ? ViewWidth / dx : double.MaxValue;
            double ky = dy > 0 ? ViewHeight / dy : double.MaxValue;
            double k = maintainAspectRatio ? Math.Min(kx, ky) : (dx > 0 ? kx : ky);
            if (k > 0 && k < double.MaxValue)
            {
                pixelsPerUnit = k;
                ClampScale();
            }
            zoomLevels.FitScale(ViewScale);
            UpdateTransforms();
            ScaleChanged(oldScale);
            if (refresh)
                RefreshLayers();
        }

        /// <summary>
        /// Fits the view to the pixel box between the two corners (in either order).
        /// </summary>
        public void FitView(Vector2 corner1, Vector2 corner2)
        {
            if (Math.Abs(corner1.X - corner2.X) < 1 || Math.Abs(corner1.Y - corner2.Y) < 1)
                return;
            GPoint a = GetGeographicPoint(Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y));
            GPoint b = GetGeographicPoint(Math.Max(corner1.X, corner2.X), Math.Max(corner1.Y, corner2.Y));
            SetView(new GPoint(Math.Min(a.x, b.x), Math.Max(a.y, b.y)), new GPoint(Math.Max(a.x, b.x), Math.Min(a.y, b.y)), true, true);
        }

        public void SetView(ViewPortArea area, bool refresh)
        {
            GPoint tl, br;
            switch (area)
            {
                case ViewPortArea.UK:
                    tl = new GPoint(-11, 61); br = new GPoint(3, 49);
                    break;
                case ViewPortArea.NorthAtlantic:
                    tl = new GPoint(-80, 66); br = new GPoint(0, 0);
                    break;
                case ViewPortArea.SouthAtlantic:
                    tl = new GPoint(-70, 0); br = new GPoint(20, -60);
                    break;
                case ViewPortArea.Pacific:
                    tl = new GPoint(120, 60); br = new GPoint(-70, -60);
                    break;
                case ViewPortArea.Indian:
                    tl = new GPoint(20, 30); br = new GPoint(120, -50);
                    break;
                default:
                    tl = new GPoint(-180, MaxLatitude); br = new GPoint(180, -MaxLatitude);
                    break;
            }
            SetView(tl, br, refresh, true);
        }

        public void SetZoomLevel(int level, bool refresh)
        {
            double oldScale = ViewScale;
            OnBeginZoom?.Invoke(oldScale);
            zoomLevels.CurrentLevel = level;
            SetScaleAtCentre(zoomLevels.CurrentScale);
            UpdateTransforms();
            ScaleChanged(oldScale);
            OnEndZoom?.Invoke();
            if (refresh)
                RefreshLayers();
        }

        public void ZoomIn()
        {
            Zoom(true);
        }

        public void ZoomOut()
        {
            Zoom(false);
        }

        private void Zoom(bool zoomIn)
        {
            double oldScale = ViewScale;
            OnBeginZoom?.Invoke(oldScale);
            RaiseDynamicAction(DynamicActionStarting, DynamicPresenterAction.Zoom);
            bool changed = zoomIn ? zoomLevels.ZoomIn() : zoomLevels.ZoomOut();
            SetScaleAtCentre(zoomLevels.CurrentScale);
            UpdateTransforms();
            ScaleChanged(oldScale);
            RaiseDynamicAction(DynamicActionEnding, DynamicPresenterAction.Zoom);
            OnEndZoom?.Invoke();
            if (changed || Math.Abs(oldScale - ViewScale) > 0.5)
                RefreshLayers();
        }

        private void ClampScale()
        {
            double scale = ViewScale;
            double min = zoomLevels.MinScale / 2.0, max = zoomLevels.MaxScale * 2.0;
            if (scale < min)
                SetScaleAtCentre(min);
            else if (scale > max)
                SetScaleAtCentre(max);
        }

        private void ScaleChanged(double oldScale)
        {
            if (Math.Abs(oldScale - ViewScale) > 1e-6)
                OnChangeScale?.Invoke();
        }

        public void PanUp()
        {
            PanBy(0, -ViewHeight * PanFraction);
        }

        public void PanDown()
        {
            PanBy(0, ViewHeight * PanFraction);
        }

        public void PanLeft()
        {
            PanBy(-ViewWidth * PanFraction, 0);
        }

        public void PanRight()
        {
            PanBy(ViewWidth * PanFraction, 0);
        }

        /// <summary>
        /// Moves the view so that what was 'dx, dy' pixels from the centre is at the centre.
        /// </summary>
        private void PanBy(double dx, double dy)
        {
            SetCentre(PixelToProjected(ViewWidth / 2.0 + dx, ViewHeight / 2.0 + dy));
            UpdateTransforms();
            RefreshLayers();
        }

        public void StartPan()
        {
            RaiseDynamicAction(DynamicActionStarting, DynamicPresenterAction.Pan);
            OnStartPan?.Invoke();
        }

        /// <summary>
        /// Drags the map so the point under 'start' comes under 'end'. Only the saved picture
        /// moves (Panning) until EndPan refreshes the layers.
        /// </summary>
        public void Pan(Vector2 start, Vector2 end)
        {
            GPoint from = PixelToProjected(start.X, start.Y);
            GPoint to = PixelToProjected(end.X, end.Y);
            SetCentre(new GPoint(centreProjected.x + from.x - to.x, centreProjected.y + from.y - to.y));
            UpdateTransforms();
            ScaleChange = 1.0f;
            LastRender = RenderingContext.Mode.Panning;
            DoUpdateUI();
        }

        public void EndPan()
        {
            RaiseDynamicAction(DynamicActionEnding, DynamicPresenterAction.Pan);
            OnEndPan?.Invoke();
            RefreshLayers();
        }

        public void StartRotation()
        {
            RaiseDynamicAction(DynamicActionStarting, DynamicPresenterAction.Rotation);
        }

        /// <summary>
        /// Turns the map to 'angle' degrees about the screen origin (or the centre if none was
        /// set), keeping the point under it in place.
        /// </summary>
        public void SetRotation(double angle)
        {
            Vector2 pivot = screenOriginSet ? screenOrigin : new Vector2((float)(ViewWidth / 2.0), (float)(ViewHeight / 2.0));
            GPoint pivotProjected = PixelToProjected(pivot.X, pivot.Y);
            worldRotation = NormaliseAngle(angle);
            // Shift the centre so the pivot's projected point is back under the pivot pixel.
            GPoint now = PixelToProjected(pivot.X, pivot.Y);
            SetCentre(new GPoint(centreProjected.x + pivotProjected.x - now.x, centreProjected.y + pivotProjected.y - now.y));
            UpdateTransforms();
            DoUpdateUI();
        }

        public void EndRotation()
        {
            RaiseDynamicAction(DynamicActionEnding, DynamicPresenterAction.Rotation);
            screenOriginSet = false;
            RefreshLayers();
        }

        public void RotateClockwise()
        {
            WorldRotation = worldRotation + RotationStep;
            RefreshLayers();
        }

        public void RotateAnticlockwise()
        {
            WorldRotation = worldRotation - RotationStep;
            RefreshLayers();
        }

        private static double NormaliseAngle(double angle)
        {
            angle %= 360.0;
            if (angle < 0)
                angle += 360.0;
            return angle;
        }

        private void RaiseDynamicAction(EventHandler<DynamicActionEventArgs> handler, DynamicPresenterAction action)
        {
            try
            {
                handler?.Invoke(this, new DynamicActionEventArgs(action));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- refresh and rendering
        /// <summary>
        /// Asks the host to repaint.
        /// </summary>
        public void DoUpdateUI()
        {
            try
            {
                OnUpdateUI?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Rebuilds the renderings of every visible layer into FrameRenderings, then asks for a
        /// repaint. With UseThreadedRefresh the work runs on a task; requests that arrive while
        /// one runs are folded into one more pass.
        /// </summary>
        public void RefreshLayers()
        {
            if (UseThreadedRefresh)
            {
                if (Interlocked.Increment(ref refreshRequests) == 1)
                {
                    Task.Run(() =>
                    {
                        do
                        {
                            Interlocked.Exchange(ref refreshRequests, 1);
                            RefreshLayersNow();
                        }
                        while (Interlocked.Decrement(ref refreshRequests) > 0);
                    });
                }
            }
            else
            {
                RefreshLayersNow();
            }
        }

        private void RefreshLayersNow()
        {
            lock (refreshLock)
            {
                try
                {
                    UpdateTransforms();
                    RenderingContext context = CreateRenderingContext();
                    RenderingContext = context;

                    if (Canvas != null)
                        Canvas.ChangeState(Canvas.PaintState, CanvasPaintState.RefreshByLayers);

                    PreRender?.Invoke(this, new PreRenderEventArgs(context, globeData.StartIndexENC));

                    var frame = new Dictionary<int, List<ISkiaRendering>>();
                    List<ILayer> layers = globeData.GetAllLayers().ToList();
                    double scale = ViewScale;
                    for (int index = 0; index < layers.Count; index++)
                    {
                        ILayer layer = layers[index];
                        if (layer == null || !LayerIsVisible(layer) || !layer.IsVisibleAtScale(scale))
                            continue;
                        RenderLayer(layer, index, context, frame);
                    }

                    foreach (var queue in FrameRenderings.Values)
                    {
                        while (queue.TryDequeue(out _))
                        {
                        }
                    }
                    FrameRenderings.Clear();
                    foreach (var pair in frame)
                    {
                        FrameRenderings[pair.Key] = new ConcurrentQueue<ISkiaRendering>(pair.Value);
                    }

                    ScaleChange = 1.0f;
                    LastRender = RenderingContext.Mode.Threaded;
                    if (Canvas != null)
                    {
                        Canvas.LastLayerToRender = layers.Count - 1;
                        Canvas.ChangeState(CanvasPaintState.RefreshByLayers, CanvasPaintState.RefreshByLayersComplete);
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
            DoUpdateUI();
        }

        private static bool LayerIsVisible(ILayer layer)
        {
            return !(layer is GlobeData.Layer globeLayer) || globeLayer.Visible;
        }

        private RenderingContext CreateRenderingContext()
        {
            GPoint[] corners = GetViewCorners();
            GBounds b = Bounds;
            var context = new RenderingContext(this)
            {
                mode = RenderingContext.Mode.FullRefresh,
                zoomLevel = ZoomLevel,
                viewCorners = corners,
                viewBounds = new GlobeData.Bounds(b.left, b.top, b.right, b.bottom)
            };
            if (b.right - b.left >= 360)
            {
                context.viewBounds = new GlobeData.Bounds(-180.0, b.top, 180.0, b.bottom);
            }
            else if (b.left < -180 || b.right > 180)
            {
                context.viewBounds = new GlobeData.Bounds(Wrap(b.left), b.top, Wrap(b.right), b.bottom);
            }
            return context;
        }

        private static double Wrap(double longitude)
        {
            while (longitude > 180)
                longitude -= 360;
            while (longitude < -180)
                longitude += 360;
            return longitude;
        }

        private void RenderLayer(ILayer layer, int index, RenderingContext context, Dictionary<int, List<ISkiaRendering>> frame)
        {
            try
            {
                layer.OnLoadData?.Invoke(context);
                AsyncLoad asyncLoad = layer.OnAsyncLoad;
                if (asyncLoad != null)
                    Task.Run(() => asyncLoad(context)).Wait();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            var query = layer as ILayerQuery;
            bool cull = !(layer is GlobeData.Layer gl) || gl.CullPolygons;
            GlobeData.Bounds view = context.viewBounds;

            IEnumerable<GlobeData.Polygon> polygons = query != null ? query.PolygonsInContext(context) : layer.Polygons;
            foreach (var polygon in polygons)
            {
                if (polygon == null || (cull && !view.Coincides(polygon.Bounds, true)))
                    continue;
                Prepare(polygon.Presenter);
                AddResult(visualsFactory.RenderPolygon(polygon, context), index, frame);
            }

            IEnumerable<GlobeData.Line> lines = query != null ? query.LinesInContext(context) : layer.Lines;
            foreach (var line in lines)
            {
                if (line == null)
                    continue;
                Prepare(line.Presenter);
                AddResult(visualsFactory.RenderPolyline(line, context), index, frame);
            }

            IEnumerable<GlobeData.PointCollection> points = query != null ? query.PointsInContext(context) : layer.Points;
            foreach (var pointSet in points)
            {
                if (pointSet?.Presenter == null)
                    continue;
                Prepare(pointSet.Presenter);
                GlobeData.PointCollection visible = VisiblePoints(pointSet, view);
                if (visible != null)
                    AddResult(visualsFactory.RenderPoints(visible, pointSet.Presenter, context), index, frame);
            }

            IEnumerable<GlobeData.Image> images = query != null ? query.ImagesInContext(context) : layer.Images;
            foreach (var image in images)
            {
                if (!(image?.Presenter is GlobeImagePresenter imagePresenter) || !imagePresenter.VisibilityCheck())
                    continue;
                Prepare(imagePresenter);
                AddResult(visualsFactory.RenderImage(image, imagePresenter, context), index, frame);
            }
        }

        /// <summary>
        /// The points of a collection to draw in this view, from its GetVisible: the collection
        /// itself when all its points show, otherwise a collection of what GetVisible returned
        /// (a subset, or points it works out, such as an area's label point). Null when none
        /// shows.
        /// </summary>
        private static GlobeData.PointCollection VisiblePoints(GlobeData.PointCollection pointSet, GlobeData.Bounds view)
        {
            bool visibilityChanged = false;
            ICollection<GlobeData.TextPoint> visible = pointSet.GetVisible(view, ref visibilityChanged);
            if (visible == null || visible.Count == 0)
                return null;
            if (visible.Count == pointSet.PointCount && pointSet.Points.All(p => p != null && visible.Contains(p)))
                return pointSet;
            var subset = new GlobeData.PointCollection(pointSet.Name, visible.Where(p => p != null).ToList())
            {
                DataContext = pointSet.DataContext,
                Presenter = pointSet.Presenter,
                DisplayPriority = pointSet.DisplayPriority,
                ProcessIndividually = pointSet.ProcessIndividually
            };
            return subset.PointCount > 0 ? subset : null;
        }

        private void Prepare(PresenterBase presenter)
        {
            if (presenter != null)
                presenter.GISView = this;
        }

        private static void AddResult(RenderingResult result, int layerIndex, Dictionary<int, List<ISkiaRendering>> frame)
        {
            if (result == null)
                return;
            foreach (var pair in result.Renderings)
            {
                int key = layerIndex * LayerKeySpan + Math.Max(0, Math.Min(LayerKeySpan - 1, pair.Key));
                if (!frame.TryGetValue(key, out List<ISkiaRendering> list))
                {
                    list = new List<ISkiaRendering>();
                    frame[key] = list;
                }
                foreach (var rendering in pair.Value)
                {
                    if (rendering is ISkiaRendering skiaRendering)
                        list.Add(skiaRendering);
                }
            }
        }
    }
}
