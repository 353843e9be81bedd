/*
 * Draws publication outlines on a globe viewer in two named layers: a main layer coloured by
 * publication type, and a highlight layer drawn with a thicker cyan pen. AddLayers must run first,
 * because it fills the presenter table and sets the main layer field, which ShowPublications uses
 * without a null check. ShowPublications refills the main layer and can pass a selection on to
 * HighlightPublications. Both trace each shape's first part as a closed polygon and then ask the
 * viewer to redraw.
 */
using XMLtoSHP;

using Drasavo.IO.SHP;

using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

using Quamero.Media;

using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.S100;
using Shape = Drasavo.IO.SHP.Shape;
using System;
using Quamero.SkiaUI.Utils.LayerProviders;

using System.Collections.Generic;
using System.Linq;

using SkiaSharp;

using Drasavo.IO;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.WPF;

namespace Drasavo.UI.Utils.LayerProviders
{
    public class DigitalPublicationsLayerProvider : LayerProviderBase
    {
        /// <summary>
        /// Read only while AddLayers builds the presenters, so changing it later does not affect
        /// presenters that already exist.
        /// </summary>
        public int PenThickness { get; set; } = 1;
        public double Opacity { get; set; } = 0.1;
        protected Dictionary<string, SKPaint> BrushDictionary = new Dictionary<string, SKPaint>();
        /// <summary>
        /// Maps each layer name to its layer, so GetLayer and AddBorderLayer can find layers by
        /// name.
        /// </summary>
        protected Dictionary<string, ILayer> Layers = new Dictionary<string, ILayer>();
        /// <summary>
        /// Keyed by publication type string, plus the extra "Cyan" entry that is also stored in the
        /// cyan field.
        /// </summary>
        protected Dictionary<string, GlobeObjectPresenter> PresenterDictionary = new Dictionary<string, GlobeObjectPresenter>();
        protected GlobeObjectPresenter cyan;
        protected int maxViewScale = 1000000000;
        protected int minViewScale;
        private Layer layer;
        /// <summary>
        /// Name of the highlight layer, shared by AddLayers, HighlightPublications and
        /// ClearHighlightLayer.
        /// </summary>
        private readonly string csSelected = "SelectedENC";

        public DigitalPublicationsLayerProvider(IS100GlobeViewer globeViewer)
            : base(globeViewer)
        {
        }

        public override void AddLayers()
        {
            InitialisePresenters();
            // The main layer is limited to view scales up to 100,000,000, while the highlight
            // layer allows up to 1,000,000,000. Both layers start hidden until something is shown.
            this.layer = AddBorderLayer("ENPLayer", 0, 100000000);
            var highlightLayer = AddBorderLayer(csSelected, 0, 1000000000);
        }

        public void ShowPublications(IEnumerable<XMLtoSHP.Publication> filteredCollection, IEnumerable<XMLtoSHP.Publication> selectedCollection = null)
        {
            layer.Reset();
            layer.Visible = true;
            // The outlines are added inside the suppressor's scope, and one redraw is requested
            // through Refresh after the scope ends.
            using (layer.ModifiedSuppressor())
            {
                foreach (var pub in filteredCollection)
                {
                    // A failure for one publication skips it and the loop moves on. Shapes added
                    // before the failure stay on the layer.
                    try
                    {
                        // The indexer throws for a type with no presenter, so that publication is
                        // dropped by the catch. AddPresenter never stores null.
                        var presenter = this.PresenterDictionary[pub.TypeString];
                        if (presenter != null)
                        {
                            DisplayPublication(pub, presenter, layer);
                            var textPoint = GetNameTextPoint(pub);
                            PresentTextPoint(layer, presenter, textPoint);
                        }
                    }
                    catch { }
                }
            }
            if (selectedCollection != null)
            {
                HighlightPublications(selectedCollection);
            }
            Refresh();
        }

        private void Refresh()
        {
            // A redraw happens only when the viewer is this concrete GlobeViewer type. Otherwise
            // nothing happens.
            var viewer = this.GlobeViewer as global::Quamero.SkiaUI.Utils.GlobeViewer;
            if (viewer != null)
            {
                viewer.ThreadSafeRefresh();
            }
        }
        
        public void HighlightPublications(IEnumerable<XMLtoSHP.Publication> filteredCollection)
        {
            // GetLayer creates the highlight layer if AddLayers has not registered it. Before
            // InitialisePresenters runs, cyan is null, so nothing is drawn.
            var layer = GetLayer(csSelected);
            layer.Reset();
            layer.Visible = true;
            using (layer.ModifiedSuppressor())
            {
                foreach (var pub in filteredCollection)
                {
                    try
                    {
                        var presenter = this.cyan;
                        if (presenter != null)
                        {
                            DisplayPublication(pub, presenter, layer);
                            var textPoint = GetNameTextPoint(pub);
                            PresentTextPoint(layer, presenter, textPoint);
                        }
                    }
                    catch { }
                }
            }
            Refresh();
        }

        /// <summary>
        /// Empties both layers but hides only the highlight layer, then redraws once.
        /// ClearHighlightLayer does not redraw by itself.
        /// </summary>
        public void ClearLayer()
        {
            this.ClearHighlightLayer(); 
            this.layer.Reset();
            Refresh();
        }

