/*
 * Lays out value, units and info text blocks on a canvas of fixed width and height. Sizes come
 * from the scale given at construction: the large font is 120 times scale and the padding is 10
 * times scale. DrawBlock creates three WidgetText objects from a WTOptions, places them by the
 * block's Position, draws them and disposes them. The helper itself owns only a default paint,
 * which is cloned for each text.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.Widgets.Helpers
{
    public class WidgetTextHelper
    {
        /// <summary>
        /// Template paint, cloned for every text so that a colour set on one text never reaches
        /// another.
        /// </summary>
        private SKPaint defaultPaint;

        /// <summary>
        /// Base font size in pixels, truncated to int, e.g. scale 1.2 gives 144.
        /// </summary>
        private int fontSize;

        private int width;

        private int height;
        /// <summary>
        /// _margin insets every block from the canvas edges. padding separates the value from the
        /// units and the value from the info line.
        /// </summary>
        private float _margin;
        private float padding;

        public WidgetTextHelper(int width, int height,float scale,float margin=0)
        {
            this.width = width;
            this.height = height;
            this._margin = margin;
            this.padding = 10 * scale;
            this.fontSize = (int)(120 * scale);
            this.defaultPaint = new SKPaint()
            {
                IsAntialias = true,
                Color = SKColors.White,
            };
        }

        /// <summary>
        /// Large, Medium and Small are the base size and its integer half and quarter, e.g. 144, 72
        /// and 36.
        /// </summary>
        public int Large
        {
            get
            {
                return fontSize;
            }
        }

        public int Medium
        {
            get
            {
                return fontSize / 2;
            }
        }

        public int Small
        {
            get
            {
                return fontSize / 4;
            }
        }

        /// <summary>
        /// Value text size is the base size times the block scale, e.g. 144 × 0.66 = 95.04.
        /// </summary>
        public WidgetText TextLarge(string text,float scale=1)
        {
            var paint=defaultPaint.Clone();
            var s = fontSize * scale;
            return new WidgetText(text, s, paint);
        }

        /// <summary>
        /// Small text uses a third of the base size, divided as integers before scaling: 144 / 3 =
        /// 48, then × 0.66 = 31.68. Null text is replaced with an empty string.
        /// </summary>
        public WidgetText TextSmall(string text,float scale=1)
        {
            var paint = defaultPaint.Clone();
            var s = fontSize / 3 * scale;
            return new WidgetText(!string.IsNullOrEmpty(text) ? text : "", s, paint);
        }

        /// <summary>
        /// Value and units are bold while the info text keeps normal weight. All y coordinates are
        /// baselines, and offsetX and offsetY shift the whole block. A Position not handled below
        /// draws nothing, but the three texts are still disposed.
        /// </summary>
        public void DrawBlock(SKCanvas c,WTOptions o,int offsetX=0,int offsetY=0)
        {
            var valueText=TextLarge(o.VALUE,scale:o.SCALE).Set(SKFontStyle.Bold).Set(o.VALUE_COLOUR);
            var unitsText=TextSmall(o.UNITS,scale: o.SCALE).Set(SKFontStyle.Bold).Set(o.UNITS_COLOUR);
            var infoText =TextSmall(o.INFO,scale: o.SCALE).Set(o.INFO_COLOUR);
            switch (o.Position)
            {
                case WTPosition.A1_3:
                case WTPosition.A1_4:
                    // The extra gap below the value applies only when the value has measured
                    // width, so an empty value does not push the info line down. The same rule
                    // holds in the later cases.
                    var textP = valueText.Width != 0 ? padding : 0;
                    // Top-left block: the value sits at the left margin with its baseline one
                    // value height below the top. The units follow a padding gap after the value,
                    // and the info line sits under both.
                    c.DrawText(valueText.Text, _margin+offsetX, _margin+valueText.Height+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, _margin+valueText.Width + padding+offsetX, _margin+valueText.Height+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, _margin+offsetX, _margin+valueText.Height+infoText.Height + textP+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.B1_3:
                    valueText = valueText.Set(SKTextAlign.Center);
                    unitsText = unitsText.Set(SKTextAlign.Center);
                    infoText = infoText.Set(SKTextAlign.Center);
                    var textP1 = valueText.Width != 0 ? padding : 0;
                    // textPX is half the combined width of value, gap and units, which centres the
                    // pair as one unit. E.g. value 100, units 40 and padding 12 give textPX 76, so
                    // the value spans width/2 − 76 to width/2 + 24 and the units span width/2 + 36
                    // to width/2 + 76.
                    var textPX = (valueText.Width + unitsText.Width + padding) / 2;
                    c.DrawText(valueText.Text, width/2-(textPX-valueText.Width/2)+offsetX, _margin+valueText.Height+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, width/2+(textPX-unitsText.Width/2)+offsetX, _margin+valueText.Height+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, width/2+offsetX, _margin+infoText.Height+valueText.Height+textP1+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.A2_4:
                    var textP2 = valueText.Width != 0 ? padding : 0;
                    // These two cases start the block at a quarter and at half of the width, and
                    // the margin is not applied to x.
                    c.DrawText(valueText.Text, width / 4+offsetX, _margin+valueText.Height+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, width/4+valueText.Width + padding+offsetX, _margin+valueText.Height+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, width / 4 + offsetX, _margin+infoText.Height+valueText.Height + textP2+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.A3_4:
                    var textP3 = valueText.Width != 0 ? padding : 0;
                    c.DrawText(valueText.Text, width / 2+offsetX, _margin+valueText.Height+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, width /2+ valueText.Width + padding+offsetX, _margin+valueText.Height+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, width /2+ offsetX, _margin+infoText.Height+valueText.Height + textP3+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.C1_3:
                case WTPosition.D1_4:
                    // Right-aligned block: x is the right edge, so the value ends at the right
                    // margin. The units end a padding gap before the value's left edge, so they
                    // appear to the left of the value.
                    valueText = valueText.Set(SKTextAlign.Right);
                    unitsText = unitsText.Set(SKTextAlign.Right);
                    infoText = infoText.Set(SKTextAlign.Right);
                    var textP4 = valueText.Width != 0 ? padding : 0;
                    c.DrawText(valueText.Text, width-_margin+offsetX, _margin+valueText.Height+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, width-valueText.Width - padding-_margin+offsetX, _margin+valueText.Height+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, width -_margin+ offsetX,_margin+valueText.Height+ infoText.Height + textP4+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.A3_3:
                case WTPosition.A4_4:
                    var textP5 = valueText.Width != 0 ? padding : 0;
                    // Bottom blocks put the value baseline at the bottom margin. The info line is
                    // raised above it by the value height plus the optional gap.
                    c.DrawText(valueText.Text, _margin+offsetX, height-_margin+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, _margin+valueText.Width + padding+offsetX, height-_margin+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, _margin+offsetX, height - textP5 - valueText.Height-_margin+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.B3_3:
                    valueText = valueText.Set(SKTextAlign.Center);
                    unitsText = unitsText.Set(SKTextAlign.Center);
                    infoText = infoText.Set(SKTextAlign.Center);
                    var textPX3 = (valueText.Width + unitsText.Width + padding) / 2;
                    c.DrawText(valueText.Text, width/2-(textPX3-valueText.Width/2)+offsetX, height-_margin+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, width / 2 + (textPX3 - unitsText.Width / 2)+offsetX,height-_margin+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    // Unlike the other bottom cases, this centred one always adds padding above
                    // the value, even when the value is empty.
                    c.DrawText(infoText.Text, width / 2+offsetX, height - padding - valueText.Height-_margin+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.C3_3:
                case WTPosition.D4_4:
                    valueText = valueText.Set(SKTextAlign.Right);
                    unitsText = unitsText.Set(SKTextAlign.Right);
                    infoText = infoText.Set(SKTextAlign.Right);
                    var textP6 = valueText.Width != 0 ? padding : 0;
                    c.DrawText(valueText.Text, width-_margin+offsetX, height-_margin+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, width - valueText.Width - padding-_margin+offsetX,height-_margin+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, width-_margin+offsetX, height - textP6 - valueText.Height-_margin+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.A2_3:                    
                    // Middle-left block: the value baseline is half a value height below the
                    // vertical centre, which centres the value on it, and the info line goes
                    // above.
                    c.DrawText(valueText.Text, _margin+offsetX, height / 2 + valueText.Height / 2+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, _margin+valueText.Width + padding+offsetX, height / 2 + valueText.Height / 2+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, _margin+offsetX, (height / 2) - valueText.Height / 2 - infoText.Height / 2 - padding+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.B2_3:
                    infoText = infoText.Set(SKTextAlign.Center);
                    // Only the info text is drawn here, centred both ways; value and units are
                    // ignored.
                    c.DrawText(infoText.Text, width / 2+offsetX, height / 2 + infoText.Height / 2+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
                case WTPosition.C2_3:
                    valueText = valueText.Set(SKTextAlign.Right);
                    unitsText = unitsText.Set(SKTextAlign.Right);
                    infoText = infoText.Set(SKTextAlign.Right);
                    // Middle-right mirrors middle-left with right-aligned text, and the units sit
                    // left of the value.
                    c.DrawText(valueText.Text, width-_margin+offsetX, height / 2 + valueText.Height / 2+offsetY, valueText.Align, valueText.Font, valueText.Paint);
                    c.DrawText(unitsText.Text, width - valueText.Width - padding-_margin+offsetX, height / 2 + valueText.Height / 2+offsetY, unitsText.Align, unitsText.Font, unitsText.Paint);
                    c.DrawText(infoText.Text, width-_margin+offsetX, (height / 2) - valueText.Height / 2 - infoText.Height / 2 - padding+offsetY, infoText.Align, infoText.Font, infoText.Paint);
                    break;
            }
            // Each WidgetText owns a cloned paint and a font, so all three are released after
            // every block.
            valueText.Dispose();
            unitsText.Dispose();
            infoText.Dispose();
        }

        /// <summary>
        /// Releases only the template paint, since each block's texts are disposed in DrawBlock.
        /// </summary>
        public void Dispose()
        {
            defaultPaint.Dispose();
        }
    }
}
