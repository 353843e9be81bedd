/*
 * Base node of a UI tree: each element holds a rectangle, a background inherited up the parent
 * chain, and a child list. Adding children sets their Parent and restacks them vertically, and
 * Render walks the tree depth-first, so subclasses draw themselves and then call the base to draw
 * their children.
 */
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.UI.Components.Generic
{
    public class UIElement : IUIElement
    {
        private SKPaint _background;

        public UIElement() { }

        public UIElement(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public virtual SKRect Bounds { get; set; } = SKRect.Empty;

        public int Margin { get; set; } = 0;

        public float X => Bounds.Left;

        public float Y => Bounds.Top;

        public float Width => Bounds.Width;

        public float Height => Bounds.Height;  
         
        public UIElement Parent { get; set; }

        public SKPaint Background
        {
            // Falls back to the nearest ancestor's background; with none, a new transparent paint
            // is built on every read and is never stored in _background.
            get => _background ?? Parent?.Background ?? new SKPaint { Color = SKColors.Transparent };
            set => _background = value;
        }

        public List<UIElement> Children { get; set; } = new List<UIElement>();

        /// <summary>
        /// Shared by all elements; Icon and Label read it when they size themselves, so it must be
        /// set before they are constructed.
        /// </summary>
        public static double Density { get; set; } = 1;

        public void Add(UIElement child)
        {
            child.Parent = this;
            Children.Add(child);
            CalculateLayout();
        }

        public void Add(IEnumerable<UIElement> children)
        {
            foreach (var child in children)
            {
                child.Parent = this;
                Children.Add(child);
            }
            CalculateLayout();
        }

        public UIElement Get(string id)
        {
            return Children.FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// Swaps in an empty list without resetting the removed children's Parent or recalculating
        /// layout.
        /// </summary>
        public void Clear() => Children = new List<UIElement>();

        /// <summary>
        /// Stacks children top to bottom from 0,0 with x fixed at 0, keeping each child's size;
        /// margins of 5 with heights 20 then 30 put the tops at 5 and 35.
        /// </summary>
        private void CalculateLayout()
        {
            float x = 0;
            float y = 0;

            // Treat as columns
            foreach (var item in Children)
            {
                y += item.Margin;
                item.Bounds = SKRect.Create(x, y, item.Width, item.Height);
                y += item.Height;
                y += item.Margin;
            }
        }

        public virtual void Render(SKCanvas canvas)
        {
            foreach (var child in Children)
                child.Render(canvas);
        }

        /// <summary>
        /// Disposes this element's own background paint, if it has one.
        /// </summary>
        public void Dispose() => _background?.Dispose();
    }
}
