using SkiaSharp;
using System.Runtime.InteropServices;

namespace Quamero.SkiaUI.Utils.S100
{
    public class S100SkiaExtensions
    {
        public static SKImage CreateSKImage(int width, int height, byte[] arr)
        {
            // Unpremul with the platform color type means arr must already be in that byte order,
            // four bytes per pixel, row after row.
            SKImage sKImage = SKImage.Create(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Unpremul));
            using (var pixmap = sKImage.PeekPixels())
            {
                // Returning the image unfilled lets callers always get a non-null image.
                if (pixmap is null) //pixmap is null when it is an empty bitmap
                {
                    return sKImage;
                }

                var ptr = pixmap.GetPixels(); // raw pixels

                // copy the managed pixel data into the native buffer
                if (arr.Length == pixmap.Info.BytesSize)
                {
                    // The copy only runs when the sizes match exactly, e.g. 256x256 needs 262144
                    // bytes; otherwise the image keeps its undefined contents.
                    Marshal.Copy(arr, 0, ptr, arr.Length); // copy managed data into native
                }
            }
            return sKImage;
        }
    }
}
