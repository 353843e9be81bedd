using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    /// <summary>
    /// Sounding exposition relative to the surrounding depth area. Shoaler means shallower,
    /// matching the label.
    /// </summary>
    public enum EXPSOU {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Within the range of depth of the surrounding depth area")]
        WithinRange = 1,
        [EnumDisplayString (DisplayString = "Shallower than the range of depth of the surrounding depth area")]
        Shoaler = 2,
        [EnumDisplayString (DisplayString = "Deeper than the range of depth of the surrounding depth area")]
        Deeper = 3
    }
}
