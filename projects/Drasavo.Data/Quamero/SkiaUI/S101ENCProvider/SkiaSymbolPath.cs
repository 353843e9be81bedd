/*
 * Pairs a Skia path with the paint used to draw it, so one Dispose call releases both native
 * objects.
 */
using System;
using SkiaSharp;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class SkiaSymbolPath : IDisposable
    {
        public SKPath SKPath;
        public SKPaint SKPaint;

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls, or a later finalizer run, do nothing.
            if (!disposedValue)
            {
                SKPath?.Dispose();
                SKPaint?.Dispose();

                disposedValue = true;
            }
        }

        ~SkiaSymbolPath()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            // Once disposed explicitly, the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
