/*
 * Renders a wind instrument: a compass card, a vessel outline and a speed-coloured wind line drawn
 * on top of each other in the centre, with wind speed, wind angle, heading and water speed in the
 * four corners. The constructor subscribes to the anemometer receiver's update event. Each update
 * reads heading and wind from the shared instrument panel, stores three rotation angles in fields
 * and raises OnRefresh. Draw then rebuilds the bitmaps at the current size and draws the compass
 * layers and the text blocks from those fields. WindHelper maps a speed and a units string to a
 * colour on a five-stop gradient, which both the line and the speed text use.
 */
using System;
using System.IO;
using System.Linq;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using Quamero.SkiaUI.Widgets.Helpers;
using SkiaSharp;

namespace Quamero.SkiaUI.Widgets.Collection
{
    public class Anemometer : BaseWidget, IWidget
    {
        private readonly string filePathCompass;
        private readonly string filePathShipShape;
        /// <summary>
        /// Scaled bitmaps are rebuilt on every Draw, and the previous ones are disposed before they
        /// are replaced. Both must be non-null for DrawCompass to paint anything.
        /// </summary>
        private SKBitmap compassBitmap;
        private SKBitmap shipShapeBitmap;
        /// <summary>
        /// Last wind reading taken while the receiver was receiving. It is not cleared when
        /// reception stops, so the display keeps the last value until Dispose.
        /// </summary>
        private IWnd wind;
        /// <summary>
        /// Rotations in degrees, written by the update handler and read by DrawCompass. They start
        /// at zero, so before any update the card and vessel point up, and no line is drawn because
        /// wind is still null.
        /// </summary>
        private double compassRotation=0;
        private double vesselRotation=0;
        private double windLineRotation=0;
        readonly bool useSVG;

        /// <summary>
        /// The widget subscribes only if the panel already has an anemometer receiver when it is
        /// built. This class never hooks up a receiver that is assigned later.
        /// </summary>
        public Anemometer(bool useSVG = true, string assetsPath = null)
        {
            Id = "anemometer";
            this.useSVG = useSVG;
            var baseDir = assetsPath ?? Environment.CurrentDirectory;
            filePathCompass = Path.Combine(baseDir, "Images", useSVG ? "compass.svg" : "compass-night-mode.png");
            filePathShipShape = Path.Combine(baseDir, "Images", useSVG ? "ship-shape.svg" : "ship-shape.png");
            if (InstrumentPanel.TheInstrumentPanel.AnemometerReciever != null)
            {
                var rec = (AbstractSignalTimeOutReceiver)InstrumentPanel.TheInstrumentPanel.AnemometerReciever;
                rec.OnUpdate += UpdateAnemometerReciever;
            }
        }

        /// <summary>
        /// Runs on each receiver update, and heading stays 0 when none is available. With a True
        /// reference the card stays north-up (rotation 0) and the line uses the wind angle
        /// unchanged. Otherwise the card turns by heading and the line is heading plus the relative
        /// angle, e.g. heading 90 and angle 30 put the line at 120 degrees. The vessel always turns
        /// by heading. OnRefresh fires even when no new wind was read.
        /// </summary>
        void UpdateAnemometerReciever()
        {
            var panel = InstrumentPanel.TheInstrumentPanel;

            double heading = 0;
            // get heading
            if (panel.HeadingReceiver != null && panel.HeadingReceiver.Heading != null) 
            {
                heading = panel.HeadingReceiver.Heading.Reading;
            }
            
            // get wind
            if (((AbstractSignalTimeOutReceiver)panel.AnemometerReciever).IsReceiving)
            {
                wind = panel.AnemometerReciever.Wnd;
                if (wind != null)
                {
                    compassRotation = wind.Reference == DirectionReference.True ? 0 : heading; //floats compass based on reference
                    vesselRotation = heading;
                    windLineRotation = (float)(wind.Reference == DirectionReference.True? wind.Angle : vesselRotation + wind.Angle);   
                } 
            }

            OnRefresh?.Invoke();
        }

