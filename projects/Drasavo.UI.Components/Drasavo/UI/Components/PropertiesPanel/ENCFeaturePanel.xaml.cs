/*
 * Edits one ENCManualUpdate feature: its geometry, its symbol or line style, its area fill and an
 * optional custom line style, with two Skia previews and the globe repainted after each change.
 * The manualUpdate field is the shared state, taken from DataContext in DataContextChanged, Loaded
 * and UpdateNavLine. UpdateNavLine picks the editors and the globe mouse mode by geometric
 * primitive, and hooks the shown Line or GeogPosition so its edits call UpdateSpatial.
 * UpdateSpatial writes those edits back into the feature's spatial and calls
 * UpdateManualFeatureDisplay. Unloading removes the previews, resets the globe tool and calls
 * Close on a surface's first exterior curve.
 */
using Drasavo.Data.Navigation;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using SGLibrary = Quamero.Data.S100;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Data.S101;
using DrasavoData = Drasavo.Data;

namespace Drasavo.UI.Components.PropertiesPanel
{
    public partial class ENCFeaturePanel : UserControl
    {
        /// <summary>
        /// Raised by the delete button with the current update, after CloseFeaturePanel has been
        /// called.
        /// </summary>
        public event EventHandler<ENCManualUpdate>? ManualUpdateDeletedEvent;
        /// <summary>
        /// The update every handler reads and writes; it is replaced whenever a new ENCManualUpdate
        /// arrives as DataContext.
        /// </summary>
        private ENCManualUpdate? manualUpdate;
        /// <summary>
        /// Line or symbol preview, created in Loaded and removed from uiView in Unloaded.
        /// </summary>
        private SkiaView? skiaLineView;
        /// <summary>
        /// Fill preview, created in Loaded and removed from uiFillView in Unloaded.
        /// </summary>
        private SkiaView? skiaAreaView;
        private SkiaHelperExtensions? skiaHelper;
        /// <summary>
        /// Working copy parsed from Feature.CustomStyle; uiCustomStyleChanged writes it back
        /// through AsString.
        /// </summary>
        private CustomLineStyle? customLineStyle;

        public ENCFeaturePanel()
        {
            InitializeComponent();
        }

        public ENCEditWindow? ENCEditWindow { get; set; }

        /// <summary>
        /// Read from the shared database each time, not stored in this panel.
        /// </summary>
        public S101CatalogueManager S101CatalogueManager
        {
            get
            {
                return SGLibrary.S100_DatabaseManager.TheDataBase.S101CatalogueManager;
            }
        }

        public Action CloseFeaturePanel { get; set; }

        /// <summary>
        /// Created on first read from the shared S100 database, then reused by every preview
        /// lookup.
        /// </summary>
        public SkiaHelperExtensions SkiaHelper
        {
            get
            {
                if (skiaHelper is null)
                    skiaHelper = new SkiaHelperExtensions(SGLibrary.S100_DatabaseManager.TheDataBase, null);
                return skiaHelper;
            }
        }

        /// <summary>
        /// Every geometry-specific panel starts collapsed, and UpdateNavLine then shows only the
        /// ones for this feature's primitive.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            uiLinePointsPanel.Visibility = Visibility.Collapsed;
            uiGeogPointPanel.Visibility = Visibility.Collapsed;
            SetFillVisiblity(Visibility.Collapsed);
            SetStyleTypeVisiblity(Visibility.Collapsed);

            // Each load builds fresh views and docks them at the top of their panels, with
            // clipping so drawing stays inside them.
            skiaLineView = new SkiaView();
            skiaLineView.PaintSurface += skiaLineView_PaintSurface;
            skiaLineView.ClipToBounds = true;
            uiView.Children.Add(skiaLineView);
            DockPanel.SetDock(skiaLineView, Dock.Top);

            skiaAreaView = new SkiaView();
            skiaAreaView.PaintSurface += skiaAreaView_PaintSurface;
            skiaAreaView.ClipToBounds = true;
            uiFillView.Children.Add(skiaAreaView);
            DockPanel.SetDock(skiaAreaView, Dock.Top);

            // UpdateNavLine reads DataContext itself, so it does not depend on the manualUpdate
            // re-read further down.
            UpdateNavLine();

