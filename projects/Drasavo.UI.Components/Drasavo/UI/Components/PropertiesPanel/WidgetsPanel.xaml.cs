/*
 * Hosts at most one widget at a time on a Skia surface. Load disposes the current widget before
 * building the new one, and hooks the widget's refresh callback. PaintSurface then draws whichever
 * widget is held, or nothing at all.
 */
using System;
using System.Windows.Controls;
using Quamero.SkiaUI.Widgets;
using Quamero.SkiaUI.Widgets.Collection;
using SkiaSharp.Views.Desktop;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Shows one widget full screen over the chart (MainWindow's tools and vessel buttons): Load
    /// takes the widget's Id ("rollingroad" or "perspective"), Unload disposes it.
    /// </summary>
    public partial class WidgetsPanel : UserControl
    {
        private IWidget widget;

        public WidgetsPanel()
        {
            InitializeComponent();
        }

        public void Load(string widgetId)
        {
            // Unloading first means an unknown id still clears the panel. For example, Load("x")
            // disposes the old widget, redraws a blank surface and returns.
            Unload();
            switch (widgetId)
            {
                case "rollingroad":
                    widget = new RollingRoad(0);
                    break;
                case "perspective":
                    widget = new Perspective();
                    break;
                default:
                    return;
            }
            // The widget asks for redraws through OnRefresh; without this hook it would only be
            // repainted on layout changes.
            widget.OnRefresh = OnRefresh_Widget;
            uiWidget.InvalidateVisual();
        }

        public void Unload()
        {
            if (widget != null)
            {
                widget.Dispose();
                widget = null;
            }
            uiWidget.InvalidateVisual();
        }

        // --- drawing

        private void uiWidget_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Clearing on every paint keeps the surface blank once the widget is unloaded.
            e.Surface.Canvas.Clear();
            widget?.Draw(e.Surface.Canvas, e.Info);
        }

        private void OnRefresh_Widget()
        {
            // Dispatcher.Invoke runs the invalidation on the UI thread, whichever thread the
            // widget raises its refresh on.
            this.Dispatcher.Invoke(new Action(uiWidget.InvalidateVisual));
        }
    }
}
