using System.Numerics;

namespace Quamero.SkiaUI.WPF
{
    /// <summary>
    /// WPF points as the vectors the globe presenter takes (MainWindow's title bar position).
    /// </summary>
    public static class WindowsPointExtensions
    {
        // ------------------------------------------------------------------------
        // Conversions

        /// <summary>
        /// Narrows the point's doubles to floats.
        /// </summary>
        public static Vector2 ConvertToVector2(this System.Windows.Point inPt)
        {
            return new Vector2((float)inPt.X, (float)inPt.Y);
        }
    }
}
