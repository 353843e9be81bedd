/*
 * Manages six overlay layers on the globe (garbage, noxious liquid, oil, sewage, SECA and
 * international waters) and fills them with shapes read from GeoJSON files under the configured
 * data folder. The constructor builds one fill-and-outline presenter per zone key and subscribes
 * to world-coverage and theme events. AddLayers or InsertAt must run before the visibility
 * properties are used, because those properties dereference the layer fields. Setting one of the
 * five zone flags to true reads that zone's file into its layer, and setting it to false resets
 * the layer. InitialiseLayers loads international waters separately and hands their
 * Mercator-projected polygons to the routing helper.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;
using RouteHelper = Drasavo.RoutingDB.RouteHelper;
using Shape = Drasavo.IO.SHP.Shape;
using GlobeViewer = Quamero.SkiaUI.Utils.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using System.ComponentModel;
using System.Reflection;
using Drasavo;
using Drasavo.Data.GeoJson;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.RoutingDB;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Newtonsoft.Json;

namespace Drasavo.UI.Utils.LayerProviders;

public class MarpolLayerProvider : LayerProviderBase, INotifyPropertyChanged
{ 
    /// <summary>
    /// Each constant serves as a key into PresenterDictionary and as the argument to the matching
    /// layer's constructor.
    /// </summary>
    const string GARBAGE = "Garbage";          // Garbage
    const string NOXIOUS_LIQUID = "NoxiousLiquid";   // Noxious Liquid
    const string OIL = "Oil";              // Oil
    const string SEWAGE = "Sewage";           // Sewage
    const string SECA = "SECA";             // SECA
    const string INTERNATIONAL_WATER = "internationalWaters";     // International Water
    
     
    /// <summary>
    /// Source folder for the Marpol data
    /// </summary>
    const string marpolFolder = "Marpol";
 
    /// <summary>
    /// The view scale at which the layer is minimally visible
    /// </summary>
    protected int minViewScale;

    /// <summary>
    /// The view scale as which the layer is maximally displayed
    /// </summary>
    protected int maxViewScale = 1000000000;
    
    /// <summary>
    /// Indexed directly by ChangePresenter and ReadGeoJson, so a key with no entry throws
    /// KeyNotFoundException there.
    /// </summary>
    protected Dictionary<string, GlobeObjectPresenter> PresenterDictionary = new();

    /// <summary>
    /// Holds the layers this provider created, in creation order; Visible and LayerVisible walk
    /// this list.
    /// </summary>
    private List<Layer> layers = new();
    
    /// <summary>
    /// Each layer field stays null until AddLayers or InsertAt creates it, and the visibility
    /// properties throw NullReferenceException before that.
    /// </summary>
    private GlobeData.Layer garbageLayer;
    private GlobeData.Layer noxiousLiquidLayer;
    private GlobeData.Layer oilLayer;
    private GlobeData.Layer sewageLayer;
    private GlobeData.Layer secaLayer;
    private GlobeData.Layer internationalWatersLayer;

        
    /// <summary>
    /// Creates the provider, subscribes to the world coverage and theme changes
    /// and adds the presenters
    /// </summary>
    /// <param name="globeViewer"></param>
    public MarpolLayerProvider(GlobeViewer globeViewer) :
        base(globeViewer)
    {
        GlobeViewer = globeViewer;
        GlobeController globeController = globeViewer.GlobeController;
        // When the controller reports world coverage, OnIsWorldCovered applies the configured
        // flags, which can load files into the layers.
        globeController.OnIsWorldCovered += OnIsWorldCovered;
        // Presenters must exist before any file is read, because ReadGeoJson looks up its
        // presenter by key.
        AddPresenters();
        AdornerHelper.OnThemeChange += MapViewTheme_ActiveThemeChanged;
    }
    
    protected void AddPresenters()
    {
        // Every zone gets 50 percent fill opacity and a 1-pixel outline. The trailing () invokes
        // what ENCTheme.Brush returns to obtain the SKPaint. SECA and international waters share
        // one colour.
        AddPresenter(OIL, ENCTheme.Brush(S52Brush.SBDARE09, 0)(),50, 1);
        AddPresenter(GARBAGE, ENCTheme.Brush(S52Brush.KELPRES12, 0)(),50, 1);
        AddPresenter(NOXIOUS_LIQUID, ENCTheme.Brush(S52Brush.CYANS65, 0)(),50, 1);
        AddPresenter(SEWAGE, ENCTheme.Brush(S52Brush.MAGNTAS10, 0)(),50, 1);
        AddPresenter(SECA, ENCTheme.Brush(S52Brush.TRFCF90, 0)(),50, 1);
        AddPresenter(INTERNATIONAL_WATER, ENCTheme.Brush(S52Brush.TRFCF90, 0)(),50, 1);
    }

    /// <summary>
    /// The dictionary indexer overwrites an existing key, so calling this again for a key replaces
    /// its presenter instead of throwing.
    /// </summary>
    protected void AddPresenter(string key, SKPaint paint, int brushOpacity = 100, int penThickness = 1)
    {
        SKPaint brush = GetBrush(paint, brushOpacity);
        SKPaint pen = GetPen(paint, penThickness);
        
        PresenterDictionary[key] = new SkiaGlobeObjectPresenter(brush,pen);
    }
    
    /// <summary>
    /// The presenters are rebuilt from the new theme first, because ChangePresenter then reads them
    /// back from the dictionary to reassign existing shapes.
    /// </summary>
    protected void MapViewTheme_ActiveThemeChanged(string theme)
    {
        AddPresenters();
        ThemeChanged();
    }

    public void ThemeChanged()
    {
        ChangePresenter(garbageLayer, GARBAGE);
        ChangePresenter(noxiousLiquidLayer, NOXIOUS_LIQUID);
        ChangePresenter(oilLayer, OIL);
        ChangePresenter(sewageLayer, SEWAGE);
        ChangePresenter(secaLayer, SECA);
    }
    
    /// <summary>
    /// A null layer is skipped, so this is harmless before the layers are created. Polygons and
    /// lines both get the same presenter.
    /// </summary>
    private void ChangePresenter(Layer layer, string strKey)
    {
        if (layer != null)
        {
            GlobeObjectPresenter presenter = PresenterDictionary[strKey];
            
            foreach (GlobeData.Polygon polygon in layer.Polygons)
            {
                polygon.Presenter = presenter;
            }
            
            foreach (GlobeData.Line line in layer.Lines)
            {
                line.Presenter = presenter;
            }
        }
    }
    
    /// <summary>
    /// Gets the underlying GlobeData
    /// </summary>
    public GlobeData GlobeData
    {
        get
        {
            // Yields null when GlobeViewer is null; GlobeController itself is not null-checked.
            return GlobeViewer?.GlobeController.TheGlobe;
        }
    }
    
    public GlobePresenter GlobePresenter {
        get {
            return GlobeViewer?.GlobeController.GlobePresenter;
        }
    }
    public List<Layer> Layers
    {
        get { return layers; }
    }

    /// <summary>
    /// Only flips each layer's flag. Unlike the per-zone properties, it neither reads files nor
    /// resets layers.
    /// </summary>
    public void Visible(bool visible)
    {
        foreach (Layer layer in Layers)
        {
            layer.Visible = visible;
        }
    }
    
    /// <summary>
    /// Both conditions are needed to show anything. Example: with isWorldCovered true, the layer
    /// enabled and MarpolOilVisible true, OilVisible = true reads Oil.geojson into oilLayer. With
    /// either condition false, every created layer is hidden, international waters included.
    /// </summary>
    public void OnIsWorldCovered(bool isWorldCovered)
    {
        if (isWorldCovered && AppConfig.Current.MarpolLayerEnabled)
        {
            GarbageVisible = AppConfig.Current.MarpolGarbageVisible;
            NoxiousLiquidVisible = AppConfig.Current.MarpolNoxiousLiquidVisible;
            OilVisible = AppConfig.Current.MarpolOilVisible;
            SewageVisible = AppConfig.Current.MarpolSewageVisible;
            SecaVisible = AppConfig.Current.MarpolSecaVisible;
        }
        else
        {
            Visible(false);
        }
    }
    
    public bool GarbageVisible
    {
        get { return garbageLayer.Visible; }
        // The flag must be set before IntialiseLayer runs, because that method reads layer.Visible
        // to choose between loading and resetting. Setting true again re-reads the file, and the
        // layer is reset before the shapes are added.
        set
        {
            garbageLayer.Visible = value;
            IntialiseLayer(MarpolLayers.Garbage);
        }
    }
    public bool NoxiousLiquidVisible
    {
        get { return noxiousLiquidLayer.Visible; }
        set
        {
            noxiousLiquidLayer.Visible = value;
            IntialiseLayer(MarpolLayers.NoxiousLiquid);
        }
    }
    public bool OilVisible
    {
        get { return oilLayer.Visible; }
        set
        {
            oilLayer.Visible = value;
            IntialiseLayer(MarpolLayers.Oil);
        }
    }
    public bool SewageVisible
    {
        get { return sewageLayer.Visible; }
        set
        {
            sewageLayer.Visible = value;
            IntialiseLayer(MarpolLayers.Sewage);
        }
    }
    public bool SecaVisible
    {
        get { return secaLayer.Visible; }
        set
        {
            secaLayer.Visible = value;
            IntialiseLayer(MarpolLayers.SECA);
        }
    }
    public bool InternationalWatersVisible
    {
        get { return internationalWatersLayer.Visible; }
        // Only the flag changes here; this layer's shapes come from InitialiseLayers.
        set
        {
            internationalWatersLayer.Visible = value;
        }
    }

    /// <summary>
    /// Only the first layer whose Name equals the key is changed; an unknown key changes nothing.
    /// </summary>
    public void LayerVisible(string layerKey, bool visible)
    {
        foreach (Layer layer in Layers)
        {
            if (layer.Name == layerKey)
            {
                layer.Visible = visible;
                break;
            }
        }
    }
    
    /// <summary>
    /// Loads the layers initialising the local variables
    /// </summary>
    public override void AddLayers()
    {
        // Each layer is created only while its field is null, so repeat calls add no duplicates.
        // New layers start hidden and are appended to the globe in a fixed order: garbage, noxious
        // liquid, oil, sewage, SECA, international waters.
        if (garbageLayer == null)
        {
            garbageLayer = new GlobeData.Layer(GARBAGE)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.AddLayer(garbageLayer);
            Layers.Add(garbageLayer);
        }
        
        if (noxiousLiquidLayer == null)
        {
            noxiousLiquidLayer = new GlobeData.Layer(NOXIOUS_LIQUID)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.AddLayer(noxiousLiquidLayer);
            Layers.Add(noxiousLiquidLayer);
        }

        if (oilLayer == null)
        {
            oilLayer = new GlobeData.Layer(OIL)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.AddLayer(oilLayer);
            Layers.Add(oilLayer);
        }

        if (sewageLayer == null)
        {
            sewageLayer = new GlobeData.Layer(SEWAGE)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.AddLayer(sewageLayer);
            Layers.Add(sewageLayer);
        }

        if (secaLayer == null)
        {
            secaLayer = new GlobeData.Layer(SECA)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.AddLayer(secaLayer);
            Layers.Add(secaLayer);
        }

        if (internationalWatersLayer == null)
        {
            internationalWatersLayer = new GlobeData.Layer(INTERNATIONAL_WATER)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.AddLayer(internationalWatersLayer);
            Layers.Add(internationalWatersLayer);
        }
    }

    /// <summary>
    /// Uses the same creation rules as AddLayers, but inserts the layers at consecutive globe
    /// positions. Garbage is placed at index itself; each later new layer goes one past the last
    /// value of index. Example: with index 3 and no layers yet, they land at 3 to 8 and 8 is
    /// returned. If garbage already exists, noxious liquid goes to 4. If no layer is created, index
    /// comes back unchanged.
    /// </summary>
    public int InsertAt(int index)
    {
        if (garbageLayer == null)
        {
            garbageLayer = new GlobeData.Layer(GARBAGE)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.InsertLayer(index, garbageLayer);
            Layers.Add(garbageLayer);
        }
        
        if (noxiousLiquidLayer == null)
        {
            noxiousLiquidLayer = new GlobeData.Layer(NOXIOUS_LIQUID)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.InsertLayer(++index, noxiousLiquidLayer);
            Layers.Add(noxiousLiquidLayer);
        }

        if (oilLayer == null)
        {
            oilLayer = new GlobeData.Layer(OIL)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.InsertLayer(++index, oilLayer);
            Layers.Add(oilLayer);
        }

        if (sewageLayer == null)
        {
            sewageLayer = new GlobeData.Layer(SEWAGE)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.InsertLayer(++index, sewageLayer);
            Layers.Add(sewageLayer);
        }

        if (secaLayer == null)
        {
            secaLayer = new GlobeData.Layer(SECA)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.InsertLayer(++index, secaLayer);
            Layers.Add(secaLayer);
        }

        if (internationalWatersLayer == null)
        {
            internationalWatersLayer = new GlobeData.Layer(INTERNATIONAL_WATER)
            {
                ViewScaleMin = minViewScale,
                ViewScaleMax = maxViewScale,
                Visible = false
            };
            
            GlobeData.InsertLayer(++index, internationalWatersLayer);
            Layers.Add(internationalWatersLayer);
        }

        return index;
    }

    /// <summary>
    /// internationalWatersLayer must already exist, because the loop below reads its Polygons
    /// directly.
    /// </summary>
    public void InitialiseLayers()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();

        string sourcePath = string.Empty;

        sourcePath = Path.Combine(AppConfig.Current.RootDataFolder, marpolFolder, "International_waters.geojson");
        
        if (File.Exists(sourcePath) && File.Exists(sourcePath))
        {
            using Stream stream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using StreamReader source = new StreamReader(stream);
            GeoJSONFeatureCollection collection = JsonConvert.DeserializeObject<GeoJSONFeatureCollection>(source.ReadToEnd());

            ReadGeoJson(collection,internationalWatersLayer,INTERNATIONAL_WATER);

            // Each polygon's perimeter is projected point by point into a new list. That list is
            // the key in RouteHelper.LookupDic back to the globe polygon. List<T> compares by
            // reference, so the HashSet keeps one entry per polygon even when two polygons have
            // equal points.
            MercatorProjection projection = new MercatorProjection();
            HashSet<List<GPoint>> polygons = new HashSet<List<GPoint>>();
            foreach (GlobeData.Polygon polygon in internationalWatersLayer.Polygons)
            {
                List<GPoint> polygonPoints = new List<GPoint>();
                foreach (var point in polygon.Perimeter.GPoints)
                {
                    polygonPoints.Add(projection.Project(point));
                }
                polygons.Add(polygonPoints);
                RouteHelper.LookupDic[polygonPoints] = polygon;
            }

            RouteHelper.InternationalWaterTesters = polygons;
        }
        
            // These two statements run whether or not the file existed. Without the file, the
            // route helper gets whatever InternationalWaterTesters already held, and the bounds
            // are then initialised from it.
            RoutingDB.RouteGenerator.RouteLookup.RouteHelper.InternationalWatersPolygons = RouteHelper.InternationalWaterTesters;
        
            RoutingDB.RouteGenerator.RouteLookup.RouteHelper.InitialiseBounds();
    }
    
    /// <summary>
    /// The switch picks the file, the presenter key and the layer for one of the five zone values;
    /// international waters has no case here.
    /// </summary>
    private void IntialiseLayer(MarpolLayers layerType)
    {
        string sourcePath = string.Empty;
        string strKey = string.Empty;
        GlobeData.Layer layer = null;
        
        switch (layerType)
        {
            case MarpolLayers.Garbage:
                sourcePath = Path.Combine(AppConfig.Current.RootDataFolder, marpolFolder, "Garbage.geojson");
                strKey = GARBAGE;
                layer = garbageLayer;
                break;
            case MarpolLayers.Oil:
                sourcePath = Path.Combine(AppConfig.Current.RootDataFolder, marpolFolder, "Oil.geojson");
                strKey = OIL;
                layer = oilLayer;
                break;
            case MarpolLayers.Sewage:
                sourcePath = Path.Combine(AppConfig.Current.RootDataFolder, marpolFolder, "Sewage.geojson");
                strKey = SEWAGE;
                layer = sewageLayer;
                break;
            case MarpolLayers.NoxiousLiquid:
                sourcePath = Path.Combine(AppConfig.Current.RootDataFolder, marpolFolder, "Noxious_liquid.geojson");
                strKey = NOXIOUS_LIQUID;
                layer = noxiousLiquidLayer;
                break;
            case MarpolLayers.SECA:
                sourcePath = Path.Combine(AppConfig.Current.RootDataFolder, marpolFolder, "SECA_areas.geojson");
                strKey = SECA;
                layer = secaLayer;
                break;
        }
        
        // A visible layer is reloaded only when its file exists, and keeps its current contents
        // when the file is missing. A hidden layer is reset rather than merely hidden, so showing
        // it again goes back through the file read.
        if (layer.Visible)
        {
            if (File.Exists(sourcePath))
            {
                using Stream stream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                using StreamReader source = new StreamReader(stream);
                // The whole file is read into one string and deserialized with Newtonsoft.Json.
                GeoJSONFeatureCollection collection = JsonConvert.DeserializeObject<GeoJSONFeatureCollection>(source.ReadToEnd());
                ReadGeoJson(collection,layer, strKey);
            }
        }
        else
        {
            layer.Reset();

        }
    }

    /// <summary>
    /// layerReset defaults to true, so a load replaces the layer's contents instead of adding to
    /// them. A null layer makes the call do nothing.
    /// </summary>
    private void ReadGeoJson(GeoJSONFeatureCollection collection, GlobeData.Layer layer, 
        string strKey, bool layerReset = true)
    {
        if (layer != null)
        {
            if (layerReset)
            {
                layer.Reset();
            }

            GlobeObjectPresenter presenter = PresenterDictionary[strKey];

            var shapes = GeoJsonShapeConverter.ToShapeCollection(collection);
            foreach (Shape shape in shapes)
            {
                AddShapeToLayer(shape, layer, presenter);
            }
        }
    }

    /// <summary>
    /// Only PolyLine and Polygon shapes are added; other shape types are ignored. Nothing is added
    /// without a presenter, and null conversions are skipped. A single-part polygon becomes one
    /// polygon; a multi-part one is split and each part is added separately.
    /// </summary>
    private void AddShapeToLayer(Shape shape, GlobeData.Layer layer,
        GlobeObjectPresenter presenter)
    {
        ESRIShapeHelper shapeHelper = new ESRIShapeHelper();
        
        switch (shape.Type)
        {
            case ShapeType.PolyLine:
                GlobeData.Line line = shapeHelper.GetPolyLineFromShape(shape);
                if (presenter != null &&  line != null)
                {
                    layer.AddLine(line, presenter);
                }
                break;
            case ShapeType.Polygon:
                if (presenter != null)
                {
                    if (shape.NumParts == 1)
                    {
                        GlobeData.Polygon polygon = shapeHelper.GetPolygonFromShape(shape);
                        if (polygon != null)
                        {
                            layer.AddPolygon(polygon, presenter);
                        }
                    }
                    else
                    {
                        var i = 0;
                        foreach (GlobeData.Polygon polygon in shapeHelper.GetPolygonPartsFromShape(shape))
                        {
                            i += 1;
                            if (polygon!= null)
                            {
                                layer.AddPolygon(polygon, presenter);
                            }
                            
                            // Moves on to the next part, so every part of a multi-part polygon
                            // is added.
                            if (i == 1)
                            {
                                continue;
                            }
                        }
                    }
                }

                break;
        }
    }
    
    /// <summary>
    /// Builds a fill-only paint whose colour goes through AddAlphaTo with the opacity value, which
    /// is 50 for every zone here.
    /// </summary>
    private SKPaint GetBrush(SKPaint paint, int opacity = 100)
    {
        return new SKPaint
        {
            IsStroke = false,
            Color = paint.Color.AddAlphaTo(opacity),
        };
    }
    
    /// <summary>
    /// Builds an outline paint with the source colour unchanged, so outlines keep the theme
    /// colour's own alpha while fills use the adjusted one.
    /// </summary>
    private SKPaint GetPen(SKPaint paint,  int thickness = 1)
    {
        return new SKPaint
        {
            IsStroke = true,
            StrokeWidth = thickness,
            Color = paint.Color,
        };
    }
}
