/*
 * Element whose bounds are fixed at construction and whose rendering is just its children drawn in
 * order.
 */
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.UI.Components
{
    public class Container : UIElement
    {
        public Container(SKRect bounds) => Bounds = bounds;

        public override void Render(SKCanvas canvas)
        {
            base.Render(canvas);
        }
    }
}
