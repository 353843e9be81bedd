/*
 * Holds the text, colours, scale and position of one value/units/info block for
 * WidgetTextHelper.DrawBlock. Strings default to empty, colours to white and SCALE to 1.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.Widgets.Helpers
{
    public class WTOptions
    {
        public WTOptions(WTPosition position)
        {
            this.Position = position;
        }

        public string VALUE { get; set; }= "";
        public string UNITS { get; set; } = "";
        public string INFO { get; set; } = "";
        
        public WTPosition Position { get; set; }
        
        public float SCALE { get; set; }=1;

        public SKColor VALUE_COLOUR { get; set; } = SKColors.White;

        public SKColor UNITS_COLOUR { get; set; } = SKColors.White;

        public SKColor INFO_COLOUR { get; set; } = SKColors.White;
        
    }
}
