/*
 * Renders a 16:9 perspective chart view centred on the vessel's latest position, with a sky
 * gradient, compass ticks and a heading label on top. The constructor hooks one handler to both
 * GPS receivers and the manual fixing device when each is present. Each update stores the panel's
 * last fix and requests a refresh. Draw sets up the layout and the globe viewer's background, ENC
 * and S-101 display only when the size changes. It then recentres and rotates the globe for the
 * stored fix and heading before overlaying the sky and compass. Dispose removes the handlers
 * again.
 */
using System;
using SkiaSharp;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using Quamero.SkiaUI.Widgets.Helpers;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils;

namespace Quamero.SkiaUI.Widgets.Collection
{
    public class Perspective : BaseWidget, IWidget
    {
        Quamero.SkiaUI.Utils.GlobeViewer globeViewer = new Quamero.SkiaUI.Utils.GlobeViewer();
        /// <summary>
        /// Last non-null fix; Draw renders the chart only while it is set.
        /// </summary>
        IFix lastFix = null;

        public Perspective()
        {
            Id = "perspective";
            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
            {
                var receiver = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver;
                receiver.OnUpdate += UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver2 != null)
            {
                var receiver = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver2;
                receiver.OnUpdate += UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.ManualFixingDevice != null)
            {
                var device = InstrumentPanel.TheInstrumentPanel.ManualFixingDevice;
                device.OnUpdate += UpdateDisplayFix;
            }
        }

        /// <summary>
        /// Shared handler for all three sources. It ignores which source fired and reads the
        /// panel's LastFix, so a null fix keeps the previous one and skips the refresh.
        /// </summary>
        void UpdateDisplayFix() 
        {
            var fix = InstrumentPanel.TheInstrumentPanel.LastFix;
            if (fix != null)
            {
                this.lastFix = fix;
                OnRefresh?.Invoke();
            }
        }

        public void Draw(SKCanvas canvas, SKImageInfo info)
        {
            canvas.Clear(BackgroundColor);
            CheckSizeChanged(info.Width, info.Height);
            
            // Layout and globe setup run only when CheckSizeChanged reports a change, not on every
            // frame.
            if (IsSizeChanged == true)
            {
                Width = info.Width;
                // Height is fixed to 16:9 of the width using integer division, so 1000 gives 562;
                // at 1600 wide the scale against the 1600x900 virtual size is 1.
                Height = info.Width * 9 / 16;
                VirtualWidth = 1600f;
                VirtualHeight = 900f;
                Scale = Math.Min(Width / VirtualWidth, Height / VirtualHeight);
                helper?.Dispose();
                helper = new WidgetTextHelper(Width, Height, Scale, Padding * Scale);

                globeViewer.Width = Width;
                globeViewer.Height = Height;
                // Threaded refresh is turned off and perspective view on before the background
                // layer and the chart data from the configured root folder are initialised.
                globeViewer.GlobeController.GlobePresenter.UseThreadedRefresh = false;
                globeViewer.GlobeController.Canvas.UsePerspectiveView = true;
                globeViewer.InitialiseBackGroundLayer(true);
                ENCTheme.ActiveTheme = "DayWhiteTheme";
                globeViewer.InitialiseS57ENCDisplay(Drasavo.UI.Utils.AppConfig.Current.RootDataFolder);
                globeViewer.InitialiseSupportS101(Drasavo.UI.Utils.AppConfig.Current.RootDataFolder);
            }
            
            if (lastFix != null)
            {
                // Each frame re-applies zoom 8 and recentres on the fix. It then rotates the world
                // by the negated heading (90 gives -90) when a heading is available.
                globeViewer.GlobeController.SetZoomLevel(8);
                globeViewer.GlobeController.GlobePresenter.RecentreGeographic(lastFix.GeogPosition.Point, false);
                if (InstrumentPanel.TheInstrumentPanel.HeadingReceiver != null &&
                        InstrumentPanel.TheInstrumentPanel.HeadingReceiver.Heading != null)
                {
                    globeViewer.GlobeController.GlobePresenter.WorldRotation = InstrumentPanel.TheInstrumentPanel.HeadingReceiver.Heading.Reading * -1;
                }
                globeViewer.GlobeController.GlobePresenter.RefreshLayers();
                globeViewer.GlobeController.Canvas.Render(info);
                // The rendered globe is snapshotted and copied onto the widget canvas, and the
                // snapshot is disposed after drawing.
                var img = globeViewer.GlobeController.Canvas.TakeSnapShot();
                canvas.DrawImage(img, 0, 0);
                img.Dispose();
            }

            // Sky and compass are drawn even when no fix exists and the chart was skipped.
            DrawHorizont(canvas, info);
            DrawCompass(canvas, info);
        }

        void DrawHorizont(SKCanvas canvas, SKImageInfo info)
        {
            using (SKPaint paint = new SKPaint())
            {
                // SrcATop keeps the destination alpha, so the gradient only tints pixels already
                // painted. It fades from blue at the top to transparent at mid-height.
                paint.BlendMode = SKBlendMode.SrcATop;
                paint.Shader = SKShader.CreateLinearGradient(
                    new SKPoint(0, 0),
                    new SKPoint(0, Height / 2),
                    new SKColor[] { SKColors.DodgerBlue, SKColors.LightSkyBlue, SKColors.WhiteSmoke.WithAlpha(50), SKColors.Transparent },
                    new float[] { 0f, .3f, .4f, 1f },
                    SKShaderTileMode.Clamp);
                canvas.DrawRect(new SKRect(0, 0, Width, Height / 2), paint);
            };
        }

        void DrawCompass(SKCanvas canvas, SKImageInfo info)
        {
            using (SKPaint paint = new SKPaint())
            {
                // Ticks 25 high are spaced VirtualWidth/100 apart, starting one spacing left of
                // zero: with 1600 that is every 16 units from -16.
                float virtual_range = VirtualWidth / 100;
                for (int i = 0; i < VirtualWidth; i++)
                {
                    float x = (i * virtual_range) - virtual_range;
                    var p1 = new SKPoint(x, 0);
                    var p2 = new SKPoint(x, 25);

                    canvas.DrawLine(p1, p2, paint);
                };
            }
            // The heading label appears only when a heading reading exists. It is rounded to whole
            // degrees and drawn black in block B1_3 at 0.4 scale, with offsets 0 and 30.
            if (InstrumentPanel.TheInstrumentPanel.HeadingReceiver != null &&
                    InstrumentPanel.TheInstrumentPanel.HeadingReceiver.Heading != null)
            {
                var option = new WTOptions(WTPosition.B1_3)
                {
                    INFO = $"{InstrumentPanel.TheInstrumentPanel.HeadingReceiver.Heading.Reading:0}°",
                    INFO_COLOUR = SKColors.Black,
                    SCALE = 0.4f,
                };
                helper.DrawBlock(canvas, option, 0, 30);
            }
        }
        /// <summary>
        /// Clears references, then unsubscribes from each source present at disposal, mirroring the
        /// constructor's checks.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (globeViewer != null)
            {
                globeViewer = null;
            }

            lastFix = null;

            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
            {
                var receiver = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver;
                receiver.OnUpdate -= UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.GPSReceiver2 != null)
            {
                var receiver = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.GPSReceiver2;
                receiver.OnUpdate -= UpdateDisplayFix;
            }
            if (InstrumentPanel.TheInstrumentPanel.ManualFixingDevice != null)
            {
                var device = InstrumentPanel.TheInstrumentPanel.ManualFixingDevice;
                device.OnUpdate -= UpdateDisplayFix;
            }
        }
    }
}
