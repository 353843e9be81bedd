using System.IO;
using System.Reflection;
using Drasavo.Data.S52;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part029
{
    public class S52ThemeTests
    {
        [Fact]
        public void SwitchingDayToNightChangesThemedColoursAndTellsListeners()
        {
            lock (ThemeLock.Gate)
            {
                string changedTo = null;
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
                    Assert.Equal(SKColor.Parse("#C9B97A").WithAlpha(127), WithTheme("DayBrightTheme", () => ENCTheme.Brush(S52Brush.LANDA, 50)().Color));
                }
                finally
                {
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
                var pen = ENCTheme.ScaledPen("SOLD-2", S52Brush.CSTLN);
                Assert.Equal(SKColor.Parse("#525A5C"), pen().Color);
                float dayWidth = pen().StrokeWidth;
                Assert.True(dayWidth > ENCTheme.ScaledPen("SOLD-1", S52Brush.CSTLN)().StrokeWidth);

                ENCTheme.ActiveTheme = "DuskBlackTheme";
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
                using (Stream stream = assembly.GetManifestResourceStream("Drasavo.Data.Lookups." + name + ".lut"))
                {
                    table.LoadTable(stream);
                }
                Assert.Equal(name, table.Name);
                Assert.NotNull(table.SymbolisationFailure);
            }
        }

        private static SKColor WithTheme(string theme, System.Func<SKColor> read)
        {
            ENCTheme.ActiveTheme = theme;
            return read();
        }
    }

    internal static class ThemeLock
    {
        /// <summary>ENCTheme is static: tests that switch it take this lock.</summary>
        public static readonly object Gate = new object();
    }
}
