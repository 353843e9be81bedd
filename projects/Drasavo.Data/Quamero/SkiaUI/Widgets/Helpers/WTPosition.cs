/*
 * Lists nine positions suffixed _3, then sixteen suffixed _4.
 */
namespace Quamero.SkiaUI.Widgets.Helpers
{
    public enum WTPosition
    {
        A1_3, B1_3, C1_3,
        A2_3, B2_3, C2_3,
        A3_3, B3_3, C3_3,

        /// <summary>
        /// Numbering continues, so A1_4 is 9.
        /// </summary>
        A1_4, B1_4, C1_4, D1_4,
        A2_4, B2_4, C2_4, D2_4,
        A3_4, B3_4, C3_4, D3_4,
        A4_4, B4_4, C4_4, D4_4,
    }
}
