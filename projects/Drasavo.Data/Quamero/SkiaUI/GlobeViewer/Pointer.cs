/*
 * Holds one process-wide pointer position in a static field that starts at GeogPosition(0, 0,
 * true) and that any code can replace.
 */
using System.Numerics;
using Drasavo.Data.Navigation;
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    public static class Pointer
    {
        private static IGeogPosition geogPosition = new GeogPosition(0, 0, true);

        public static IGeogPosition GeogPosition
        {
            get { return geogPosition; }
            set { geogPosition = value; }
        }
    }
}
