/*
 * Describes text styling as a brush, a font name and a font size, all read-only after
 * construction, and builds a Key from them.
 */
namespace Quamero.Media {
    public class TextInfo {

        BrushInfo brushInfo;
        string fontName;
        float fontSize;

        public TextInfo(BrushInfo brushInfo, string fontName, float fontSize) {
            this.brushInfo = brushInfo;
            this.fontName = fontName;
            this.fontSize = fontSize;
        }
        public string FontName {
            get {
                return fontName;
            }
        }

        public BrushInfo BrushInfo {
            get {
                return brushInfo;
            }
        }

        public float FontSize {
            get {
                return fontSize;
            }
        }

        public string Key {
            get {
                // Font name comes first, then the brush key, then the size, e.g.
                // Arial_SolidColourBrush_Black_1_12; a null BrushInfo makes this throw.
                return string.Format("{0}_{1}_{2}", FontName, BrushInfo.Key, FontSize);
            }
        }
    }
}
