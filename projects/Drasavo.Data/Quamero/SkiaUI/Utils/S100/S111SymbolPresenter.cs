/*
 * Draws one S-111 surface current reading as a coloured, rotated and scaled symbol with a speed
 * label. RenderToLayer reads the S111Reading from the point's DataContext and builds a fresh
 * two-path symbol from GetSkiaSymbol. It colours the first path from the speed band table that
 * Intialise fills, rotates the symbol by the current direction, scales it by speed, and then adds
 * a text rendering offset from the symbol. Visibility is the AND of every check added through
 * AddVisibility, and the explicit interface method forwards only single-point collections.
 */
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.Data.S100.S111;
using Quamero.Data.S101;
using Quamero.Data.S111;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace Quamero.SkiaUI.Utils.S100
{
    /// <summary>
    /// S111SymbolPresenter.
    /// </summary>
    public class S111SymbolPresenter : PresenterBase, IAggregatedVisibility, IGlobeTextPointPresenter
    {
        /// <summary>
        /// A shared text paint used for every speed label this presenter draws; it can be replaced
        /// through Paint.
        /// </summary>
        private SKPaint paint = new SKPaint() { IsAntialias = true };

        /// <summary>
        /// The visibility checks.
        /// </summary>
        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        /// <summary>
        /// Maps band numbers 1 to 9 to colours; Intialise fills it once in the constructor and
        /// GetSKColor indexes it.
        /// </summary>
        private Dictionary<int, SKColor> SpeedBandColours = new Dictionary<int, SKColor>();

        /// <summary>
        /// Initializes a new instance of the <see cref="S111SymbolPresenter"/> class.
        /// </summary>
        public S111SymbolPresenter(SkiaHelperExtensions skiaHelper)
        : base(new VisibilityQuery(PresenterBase.AlwaysVisible))
        {
            // Replaces the always-visible check passed to the base with the aggregate, so every
            // check added later must pass; with no checks added, the presenter stays visible.
            this.VisibilityCheck = new VisibilityQuery(this.AggregateVisibility);
            this.Intialise();
        }

        /// <inheritdoc/>
        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        /// <summary>
        /// Gets the ski symbol.
        /// </summary>
        public SkiaSymbol GetSkiaSymbol()
        {
            // A new symbol with new paints is built on each call, so RenderToLayer can recolour
            // and transform its copy without affecting other readings.
            var symbol = new SkiaSymbol();

            // A closed outline in symbol units; the first path fills it, because its paint is not
            // set to stroke, and the second path, a copy, strokes its edge 0.3 wide in black.
            var path = SKPath.ParseSvgPathData("M -0.5, 5. L -0.5, 5.0 -1.0,-1.5 -2.,-1.5 0.,-5.0 2.0,-1.5 1.0,-1.5 0.5,5.0 -0.5, 5.0 Z");

            var paintStroke = new SKPaint();
            paintStroke.Color = SKColors.Red;
            var skiaPath = new SkiaSymbolPath { SKPath = path, SKPaint = paintStroke };

            symbol.Paths.Add(skiaPath);

            var path2 = new SKPath(path);
            var paintStroke2 = new SKPaint();
            paintStroke2.Color = SKColors.Black;
            paintStroke2.StrokeWidth = 0.3f;
            paintStroke2.IsStroke = true;
            skiaPath = new SkiaSymbolPath { SKPath = path2, SKPaint = paintStroke2 };

            symbol.Paths.Add(skiaPath);

            return symbol;
        }

        /// <summary>
        /// Gets or sets the paint used to draw the speed text.
        /// </summary>
        public SKPaint Paint
        {
            get => this.paint;
            set => this.paint = value;
        }

        /// <inheritdoc/>
        public void RenderToLayer(TextPoint point, RenderingResult result)
        {
            var p = new SKPoint();
            // Converts the already projected position to a Skia point, which both the symbol and
            // the label use.
            p = PointAdapter.Convert(point.Projected.X, point.Projected.Y);

            SkiaSymbol s = this.GetSkiaSymbol();

            // Points whose DataContext is not an S111Reading produce no rendering.
            if (point.DataContext is S111Reading s111Reading)
            {
                s.Paths[0].SKPaint.Color = this.GetSKColor(s111Reading.surfaceCurrentSpeed);
                s.Rotation = SKMatrix.CreateRotationDegrees((float)s111Reading.surfaceCurrentDirection);
                // Symbol size grows linearly with speed: a speed of 0 gives scale 1, 2 gives 2 and
                // 4 gives 3.
                float scale = (float)s111Reading.surfaceCurrentSpeed / 2 + 1;

                s.Scale = SKMatrix.CreateScale(scale, scale);
                var s100Symbol = new S100SymbolRendering(s, p);
                result.AddRendering(s100Symbol);

                // The label shows the speed to two decimals, so 1.257 becomes "1.26kts"; it is
                // bold, size 16, and shifted 20 in Y from the symbol point.
                var t = new TextRendering($"{s111Reading.surfaceCurrentSpeed:F2}kts", p, this.Paint, 16, SKFontStyle.Bold);
                t.Offset.Y = 20;
                result.AddRendering(t);
            }
        }

        /// <summary>
        /// Aggregates the visibility checks into one bool return value.
        /// </summary>
        /// <returns><see langword="true"/> if all visibility checks pass.</returns>
        protected bool AggregateVisibility()
        {
            // Stops at the first failing check.
            foreach (var check in this.visibilityChecks)
            {
                if (!check())
                {
                    return false;
                }
            }

            return true;
        }

        private SKColor GetSKColor(double speed)
        {
            // Index 0 means no band matched, which yields a transparent colour.
            int index = 0;

            // Speeds at or below 0.5, including negative ones, fall in band 1; each later band
            // includes its upper limit, so 1.0 is band 2 and 1.01 is band 3.
            if (speed <= 0.5)
            {
                index = 1;
            }
            else if (speed > 0.5 && speed <= 1.0)
            {
                index = 2;
            }
            else if (speed > 1.0 && speed <= 2.0)
            {
                index = 3;
            }
            else if (speed > 2.0 && speed <= 3.0)
            {
                index = 4;
            }
            else if (speed > 3.0 && speed <= 5.0)
            {
                index = 5;
            }
            else if (speed > 5.0 && speed <= 7.0)
            {
                index = 6;
            }
            else if (speed > 7.0 && speed <= 10.0)
            {
                index = 7;
            }
            else if (speed > 10.0 && speed <= 13.0)
            {
                index = 8;
            }
            else if (speed > 9.0 && speed <= 86.0)
            {
                // Reached only for speeds above 13.0 up to 86.0, because every lower speed matches
                // an earlier branch; speeds above 86.0, or NaN, leave the index at 0.
                index = 9;
            }

            if (index != 0)
            {
                return SpeedBandColours[index];
            }

            return SKColors.Transparent;
        }

        private void Intialise()
        {
            SKColor colour;
            // Bands are filled in order 1 to 9 from fixed hex strings; a string that fails to
            // parse leaves its band absent from the table.
            if (SKColor.TryParse("7652E2", out colour))
            {
                this.SpeedBandColours.Add(1, colour);
            }

            if (SKColor.TryParse("4898D3", out colour))
            {
                this.SpeedBandColours.Add(2, colour);
            }

            if (SKColor.TryParse("61CBE5", out colour))
            {
                this.SpeedBandColours.Add(3, colour);
            }

            if (SKColor.TryParse("6DBC45", out colour))
            {
                this.SpeedBandColours.Add(4, colour);
            }

            if (SKColor.TryParse("B4DC00", out colour))
            {
                this.SpeedBandColours.Add(5, colour);
            }

            if (SKColor.TryParse("CDC100", out colour))
            {
                this.SpeedBandColours.Add(6, colour);
            }

            if (SKColor.TryParse("F8A718", out colour))
            {
                this.SpeedBandColours.Add(7, colour);
            }

            if (SKColor.TryParse("F7A29D", out colour))
            {
                this.SpeedBandColours.Add(8, colour);
            }

            if (SKColor.TryParse("FF1E1E", out colour))
            {
                this.SpeedBandColours.Add(9, colour);
            }
        }

        void IGlobeTextPointPresenter.RenderToLayer(PointCollection points, RenderingResult result)
        {
            // Only single-point collections are drawn; S111LayerProvider builds each of its
            // collections with exactly one point.
            if (points.PointCount == 1)
            {
                this.RenderToLayer(points.FirstPoint, result);
            }
        }
    }
}
