/*
 * Draws one S-101 point feature at its screen position by replaying the feature's drawing
 * instructions through a new DrawingInstructionsStateEngine. ApplyTransform maps the fixed
 * projected point to PixelPoint. Render walks the instruction groups in display-priority order and
 * skips invisible ones; state commands update the engine, and drawing commands (point symbols,
 * augmented rays and arcs, text) read that state. Selection and the highlight flag add a circle
 * marker, and exceptions are passed to ExceptionHandler instead of propagating.
 */
using Drasavo.Data.General;
using Drasavo.IO.Spatial;
using Quamero.Data.S100.S101;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using Quamero.SkiaUI.S57ENCProvider;
using System;
using System.Linq;
using static Quamero.SkiaUI.GlobeViewer.AbstractSkiaRendering;


namespace Quamero.SkiaUI.S101ENCProvider
{
    public struct S101PointRendering : ISkiaRenderingWithPosition
    {
        public SKPicture Picture { get; set; }
        public SKPoint ProjectedPoint { get; private set; }
        public SKPoint PixelPoint { get; set; }
        public ISelectable DataContext { get; private set; }
        public int DisplayPriority { get; set; }
        public RenderingType RenderingType { get; set; }

        /// <summary>
        /// Set at construction; it adds a highlight-pen redraw and a circle to each drawn point
        /// symbol.
        /// </summary>
        private readonly bool highlight;
        private readonly SkiaHelperExtensions SkiaHelper;
        /// <summary>
        /// DataContext is first set to null and then to the feature, so it ends up as the passed
        /// feature.
        /// </summary>
        public S101PointRendering(S101Feature s101Feature, SKPoint point, SkiaHelperExtensions skiaHelper, bool highlight = false)
        {
            Picture = null;
            ProjectedPoint = point;
            SkiaHelper = skiaHelper;
            PixelPoint = point;
            DataContext = null;
            DisplayPriority = 0;
            RenderingType = RenderingType.ScreenSpace;
            this.highlight = highlight;
            DataContext = s101Feature;
        }

        public void ApplyTransform(Transforms t)
        {
            // Maps from ProjectedPoint, which is only set in the constructor, so repeated
            // transforms do not compound.
            SKMatrix matrix = MediaConverter.Matrix(t.full);
            PixelPoint = matrix.MapPoint(ProjectedPoint);
        }

        public void Render(SKCanvas canvas)
        {
            try
            {
                // A new engine per render means no captured state carries over from an earlier
                // render. AugmentedPath is created up front so arc captures have a path to append
                // to.
                var engine = new DrawingInstructionsStateEngine
                {
                    AugmentedPath = new SKPath()
                };
                if (DataContext is S101Feature feat)
                {
                    // Groups are drawn in ascending display priority. One engine is shared across
                    // groups, so state captured in one group still applies in later ones.
                    foreach (var drawingInstructionVisibility in
                        feat.FeatureDrawingInstruction.DrawingInstructions.Keys.OrderBy(
                            vg => vg.DisplayPriority))
                    {
                        if (drawingInstructionVisibility.IsVisible())
                        {
                            // Within a group, each command sees only the state captured before it.
                            foreach (var drawingInstruction in
                                feat.FeatureDrawingInstruction.DrawingInstructions[drawingInstructionVisibility])
                            {
                                if (drawingInstruction is DrawingCommand command)
                                {
                                    // A failing point symbol is reported, and processing continues
                                    // with the line check below and then the next instruction.
                                    try
                                    {
                                        if (command.CommandType == DrawingCommandType.PointInstruction)
                                        {
                                            Picture = SkiaHelper.GetSkiaPicture(drawingInstruction.Parameters, null);
                                            if (Picture != null)
                                            {
                                                // Scales the symbol by the symbol scale factor and
                                                // puts its origin at PixelPoint.
                                                SKMatrix skImageTransformation
                                                    = SKMatrix.CreateScaleTranslation(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor, PixelPoint.X, PixelPoint.Y);

                                                // Only positive angles rotate the symbol. PostConcat
                                                // applies the rotation first, in symbol units, so
                                                // the symbol turns about its own origin before it is
                                                // scaled and moved.
                                                if (engine.Rotation > 0)
                                                {
                                                    skImageTransformation = SKMatrix.CreateRotationDegrees(engine.Rotation).PostConcat(skImageTransformation);
                                                }
                                                canvas.DrawPicture(Picture, ref skImageTransformation);
                                                if (highlight)
                                                {
                                                    // Redraws the same symbol with the highlight pen
                                                    // over the normal one; the temporary picture is
                                                    // disposed after drawing.
                                                    using (var p = SkiaHelper.GetSkiaPicture(drawingInstruction.Parameters, SkiaHelper.CreateHighlightPen()))
                                                    {
                                                        canvas.DrawPicture(p, ref skImageTransformation);
                                                    }
                                                    CircleHighlighter.Draw(canvas, new SKPoint(PixelPoint.X, PixelPoint.Y), 100);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        new ExceptionHandler(ex);
                                    }
                                    // Draws the augmented geometry with the last captured paint;
                                    // this branch matches on the command string.
                                    if (drawingInstruction.Command == "LineInstruction")
                                    {
                                        if (engine.HasAugmentedRay)
                                        {
                                            SKPoint ray = engine.AugmentedRay;
                                            // Ray Y points up while canvas Y grows downward, hence
                                            // the subtraction: a ray of (0, 10) ends 10 pixels
                                            // above the point.
                                            SKPoint rayDestination = new SKPoint(PixelPoint.X + ray.X, PixelPoint.Y - ray.Y);
                                            canvas.DrawLine(PixelPoint, rayDestination, engine.Paint);
                                        }
                                        // Skipped when no arc was added since the last reset.
                                        if (!engine.AugmentedPath.IsEmpty)
                                        {
                                            canvas.DrawPath(engine.AugmentedPath, engine.Paint);
                                        }
                                    }
                                }
                                else if (drawingInstruction is TransFormationCommand transformationCommand)
                                {
                                    engine.Capture(transformationCommand);
                                }
                                else if (drawingInstruction is LineStyleCommand lineStyleCommand)
                                {
                                    engine.Capture(lineStyleCommand, this.SkiaHelper);
                                }
                                else if (drawingInstruction is GeometryCommand geometryCommand)
                                {
                                    // Passes the current pixel position so that arcs are placed
                                    // relative to where the symbol is drawn.
                                    engine.Capture(geometryCommand, PixelPoint);
                                }
                                else if (drawingInstruction is TextStyleCommand textStyleCommand)
                                {
                                    engine.Capture(textStyleCommand);
                                }
                                else if (drawingInstruction is TextDrawingInstruction textDrawingInstruction)
                                {
                                    // The text is built from the state captured so far and drawn
                                    // at once at the point.
                                    engine.CreateS101TextRendering(textDrawingInstruction.Parameters, PixelPoint).Render(canvas);
                                    // Text rendering
                                }
                            }
                        }
                    }
                }
                // Drawn after all instructions, so the selection marker sits on top.
                if (DataContext != null && DataContext.IsSelected)
                {
                    CircleHighlighter.Draw(canvas, new SKPoint(PixelPoint.X, PixelPoint.Y), 100);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }
}