            // Two-way, so the combo selection and Feature.Style follow each other; the source is
            // whatever manualUpdate holds at this point.
            Binding b = new Binding("Feature.Style");
            b.Source = manualUpdate;
            b.Mode = BindingMode.TwoWay;

            uiTypeCombo.SetBinding(ComboBox.SelectedItemProperty, b);
            // Points choose from symbol names, while curves and surfaces choose from line style
            // names, all keys of the S-101 portrayal catalogue.
            if (manualUpdate.Feature.GeometricPrimitive == GeometricPrimitive.Point)
                uiTypeCombo.ItemsSource = Symbols;
            else
                uiTypeCombo.ItemsSource = LineStyle;

            b = new Binding("Feature.Fill");
            b.Source = manualUpdate;
            b.Mode = BindingMode.TwoWay;

            uiTypeFillCombo.SetBinding(ComboBox.SelectedItemProperty, b);
            uiTypeFillCombo.ItemsSource = AreaFillStyle;

            manualUpdate = (ENCManualUpdate)this.DataContext;
            // When the feature invokes OnUpdate, UpdateNavLine runs again and re-selects the
            // editors.
            manualUpdate.Feature.OnUpdate = UpdateNavLine;
            // The checkbox and the two style panels start out matching UseCustomStyle; the custom
            // controls are filled only when it is set.
            uiStyleType.IsChecked = manualUpdate.Feature.UseCustomStyle;
            if (manualUpdate.Feature.UseCustomStyle)
            {
                uiStandardLineStyleGrid.Visibility = Visibility.Collapsed;
                uiCustomLineStylePanel.Visibility = Visibility.Visible;
                CreateBindCustomLineStyle();
            }
            else
            {
                uiStandardLineStyleGrid.Visibility = Visibility.Visible;
                uiCustomLineStylePanel.Visibility = Visibility.Collapsed;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            skiaLineView.PaintSurface -= skiaLineView_PaintSurface;
            skiaAreaView.PaintSurface -= skiaAreaView_PaintSurface;
            // Loaded makes new previews each time, so these ones leave their panels.
            uiView.Children.Remove(skiaLineView);
            uiFillView.Children.Remove(skiaAreaView);
            // Resets the globe tool so map clicks no longer edit this feature once the panel is
            // gone.
            this.ENCEditWindow.GlobeViewer.MouseToolMode = MouseToolMode.None;
            // Only the first exterior curve is closed, the same one the point editor works on.
            if (manualUpdate.Feature.Spatial is GM_Surface surface)
            {
                var curve = surface.Exterior.Curves.FirstOrDefault();
                if (curve is not null)
                    curve.Close();
            }
            UpdateManualFeatureDisplay();
        }

        /// <summary>
        /// Only a non-null ENCManualUpdate is taken; a null or other context leaves the previous
        /// update in place.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var update = e.NewValue as ENCManualUpdate;
            if (update is not null)
            {
                manualUpdate = update;
            }
        }

        private void SetFillVisiblity(Visibility visibility)
        {
            uiFillLabel.Visibility = visibility;
            uiTypeFillCombo.Visibility = visibility;
            uiFillView.Visibility = visibility;
        }

        private void SetStyleTypeVisiblity(Visibility visibility)
        {
            uiStyleTypeLabel.Visibility = visibility;
            uiStyleType.Visibility = visibility;
        }