        public void ClearHighlightLayer()
        {
            var layer = GetLayer(csSelected);
            layer.Reset();
            layer.Visible = false;
        }

        protected void DisplayPublication(XMLtoSHP.Publication pub, GlobeObjectPresenter presenter, Layer layer)
        {
            if (pub.Shapes == null)
            {
                return;
            }

            // Only Part(0) of each shape is traced, so any later parts are not drawn. The
            // polygon's perimeter receives the shape's own bounds in left, top, right, bottom
            // order.
            foreach (Shape shape in pub.Shapes)
            {
                var builder = new LineBuilder();
                AddPointData(builder, shape.Part(0));
                var AOI = new Polygon(builder.ToClosedPolyline(false));
                AOI.Perimeter.Bounds = new global::Quamero.GlobeViewer.GlobeView.GlobeData.Bounds(shape.Bounds.left, shape.Bounds.top, shape.Bounds.right, shape.Bounds.bottom);
                layer.AddLine(AOI.Perimeter, presenter);
            }
        }
        /// <summary>
        /// Reuses a layer the globe already holds under this name, keeping its scale range and
        /// visibility. A new layer is hidden, given the requested range, and added both locally and
        /// to the globe.
        /// </summary>
        protected Layer AddBorderLayer(String layerName, int minValue = 0, int maxValue = 1000000000)
        {
            Layer layer;
            layer = this.GlobeViewer.GlobeController.TheGlobe.GetLayerByName(layerName) as Layer;

            if (layer == null)
            {
                layer = new Layer(layerName);
                layer.ViewScaleMin = minValue;
                layer.ViewScaleMax = maxValue;
                layer.Visible = false;
                this.Layers.Add(layer.Name, layer);
                this.GlobeViewer.GlobeController.TheGlobe.AddLayer(layer);
            }

            // Needed in the reuse case, where the layer came from the globe but is not yet in the
            // local dictionary.
            if (!this.Layers.ContainsKey(layerName))
            {
                this.Layers.Add(layer.Name, layer);
            }
            return layer;
        }
        protected Layer GetLayer(String layerName)
        {
            // Checks only the local dictionary, not the globe. A missing layer is created hidden
            // with the default scale range.
            var layer = this.Layers.Keys.Contains(layerName) ? (Layer)this.Layers[layerName] : new Layer(layerName);
            if (!this.Layers.Keys.Contains(layerName))
            {
                layer.Visible = false;
                this.Layers.Add(layer.Name, layer);
                this.GlobeViewer.GlobeController.TheGlobe.AddLayer(layer);
            }
            return layer;
        }

        private void PresentTextPoint(Layer layer, GlobeObjectPresenter presenter, TextPoint textPoint)
        {
            List<TextPoint> textPOintList = new List<TextPoint>();
            textPOintList.Add(textPoint);
        }

        private TextPoint GetNameTextPoint(XMLtoSHP.Publication pub)
        {
            TextPoint textPoint = default(TextPoint);
            if (pub.Shapes != null)
            {
                // The label is anchored at the top-left corner of the publication's combined
                // bounds. It uses top as latitude and left as longitude.
                var bounds = pub.ShapesBound.Value;
                float textLat = (float)bounds.top;
                float textLon = (float)bounds.left;

                textPoint = new TextPoint(textLat, textLon) { Text = pub.ShortName };
            }
            return textPoint;
        }

        private static void AddPointData(LineBuilder builder, IEnumerable<GPoint> points)
        {
            // assume lat and long
            foreach (GPoint point in points)
            {
                // y is passed first and x second. For example, a point with x=10 and y=50 becomes
                // AddPoint(50, 10).
                builder.AddPoint((float)point.y, (float)point.x);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so calling this a second time, for example
        /// through a second AddLayers, throws.
        /// </summary>
        private void InitialisePresenters()
        {
            String key = "ENP";
            AddPresenter(key, "#FFFFFF00", PenThickness);

            key = "ADLL";
            AddPresenter(key, "#FF0000FF", PenThickness);

            key = "ADRS";
            AddPresenter(key, "#FFFF0000", PenThickness);

            key = "ADTT";
            AddPresenter(key, "#FF00FF00", PenThickness);


            key = "Cyan";
            // The highlight pen is fixed at thickness 5, whatever PenThickness is.
            AddPresenter(key, "#00FFFF", 5);
            this.cyan = this.PresenterDictionary[key];
        }

        private void AddPresenter(String key, String colourKey, int penthickness)
        {
            // The fill uses 10% opacity and the outline pen uses the same colour fully opaque.
            // This gives a translucent area with a solid border.
            BrushInfo brush = new BrushInfo(colourKey, BrushType.SolidColourBrush);
            brush.Opacity = 0.1f;

            PenInfo pen = new PenInfo(new BrushInfo(colourKey, BrushType.SolidColourBrush) { Opacity = 1f }, (float)penthickness);
            GlobeObjectPresenter presenter = new SkiaGlobeObjectPresenter(this.GlobeViewer.ResourceCache, brush, pen);
            this.PresenterDictionary.Add(key, presenter);
        }
    }

}
