/*
 * Outlines the areas covered by water level adjustment on the globe view and can also label
 * adjusted S-101 features. Render reads everything through the CellDataModelLoader: the enabled
 * flag, the S100CellManager settings for the adjustment mode, BoundsDic for cells grouped by
 * bounds, the S-100 database for S-102 coverage, and the S-101 cache for adjustment points. The
 * dashed pen comes from the line style built in the constructor. Any exception in Render is passed
 * to ExceptionHandler and ends that frame's drawing.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S102;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils.S100;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class WaterLevelAdjustmentAdorner : AdornerBase
    {
        private Quamero.Data.S100.CellDataModelLoader cellDataModelLoader;

        public GPoint[] Area { get; set; } = new GPoint[0];

        public WaterLevelAdjustmentAdorner(IGISView gISView, Quamero.Data.S100.CellDataModelLoader cellDataModelLoader) : base(gISView)
        {
            this.cellDataModelLoader = cellDataModelLoader;
            // The style uses pen colour token RESBL at width 0.96 with a 1.92 dash start and
            // length.
            this.wlaLineStyle = new S100_LineStyle
            {
                IntervalLength = "1.92",
                Pen = new S100_Pen { Colour = "RESBL", Width = 0.96f },
                Dash = new S100_Dash { Start = 1.92f, Length = 1.92f }
            };

            // Sets four intervals totalling 21.12 (7.68 + 5.76 + 1.92 + 5.76), which replace any
            // intervals from the initializer.
            this.wlaLineStyle.Dash.Intervals = new float[] { 7.68f, 5.76f, 1.92f, 5.76f };
        }

        /// <summary>
        /// Builds the paint from wlaLineStyle through the S-101 manager's Skia helper.
        /// PaintPerimeter disposes the result after one draw, so callers treat each returned paint
        /// as their own.
        /// </summary>
        public SKPaint GetAdjustmentPen()
        {
            return this.CellDataModelLoader.S101ENCManager.SkiaHelperExtension.GetSimpleLineStyle(this.wlaLineStyle);
        }

        /// <summary>
        /// Enabled state follows the loader's water level adjustment flag instead of a local
        /// setting.
        /// </summary>
        public override bool IsEnabled => this.CellDataModelLoader.IsWaterLevelAdjustmentEnabled;
        public S100_LineStyle wlaLineStyle { get; set; }

        public override void Render(SKCanvas sKCanvas)
        {
            try
            {
                if (CellDataModelLoader.S100CellManager.HaveTimestamp)
                {
                    var wlaDate = CellDataModelLoader.S100CellManager.GetDateTime();
                    using (var formatted = AdornerHelper.GetFormattedText("[WLA] " + wlaDate.ToString("yyyy-MM-dd HH mm"), 50, "Arial"))
                    {
                        var color = this.CellDataModelLoader.S101ENCManager.SkiaHelperExtension.GetColourFromToken("CURS").WithAlpha(SkiaHelperExtensions.GetAlpha(40));
                        using (var fill = new SKPaint { Color = color })
                        {
                        }
                    }

                }

                if (!this.IsEnabled)
                    return;

                // In Area mode, every cell grouped under each bounds key is checked, and each
                // S-102 bathymetric surface found in the database has its data coverage outlined.
                if (this.CellDataModelLoader.S100CellManager.AppSettings.WaterLevelAdjustmentMode == WaterLevelAdjustmentMode.Area)
                {
                    var shapeConverter = new ShapeConverter(base.GISView);
                    foreach (var bounds in this.CellDataModelLoader.BoundsDic.Keys)
                    {
                        var clippedPerimeters = new List<List<GPoint>>();
                        var wlaArea = new WaterLevelAdjustmentArea(bounds);
                        foreach (var cell in this.CellDataModelLoader.BoundsDic[bounds])
                        {

                            if (cell is BathymetricSurface s102DataModel)
                            {
                                // Looks up the product by type S-102 and cell name, and skips
                                // cells that are not found.
                                var s102CellInfo = this.CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S-102", s102DataModel.CellName);
                                if (s102CellInfo != null)
                                {
                                    var perimeter = GPoint.CreatePointsFromLineString(s102CellInfo.DataCoverage.LineString);
                                    this.PaintPerimeter(sKCanvas, perimeter.ToList(), shapeConverter);
                                }
                            }
                        }
                    }

                    if (this.ShowAdjustmentsDetail)
                    {
                        // Casts S101Cache to S100Cache to reach CacheEntries. A cache of another
                        // type throws InvalidCastException, which the outer catch reports. Only
                        // S-101 data models are labelled, and only features that have recorded
                        // adjustment points.
                        foreach (var cell in ((S100Cache)this.S101Cache).CacheEntries.Values)
                        {
                            if (cell.S100Cell is Quamero.Data.S101.S101ENCDataModel s101DataModel)
                            {
                                foreach (var feature in s101DataModel.Features.Values)
                                {
                                    if (s101DataModel.AdjustmentPoints.TryGetValue(feature, out var adjustmentPoints))
                                    {
                                        foreach (var adjustmentPoint in adjustmentPoints)
                                        {
                                            var point = this.GISView.GetPixelPoint(adjustmentPoint.AsPoint);
                                            var paint = AdornerHelper.BrushProvider(Drasavo.Data.S52.S52Brush.CHRED.ToString(), 0);
                                            // Each point is labelled with its AdjustedRecord at
                                            // size 15, 10 pixels above its screen position. A null
                                            // record draws an empty label.
                                            using (var rep = AdornerHelper.GetFormattedText(adjustmentPoint.AdjustedRecord ?? "", 15, "Arial"))
                                                sKCanvas.DrawText(rep, point.X, point.Y - 10, paint);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                else if (this.CellDataModelLoader.S100CellManager.AppSettings.WaterLevelAdjustmentMode == WaterLevelAdjustmentMode.Route)
                {
                }
            }
            catch (Exception e)
            {
                new Drasavo.Data.General.ExceptionHandler(e);
            }
        }

        public bool ShowAdjustmentsDetail { get; set; }

        public Quamero.Data.S100.CellDataModelLoader CellDataModelLoader { get { return this.cellDataModelLoader; } }
        public S101Cache S101Cache => this.CellDataModelLoader.S101ENCManager.S101Cache;

        /// <summary>
        /// The path and the pen are created and disposed around a single draw.
        /// </summary>
        private void PaintPerimeter(SKCanvas sKCanvas, List<GPoint> clippedPerimeters, ShapeConverter shapeConverter)
        {
            using (var path = shapeConverter.CreatePathFromPoints(clippedPerimeters, true))
            using (var WLA_Paint = this.GetAdjustmentPen())
                sKCanvas.DrawPath(path, WLA_Paint);
        }
    }
}
