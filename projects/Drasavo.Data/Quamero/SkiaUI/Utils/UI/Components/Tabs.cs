/*
 * Horizontal tab strip that splits its width evenly among TabItems on every render, draws a
 * rounded background, then each tab and finally any regular Children.
 */
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using SkiaSharp;
using System.Collections.Generic;

namespace Quamero.SkiaUI.Utils.UI.Components
{
    public class Tabs : UIElement
    {
        public Tabs() : base() { }
        public Tabs(string id) : base(id) { }

        public float CornerRadius { get; set; }
        public List<Tab> TabItems { get; set; } = new List<Tab>();
        public List<Tab> _tabItems = new List<Tab>();

        public void CalculateLayout()
        {
            // A 300-wide strip with three tabs yields 100-wide tabs at Left, Left+100 and
            // Left+200; with no tabs the division is non-finite but the loop never runs.
            float itemWidth = Bounds.Width / TabItems.Count;
            float itemHeight = Bounds.Height;
            // Tabs are placed from the strip's own Left and Top.
            float x = Bounds.Left;
            float y = Bounds.Top;

            foreach (var tab in TabItems)
            {
                tab.Bounds = SKRect.Create(x, y, itemWidth, itemHeight);
                x += itemWidth;
            }
        }

        public override void Render(SKCanvas canvas)
        {
            CalculateLayout();
            canvas.DrawRoundRect(Bounds, CornerRadius, CornerRadius, Background);

            foreach (var tab in TabItems)
                tab.Render(canvas);

            base.Render(canvas);
        }
    }
}
