/*
 * Drives the instrument widgets end to end. Each test builds an InstrumentPanel in its own
 * temporary folder, starts one sensor listener and sends NMEA sentences by UDP to the local port
 * numbered by that sensor's enum value. Each widget is redrawn onto an off-screen surface and its
 * pixels of one colour are counted, so a change in that count shows the sentence reached the
 * widget. The constructor also writes blank PNGs under the names the widgets load, and Dispose
 * shuts the panel down after every test.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using Quamero.SkiaUI.Widgets.Collection;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part030
{
    /// <summary>
    /// Tests in the same xUnit collection are never run in parallel with each other.
    /// </summary>
    [Collection("InstrumentPanel")]
    public class WidgetTests : IDisposable
    {
        private readonly InstrumentPanel panel;
        private readonly string assets;

        public WidgetTests()
        {
            // xUnit builds a new instance for each test, so each test gets a fresh root folder.
            string root = Path.Combine(Path.GetTempPath(), "w030_" + Guid.NewGuid().ToString("N"));
            panel = new InstrumentPanel(null);
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "239.255.23.1";

            // Blank placeholders for the widget images.
            assets = Path.Combine(root, "assets");
            Directory.CreateDirectory(Path.Combine(assets, "Images"));
            using var blank = new SKBitmap(64, 64);
            blank.Erase(SKColors.Transparent);
            // A 64 px transparent image is encoded once and written under each file name.
            byte[] png = SKImage.FromBitmap(blank).Encode(SKEncodedImageFormat.Png, 100).ToArray();
            foreach (var name in new[] { "depth.png", "compass-night-mode.png", "ship-shape.png" })
                File.WriteAllBytes(Path.Combine(assets, "Images", name), png);
        }

        public void Dispose()
        {
            panel.ShutDown();
        }

        private static void Send(NmeaSensor sensor, string sentence)
        {
            using var udp = new UdpClient();
            // TrimEnd drops any trailing whitespace, so the datagram ends in exactly one CR LF.
            byte[] data = Encoding.ASCII.GetBytes(new NmeaHelper().AddChecksum(sentence).TrimEnd() + "\r\n");
            udp.Send(data, data.Length, "127.0.0.1", (int)sensor);
        }

        /// <summary>
        /// Sends the sentence every 300 ms (the listener may not be up yet) until the condition
        /// holds, for at most 9 s.
        /// </summary>
        private static bool SendUntil(NmeaSensor sensor, string sentence, Func<bool> condition)
        {
            // The condition is tested before each send, so nothing more is sent once it holds.
            // Thirty rounds of 300 ms give the 9 s limit.
            for (int i = 0; i < 30 && !condition(); i++)
            {
                Send(sensor, sentence);
                Thread.Sleep(300);
            }
            // The condition is checked once more, so a send in the last round still counts.
            return condition();
        }

        /// <summary>
        /// Draws the widget on a 500 px square and counts the pixels that match.
        /// </summary>
        private static int Count(Action<SKCanvas, SKImageInfo> draw, Func<SKColor, bool> match)
        {
            var info = new SKImageInfo(500, 500, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            draw(surface.Canvas, info);
            using var bitmap = SKBitmap.FromImage(surface.Snapshot());
            int n = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (match(bitmap.GetPixel(x, y)))
                        n++;
            return n;
        }

        [Fact]
        public void DepthWidgetDrawsTheSoundingInItsTrafficLightColour()
        {
            panel.StartUpEchoSounder();
            var widget = new Depth(false, assets);
            // Orange here means strong red, mid green and little blue, fully opaque.
            Func<SKColor, bool> orange = c => c.Alpha == 255 && c.Red > 200 && c.Green > 100 && c.Green < 200 && c.Blue < 60;

            // Before any sounding arrives, the widget draws no orange.
            Assert.Equal(0, Count(widget.Draw, orange));

            // The sentence carries depth 12.5 with offset -0.5. The widget is redrawn after each
            // send until more than 50 orange pixels appear.
            Assert.True(SendUntil(NmeaSensor.EchoSounder, "$SDDPT,12.5,-0.5", () => Count(widget.Draw, orange) > 50));
        }

        [Fact]
        public void AnemometerDrawsTheWindAngleOnceWindArrives()
        {
            panel.StartUpAnemometer();
            var widget = new Anemometer(false, assets);
            Func<SKColor, bool> white = c => c.Alpha == 255 && c.Red > 230 && c.Green > 230 && c.Blue > 230;
            // The dial may already contain white, so the count taken before any wind is the
            // baseline.
            int before = Count(widget.Draw, white);

            // The sentence gives apparent wind at 45° relative, 12.5 knots, status A. It must add
            // more than 50 white pixels to the baseline.
            Assert.True(SendUntil(NmeaSensor.Anemometer, "$IIMWV,045.0,R,12.5,N,A", () => Count(widget.Draw, white) > before + 50));
        }
    }
}
