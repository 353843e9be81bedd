/*
 * Manages the globe layers and drawing styles used to show ENC outlines. Presenters, each a fill
 * brush plus an outline pen, live in PresenterDictionary under string keys; InitialisePresenters
 * builds them and needs GlobeViewer and its ResourceCache to exist. Layers are created on first
 * request by GetCatalogueLayer or AddBorderLayer, stored in Layers, added to the globe and start
 * hidden. DisplayENC draws one ENC into a layer with a given presenter. SetLayerVisible resets a
 * usage-band layer, calls the AddView hook and tracks shown layers in bs; AddLayers, ApplyConfig
 * and AddView are empty here for subclasses to override.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Polygon = Quamero.GlobeViewer.GlobeView.GlobeData.Polygon;
using Shape = Drasavo.IO.SHP.Shape;

namespace Drasavo.UI.Utils.LayerProviders
{
    public class AbstractLayerProvider : LayerProviderBase
    {
        /// <summary>
        /// Lower view-scale bound for layers that GetCatalogueLayer creates, 0 by default. The
        /// value is copied into each layer when it is made, so changing it later leaves existing
        /// layers as they are.
        /// </summary>
        protected int minViewScale;

        public AbstractLayerProvider(global::Quamero.SkiaUI.Utils.GlobeViewer globeViewer) :base(globeViewer) {

        }



        public int MinViewScale
        {
            get
            {
                return minViewScale;
            }

            set
            {
                minViewScale = value;

            }
        }

        /// <summary>
        /// Upper view-scale bound copied into newly created catalogue layers. The default equals
        /// AddBorderLayer's default maxValue.
        /// </summary>
        protected int maxViewScale = 1000000000;
        public int MaxViewScale
        {
            get
            {
                return maxViewScale;
            }

            set
            {
                maxViewScale = value;

            }
        }

        protected AppConfig config;

        /// <summary>
        /// Shortcut fields that InitialisePresenters sets to the presenters under the Green,
        /// Orange, Yellow and Cyan keys. They stay null until it runs.
        /// </summary>
        protected GlobeObjectPresenter green;
        protected GlobeObjectPresenter orange;
        protected GlobeObjectPresenter yellow;
        protected GlobeObjectPresenter cyan;

        /// <summary>
        /// Outline width for the usage-band presenters and their bold variants. It is read when
        /// those presenters are built, so it must be set before InitialisePresenters.
        /// </summary>
        private int penThickness = 1;
        public int PenThickness
        {
            get
            {
                return penThickness;
            }

            set
            {
                penThickness = value;

            }
        }

        /// <summary>
        /// Outline width for the SearchResults, Green, Yellow and Orange presenters; Cyan uses 5
        /// instead.
        /// </summary>
        private int SearchResultsPenThickness = 2;

        /// <summary>
        /// Fill opacity for normal presenters. Their outlines and the bold variants are drawn fully
        /// opaque.
        /// </summary>
        private float opacity = 0.1f;
        public float Opacity
        {
            get
            {
                return opacity;
            }

            set
            {
                opacity = value;

            }
        }

        private double searchResultsOpacity = 0.01;

        public double SearchResultsOpacity
        {
            get
            {
                return searchResultsOpacity;
            }

            set
            {
                searchResultsOpacity = value;

            }
        }

        /// <summary>
        /// Layers currently shown through SetLayerVisible, each held at most once.
        /// </summary>
        protected List<Layer> bs = new List<Layer>();
        /// <summary>
        /// Every layer this provider created, keyed by name. A name already present is reused, so
        /// the globe never gets a second layer under that name from here.
        /// </summary>
        protected Dictionary<string, ILayer> Layers = new Dictionary<string, global::Quamero.GlobeViewer.GlobeView.ILayer>();

        /// <summary>
        /// Presenters by key: the usage-band names, those names with a _Bold suffix, and the search
        /// and colour keys. Entries are added with Add, so keys must be unique.
        /// </summary>
        protected Dictionary<string, GlobeObjectPresenter> PresenterDictionary = new Dictionary<string, GlobeObjectPresenter>();

        public override void AddLayers()
        {

        }

        public virtual void ApplyConfig(AppConfig config)
        {

        }

        /// <summary>
        /// Draws one ENC into the layer. With no geometry it draws the ENC's bounding box;
        /// otherwise it draws each shape from AbstractSQLDBManager.GetShapes as a polygon. A box or
        /// shape whose left-right span is 150 or more is skipped, so left -170 to right 170 (span
        /// 340) draws nothing.
        /// </summary>
        protected void DisplayENC(IS57ENC enc, GlobeObjectPresenter presenter, Layer layer)
        {
            LineBuilder builder = new LineBuilder();
            if (enc.Geom == null || enc.Geom.Length == 0)
            {
                if (Math.Abs(enc.Bounds.left - enc.Bounds.right) < 150)
                {
                    // Corners are given y first (top or bottom), then x (left or right), the same
                    // order AddPointData uses.
                    builder.AddPoint((float)enc.Bounds.top, (float)enc.Bounds.left);
                    builder.AddPoint((float)enc.Bounds.top, (float)enc.Bounds.right);
                    builder.AddPoint((float)enc.Bounds.bottom, (float)enc.Bounds.right);
                    builder.AddPoint((float)enc.Bounds.bottom, (float)enc.Bounds.left);

                    var polygon = builder.ToPolyline();

                    layer.AddPolygon(new Polygon(polygon), presenter, enc);
                }
            }
            else
            {
                foreach (Shape shape in AbstractSQLDBManager.GetShapes(enc))
                {
                    if (Math.Abs(shape.Bounds.left - shape.Bounds.right) < 150)
                    {
                        // A Polygon already cached in Tag is drawn as it is, so later calls with
                        // the same Shape object skip the rebuild.
                        if (shape.Tag is Polygon)
                        {
                            Polygon polygon = shape.Tag as Polygon;
                            layer.AddPolygon(polygon, presenter, enc);
                        }
                        else
                        {
                            LineBuilder lBuilder = new LineBuilder();

                            // Only the first part of the shape is read; any further parts are not
                            // drawn.
                            AddPointData(lBuilder, shape.Part(0));

                            Polygon lPolygon = new Polygon(lBuilder.ToClosedPolyline(false));

                            // The perimeter takes its bounds from the shape rather than from the
                            // points, and the polygon is then cached in Tag.
                            lPolygon.Perimeter.Bounds = new Bounds(shape.Bounds.left, shape.Bounds.top,
                              shape.Bounds.right, shape.Bounds.bottom);

                            shape.Tag = lPolygon;

                            layer.AddPolygon(lPolygon, presenter, enc);
                        }
                    }

                }


            }
        }

        /// <summary>
        /// Passes each point to the builder as (y, x), matching the corner order in DisplayENC. The
        /// float casts keep only single precision.
        /// </summary>
        static void AddPointData(LineBuilder builder, IEnumerable<GPoint> points)
        {
            foreach (GPoint point in points)
                builder.AddPoint((float)point.y, (float)point.x);
        }

        /// <summary>
        /// Returns the named layer, creating it hidden on the first call. Unlike GetCatalogueLayer
        /// it takes the scale range from its arguments rather than from MinViewScale and
        /// MaxViewScale. An existing layer keeps its original range.
        /// </summary>
        protected Layer AddBorderLayer(string layerName, int minValue = 0, int maxValue = 1000000000)
        {
            Layer borderLayer = null;
            if (this.GlobeViewer != null && !Layers.Keys.Contains(layerName))
            {
                borderLayer = new Layer(layerName);
                borderLayer.ViewScaleMin = minValue;
                borderLayer.ViewScaleMax = maxValue;
                borderLayer.Visible = false;

                Layers.Add(borderLayer.Name, borderLayer);
                GlobeViewer.GlobeController.TheGlobe.AddLayer(borderLayer);


            }
            else
            {
                borderLayer = Layers[layerName] as Layer;

            }

            return borderLayer;
        }

        /// <summary>
        /// Registers two presenters per key: a normal one under the key and a fully opaque one
        /// under key_Bold, for example Harbour and Harbour_Bold.
        /// </summary>
        protected void AddPresenters(string key, string colourKey)
        {
            AddPresenter(key, colourKey, PenThickness);

            AddBoldPresenter(key, colourKey);
        }

        private void AddBoldPresenter(string key, string colourKey)
        {

            string boldKey = string.Format("{0}_Bold", key);

            try
            {
                BrushInfo CBrush = new BrushInfo(colourKey, BrushType.SolidColourBrush);

                CBrush.Opacity = 1.0f;

                PenInfo CPen = new PenInfo(CBrush, PenThickness);

                SkiaGlobeObjectPresenter presenter = new SkiaGlobeObjectPresenter(this.GlobeViewer.ResourceCache, CBrush, CPen);

                presenter.Brush.BlendMode = SKBlendMode.SrcOver;
                presenter.Pen.BlendMode = SKBlendMode.SrcOver;

                // A repeated key makes Add throw. The catch passes the exception to
                // ExceptionHandler, and the presenter registered first stays in place.
                PresenterDictionary.Add(boldKey, presenter);
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        private void AddPresenter(string key, string colourKey, int penthickness)
        {

            try
            {
                BrushInfo CBrush = new BrushInfo(colourKey, BrushType.SolidColourBrush);

                // The fill uses the provider's Opacity (0.1 by default), while the pen gets its
                // own opaque brush. Outlines therefore stay solid over a faint fill.
                CBrush.Opacity = Opacity;

                PenInfo CPen = new PenInfo(new BrushInfo(colourKey, BrushType.SolidColourBrush) { Opacity = 1.0f }, penthickness);

                SkiaGlobeObjectPresenter presenter = new SkiaGlobeObjectPresenter(this.GlobeViewer.ResourceCache, CBrush, CPen);

                presenter.Brush.BlendMode = SKBlendMode.SrcOver;
                presenter.Pen.BlendMode = SKBlendMode.SrcOver;

                PresenterDictionary.Add(key, presenter);
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Returns null for an unknown key. It adds no _Bold suffix, so callers must pass the full
        /// bold key.
        /// </summary>
        protected GlobeObjectPresenter LookupBoldPresenter(string key)
        {
            GlobeObjectPresenter presenter = null;

            if (PresenterDictionary.ContainsKey(key))
                presenter = PresenterDictionary[key];

            return presenter;
        }

        /// <summary>
        /// Returns null instead of throwing when the key was never registered, for example before
        /// InitialisePresenters has run.
        /// </summary>
        protected GlobeObjectPresenter LookupPresenter(string key)
        {
            GlobeObjectPresenter presenter = null;

            if (PresenterDictionary.ContainsKey(key))
                presenter = PresenterDictionary[key];

            return presenter;
        }

        /// <summary>
        /// Builds a normal and bold presenter pair for each of six usage bands, then single
        /// presenters for search results and the four colour keys. Calling it a second time sends
        /// each duplicate Add to ExceptionHandler and keeps the existing presenters.
        /// </summary>
        public virtual void InitialisePresenters()
        {
            UsageBand viewId = UsageBand.Berthing;

            AddPresenters(viewId.ToString(), "#FFFB3200");

            viewId = UsageBand.Harbour;

            AddPresenters(viewId.ToString(), "#FF019E01");

            viewId = UsageBand.Approach;

            AddPresenters(viewId.ToString(), "#FF2A14AE");

            viewId = UsageBand.Coastal;

            AddPresenters(viewId.ToString(), "#FF973200");

            viewId = UsageBand.General;

            AddPresenters(viewId.ToString(), "#FFFF7400");

            viewId = UsageBand.Overview;

            AddPresenters(viewId.ToString(), "#FFC532C5");


            string key = "SearchResults";

            AddPresenter(key, "#FFFFFF", SearchResultsPenThickness);

            key = "Green";

            AddPresenter(key, "#008000", SearchResultsPenThickness);

            // Indexing here needs the AddPresenter call just above to have stored the key.
            green = PresenterDictionary[key];

            key = "Yellow";

            AddPresenter(key, "#FFFF00", SearchResultsPenThickness);

            yellow = PresenterDictionary[key];

            key = "Orange";

            AddPresenter(key, "#FFA500", SearchResultsPenThickness);

            orange = PresenterDictionary[key];

            key = "Cyan";

            AddPresenter(key, "#00FFFF", 5);

            cyan = PresenterDictionary[key];
        }

        /// <summary>
        /// Returns the layer named after the usage band. On first use it creates the layer hidden
        /// with the current MinViewScale and MaxViewScale and adds it to the globe, which needs
        /// GlobeViewer to be set.
        /// </summary>
        protected Layer GetCatalogueLayer(UsageBand view)
        {
            Layer layer;
            var viewId = view.ToString();


            if (!Layers.Keys.Contains(viewId))
            {
                layer = new Layer(viewId);
                layer.ViewScaleMin = MinViewScale;
                layer.ViewScaleMax = MaxViewScale;
                layer.Visible = false;

                Layers.Add(layer.Name, layer);
                GlobeViewer.GlobeController.TheGlobe.AddLayer(layer);
            }
            else
            {
                layer = Layers[viewId] as Layer;
            }

            return layer;
        }

        /// <summary>
        /// Works like the UsageBand overload but takes any name, so
        /// GetCatalogueLayer(UsageBand.Harbour) and GetCatalogueLayer("Harbour") return the same
        /// layer.
        /// </summary>
        protected Layer GetCatalogueLayer(string layerName)
        {
            Layer layer;
            var viewId = layerName;


            if (!Layers.Keys.Contains(viewId))
            {
                layer = new Layer(viewId);
                layer.ViewScaleMin = MinViewScale;
                layer.ViewScaleMax = MaxViewScale;
                layer.Visible = false;

                Layers.Add(layer.Name, layer);
                GlobeViewer.GlobeController.TheGlobe.AddLayer(layer);
            }
            else
            {
                layer = Layers[viewId] as Layer;
            }

            return layer;
        }

        /// <summary>
        /// Clears the band's layer first. When showing, it calls AddView to fill the layer and
        /// records it in bs; when hiding, it only removes it from bs and leaves the layer empty.
        /// Visible is set last in both cases.
        /// </summary>
        protected void SetLayerVisible(UsageBand view, bool value)
        {
            Layer layer = GetCatalogueLayer(view);

            layer.Reset();

            if (layer != null)
            {
                if (value)
                {
                    AddView(view, layer);
                    if (!bs.Contains(layer))
                        bs.Add(layer);
                }
                else
                {
                    if (bs.Contains(layer))
                        bs.Remove(layer);
                }

                layer.Visible = value;
            }
        }

        /// <summary>
        /// Empty hook where subclasses draw the band's content. SetLayerVisible has just reset the
        /// layer when it calls this.
        /// </summary>
        protected virtual void AddView(UsageBand view, Layer layer)
        {

        }

        /// <summary>
        /// Registers a presenter built from a ready SKPaint, used for both fill and outline,
        /// without going through the resource cache. There is no catch here, so a duplicate key
        /// throws to the caller.
        /// </summary>
        public void AddPresenter(string key, SKPaint brush)
        {
            SKPaint CPen = new SKPaint();
            CPen.Color = brush.Color;
            CPen.IsStroke = true;

            GlobeObjectPresenter presenter = new SkiaGlobeObjectPresenter(brush, brush);

            PresenterDictionary.Add(key, presenter);
        }
    }
}
