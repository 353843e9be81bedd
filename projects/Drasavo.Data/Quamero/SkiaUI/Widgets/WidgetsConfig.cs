/*
 * Stores the widget area size in static properties set by the constructor, keeps the latest
 * instance in TheWidgets, and exposes two Action callbacks for toggle events.
 */
using System;

namespace Quamero.SkiaUI.Widgets
{
    public class WidgetsConfig
    {
        public static int Width { get;private set;}
        public static int Height { get; private set; }
        public static WidgetsConfig TheWidgets;
        public WidgetsConfig(int width, int height)
        {
            TheWidgets = this;
            Width = width;
            Height= height;
        }
        
        public Action OnRollingRoadWidgetFSToggled;
        public Action OnPerspectiveWidgetFSToggled;

    }
}
