/*
 * Checks the S-52 presentation layer. This covers switching the static ENCTheme and its brush and
 * pen factories, drawing a multi-part symbol, formatting text instructions, and loading and
 * matching lookup tables. Brushes and pens come back as functions that read the active theme each
 * time they are called, so one factory follows every theme change. Tests that switch ENCTheme take
 * ThemeLock.Gate and finish on the day theme, because the theme is static and shared with the
 * display tests in the same collection.
 */
using System.IO;
using System.Reflection;
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part029
{
    [Collection("ENCTheme")]
    public class S52ThemeTests
    {
        [Fact]
        public void SwitchingDayToNightChangesThemedColoursAndTellsListeners()
        {
            lock (ThemeLock.Gate)
            {
                string changedTo = null;
                // The handler keeps the last theme name it was told about.
                ThemeChangeEventHandler handler = name => changedTo = name;
                ENCTheme.ThemeChanged += handler;
                try
                {
                    ENCTheme.ActiveTheme = "DayBrightTheme";
                    var land = ENCTheme.Brush(S52Brush.LANDA);
                    Assert.Equal(SKColor.Parse("#C9B97A"), land().Color);

                    ENCTheme.ActiveTheme = "NightTheme";
                    Assert.Equal("NightTheme", changedTo);
                    Assert.Equal(SKColor.Parse("#282518"), ENCTheme.Brush(S52Brush.LANDA)().Color);
                    // An opacity of 50 gives alpha 127, about half of 255. WithTheme switches to
                    // day first, so the factory created inside the lambda reads the day colour.
                    Assert.Equal(SKColor.Parse("#C9B97A").WithAlpha(127), WithTheme("DayBrightTheme", () => ENCTheme.Brush(S52Brush.LANDA, 50)().Color));
                }
                finally
                {
                    // The handler is removed before the reset, so switching back to day is not
                    // recorded.
                    ENCTheme.ThemeChanged -= handler;
                    ENCTheme.ActiveTheme = "DayBrightTheme";
                }
            }
        }

        [Fact]
        public void ThemedPenTakesItsColourFromTheThemeAndItsWidthFromThePenResource()
        {
            lock (ThemeLock.Gate)
            {
                ENCTheme.ActiveTheme = "DayBrightTheme";
                // The pen factory is kept and called again after the theme switch below.
                var pen = ENCTheme.ScaledPen("SOLD-2", S52Brush.CSTLN);
                Assert.Equal(SKColor.Parse("#525A5C"), pen().Color);
                float dayWidth = pen().StrokeWidth;
                // SOLD-2 must come out wider than SOLD-1 under the same scaling.
                Assert.True(dayWidth > ENCTheme.ScaledPen("SOLD-1", S52Brush.CSTLN)().StrokeWidth);

                ENCTheme.ActiveTheme = "DuskBlackTheme";
                // The same factory, called again, now gives the dusk colour.
                Assert.Equal(SKColor.Parse("#292D2E"), pen().Color);
                ENCTheme.ActiveTheme = "DayBrightTheme";
            }
        }

        [Fact]
        public void ShippedLookupTablesLoadWithTheirNamesAndFailureRow()
        {
            var assembly = typeof(S52LookupTable).Assembly;
            foreach (var name in new[] { "Point-Paper", "Point-Simplified", "Line-Standard", "Area-Plain", "Area-Symbolised", "SLCONS03", "Area-AIO" })
            {
                var table = new S52LookupTable();
                // Each table is read from an embedded resource named
                // "Drasavo.Data.Lookups.<name>.lut" in the assembly that holds S52LookupTable.
                using (Stream stream = assembly.GetManifestResourceStream("Drasavo.Data.Lookups." + name + ".lut"))
                {
                    table.LoadTable(stream);
                }
                // The table's name must equal the resource name, and each table must carry a row
                // used when symbolisation fails.
                Assert.Equal(name, table.Name);
                Assert.NotNull(table.SymbolisationFailure);
            }
        }

        // INDHLT01 (the route-validation highlight) is a wide black ring with a yellow ring on it:
        // the picture holds both references, not only the last one.
        [Fact]
        public void SymbolOfSeveralReferencesDrawsEveryReference()
        {
            lock (ThemeLock.Gate)
            {
                ENCTheme.ActiveTheme = "DayBrightTheme";
                // The reference colours are read from themed pens so they match what the symbol
                // draws with.
                SKColor black = ENCTheme.ScaledPen("SOLD-4", S52Brush.CHBLK)().Color;
                SKColor yellow = ENCTheme.ScaledPen("SOLD-2", S52Brush.CHYLW)().Color;
                using SKPicture symbol = ENCTheme.CreateSymbolDrawing("INDHLT01", 0);
                // The origin is moved to the centre so a symbol drawn about its own origin stays
                // inside the 100 × 100 bitmap.
                using var bitmap = new SKBitmap(100, 100);
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Transparent);
                    canvas.Translate(50, 50);
                    canvas.DrawPicture(symbol);
                }

                // Only exact colour matches are counted, so both rings need at least one fully
                // covered pixel.
                int blackPixels = 0, yellowPixels = 0;
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        if (bitmap.GetPixel(x, y) == black) blackPixels++;
                        if (bitmap.GetPixel(x, y) == yellow) yellowPixels++;
                    }
                Assert.True(blackPixels > 0, "black pixels: " + blackPixels);
                Assert.True(yellowPixels > 0, "yellow pixels: " + yellowPixels);
            }
        }

        // A TE term with a width only (%4d) or a bare long float (%lf) formats the attribute value.
        [Fact]
        public void TextTermWithAWidthOrABareLongFloatFormatsTheValue()
        {
            var record = new FeatureRecordID(RecordName.Feature, 1, objectLabel: (int)GeoObjectLabel.SOUNDG) { ObjectGeometricPrimitive = GeometricPrimitive.Point };
            var feature = new Feature(new ObjectID(550, 1, 1), record);
            // VALSOU is given as the text "12", and both instructions format that one value.
            feature.SetAttribute(IHOAttribute.VALSOU, "12");

            // "%4d" pads to a width of four characters, giving two spaces before 12.
            Assert.Equal("  12", new FormattedTextInstruction("TE('%4d','VALSOU',1,2,2,'15110',0,0,CHBLK,11)").GetText(feature));
            Assert.Equal("12", new FormattedTextInstruction("TE('%lf','VALSOU',1,2,2,'15110',0,0,CHBLK,11)").GetText(feature));
        }

        // In a packed attribute field the last code, here ORIENT with no values, is tested too: a
        // white light without ORIENT takes the plain row.
        [Fact]
        public void PackedAttributeTestsKeepTheirLastCode()
        {
            var table = new S52LookupTable();
            // The table has a fallback row ("######"), a plain LIGHTS row and a LIGHTS row whose
            // packed attribute field "COLOUR1ORIENT" tests COLOUR = 1 and the presence of ORIENT.
            using (var stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(string.Join("\n",
                "* *** Lights",
                "\"######\",\"\",\"SY(QUESMRK1)\",\"4\",\"O\",\"STANDARD\",\"21010\"",
                "\"LIGHTS\",\"\",\"SY(INFORM01)\",\"8\",\"O\",\"STANDARD\",\"27070\"",
                "\"LIGHTS\",\"COLOUR1ORIENT\",\"SY(CHDATD01)\",\"8\",\"O\",\"STANDARD\",\"27070\""))))
            {
                table.LoadTable(stream);
            }
            var record = new FeatureRecordID(RecordName.Feature, 1, objectLabel: (int)GeoObjectLabel.LIGHTS) { ObjectGeometricPrimitive = GeometricPrimitive.Point };
            var light = new Feature(new ObjectID(550, 1, 1), record);
            light.SetAttribute(IHOAttribute.COLOUR, "1");

            // With COLOUR 1 but no ORIENT, the packed row fails on its last code, so the plain row
            // is chosen.
            Assert.Equal("LIGHTS", table.GetSymbolisation(light).Key);

            light.SetAttribute(IHOAttribute.ORIENT, "90");
            // The key is the object class followed by the row's attribute field, which shows that
            // the packed row was chosen.
            Assert.Equal("LIGHTSCOLOUR1ORIENT", table.GetSymbolisation(light).Key);
        }

        /// <summary>
        /// Switches the theme before calling read, so factories created inside read see that theme.
        /// The theme is left as set.
        /// </summary>
        private static SKColor WithTheme(string theme, System.Func<SKColor> read)
        {
            ENCTheme.ActiveTheme = theme;
            return read();
        }
    }

    /// <summary>
    /// Shared by both test classes of the "ENCTheme" collection.
    /// </summary>
    internal static class ThemeLock
    {
        /// <summary>ENCTheme is static: tests that switch it take this lock.</summary>
        public static readonly object Gate = new object();
    }
}
