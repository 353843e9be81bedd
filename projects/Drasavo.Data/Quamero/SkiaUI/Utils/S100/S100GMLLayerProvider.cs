/*
 * Builds and maintains a single globe layer that shows S-124 navigational warnings and an S-421
 * route from GML data sets. The data sets are held in S100DataSet under the fixed keys "S-124" and
 * "S-421". RefreshCells adds or drops the S-124 set according to S124Enabled, and ShowRoute and
 * ClearRoute add or drop the route set. Every refresh clears the layer and rebuilds it from the
 * current sets. Each feature becomes an S100Feature that carries its drawing instructions and
 * geometry, attached as DataContext to a point collection or polygon presented by S100Presenter.
 * AddLayers must run before RefreshCells, because symbolising calls Reset on the layer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.Data.S100.S124;
using Quamero.Data.S100.S421;
using Drasavo.IO.Spatial;
using Drasavo.Data.General;

namespace Quamero.SkiaUI.Utils.S100
{
  public class S100GMLLayerProvider : IGlobeLayerProvider
  {
    private S421Route route;
    private bool s124Enabled;
    /// <summary>
    /// Created lazily by AddLayers. Stays null until that call, and every Add*Feature method writes
    /// into it.
    /// </summary>
    protected Layer s100Layer;

    /// <summary>
    /// Keyed by product name. Only "S-124" and "S-421" are written by this class, and a data set of
    /// any other type is skipped when symbolising.
    /// </summary>
    public Dictionary<string, S100GMLDataSet> S100DataSet { get; set; } = new Dictionary<string, S100GMLDataSet>();

    public S100GMLLayerProvider(S100CellManager s100CellManager)
    {
      S100CellManager = s100CellManager;
    }

    /// <summary>
    /// Syncs the S-124 entry with S124Enabled, then rebuilds the whole layer. Features are not
    /// filtered by the bounds here.
    /// </summary>
    public virtual void RefreshCells(GBounds bounds)
    {
      if (S124Enabled)
      {
        //here we need to check if the database is created. Sometimes we dont have a menu option to create it. 
        S100_DatabaseManager.IntialiseS124();
        if (!S100DataSet.ContainsKey("S-124"))
        {
          S100DataSet.Add("S-124", (S100GMLDataSet)S100_DatabaseManager.S124DataSet);
        }
      }
      else
      {
        var key = "S-124";
        if (S100DataSet.ContainsKey(key))
        {
          S100DataSet.Remove(key);
        }
      }
      SymboliseDataSets(bounds);
    }

    /// <summary>
    /// Adds a representation layer to the glob. 
    /// </summary>
    public void AddLayers()
    {
      // The null check makes repeat calls harmless, so only one layer is ever added to the globe.
      if (s100Layer == null)
      {
        s100Layer = new Layer("GMLLayer");
        // Zero for both scale limits removes the view-scale window, so the layer shows at every
        // zoom.
        s100Layer.ViewScaleMax = 0;//turns off the max view scale
        s100Layer.ViewScaleMin = 0;
        s100Layer.CullPolygons = false;
        GlobeController.TheGlobe.AddLayer(s100Layer);
      }
    }
    /// <summary>
    /// Decodes an S-421 route file and stores it under "S-421", replacing any earlier route. The
    /// layer is not redrawn until the next RefreshCells. On failure the exception goes to
    /// ExceptionHandler, and route may already hold the newly decoded value if the failure came
    /// after decoding.
    /// </summary>
    public void ShowRoute(string gmlFileName)
    {
      try
      {
        var decoder = new S421DataSetDecoder();
        route = decoder.Decode(gmlFileName);

        var gmlDataSet = new S421DataSet();
        gmlDataSet.ImportRoute(route);
        S100DataSet["S-421"] = (S100GMLDataSet)gmlDataSet;
      }
      catch (Exception ex)
      {
        new ExceptionHandler(ex);
      }
    }
    /// <summary>
    /// Clears both the stored data set and the route. SymboliseS421DataSet draws nothing while
    /// Route is null.
    /// </summary>
    public void ClearRoute()
    {
      var key = "S-421";
      if (S100DataSet.ContainsKey(key))
      {
        S100DataSet.Remove(key);
      }
      route = null;
    }

    public bool S124Enabled
    {
      get { return s124Enabled; }
      set { s124Enabled = value; }
    }
    public S100CellManager S100CellManager { get; set; }
    public S100_DatabaseManager S100_DatabaseManager
    {
      get { return S100CellManager.S100_DatabaseManager; }
    }
    public GlobeController GlobeController
    {
      get { return S100CellManager.GlobeController; }
    }
    public SkiaHelperExtensions SkiaHelper
    {
      get { return S100CellManager.SkiaHelper; }
    }
    public Layer S100Layer
    {
      get { return s100Layer; }
    }
    public S421Route Route
    {
      get { return route; }
    }
    /// <summary>
    /// Reset comes first so that features from an earlier refresh, or from a removed data set, are
    /// not left on the layer.
    /// </summary>
    private void SymboliseDataSets(GBounds bounds)
    {
      S100Layer.Reset();
      foreach (var s100ds in S100DataSet.Values)
      {
        if (s100ds is S124DataSet s124ds)
        {
          SymboliseS124DataSet(s124ds);
        }
        else if (s100ds is S421DataSet s421ds)
        {
          SymboliseS421DataSet(s421ds);
        }
      }
    }
    /// <summary>
    /// Feature elements are read from the database manager's S-124 data set, and each element is
    /// matched to a warning by feature ID. For every part of a matched warning, each geometry is
    /// added, point geometries also get the warning text as a label, and each impact geometry is
    /// added as well. Elements with no matching warning are skipped.
    /// </summary>
    private void SymboliseS124DataSet(S124DataSet s124ds)
    {
      if (S124Enabled)
      {
        // The portrayal is built once for the whole data set, and every feature below looks up its
        // instructions in it by ID.
        var drawingIstructions = new S100XSLRulesProcessor(S100_DatabaseManager).GetS124Portrayal(s124ds, "NavWarnings");
        foreach (XmlElement featureElement in S100_DatabaseManager.S124DataSet.FeaturesElement)
        {
          var featureID = s124ds.GetFeatureID(featureElement);
          var featureGeometryID = s124ds.GetFeatureGeometryID(featureElement);
          var primitive = s124ds.GetPrimitive(featureElement);

          if (s124ds.Warnings.TryGetValue(featureID, out S124NavigationWarning warning))
          {
            foreach (var part in warning.NavWarningParts.Values)
            {
              foreach (var geometry in part.Geometries.Values)
              {
                AddFeature(featureID, geometry, drawingIstructions);
                if(geometry is GM_Point gM_Point)
                {
                  AddFeatureText(featureID, part.WarningInformation.Information.Text, gM_Point, drawingIstructions);
                }

              }
              foreach (var impact in part.Impacts.Values)
              {
                // Impact instructions are looked up under a composite key. For example, feature
                // "W1" with an impact whose GMLID is "G5" uses "W1_Impact_G5".
                var impactFeatureID = featureID + "_Impact_" + impact.GMLID;
                foreach (var impactGeometry in impact.Geometries.Values)
                {
                  AddFeature(impactFeatureID, impactGeometry, drawingIstructions);
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Sends geometry to the matching Add*Feature method by its runtime type. Geometry that is not
    /// a point, curve or surface is ignored.
    /// </summary>
    private void AddFeature(string featureID, IGM_Object gM_Object, S100_DrawingInstructionsDataSet drawingInstructions)
    {
      if (gM_Object is GM_Point gM_Point)
      {
        AddPointFeature(featureID, gM_Point, drawingInstructions);
      }
      else if (gM_Object is GM_Curve gM_Curve)
      {
        AddCurveFeature(featureID, gM_Curve, drawingInstructions);
      }
      else if (gM_Object is GM_Surface gM_Surface)
      {
        AddSurfaceFeature(featureID, gM_Surface, drawingInstructions);
      }
    }

    /// <summary>
    /// Adds every waypoint, every leg curve keyed by the leg's own GMLID, and every action point
    /// together with its description label. Nothing is added unless both Route and the data set's
    /// Route are set.
    /// </summary>
    private void SymboliseS421DataSet(S421DataSet s421ds)
    {
      if (Route != null)
      {
        var drawingInstructions = new S100XSLRulesProcessor(S100_DatabaseManager).GetS421Portryal(s421ds, Route.GMLID);
        S100Presenter s100presenter = new S100Presenter(SkiaHelper, GlobeController.GlobePresenter);
        if (s421ds.Route != null)
        {
          foreach (var featureID in s421ds.Route.WayPoints.Keys)
          {
            var wayPoint = s421ds.Route.WayPoints[featureID];
            if (wayPoint.Geometry is GM_Point gM_Point)
            {
              AddPointFeature(featureID, gM_Point, drawingInstructions);
            }
            if (wayPoint.RouteWaypointLeg != null)
            {
              var legFeatureID = wayPoint.RouteWaypointLeg.GMLID;
              if (wayPoint.RouteWaypointLeg.Geometry is GM_Curve gM_Curve)
              {
                AddCurveFeature(legFeatureID, gM_Curve, drawingInstructions);
              }
            }
          }
          foreach (var featureID in s421ds.Route.ActionPoints.Keys)
          {
            var actionPoint = s421ds.Route.ActionPoints[featureID];
            if (actionPoint.Geometry is GM_Point gM_Point)
            {
              AddPointFeature(featureID, gM_Point, drawingInstructions);
              AddFeatureText(featureID, actionPoint.RequiredActionDescription, gM_Point, drawingInstructions);
            }
          }
        }
      }
    }

    /// <summary>
    /// Attaches every point instruction stored under featureID. The feature is added as a one-point
    /// "Symbol" collection, which S100Presenter renders through its single-point path. Geometry
    /// that is not a GM_Point adds nothing to the layer.
    /// </summary>
    private void AddPointFeature(string featureID, IGM_Object gM_Object, S100_DrawingInstructionsDataSet drawingInstructions)
    {
      S100Feature feature = new S100Feature();
      S100Presenter s100presenter = new S100Presenter(SkiaHelper, GlobeController.GlobePresenter);
      if (drawingInstructions.PointInstructions.TryGetValue(featureID, out HashSet<S100_PointInstruction> instructions))
      {
        foreach (var instruction in instructions)
        {
          feature.S100_DrawingInstruction.Add(instruction); 
        }
      }
      if (gM_Object is GM_Point gM_Point)
      {
        feature.Spatial = gM_Point;
        var textPoint = new TextPoint(gM_Point.AsGeogPosition.Point);
        textPoint.DataContext = feature;
        PointCollection pc = new PointCollection("Symbol", 1);
        pc[0] = textPoint;
        pc.Presenter = s100presenter;
        s100Layer.AddPoints(pc);
      }
    }

    /// <summary>
    /// Adds a one-point "Text" collection at the point. If no text instruction exists under the
    /// key, the feature carries no instruction, and S100Presenter.RenderToLayer adds no rendering
    /// for it.
    /// </summary>
    private void AddFeatureText(string key, string text, GM_Point point, S100_DrawingInstructionsDataSet drawingInstructions)
    {
      S100Presenter s100presenter = new S100Presenter(SkiaHelper, GlobeController.GlobePresenter);
      S100Feature feature = new S100Feature();
      feature.Spatial = point;
      if (drawingInstructions.TextInstructions.TryGetValue(key, out S100_TextInstruction instruction))
      {
        feature.S100_DrawingInstruction.Add(instruction);
      }
      var textPoint = new TextPoint(point.AsGeogPosition.Point);
      textPoint.DataContext = feature;
      textPoint.Text = text;
      PointCollection pc = new PointCollection("Text", 1);
      pc[0] = textPoint;
      pc.Presenter = s100presenter;
      s100Layer.AddPoints(pc);
    }

    /// <summary>
    /// The curve's shape is turned into a layer polygon that carries the feature. When presented,
    /// RenderPolygon wraps the feature in an S100FeatureRendering that draws from the feature's own
    /// geometry. At most one line instruction is attached per ID.
    /// </summary>
    private void AddCurveFeature(string featureID, IGM_Object gM_Object, S100_DrawingInstructionsDataSet drawingInstructions)
    {
      S100Feature feature = new S100Feature();
      S100Presenter s100presenter = new S100Presenter(SkiaHelper, GlobeController.GlobePresenter);
      if (drawingInstructions.LineInstructions.TryGetValue(featureID, out S100_LineInstruction instruction))
      {
        feature.S100_DrawingInstruction.Add(instruction);
      }
      if (gM_Object is GM_Curve gM_Curve)
      {
        feature.Spatial = gM_Curve;
        var polygon = new ESRIShapeHelper().GetPolygonFromShape(gM_Curve.Shape);
        polygon.Presenter = s100presenter;
        polygon.DataContext = feature;
        s100Layer.AddPolygon(polygon);
      }
    }

    /// <summary>
    /// Works like AddCurveFeature but builds the polygon from the surface's exterior ring, which is
    /// cast to a GM_CompositeCurve.
    /// </summary>
    private void AddSurfaceFeature(string featureID, IGM_Object gM_Object, S100_DrawingInstructionsDataSet drawingInstructions)
    {
      S100Feature feature = new S100Feature();
      S100Presenter s100presenter = new S100Presenter(SkiaHelper, GlobeController.GlobePresenter);
      if (drawingInstructions.LineInstructions.TryGetValue(featureID, out S100_LineInstruction instruction))
      {
        feature.S100_DrawingInstruction.Add(instruction);
      }
      if (gM_Object is GM_Surface gM_Surface)
      {
        feature.Spatial = gM_Surface;
        var polygon = new ESRIShapeHelper().GetPolygonFromShape(gM_Surface.Exterior.Shape);
        // A non-null segment on the first exterior curve, such as a circle by centre point, marks
        // the surface as an arc.
        var isArc = ((GM_CompositeCurve)gM_Surface.Exterior).Curves.FirstOrDefault().Curve_Segment != null;
        if (isArc)
        {
          // NOTE: I insist the graphic be considered differently to cull it properly
          polygon.CanCull = false;
        }
        polygon.Presenter = s100presenter;
        polygon.DataContext = feature;
        s100Layer.AddPolygon(polygon);
      }
    }
  }
}