        /// <summary>
        /// Panels are only made visible here, never collapsed, so Loaded has to collapse them
        /// first. For example, a surface shows the point list, fill controls and style switch and
        /// sets EncCorrectionEdit, while a point shows the position panel and the symbol list and
        /// sets PointEdit.
        /// </summary>
        private void UpdateNavLine()
        {
            manualUpdate = (ENCManualUpdate)this.DataContext;
            Line nline = null;
            GeogPosition geogPoint = null;
            switch (manualUpdate.Feature.GeometricPrimitive)
            {
                case GeometricPrimitive.Surface:
                    uiLinePointsPanel.Visibility = Visibility.Visible;
                    SetFillVisiblity(Visibility.Visible);
                    SetStyleTypeVisiblity(Visibility.Visible);
                    this.ENCEditWindow.GlobeViewer.MouseToolMode = MouseToolMode.EncCorrectionEdit;
                    if (manualUpdate.Feature.Spatial is GM_Surface surface)
                    {
                        // Only the first exterior curve of a surface is edited; with no curves the
                        // line is null and no hook is set.
                        nline = surface.Exterior.Curves.FirstOrDefault()?.AsLine;
                        uiLinePointsProperties.DataContext = nline;
                    }
                    break;

                case GeometricPrimitive.Curve:
                    uiLinePointsPanel.Visibility = Visibility.Visible;
                    SetStyleTypeVisiblity(Visibility.Visible);
                    this.ENCEditWindow.GlobeViewer.MouseToolMode = MouseToolMode.EncCorrectionEdit;
                    if (manualUpdate.Feature.Spatial is GM_Curve curve)
                    {
                        nline = curve.AsLine;
                        uiLinePointsProperties.DataContext = nline;
                    }
                    break;

                case GeometricPrimitive.Point:

                    uiTypeCombo.ItemsSource = Symbols;
                    uiGeogPointPanel.Visibility = Visibility.Visible;
                    this.ENCEditWindow.GlobeViewer.MouseToolMode = MouseToolMode.PointEdit;
                    if (manualUpdate.Feature.Spatial is GM_Point point)
                    {
                        // The GeogPosition receives point.Y first and point.X second, while
                        // GM_Point itself is built from x then y in uiAddLinePointButton_Click.
                        geogPoint = new DrasavoData.Navigation.GeogPosition(point.Y, point.X, true);
                        uiGeogPointPanel.Visibility = Visibility.Visible;
                        uiGeogPointPanel.DataContext = geogPoint;
                    }
                    break;
            }

            // Only the editor object created above gets the hook, so its property edits flow back
            // into the feature through UpdateSpatial.
            if (nline is not null)
                nline.OnUpdate = this.UpdateSpatial;
            else if (geogPoint != null)
                geogPoint.OnUpdate = this.UpdateSpatial;
        }

        /// <summary>
        /// Handlers are detached while the controls are filled; otherwise each assignment would
        /// fire uiCustomStyleChanged and write a half-loaded style into Feature.CustomStyle.
        /// Detaching first also keeps repeated calls from subscribing twice.
        /// </summary>
        private void CreateBindCustomLineStyle()
        {
            uiColourButton.Click -= uiCustomStyleChanged;
            uiThicknessSpinner.ValueChanged -= uiCustomStyleChanged;
            uiOpacitySpinner.ValueChanged -= uiCustomStyleChanged;
            uiLineStyle.SelectionChanged -= uiCustomStyleChanged;
            customLineStyle = new CustomLineStyle(manualUpdate.Feature.CustomStyle);
            uiColourCanvas.HexadecimalString = customLineStyle.HexadecimalString;
            uiThicknessSpinner.Value = customLineStyle.Thickness;
            uiOpacitySpinner.Value = customLineStyle.Opacity;
            uiLineStyle.SelectedItem = customLineStyle.LineStyle;
            uiColourButton.Click += uiCustomStyleChanged;
            uiThicknessSpinner.ValueChanged += uiCustomStyleChanged;
            uiOpacitySpinner.ValueChanged += uiCustomStyleChanged;
            uiLineStyle.SelectionChanged += uiCustomStyleChanged;
        }
        /// <summary>
        /// Copies the edited object back from the panel DataContext that UpdateNavLine or
        /// uiAddLinePointButton_Click set, using AsGeogPosition for points and AsLine for curves
        /// and surfaces, then refreshes the grid and repaints.
        /// </summary>
        private void UpdateSpatial()
        {
            switch (manualUpdate.Feature.GeometricPrimitive)
            {
                case GeometricPrimitive.Point:
                    if (manualUpdate.Feature.Spatial is GM_Point point)
                    {
                        point.AsGeogPosition = (DrasavoData.Navigation.GeogPosition)uiGeogPointPanel.DataContext;
                    }
                    break;

                case GeometricPrimitive.Curve:
                    if (manualUpdate.Feature.Spatial is GM_Curve curve2)
                    {
                        DrasavoData.Navigation.Line l = (DrasavoData.Navigation.Line)uiLinePointsProperties.DataContext;
                        curve2.AsLine = l;
                    }
                    break;

                case GeometricPrimitive.Surface:
                    if (manualUpdate.Feature.Spatial is GM_Surface surface)
                    {
                        DrasavoData.Navigation.Line line = (DrasavoData.Navigation.Line)uiLinePointsProperties.DataContext;
                        var curve = surface.Exterior.Curves.FirstOrDefault();
                        curve.AsLine = line;
                    }
                    break;
            }
            uiLinePointsProperties.Refresh();
            this.UpdateManualFeatureDisplay();
        }

