/*
 * Enumerations for line caps, dash patterns, brush kinds and line joins; BrushInfo and PenInfo
 * store them and print their member names into keys.
 */
namespace Quamero.Media {

    public enum CapStyle {
        Flat,
        Round,
        Square,
        Trianlge
    }

    public enum DashStyle {
        Custom,
        Dash,
        DashDot,
        DashDotDot,
        Dot
    }

    public enum BrushType {
        SolidColourBrush,
        LinearGradientBrush,
        RadialGradientBrush,
        ImageBrush
    }

    public enum LineJoin {
        Bevel,
        Mitre,
        BevelOrMitre,
        Round
    }
}
