/*
 * Overlays an animated swell field on the globe and leaves a fading trail by redrawing the last
 * few frames with rising opacity. The animation stops when a pan or zoom begins. When the gesture
 * ends it restarts through a shared 500 ms debouncer, so a burst of gestures triggers a single
 * restart. The adorner is active only when enabled and the view scale is at least 50000. Render
 * captures the canvas bounds once, and StartAnimation hands them to the animation.
 */
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Weather.Animations.Common;
using Quamero.SkiaUI.Weather.Animations.SwellAnimation;
using SkiaSharp;
using System;
using System.Threading.Tasks;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class SwellAnimationAdorner : AdornerBase, IAnimatedAdorner
    {
        /// <summary>
        /// Number of frames kept for the trail.
        /// </summary>
        private static int trailEffectSnapshotsCount = 6;

        private static readonly Debouncer _debouncer = new Debouncer(TimeSpan.FromMilliseconds(500));

        private CircularBuffer<SKImage> trailEffectSnapshotsBuffer = new CircularBuffer<SKImage>(trailEffectSnapshotsCount);
        private CanvasBounds canvasBounds;
        private bool isEnabled;

        /// <summary>
        /// Each constructor call sets this to the newest instance. The pan and zoom handlers act on
        /// this instance, not necessarily on the one that registered them.
        /// </summary>
        public static SwellAnimationAdorner TheAdorner { get; private set; }

        public GlobePresenter Presenter { get; private set; }

        public SwellAnimation Animation { get; set; }
        public override bool IsEnabled
        {
            get
            {
                // Below a view scale of 50000 the adorner counts as disabled even when it is
                // switched on.
                return isEnabled && base.GISView.ViewScale >= 50000;
            }
            set
            {
                isEnabled = value;
            }
        }
        public SKRectI Bounds { get; set; } = SKRectI.Empty;

        public SwellAnimationAdorner(GlobePresenter presenter) : base(presenter)
        {
            TheAdorner = this;

            this.Presenter = presenter;

            // Handlers are appended to the presenter's delegates, keeping any already registered.
            presenter.OnStartPan = presenter.OnStartPan + (() => TheAdorner.StopAnimation());
            presenter.OnEndPan = presenter.OnEndPan + (async () => await _debouncer.DebounceAsync(TheAdorner.StartAnimation));
            presenter.OnBeginZoom = presenter.OnBeginZoom + (_ => TheAdorner.StopAnimation());
            presenter.OnEndZoom = presenter.OnEndZoom + (async () => await _debouncer.DebounceAsync(TheAdorner.StartAnimation));
        }

        public override void Render(SKCanvas canvas)
        {
            // Bounds are taken from the first canvas rendered and kept after that.
            if (this.Bounds.IsEmpty)
            {
                this.Bounds = canvas.DeviceClipBounds;
                this.canvasBounds = new CanvasBounds()
                {
                    X = this.Bounds.Left,
                    Y = this.Bounds.Top,
                    XMax = this.Bounds.Right,
                    YMax = this.Bounds.Bottom,
                    Width = this.Bounds.Right,
                    Height = this.Bounds.Bottom,
                };
            }
            if (!this.IsEnabled)
            {
                return;
            }
            if (this.Animation != null)
            {
                if (this.Animation.IsRunning)
                {
                    // Each render while the animation runs advances it by one step and draws a new
                    // frame.
                    Animation.Evolve();
                    SKImage snapshot = Animation.Draw();

                    // The frame pushed out of the full buffer is no longer drawn, so it is disposed.
                    trailEffectSnapshotsBuffer.Push(snapshot)?.Dispose();

                    for (int i = 0; i < trailEffectSnapshotsBuffer.GetItems().Length; i++)
                    {
                        SKImage itemSnapShot = trailEffectSnapshotsBuffer.GetItems()[i];

                        // Reverse order to start from 0 opacity (~transparent) and then increase with each step (~getting more opaque).
                        // Divide with 1.5 just to make more opaque snapshots "less opaque", value of 1.5 is just "okay" visual effect.
                        float opacity = (float)i / trailEffectSnapshotsBuffer.GetItems().Length / 1.5f;

                        // When six frames are held, i runs from 0 to 5, so opacity rises from 0 to
                        // 5/6/1.5 ≈ 0.556. DrawSnapshot turns that into an alpha of 141.
                        DrawSnapshot(canvas, itemSnapShot, opacity);
                    }
                }
            }
        }

        /// <summary>
        /// Returns without starting when the adorner is disabled, when no animation is set, when
        /// the animation already runs, or when no canvas bounds are available.
        /// </summary>
        public async Task StartAnimation()
        {
            if (!this.IsEnabled)
            {
                return;
            }
            if (this.Animation == null)
            {
                return;
            }
            if (this.Animation.IsRunning)
            {
                return;
            }

            // Bounds already set on the animation are kept; captured bounds only fill an unset
            // value.
            if (this.Animation.CanvasBounds == null)
            {
                this.Animation.CanvasBounds = canvasBounds;
            }

            if (this.Animation.CanvasBounds == null)
            {
                return;
            }

            // Starts the animation over the visible geographic extent at the presenter's current
            // zoom level.
            await this.Animation.Start(GetExtent(), Presenter.ZoomLevel);
        }

        public void StopAnimation()
        {
            // While disabled, stopping is skipped and the buffered frames are kept.
            if (!this.IsEnabled)
            {
                return;
            }
            this.Animation?.Stop();

            // Old frames are disposed and the buffer replaced, so the next run starts without a
            // leftover trail.
            foreach (var item in trailEffectSnapshotsBuffer.GetItems())
            {
                item?.Dispose();
            }

            trailEffectSnapshotsBuffer = new CircularBuffer<SKImage>(trailEffectSnapshotsCount);
        }

        private void DrawSnapshot(SKCanvas canvas, SKImage image, float opacity)
        {
            // The white paint's alpha sets the opacity at which the image is drawn.
            using (var paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)(opacity * 255)) })
            {
                canvas.DrawImage(image, 0, 0, paint);
            }
        }

        /// <summary>
        /// Maps the view's top-left corner and its bottom-right corner, scaled by the media view
        /// factors, to geographic points. Returns them as two x,y pairs: the left x with the bottom
        /// y, and the right x with the top y.
        /// </summary>
        private double[][] GetExtent()
        {
            var p1 = Presenter.GetGeographicPoint(0, 0);
            var p2 = Presenter.GetGeographicPoint(Presenter.GlobeViewer.Width * MediaConverter.ViewFactorWidth, Presenter.GlobeViewer.Height * MediaConverter.ViewFactorHeight);
            return new double[][] { new double[] { p1.x, p2.y }, new double[] { p2.x, p1.y } };
        }
    }
}
