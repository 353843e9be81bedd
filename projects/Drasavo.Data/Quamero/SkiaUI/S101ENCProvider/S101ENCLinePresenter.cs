/*
 * Turns S-101 features attached to polygon and line shapes into renderings. Each feature's drawing
 * instructions are replayed group by group, in ascending display priority, and groups whose
 * visibility check fails are skipped. Style and geometry instructions (and, for polygons,
 * transformation ones) go into a fresh state engine on each call. Drawing commands read the state
 * built up by earlier instructions, so the order of instructions matters. Polygons get fill
 * brushes and a simple pen on their own visual. Complex line references are split into one visual
 * per segment, each with its own rotated pattern pen.
 */
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.S101ENCProvider
{
    /// <summary>
    /// The skiaHelper given here supplies the GIS view at construction, and the paints and complex
    /// line styles used during rendering.
    /// </summary>
    public class S101ENCLinePresenter : PresenterBase, IAggregatedVisibility, IGlobeObjectPresenter
    {
        private SkiaHelperExtensions skiaHelper;
        /// <summary>
        /// Combined by AggregateVisibility: the presenter is visible only if every entry returns
        /// true, and an empty list counts as visible.
        /// </summary>
        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        public S101ENCLinePresenter(SkiaHelperExtensions skiaHelper) :
            base(new VisibilityQuery(AlwaysVisible))
        {
            this.skiaHelper = skiaHelper;
            base.GISView = this.skiaHelper.Gisview;
            // The constructor initializer cannot refer to this instance's methods, so the base
            // first gets AlwaysVisible, which is swapped for the aggregate check here.
            base.VisibilityCheck = new VisibilityQuery(AggregateVisibility);
        }

        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        /// <summary>
        /// Does nothing when the shape's DataContext is not an S101Feature. Otherwise it adds
        /// exactly one ScalableRendering for the polygon visual, plus one rendering per segment for
        /// any complex line drawn on its perimeter.
        /// </summary>
        public void RenderPolygon(IDrawingVisual visual, Polygon polygon, RenderingResult result)
        {
            S101Feature encFeature = ((Shape)polygon).DataContext as S101Feature;

            if (encFeature != null)
            {
                DrawingInstructionsStateEngine stateEngine = new DrawingInstructionsStateEngine();
                LineStyleCommand lsCommand = null;
                DrawingVisual nativeDarwingVisual = (DrawingVisual)visual;
                S101FeatureDrawingInstructions drawingInstructions = encFeature.FeatureDrawingInstruction;
                // When instructions are missing or already marked Processed, the visual is
                // rendered with its existing brushes and pen left untouched.
                if (drawingInstructions != null && !drawingInstructions.Processed)
                {
                    // Brushes are rebuilt from scratch so that fills from an earlier render are
                    // not stacked under the new ones.
                    nativeDarwingVisual.Brushes.Clear();

                    // Groups with priorities 3 and 1 run in the order 1, 3, so brushes from
                    // higher-priority groups are added later. lsCommand and the state engine carry
                    // over from one group to the next.
                    foreach (DrawingInstructionVisibility visibility in drawingInstructions.DrawingInstructions.Keys.OrderBy(vg => vg.DisplayPriority))
                    {
                        if (visibility.IsVisible())
                        {
                            List<DrawingInstruction> instructions = drawingInstructions.DrawingInstructions[visibility];
                            int counter = 0;
                            foreach (DrawingInstruction instruction in instructions)
                            {
                                counter++;

                                DrawingCommand drawingCommand = instruction as DrawingCommand;

                                if (drawingCommand != null)
                                {
                                    switch (drawingCommand.CommandType)
                                    {
                                        case DrawingCommandType.ColourFill:
                                            SKPaint colorPaint = SkiaHelper.GetColourFill(((DrawingInstruction)drawingCommand).Parameters);

                                            if (colorPaint != null)
                                                nativeDarwingVisual.Brushes.Add(colorPaint);
                                            break;

                                        case DrawingCommandType.AreaFillReference:
                                            SKPaint areaFillPaint = SkiaHelper.GetAreaFill(((DrawingInstruction)drawingCommand).Parameters);

                                            if (areaFillPaint != null)
                                                nativeDarwingVisual.Brushes.Add(areaFillPaint);
                                            break;

                                        case DrawingCommandType.LineInstruciton:
                                            // The pen is set only when the most recently captured
                                            // line style is of Simple type; otherwise it is set to
                                            // null, which removes any earlier outline. The line
                                            // style instruction must therefore come before LS() in
                                            // the sequence.
                                            if (((DrawingInstruction)drawingCommand).Parameters == "_simple_") //LS()
                                            {
                                                SKPaint paint = null;
                                                if (lsCommand != null && lsCommand.CommandType == LineStyleCommandType.Simple)
                                                {
                                                    paint = SkiaHelper.GetSimpleLineStyle(lsCommand, stateEngine.Intervals);
                                                }
                                                nativeDarwingVisual.Pen = paint;
                                            }
                                            else //LC()
                                            {
                                                ((Shape)polygon.Perimeter).DataContext = encFeature;
                                                RenderComplexLine(polygon.Perimeter, result, ((DrawingInstruction)drawingCommand).Parameters);
                                            }

                                            break;
                                    }
                                }
                                else
                                {
                                    // Geometry, transformation and line style instructions draw
                                    // nothing themselves. They only update state that later
                                    // drawing commands read, such as the intervals passed to
                                    // GetSimpleLineStyle.
                                    GeometryCommand geoCommand = instruction as GeometryCommand;
                                    if (geoCommand != null)
                                    {
                                        stateEngine.Capture(geoCommand,null);
                                    }
                                    else
                                    {
                                        TransFormationCommand tfCommand = instruction as TransFormationCommand;
                                        if (tfCommand != null)
                                        {
                                            stateEngine.Capture(tfCommand);
                                        }
                                        else 
                                        {
                                            LineStyleCommand lineStyleCommand = instruction as LineStyleCommand;

                                            if (lineStyleCommand != null)
                                            {
                                                lsCommand = lineStyleCommand;
                                                stateEngine.Capture(lineStyleCommand, SkiaHelper);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                    ScalableRendering rendering = new ScalableRendering(nativeDarwingVisual, Highlight);

                    // The priority comes from the first group with a positive priority in
                    // dictionary enumeration order, not the sorted order used above. If no group's
                    // priority is positive, the rendering keeps its default.
                    var prioritized = encFeature.FeatureDrawingInstruction?.DrawingInstructions.Keys.FirstOrDefault(di => di.DisplayPriority > 0);

                    if (prioritized != null)
                        rendering.DisplayPriority = prioritized.DisplayPriority;

                    result.AddRendering(rendering);
                }
                else
                {
                    ScalableRendering rendering = new ScalableRendering(nativeDarwingVisual, Highlight);
                    result.AddRendering(rendering);
                }

            }
        }

       
        /// <summary>
        /// Adds nothing for features without drawing instructions. Line instructions are acted on
        /// only when the feature's primitive is Curve.
        /// </summary>
        public void RenderPolyline(IDrawingVisual visual, Line line, RenderingResult result)
        {
            DrawingInstructionsStateEngine stateEngine = new DrawingInstructionsStateEngine();
            S101Feature encFeature = ((Shape)line).DataContext as S101Feature;
            DrawingVisual nativeDarwingVisual = (DrawingVisual)visual;

            if (encFeature?.FeatureDrawingInstruction != null)
            {
                foreach (DrawingInstructionVisibility visibility in encFeature.FeatureDrawingInstruction.DrawingInstructions.Keys.OrderBy(vg => vg.DisplayPriority))
                {
                    if (visibility.IsVisible())
                    {
                        List<DrawingInstruction> instructions = encFeature.FeatureDrawingInstruction.DrawingInstructions[visibility];

                        foreach (DrawingInstruction instruction in instructions)
                        {
                            DrawingCommand drawingCommand = instruction as DrawingCommand;

                            if (drawingCommand != null)
                            {
                                if (drawingCommand.CommandType == Data.S101.DrawingCommandType.LineInstruciton && encFeature.GeometricPrimitive == Data.S101.GeometricPrimitive.Curve)
                                {

                                    if (((DrawingInstruction)drawingCommand).Parameters != "_simple_")
                                    {
                                        RenderComplexLine(line, result, ((DrawingInstruction)drawingCommand).Parameters);
                                    }
                                    else if (base.GISView.ViewScale <= 1000000)
                                    {

                                        // Simple curves are rendered only at view scales up to
                                        // 1000000; at 2000000 nothing is added. The rendering
                                        // reuses this shape's visual, and so whatever pen the
                                        // preceding line style set. Each LS() instruction adds a
                                        // separate rendering.
                                        ScalableRendering rendering = new ScalableRendering(nativeDarwingVisual, Highlight);
                                        rendering.DisplayPriority = encFeature.DisplayPriority;
                                        rendering.RenderingType = RenderingType.Highlightabe;
                                        result.AddRendering(rendering);
                                    }
                                }

                            }
                            else
                            {
                                GeometryCommand geoCommand = instruction as GeometryCommand;
                                if (geoCommand != null)
                                {
                                    stateEngine.Capture(geoCommand, null);
                                }
                                else
                                {

                                    LineStyleCommand lineStyleCommand = instruction as LineStyleCommand;

                                    if (lineStyleCommand != null)
                                    {
                                        // The captured style's paint becomes the pen at once. A
                                        // style that yields no paint leaves the previous pen in
                                        // place.
                                        stateEngine.Capture(lineStyleCommand, SkiaHelper);

                                        if (stateEngine.Paint != null)
                                        {
                                            nativeDarwingVisual.Pen = stateEngine.Paint;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A line with n points gives n − 1 renderings, and one with fewer than two points gives
        /// none. Each segment gets its own visual and pen so the pattern can be rotated to that
        /// segment's direction.
        /// </summary>
        private void RenderComplexLine(Line line, RenderingResult result, string lineReference)
        {
            if (lineReference == "ESSARE01") //Ignore ESSARE01
                return;

            // Complex patterns are drawn only at view scales below 50000: 1:25000 draws them and
            // 1:50000 does not.
            if (this.GISView.ViewScale >= 50000)
                return;

            S101Feature encFeature = ((Shape)line).DataContext as S101Feature;

            for (int i = 0; i < line.PointCount - 1; i++)
            {
                var complexLineStyle = SkiaHelper.GetComplexLineStyle(lineReference);

                // The projected endpoints only feed the pen rotation; the segment's geometry is
                // rebuilt from the geographic points.
                var startPoint = PointAdapter.Convert(line.ProjectedPoints[i]);
                var endPoint = PointAdapter.Convert(line.ProjectedPoints[i + 1]);

                LineBuilder builder = new LineBuilder();
                builder.AddPoint(line.Points[i].Latitude, line.Points[i].Longitude);
                builder.AddPoint(line.Points[i + 1].Latitude, line.Points[i + 1].Longitude);

                Line l = new Line(builder);
                GeometryFactory.CreatePolylineGeometry(l);
                DrawingVisual visual = new DrawingVisual(l);

                SkiaComplexLinePen pen = new SkiaComplexLinePen(complexLineStyle);

                GlobePresenter gp = skiaHelper.Gisview as GlobePresenter;

                if (gp != null)
                {
                    // The lambda reads the presenter's world rotation each time the pen invokes
                    // it, rather than taking a value now.
                    pen.OnGetWorldRotation = () => gp.WorldRotation;
                }
                visual.Pen = pen;
                visual.RotationAngle = (float)pen.RotationForPen(startPoint, endPoint);
                visual.OnGetRotatedTranslatedPen = pen.ApplyTransform;

                ScalableRendering rendering = new ScalableRendering(visual, Highlight);
                // encFeature is used without a null check, so the line's DataContext must hold an
                // S101Feature.
                rendering.DisplayPriority = encFeature.DisplayPriority;
                rendering.RenderingType = RenderingType.Highlightabe;
                result.AddRendering(rendering);
            }
        }

        public SkiaHelperExtensions SkiaHelper { get { return skiaHelper; } }

        /// <summary>
        /// Stops at the first failing check, so later checks are not evaluated.
        /// </summary>
        protected bool AggregateVisibility()
        {
            foreach (PresenterBase.VisibilityQuery check in this.visibilityChecks)
            {
                if (!check())
                    return false;
            }

            return true;
        }
    }
}
