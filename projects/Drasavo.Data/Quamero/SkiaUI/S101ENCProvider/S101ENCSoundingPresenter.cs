/*
 * Turns S-101 features into sounding renderings. For a feature attached to a text point or a point
 * collection, it walks the feature's drawing instruction groups in ascending DisplayPriority and
 * remembers the latest point position from geometry commands. It then emits one
 * S101SoundingRendering for each sounding command that comes after a known position. The
 * presenter's own visibility is the conjunction of every check added through AddVisibility,
 * evaluated by AggregateVisibility.
 */
using Quamero.SkiaUI.S57ENCProvider;
using Drasavo.IO.Spatial;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Lua;
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101ENCSoundingPresenter : PresenterBase, IAggregatedVisibility, IGlobeTextPointPresenter
    {
        private readonly SkiaHelperExtensions skiaHelper;

        public SkiaHelperExtensions SkiaHelper => skiaHelper;

        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        /// <summary>
        /// The base needs a query at construction, and it is replaced at once. Visibility therefore
        /// comes from the added checks rather than being always on.
        /// </summary>
        public S101ENCSoundingPresenter(SkiaHelperExtensions skiaHelper) : base(new VisibilityQuery(PresenterBase.AlwaysVisible))
        {
            this.skiaHelper = skiaHelper;
            this.VisibilityCheck = new VisibilityQuery(AggregateVisibility);
        }

        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        /// <inheritdoc />
        public void RenderToLayer(TextPoint point, RenderingResult result)
        {
            if (!(point.DataContext is S101Feature s101Feature))
                return;

            if (s101Feature.FeatureDrawingInstruction == null)
                return;

            this.RenderToLayer(s101Feature, result);
        }
        /// <summary>
        /// Filters the same way as the single-point overload. The points themselves are not used;
        /// positions come only from the feature's geometry commands.
        /// </summary>
        public void RenderToLayer(PointCollection points, RenderingResult result)
        {
            if (!(points.DataContext is S101Feature s101Feature))
                return;

            if (s101Feature.FeatureDrawingInstruction == null)
                return;

            this.RenderToLayer(s101Feature, result);
        }
        private void RenderToLayer(S101Feature feature, RenderingResult result)
        {

            // Declared outside both loops, so a point position set in one visibility group carries
            // over to sounding commands in later groups. A later point command replaces it for the
            // commands after it.
            SKPoint? location = default;

            // Keys are sorted ascending, so lower DisplayPriority groups are processed, and their
            // renderings added, first. Groups whose IsVisible returns false are skipped entirely.
            foreach (DrawingInstructionVisibility drawingInstructionVisibility in feature.FeatureDrawingInstruction.DrawingInstructions.Keys.OrderBy(vg => vg.DisplayPriority))
            {
                if (drawingInstructionVisibility.IsVisible())
                {
                    foreach (DrawingInstruction command in feature.FeatureDrawingInstruction.DrawingInstructions[drawingInstructionVisibility])
                    {
                        if (command is GeometryCommand geometryCommand)
                        {
                            if (geometryCommand.CommandType == GeometryCommandType.Point)
                            {
                                GPoint point = geometryCommand.GetPosition();
                                location = new SKPoint((float)point.x, (float)point.y);
                            }
                        }
                        else if (command is DrawingCommand drawingCommand)
                        {
                            if (drawingCommand.CommandType == DrawingCommandType.Sounding)
                            {
                                // A sounding that comes before any point command has no position
                                // and is dropped silently.
                                if (location.HasValue)
                                {
                                    var rendering = new S101SoundingRendering(drawingCommand.Parameters, location.Value, this.SkiaHelper) { DataContext = feature, DisplayPriority = feature.DisplayPriority };

                                    result.AddRendering(rendering);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logical AND over the registered checks, stopping at the first false. With no checks
        /// registered it returns true, so the presenter is visible.
        /// </summary>
        protected bool AggregateVisibility()
        {
            foreach (var q in this.visibilityChecks)
            {
                if (!q.Invoke())
                    return false;
            }
            return true;
        }
    }
}
