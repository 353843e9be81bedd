/*
 * Enumerations for text placement and styling; members carry explicit numeric codes, so values
 * start at 1 or 4, not 0.
 */
namespace Quamero.SkiaUI.S57ENCProvider
{
    public enum TextHorizontalAlignment { Centre = 1, Right = 2, Left = 3 }
    public enum TextVerticalAlignment { Bottom = 1, Centre = 2, Top = 3 }

    public enum TextStyle { Plain = 1 }
    public enum TextWeight { Light = 4, Medium = 5, Bold = 6 }
    public enum TextSpacing { Fitted = 1, Standard = 2, Wrapped = 3 }
    public enum TextWidth { Upright = 1 }
}
