/*
 * An SKPaint that also carries the string key it was created with.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class StandardPen : SKPaint
    {
        private readonly string key;
        public StandardPen(string key)
        {
            this.key = key;
        }

        public string Key => key;
    }
}
