/*
 * Animates wind by drawing a fading trail of recent animation frames. Each Render advances the
 * WindAnimation one step and pushes the new frame into a ten-slot circular buffer. It then draws
 * every buffered frame, with opacity rising with the frame's index. Panning or zooming stops the
 * animation and clears the trail, and when the gesture ends a shared debouncer with a 750 ms
 * interval calls StartAnimation. StartAnimation depends on the canvas bounds that Render records
 * on its first frame.
 */
using Quamero.SkiaUI.Weather.Animations.Common;
using Quamero.SkiaUI.Weather.Animations.Wind;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using SkiaSharp;
using Drasavo.Data.Utils;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class WindAnimationAdorner : AdornerBase, IAnimatedAdorner
    {
        /// <summary>
        /// The trail buffer's capacity, used again when StopAnimation replaces the buffer.
        /// </summary>
        private static int trailEffectSnapshotsCount = 10; 
        private static readonly Debouncer _debouncer = new Debouncer(
                          TimeSpan.FromMilliseconds(750));
        /// <summary>
        /// Stays true for the whole of Render, so a call that arrives while a frame is in progress
        /// returns without drawing.
        /// </summary>
        private bool busy = false;

        private int frameCount = 0;

        private CanvasBounds canvasBounds;

        private bool isEnabled;


        public static WindAnimationAdorner TheAdorner { get; private set; }

        public GlobePresenter Presenter { get; private set; }

        public WindAnimation Animation { get; set; }
        /// <summary>
        /// Needs both the stored flag and a view scale of at least 50000. At smaller scales Render,
        /// StartAnimation and StopAnimation do nothing, even when the flag is set.
        /// </summary>
        public override bool IsEnabled
        {
            get => isEnabled && GISView.ViewScale >= 50000d;
            set { isEnabled = value; }
        }

        /// <summary>
        /// Empty until the first Render copies the canvas clip bounds; it is not refreshed after
        /// that.
        /// </summary>
        public SKRectI Bounds { get; set; } = SKRectI.Empty;

        public WindAnimationAdorner(GlobePresenter presenter) : base(presenter)
        {
            WindAnimationAdorner.TheAdorner = this;
            Presenter = presenter;
            // These handlers go through the static TheAdorner, so they act on the most recently
            // constructed adorner.
            presenter.OnStartPan += () => { WindAnimationAdorner.TheAdorner.StopAnimation();  };
            presenter.OnEndPan += async () => { await _debouncer.DebounceAsync(WindAnimationAdorner.TheAdorner.StartAnimation); };
            presenter.OnBeginZoom += (double zoomLevel) => { WindAnimationAdorner.TheAdorner.StopAnimation(); };
            presenter.OnEndZoom += async () => { await _debouncer.DebounceAsync(WindAnimationAdorner.TheAdorner.StartAnimation); };
        }

        public override void Render(SKCanvas canvas)
        {
            if (Animation == null) return;
            if (!IsEnabled) return;

            if (busy) return;

            busy = true;

            var measureUpDateTime1 = new Stopwatch();
            measureUpDateTime1.Start();

            frameCount++;


            Task.Run(() =>
            {
                if (this.Bounds.IsEmpty)
                {
                    this.Bounds = canvas.DeviceClipBounds;
                    canvasBounds = new CanvasBounds()
                    {
                        X = Bounds.Left,
                        Y = Bounds.Top,
                        XMax = Bounds.Right,
                        YMax = Bounds.Bottom,
                        Width = Bounds.Right,
                        Height = Bounds.Bottom
                    };
                    Animation.CanvasBounds = canvasBounds;
                }

                // Each frame first evolves the animation, then draws it into a new image that
                // joins the trail.
                if (Animation != null && Animation.IsRunning)
                {
                    Animation.Evolve();
                    var snapShot = Animation.Draw();
                    // The frame pushed out of the full buffer is no longer drawn, so it is disposed.
                    trailEffectSnapshotsBuffer.Push(snapShot)?.Dispose();


                    for (var i = 0; i < trailEffectSnapshotsBuffer.GetItems().Length; i++)
                    {
                        SKImage img = trailEffectSnapshotsBuffer.GetItems()[i];

                        // Later indexes draw more strongly. With ten items, index 0 gets 0 and
                        // index 9 gets 9 / 10 / 1.5 = 0.6, which becomes alpha 153.
                        var opacity = (float)i / (float)trailEffectSnapshotsBuffer.GetItems().Length / (float)1.5;

                        DrawSnapshot(canvas, img, opacity);
                    }

                }
                frameCount--;

            }).Wait();


            measureUpDateTime1.Stop();
            busy = false;
        }

        public async Task StartAnimation()
        {
            if (IsEnabled)
            {
                Presenter.GlobeViewer.AnimationIsRunning = true;
            }
            if (!IsEnabled) return;
            if (Animation == null) return;
            if (Animation.IsRunning) return;
            // Fills in missing bounds from those Render recorded. If no frame has been rendered
            // yet, the bounds are still null and the start is abandoned.
            if (Animation.CanvasBounds == null)
            {
                Animation.CanvasBounds = canvasBounds;
            }
            if (Animation.CanvasBounds == null) return;

            await Animation.Start(GetExtent(), Presenter.ZoomLevel);
        }

        public void StopAnimation()
        {
            if (IsEnabled)
            {
                Presenter.GlobeViewer.AnimationIsRunning = false;
            }
            if (!IsEnabled) return;
            Animation?.Stop();
            // Disposes the buffered frames and replaces the buffer, so a restarted animation
            // begins without the old trail.
            foreach (SKImage image in trailEffectSnapshotsBuffer.GetItems())
            {
                image?.Dispose();
            }
            trailEffectSnapshotsBuffer = new CircularBuffer<SKImage>(WindAnimationAdorner.trailEffectSnapshotsCount);
        }

        private void DrawSnapshot(SKCanvas canvas, SKImage image, float opacity)
        {
            if (image == null)
            {
                return;
            }

            var paint = new SKPaint();
            // A white paint with this alpha scales the image's transparency, so lower opacities
            // draw fainter.
            paint.Color = SKColors.White.WithAlpha((byte)(opacity * 255));
            using (paint)
            {
                canvas.DrawImage(image, 0, 0, paint);
            }
        }

        private CircularBuffer<SKImage> trailEffectSnapshotsBuffer = new CircularBuffer<SKImage>(WindAnimationAdorner.trailEffectSnapshotsCount);


        private double[][] GetExtent()
        {
            // Converts the top-left and bottom-right screen corners, scaled by the view factors,
            // to geographic points. The first pair holds the left x and bottom y, and the second
            // holds the right x and top y.
            var topLeft = Presenter.GetGeographicPoint(0d, 0d);
            var bottomRight = Presenter.GetGeographicPoint(Presenter.GlobeViewer.Width * MediaConverter.ViewFactorWidth, Presenter.GlobeViewer.Height * MediaConverter.ViewFactorHeight);
            return new double[][]
            {
                        new double[]
                        {
                            topLeft.x, 
                            bottomRight.y
                        },
                        new []
                        {
                            bottomRight.x, 
                            topLeft.y
                        }
            };
        }
    }
}
