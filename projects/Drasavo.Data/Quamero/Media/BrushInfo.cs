/*
 * Describes a brush by its colour key, brush type and opacity, and folds them into a Key string
 * that PenInfo and TextInfo embed in their own keys.
 */
namespace Quamero.Media {
    public class BrushInfo {

        string colourkey;

        public BrushInfo(string colourKey, BrushType brushType = BrushType.SolidColourBrush) {
            colourkey = colourKey;
            BrushType = brushType;
            // Opacity starts at 1, meaning fully opaque. It stays settable, so Key can change
            // after construction.
            Opacity = 1;
        }

        public string ColourKey {
            get {
                return colourkey;
            }
        }

        public string Key {
            get {
                // Opacity is printed in the current culture, e.g. ImageBrush with colour key Sky
                // and opacity 0.5 gives ImageBrush_Sky_0.5.
                return string.Format("{0}_{1}_{2}", BrushType, colourkey, Opacity);
            }
        }

        public float Opacity {
            get;
            set;
        }

        public BrushType BrushType {
            get;
            private set;
        }

        public virtual bool IsSolidColour {
            get {
                return BrushType == BrushType.SolidColourBrush;
            }
        }
    }
}
