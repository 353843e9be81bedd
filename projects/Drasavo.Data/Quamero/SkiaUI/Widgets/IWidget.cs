/*
 * Widget contract: draw to a sized canvas, dispose, and hold a refresh callback.
 */
using System;
using SkiaSharp;

namespace Quamero.SkiaUI.Widgets
{
    public interface IWidget
    {
        void Draw(SKCanvas canvas, SKImageInfo info);
        void Dispose();
        Action OnRefresh { get; set; }
    }
}
