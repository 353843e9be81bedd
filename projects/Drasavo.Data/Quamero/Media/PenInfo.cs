/*
 * Describes a stroke as a BrushInfo plus thickness, cap, join and dash settings, and combines them
 * into a Key string.
 */
namespace Quamero.Media {
    public class PenInfo {

        /// <summary>
        /// Leaves BrushInfo null, Thickness 0 and every enum at its first member (Flat, Bevel,
        /// Custom) until callers set the properties; Key throws while BrushInfo is null.
        /// </summary>
        public PenInfo() {

        }

        public PenInfo(BrushInfo brushInfo, float thickness) {
            BrushInfo = brushInfo;
            Thickness = thickness;
        }

        public BrushInfo BrushInfo {
            get;
            set;
        }

        public string Key {
            get {
                // Joins the brush key with the enum names and the thickness (the paint cache is
                // keyed on it). For example, "SolidColourBrush_Red_1_Flat_Flat_Bevel_Flat_Custom_2".
                return string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}", BrushInfo.Key, StartCap, DashCap, LineJoin, EndLineCap, DashStyle, Thickness);
            }
        }

        public CapStyle StartCap {
            get;
            set;
        }

        public CapStyle DashCap {
            get;
            set;
        }

        public LineJoin LineJoin {
            get;
            set;
        }

        public CapStyle EndLineCap {
            get;
            set;
        }

        public DashStyle DashStyle {
            get;
            set;
        }

        public float Thickness {
            get;
            set;
        }

        /// <summary>
        /// DrawThickness and Dashes are not part of Key, so pens that differ only in them get the
        /// same key.
        /// </summary>
        public float DrawThickness {
            get;
            set;
        }

        public float[] Dashes {
            get;
            set;
        }

        float DashOffset {
            get;
            set;
        }
    }
}
