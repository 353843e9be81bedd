/*
 * Base for widgets that holds size, virtual size, scale, padding, background colour and a refresh
 * callback. CheckSizeChanged only compares and does not store the new size, so callers assign
 * Width and Height themselves. Dispose releases the text helper and drops the callback.
 */
using System;
using Quamero.SkiaUI.Widgets.Helpers;
using SkiaSharp;

namespace Quamero.SkiaUI.Widgets
{
    public class BaseWidget
    {
        protected WidgetTextHelper helper;
        /// <summary>
        /// Starts true so the first layout counts as a size change.
        /// </summary>
        protected bool IsSizeChanged = true;

        public BaseWidget()
        {
        }

        public string Id { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float VirtualWidth { get; set; }
        public float VirtualHeight { get; set; }
        public float Scale { get; set; }
        public float Padding { get; set; }
        public Action OnRefresh { get; set; }
        public SKColor BackgroundColor { get; set; } = SKColors.Black.WithAlpha(0);

        public void CheckSizeChanged(int newWidth, int newHeight)
        {
            IsSizeChanged = Width != newWidth || Height != newHeight;
        }

        public virtual void Dispose()
        {
            if (helper != null)
            {
                helper.Dispose();
            }
            helper = null;
            OnRefresh = null;
        }
    }
}