        /// <summary>
        /// Both dimensions come from info.Width, so the layout is a square sized by the canvas
        /// width. The bitmaps and the text helper are rebuilt on every call; e.g. a 600 px canvas
        /// gives a 396 px compass bitmap (0.66) and Scale 600/500 = 1.2. The compass is drawn
        /// before the data blocks so the text lies on top. An exception here is caught and the
        /// frame stays as far as it got.
        /// </summary>
        public void Draw(SKCanvas canvas,SKImageInfo info)
        {
            try
            {
                canvas.Clear(BackgroundColor);
                this.Width = info.Width;
                this.Height = info.Width;
                if (useSVG)
                {
                    using var bitmap1 = WidgetHelper.CreateBitmapFromSvg(filePathCompass, Width, Height,0.66f);
                    compassBitmap?.Dispose();
                    compassBitmap = SKBitmap.FromImage(bitmap1);
                    // In the SVG path the vessel uses 0.50 of the size, while the PNG path below
                    // scales both images to 0.66.
                    using var bitmap2 = WidgetHelper.CreateBitmapFromSvg(filePathShipShape, Width, Height,0.50f); 
                    shipShapeBitmap?.Dispose();
                    shipShapeBitmap = SKBitmap.FromImage(bitmap2);
                }
                else
                {
                    // use PNG via SkiaSharp (already installed)
                    using var src1 = SKBitmap.Decode(filePathCompass);
                    // PNG files are decoded from disk and resampled into a new bitmap of 0.66 of
                    // the widget size. The decoded sources are disposed when this block ends.
                    var scaledInfo = new SKImageInfo((int)Math.Round(Width * 0.66f), (int)Math.Round(Height * 0.66f));
                    compassBitmap?.Dispose();
                    compassBitmap = new SKBitmap(scaledInfo);
                    src1.ScalePixels(compassBitmap, SKSamplingOptions.Default);


                    using var src2 = SKBitmap.Decode(filePathShipShape);
                    var scaledInfo2 = new SKImageInfo((int)Math.Round(Width * 0.66f), (int)Math.Round(Height * 0.66f));
                    shipShapeBitmap?.Dispose();
                    shipShapeBitmap = new SKBitmap(scaledInfo2);
                    src2.ScalePixels(shipShapeBitmap, SKSamplingOptions.Default);
                }
                // Scale maps a 500 by 500 design space onto the widget. Taking the smaller ratio
                // keeps everything inside both dimensions, and Scale feeds the stroke width and
                // the text helper's font size and padding.
                this.VirtualWidth = 500;
                this.VirtualHeight = 500;
                this.Scale = Math.Min((float)Width / VirtualWidth, (float)Height / VirtualHeight);
                // The helper owns a paint, so the previous instance is disposed before a new one
                // is built with the current Scale.
                if (helper != null) helper.Dispose();
                helper = new WidgetTextHelper(Width, Height, this.Scale,0);
                DrawCompass(canvas);
                DrawData(canvas);
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Draws four corner blocks. Each block starts as a placeholder in white at alpha 0x21, so
        /// a missing source still shows a faint label. Live values and colours overwrite it when
        /// data exists. The speed block takes its colour from WindHelper so it matches the wind
        /// line.
        /// </summary>
        private void DrawData(SKCanvas canvas)
        {
            try
            {
                var panel = InstrumentPanel.TheInstrumentPanel;
                var blockOptionsA13 = new WTOptions(WTPosition.A1_3)
                {
                    VALUE = "0.0",
                    INFO = "WND",
                    VALUE_COLOUR = SKColors.White.WithAlpha(0x21),
                    UNITS_COLOUR=SKColors.White.WithAlpha(0x21),
                    SCALE=0.66f,
                };
                if (wind != null)
                {
                    var colour = WindHelper.GetSpeedColour(wind.Speed, wind.Units);
                    blockOptionsA13.VALUE = wind.Speed.ToString();
                    blockOptionsA13.UNITS = wind.Units;
                    blockOptionsA13.VALUE_COLOUR = colour;
                    blockOptionsA13.UNITS_COLOUR = colour;
                }
                helper.DrawBlock(canvas, blockOptionsA13);
                var blockOptionsC13 = new WTOptions(WTPosition.C1_3)
                {
                    VALUE_COLOUR=SKColors.White.WithAlpha(0x21),
                    INFO_COLOUR=SKColors.White.WithAlpha(0x21),
                    SCALE = 0.66f,
                };
                if (wind != null)
                {
                    // The angle gets a degree sign, and the info line shows the name of the
                    // reference enum value.
                    blockOptionsC13.VALUE = $"{wind.Angle}{"\u00B0"}";
                    blockOptionsC13.INFO = $"{wind.Reference}";
                    blockOptionsC13.VALUE_COLOUR=SKColors.White;
                    blockOptionsC13.INFO_COLOUR=SKColors.White;
                }
                helper.DrawBlock(canvas, blockOptionsC13);
                var blockOptionsA33 = new WTOptions(WTPosition.A3_3)
                {
                    VALUE = "0.0",
                    UNITS = "T",
                    INFO = "HDG",
                    VALUE_COLOUR = SKColors.White.WithAlpha(0x21),
                    UNITS_COLOUR = SKColors.White.WithAlpha(0x21),
                    SCALE = 0.66f,
                };
                if (panel != null)
                {
                    if (panel.HeadingReceiver != null && panel.HeadingReceiver.Heading != null)
                    {
                        var heading = panel.HeadingReceiver.Heading;
                        // The heading colour follows its TrafficLight state through GetBrush; only
                        // the paint's colour is used.
                        var brush = WidgetHelper.GetBrush(heading.TrafficLight);
                        blockOptionsA33.VALUE = $"{heading.Reading}{"\u00B0"}";
                        blockOptionsA33.VALUE_COLOUR = brush.Color;
                        blockOptionsA33.UNITS_COLOUR = brush.Color;  
                    }
                }
                
                helper.DrawBlock(canvas, blockOptionsA33);
                var blockOptionsC33 = new WTOptions(WTPosition.C3_3)
                {
                    VALUE = "0.0",
                    UNITS = "kn",
                    INFO = "STW",
                    VALUE_COLOUR = SKColors.White.WithAlpha(0x21),
                    UNITS_COLOUR = SKColors.White.WithAlpha(0x21),
                    SCALE = 0.66f,
                };
                if (panel != null)
                {
                    if (panel.SpeedLogReceiver != null && panel.SpeedLogReceiver.WaterSpeed != null)
                    {
                        var speed = panel.SpeedLogReceiver.WaterSpeed;
                        blockOptionsC33.VALUE=speed.WaterSpeedKnots.ToString();
                        blockOptionsC33.VALUE_COLOUR=SKColors.White;
                        blockOptionsC33.UNITS_COLOUR=SKColors.White;
                    }
                }
                helper.DrawBlock(canvas, blockOptionsC33);
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }
        /// <summary>
        /// Draws three layers centred on the widget: the card rotated by compassRotation, the
        /// vessel rotated by vesselRotation, and, when wind is known, a line from the card centre.
        /// The bitmaps built by Draw are square, so each bitmap's width serves for both centring
        /// offsets.
        /// </summary>
        void DrawCompass(SKCanvas canvas)
        {
            if (compassBitmap == null || shipShapeBitmap == null) return;
            try
            {
                int compassWidth = compassBitmap.Width;
                int shipShapeWidth = shipShapeBitmap.Width;

                canvas.Save();
                canvas.Translate((Width - compassWidth) / 2, (Height - compassWidth) / 2);
                // Rotate the image
                using SKBitmap rotatedImage1 = WidgetHelper.RotateImage(compassBitmap, (float)compassRotation);
                // Draw the rotated image
                canvas.DrawBitmap(rotatedImage1, new SKPoint(0,0));
                canvas.Restore();
                
                canvas.Save();
                canvas.Translate((Width - shipShapeWidth) / 2, (Height - shipShapeWidth) / 2);
                // Rotate the image
                using SKBitmap rotatedImage2 = WidgetHelper.RotateImage(shipShapeBitmap, (float)vesselRotation);
                // Draw the rotated image
                canvas.DrawBitmap(rotatedImage2, new SKPoint(0,0));
                canvas.Restore();

                canvas.Save();
                canvas.Translate((Width - compassWidth) / 2, (Height - compassWidth) / 2);
                if (wind != null)
                {
                    var center = new SKPoint(0,0);
                    // The line points straight up from the origin, with a length of 0.425 of the
                    // card width (168.3 px for a 396 px card). It is rotated by windLineRotation
                    // and then moved to the card centre, so it turns about its start point.
                    // Positive angles turn clockwise on screen because y grows downward.
                    var point = new SKPoint(0,-compassBitmap.Width * 0.425f);
                    var points = new[] { center, point };
                    var paint = new SKPaint()
                    {
                        IsStroke = true,
                        StrokeWidth = 5 * Scale,
                        IsAntialias = true,
                        StrokeCap = SKStrokeCap.Round
                    };
                    paint.Color = WindHelper.GetSpeedColour(wind.Speed, wind.Units);
                    using var path = new SKPath();
                    path.AddPoly(points,false);
                    path.Transform(SKMatrix.CreateRotationDegrees((float)windLineRotation));
                    var offset = SKMatrix.CreateTranslation(compassBitmap.Width / 2, compassBitmap.Height / 2);
                    path.Transform(offset);
                    canvas.DrawPath(path, paint);
                }
                canvas.Restore();
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            canvas.Restore();
        }
        /// <summary>
        /// Releases both bitmaps and unsubscribes the update handler from the panel's receiver, so
        /// the panel no longer calls into this widget.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            
            if (compassBitmap != null) 
            {
                compassBitmap.Dispose();
                compassBitmap = null;
            }

            if (shipShapeBitmap != null)
            {
                shipShapeBitmap.Dispose();
                shipShapeBitmap = null;
            }
            wind = null;
            var rec = InstrumentPanel.TheInstrumentPanel.AnemometerReciever as AbstractSignalTimeOutReceiver;
            if (rec != null)
                rec.OnUpdate -= UpdateAnemometerReciever;
        }
    }

    /// <summary>
    /// Converts a wind speed into a colour on a five-stop gradient, shared by the wind line and the
    /// speed text.
    /// </summary>
    public static class WindHelper
    {
        /// <summary>
        /// Gradient stops from low to high speed, placed evenly at 0, 0.25, 0.5, 0.75 and 1 in
        /// GetSpeedColour.
        /// </summary>
        private static readonly string[] GradientColours = new[]
        {
            "#0aefff",
            "#a1ff0a",
            "#deff0a",
            "#ffd300",
            "#9b5de5",
        };
        /// <summary>
        /// Normalises speed against a full-scale value chosen per unit, then linearly interpolates
        /// each ARGB channel between the two neighbouring stops.
        /// </summary>
        public static SKColor GetSpeedColour(double speed,string units)
        {
            // Nautical Miles per Hour- Kilometers per Hour = 1.852001
            // Nautical Miles per Hour- Knots = 1

            // Nautical Miles per Hour - Land Miles per Hour = 1.150779
            // Nautical Miles per Hour - Feet per Second = 1.6878099
            // Nautical Miles per Hour - Meters per Second = 1.852

            var modVal=0.0;
            // Full-scale speed per unit: a speed at or above it gives the last stop. For any other
            // units string modVal stays 0, so every non-negative speed maps to offset 1.
            switch (units)
            {
                case "kn":
                    modVal = 1 * 62.203;
                    break;
                case "m/s":
                    modVal = 1 * 32;
                    break;
                case "km/h":
                    modVal = 1 * 115.2;
                    break;
            }

            // Position on the gradient, e.g. 12 m/s gives 12/32 = 0.375.
            double offset= speed >= modVal ? 1 : speed / modVal;
            
            var gc = new[]
            {
                (  SKColor.Parse(GradientColours[0]),  0.00f),
                (  SKColor.Parse(GradientColours[1]),  0.25f),
                (  SKColor.Parse(GradientColours[2]),  0.50f),
                (  SKColor.Parse(GradientColours[3]),  0.75f),
                (  SKColor.Parse(GradientColours[4]),  1.00f),
            }.ToList();


            // An offset within 0.0001 of a stop returns that stop's colour directly. If nothing
            // matches, FirstOrDefault yields a default tuple at position 0, and the check below
            // fails unless offset is near 0, which would already have matched the first stop.
            var match= gc.FirstOrDefault(i => Math.Abs(i.Item2 - offset) < 0.0001f);

            if (Math.Abs(match.Item2 - offset) < 0.0001f)
            {
                return match.Item1;
            }

            // Both neighbouring stops exist only while offset lies between 0 and 1; otherwise
            // First throws. Offsets at a stop were returned above, so lower and higher differ and
            // the divisor below is non-zero.
            var lowerColour = gc.Where(i => i.Item2 <= offset).OrderByDescending(i=>i.Item2).First();

            var higherColour = gc.Where(i => i.Item2 >= offset).OrderBy(i=>i.Item2).First();
            
            // Fraction between the two stops, e.g. 0.375 between 0.25 and 0.5 gives adj = 0.5,
            // halfway between the second and third colours.
            var adj = (offset - lowerColour.Item2) / (higherColour.Item2 - lowerColour.Item2);

            // Each channel is interpolated and then truncated to a byte.
            var a = (byte)(lowerColour.Item1.Alpha + adj * (higherColour.Item1.Alpha - lowerColour.Item1.Alpha));
            var r = (byte)(lowerColour.Item1.Red + adj * (higherColour.Item1.Red - lowerColour.Item1.Red));
            var g = (byte)(lowerColour.Item1.Green + adj * (higherColour.Item1.Green - lowerColour.Item1.Green));
            var b = (byte)(lowerColour.Item1.Blue + adj * (higherColour.Item1.Blue - lowerColour.Item1.Blue));
            
            
            SKColor adjColor= new SKColor(r, g, b, a);
            return adjColor;
        }
    }
   
}