        /// <summary>
        /// Clears to beige, then draws a sample for Feature.Style: a point tries the S-101 symbol
        /// first and falls back to the S-57 symbol of the same name, centred on its bounds, while
        /// curves and surfaces draw a line sample.
        /// </summary>
        private void skiaLineView_PaintSurface(object sender, SkiaSharp.Views.Desktop.SKPaintSurfaceEventArgs e)
        {
            try
            {
                string style = manualUpdate.Feature.Style;
                e.Surface.Canvas.DrawColor(SKColors.Beige, SKBlendMode.Src);
                switch (manualUpdate.Feature.GeometricPrimitive)
                {
                    case GeometricPrimitive.Point:
                        SkiaSymbol? symbol = this.SkiaHelper.GetSkiaSymbol(style);
                        if (symbol != null)
                            this.SkiaHelper.CentreInCanvas(e.Surface.Canvas, symbol, symbol.ComputePathBounds());
                        else
                        {
                            var s57 = this.SkiaHelper.GetSkiaS57Symbol(style);
                            if (s57 != null)
                                this.SkiaHelper.CentreInCanvas(e.Surface.Canvas, s57, s57.ComputeBounds());
                        }
                        break;

                    case GeometricPrimitive.Curve:
                        ShowLineStyle(e, style);
                        break;

                    case GeometricPrimitive.Surface:
                        ShowLineStyle(e, style);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void uiColourCanvas_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only surfaces get a fill; for other primitives the view stays plain beige. DrawPaint
        /// covers the whole canvas with the fill's paint.
        /// </summary>
        private void skiaAreaView_PaintSurface(object sender, SkiaSharp.Views.Desktop.SKPaintSurfaceEventArgs e)
        {
            try
            {
                string style = manualUpdate.Feature.Style;
                e.Surface.Canvas.DrawColor(SKColors.Beige, SKBlendMode.Src);
                if (manualUpdate.Feature.GeometricPrimitive == (GeometricPrimitive.Surface))
                {
                    var drawable = SkiaHelper.GetAreaFill(manualUpdate.Feature.Fill);
                    if (drawable != null)
                    {
                        this.skiaLineView.RenderSize = this.uiView.RenderSize;
                        e.Surface.Canvas.DrawPaint(drawable);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws a horizontal sample from (0,50) to (400,50). A null style or one with no complex
        /// line style in the catalogue draws nothing, leaving the background.
        /// </summary>
        private void ShowLineStyle(SkiaSharp.Views.Desktop.SKPaintSurfaceEventArgs e, string style)
        {
            SKPoint ptStart = new SKPoint(0, 50);
            SKPoint ptEnd = new SKPoint(400, 50);
            SkiaComplexLinePen? pen = null;
            if (style != null)
            {
                var lineStyle = SkiaHelper.GetComplexLineStyle(style);
                {
                    if (lineStyle == null)
                        return;
                    using (pen = new SkiaComplexLinePen(lineStyle))
                    {
                        // PostConcat applies the left matrix first, so the pen is rotated against
                        // the line direction, then scaled by SkiaSymbol.ScaleFactor, then moved to
                        // the start point, anchoring its pattern at (0,50).
                        var rotMatrix = SKMatrix.CreateRotationDegrees((float)pen.RotationForPen(ptStart, ptEnd) * -1);
                        var scaleMatrix = SKMatrix.CreateScale(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor);
                        var transTransform = SKMatrix.CreateTranslation(ptStart.X, ptStart.Y);
                        var m = SKMatrix.CreateScaleTranslation(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor, ptStart.X, ptStart.Y);
                        rotMatrix = rotMatrix.PostConcat(scaleMatrix);
                        var t = rotMatrix.PostConcat(transTransform);
                        pen.ApplyTransform(t);
                        using (var path = new SKPath())
                        {
                            path.MoveTo(ptStart.X, ptStart.Y);
                            path.LineTo(ptEnd.X, ptEnd.Y);
                            if (pen != null)
                                e.Surface.Canvas.DrawPath(path, pen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the globe's current centre as the last point of the edited curve, cast to float.
        /// </summary>
        private void uiAddLinePointButton_Click(object sender, RoutedEventArgs e)
        {
            // A surface takes the point on its first exterior curve, the one UpdateNavLine shows.
            var spatial = manualUpdate.Feature.Spatial is GM_Surface surface ? surface.Exterior.Curves.FirstOrDefault() : manualUpdate.Feature.Spatial;
            if (spatial is GM_Curve spatialCurve)
            {
                var gposition = ENCEditWindow.GlobeController.GlobePresenter.GeographicCentrePoint;
                spatialCurve.Boundary.Add(new SGLibrary.GM_Point((float)gposition.x, (float)gposition.y));
                // DataContext is set again because AsLine is read fresh from the curve after the
                // point is added. The fresh line gets the same hook as in UpdateNavLine, so point
                // edits are copied back into the feature.
                var nline = spatialCurve.AsLine;
                nline.OnUpdate = this.UpdateSpatial;
                uiLinePointsProperties.DataContext = nline;
                uiLinePointsProperties.Refresh();
            }
        }

        private void OnUpdate()
        {
            this.uiLinePointsProperties.Refresh();
        }

        /// <summary>
        /// Repaints both previews and the globe; called after every style, fill or geometry change
        /// and on unload.
        /// </summary>
        private void UpdateManualFeatureDisplay()
        {
            skiaLineView.InvalidateVisual();
            skiaAreaView.InvalidateVisual();
            ENCEditWindow.GlobeViewer.InvalidateVisual();
        }

        private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (CloseFeaturePanel is not null)
                this.CloseFeaturePanel();
            if (manualUpdate is not null)
                this.ManualUpdateDeletedEvent?.Invoke(this, manualUpdate);
        }

        /// <summary>
        /// Style is written directly from the added item as well as through the binding; when
        /// nothing is added, only the repaint happens.
        /// </summary>
        private void uiTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                this.manualUpdate.Feature.Style = (string)e.AddedItems[0];
            UpdateManualFeatureDisplay();
        }

        private void uiTypeFillCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                this.manualUpdate.Feature.Fill = (string)e.AddedItems[0];
            UpdateManualFeatureDisplay();
        }

        /// <summary>
        /// Loads the custom controls from the feature's current CustomStyle string each time the
        /// box is checked.
        /// </summary>
        private void uiStyleType_Checked(object sender, RoutedEventArgs e)
        {
            uiCustomLineStylePanel.Visibility = Visibility.Visible;
            uiStandardLineStyleGrid.Visibility = Visibility.Collapsed;
            manualUpdate.Feature.UseCustomStyle = true;
            CreateBindCustomLineStyle();
        }

        /// <summary>
        /// Feature.CustomStyle is kept, so checking again reloads the same values.
        /// </summary>
        private void uiStyleType_Unchecked(object sender, RoutedEventArgs e)
        {
            uiCustomLineStylePanel.Visibility = Visibility.Collapsed;
            uiStandardLineStyleGrid.Visibility = Visibility.Visible;
            manualUpdate.Feature.UseCustomStyle = false;
        }
        private IEnumerable<string>? AreaFillStyle => S101CatalogueManager.S101PortrayalCatalogue.AreaFills.Keys;
        private IEnumerable<string>? LineStyle => S101CatalogueManager.S101PortrayalCatalogue.LineStyles.Keys;
        private IEnumerable<string>? Symbols => S101CatalogueManager.S101PortrayalCatalogue.Symbols.Keys;

        /// <summary>
        /// The whole style is rebuilt from all four controls whenever any one changes. Colour and
        /// line style are copied only when non-null, and spinner values are cast to int, so 2.7
        /// becomes 2.
        /// </summary>
        private void uiCustomStyleChanged(object sender, RoutedEventArgs e)
        {
            if (this.customLineStyle is not null)
            {
                if (this.uiColourCanvas.HexadecimalString is not null)
                    this.customLineStyle.HexadecimalString = this.uiColourCanvas.HexadecimalString;
                if (this.uiLineStyle.SelectedItem is not null)
                    this.customLineStyle.LineStyle = (DrasavoData.Navigation.LineStyle)this.uiLineStyle.SelectedItem;
                this.customLineStyle.Thickness = (int)this.uiThicknessSpinner.Value;
                this.customLineStyle.Opacity = (int)this.uiOpacitySpinner.Value;
                this.manualUpdate.Feature.CustomStyle = this.customLineStyle.AsString;
            }
        }
    }
}
