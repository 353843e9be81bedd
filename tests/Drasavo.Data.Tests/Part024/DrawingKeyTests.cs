/*
 * Pins the cache-key strings of BrushInfo, PenInfo and TextInfo, so paints that differ in brush
 * type, colour, pen settings, width or font get different keys.
 */
using Quamero.Media;
using Xunit;

namespace Drasavo.Data.Tests.Part024
{
    public class DrawingKeyTests
    {
        [Fact]
        public void KeysNameEverythingThatTellsPaintsApart()
        {
            var red = new BrushInfo("Red");
            Assert.Equal("SolidColourBrush_Red_1", red.Key);
            Assert.True(red.IsSolidColour);
            Assert.NotEqual(red.Key, new BrushInfo("Red", BrushType.ImageBrush).Key);

            var pen = new PenInfo(red, 2) { LineJoin = LineJoin.Round, DashStyle = DashStyle.Dot };
            // The pen key is the brush key followed by the pen's style settings and, last, its
            // width of 2.
            Assert.Equal("SolidColourBrush_Red_1_Flat_Flat_Round_Flat_Dot_2", pen.Key);
            Assert.NotEqual(pen.Key, new PenInfo(red, 1) { LineJoin = LineJoin.Round, DashStyle = DashStyle.Dot }.Key);

            Assert.Equal("Arial_SolidColourBrush_Red_1_12", new TextInfo(red, "Arial", 12).Key);
        }
    }
}
