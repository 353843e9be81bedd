/*
 * Carries the per-frame view state that rendering reads: the refresh mode, zoom level, geographic
 * view bounds and corners, and a minimum feature bound, all public fields set by the caller. It
 * also implements IGISView by forwarding every conversion and transform to the IGISView passed to
 * the constructor. Presenters can therefore hold one object for both the frame state and the view
 * conversions.
 */
using System.Reflection.Emit;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Drasavo.IO.Spatial;
using System.Numerics;

namespace Quamero.GlobeViewer.GlobeView
{
    public class RenderingContext : IGISView
    {
        /// <summary>
        /// ShipDynamics, Ecdis and AltProjection share FullRefresh's value. They compare equal to
        /// it and to each other, cannot be separate cases in one switch, and ToString on that value
        /// may return any of the four names.
        /// </summary>
        public enum Mode
        {
            None,
            PanOrRotate,
            ZoomIn,
            ZoomOut,
            FullRefresh,
            FullRefreshRedrawOnly,
            Threaded,
            Panning,
            Stretched,
            Playback,
            // The S-101 (Ecdis) and CM93 (AltProjection) managers empty their layers on every
            // frame and refill them only in their mode, and the S-57 manager auto-loads only in
            // ship-dynamics frames: that is the ordinary full refresh.
            ShipDynamics = FullRefresh,
            Ecdis = FullRefresh,
            AltProjection = FullRefresh
        }

        /// <summary>
        /// Set by the caller for each frame; nothing in this class reads it.
        /// </summary>
        public Mode mode;
        public int zoomLevel;
        public Bounds viewBounds;
        public GPoint[] viewCorners;
        public double minFeatureBound;
        /// <summary>
        /// Must not be null, since every IGISView member dereferences it.
        /// </summary>
        IGISView gisView;

        public RenderingContext(IGISView gisView)
        {
            this.gisView = gisView;
        }

        public GPoint GetGeographicPoint(Vector2 pixelPoint)
        {
            return gisView.GetGeographicPoint(pixelPoint);
        }

        public GPoint GetGeographicPoint(double x, double y)
        {
            // The coordinates are narrowed to float before forwarding.
            Vector2 point = new Vector2((float)x, (float)y);
            return gisView.GetGeographicPoint(point);
        }

        public Vector2 GetPixelPoint(GPoint geographicPoint)
        {
            return gisView.GetPixelPoint(geographicPoint);
        }

        public Vector2 GetProjectedPoint(Vector2 pixelPoint)
        {
            return gisView.GetProjectedPoint(pixelPoint);
        }

        public Vector2 GetPixelPointFromProjected(GPoint projectedPoint)
        {
            return gisView.GetPixelPointFromProjected(projectedPoint);
        }

        public Vector2 GetPixelPointFromProjected(Vector2 projectedPoint)
        {
            return gisView.GetPixelPointFromProjected(projectedPoint);
        }

        public Vector2 GetOffsetPixelPoint(GPoint geographicPoint)
        {
            return gisView.GetOffsetPixelPoint(geographicPoint);
        }

        public GBounds GetPixelBounds()
        {
            return gisView.GetPixelBounds();
        }

        public GBounds GetProjectedBounds()
        {
            return gisView.GetProjectedBounds();
        }

        public double GetPixelRadius(GPoint centre, double radius)
        {
            return gisView.GetPixelRadius(centre, radius);
        }

        public double ViewScale
        { 
            get { return gisView.ViewScale; } 
        }

        public double RotationTransform
        {
            get { return gisView.RotationTransform; }
        }

        public double ScaleTransform
        {
            get { return gisView.ScaleTransform; }
        }

        public Matrix3x2 Full
        {
            get { return gisView.Full; }
        }
    }
}
