/*
 * Tab item drawn by a Tabs strip; it is not a UIElement, so it has no children or background of
 * its own.
 */
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.UI.Components
{
    public class Tab : IUIElement
    {
        public Tab(string id) => Id = id;
        public string Id { get; }
        public SKRect Bounds { get; set; }
        public Icon Icon { get; set; }
        public Label Label { get; set; }

        public void Render(SKCanvas canvas)
        {
            if (Icon != null)
            {
                canvas.Save();
                canvas.ClipRect(Bounds, SKClipOperation.Intersect);
                // The clip is set before translating, so it covers the tab in outer coordinates;
                // after the shift, Icon and Label offset themselves by their own bounds, so those
                // act as positions within the tab.
                canvas.Translate(Bounds.Left, Bounds.Top);
                Icon.Render(canvas);
                canvas.Restore();
            }

            // A label reading "0" is hidden, though the icon has already been drawn.
            if (Label != null && Label.Value == "0")
            {
                return;
            }

            // Label with Icon
            if (Label != null && Icon != null)
            {
                canvas.Save();
                canvas.ClipRect(Bounds, SKClipOperation.Intersect);
                canvas.Translate(Bounds.Left, Bounds.Top);
                Label.Render(canvas);
                canvas.Restore();
            }

            // Label without Icon
            if (Label != null && Icon == null)
            {
                canvas.Save();
                canvas.ClipRect(Bounds, SKClipOperation.Intersect);
                canvas.Translate(Bounds.Left, Bounds.Top);
                Label.Render(canvas);
                canvas.Restore();
            }
        }
    }
}
