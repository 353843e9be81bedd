/*
 * A text-label presenter that holds a typeface, a base text size and pixel offsets, and ties its
 * visibility to a render size chosen per zoom level. The main constructor installs
 * VisibleAccordingToSize as the visibility check. A label is therefore hidden while RenderTextSize
 * is zero, and it stays zero until SetFontSizeFromZoomLevel or the setter gives it a value. The
 * collection overload walks the points and passes each one to the per-point overload, which is an
 * empty virtual hook.
 */
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Drasavo.Data;
using Quamero.Media;

namespace Quamero.GlobeViewer.GlobeView
{
    public class GlobeTextPointPresenter : PresenterBase, IGlobeTextPointPresenter
    {
        readonly static Point origin = new Point(0,0);
        private string typeFace;
        private double textSize;
        private double renderTextSize;

        /// <summary>
        /// The default brush takes the text colour of a freshly built ThemeSettings, not of
        /// GlobeViewTheme.ActiveTheme.
        /// </summary>
        public GlobeTextPointPresenter() : this(new BrushInfo(new ThemeSettings().TextColour))
        {
        }

        public GlobeTextPointPresenter(BrushInfo brushInfo) : this(brushInfo, "Arial", 10, 0.0, 0.0)
        {
        }

        public GlobeTextPointPresenter(BrushInfo brushInfo, double textSize, double xPixelOffset = 0.0, double yPixelOffset = 0)
            : this(brushInfo, "Arial", textSize, xPixelOffset, yPixelOffset)
        {
        }

        public GlobeTextPointPresenter(BrushInfo brushInfo, string typeFace, double textSize=10, double xPixelOffset=0.0, double yPixelOffset=0) : base(AlwaysVisible)
        {
            this.typeFace = typeFace;
            this.textSize = textSize;
            this.xPixelOffset = xPixelOffset;
            this.yPixelOffset = yPixelOffset;

            IsRotationInvariant = true;
            IsScaleInvariant = true;

            VisibilityCheck = VisibleAccordingToSize;
        }

        public string TypeFace
        {
            get { return typeFace; }
        }

        public override bool LineGeometryRequired { get { return false; } }

        public double TextSize
        {
            get { return textSize; }
            set { textSize = value; }
        }

        protected double xPixelOffset;
        protected double yPixelOffset;

        public double RenderTextSize
        {
            get { return renderTextSize; }
            set { renderTextSize = value; }
        }

        public bool IsRotationInvariant { get; set; }
        public bool IsScaleInvariant { get; set; }

        public virtual void SetFontSizeFromZoomLevel(int level)
        {
            // Levels below 10 render at the base size, and level 10 and above give 0. For example,
            // level 12 sets 0, and VisibleAccordingToSize then reports the label as hidden.
            renderTextSize = level < 10 ? textSize : 0;
        }
        
        public virtual void RenderToLayer(TextPoint point, RenderingResult result)
        {

        }

        public virtual bool VisibleAccordingToSize()
        {
            return RenderTextSize > 0.0;
        }

        /// <summary>
        /// Override to perform optimisations.
        /// </summary>
        public virtual void RenderToLayer(PointCollection points, RenderingResult result)
        {
            for (var index = 0; index < points.PointCount; index++)
            {
                TextPoint tp = points[index];
                tp.DataContext = points.DataContext;
                RenderToLayer(tp, result);
            }
        }
    }
}
